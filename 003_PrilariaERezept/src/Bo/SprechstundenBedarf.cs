/*
 * Holds practice supply data and converts it into a KBV SupplyRequest. The constructor fixes the
 * profile URL and version and leaves payer, medication and issuer empty. WandelnInFhir writes the
 * optional payer extension, the medication item, the package quantity, the authoring date and the
 * requester. The Composition built by Rezept refers to this resource through LokaleUrl when
 * IstSprechstundenBedarf is set. MedikationDaten and Aussteller must be set before conversion, and
 * any failure inside it comes out wrapped in a new ErezeptException.
 */
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;
using System;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// SprechstundenBedarf
    /// </summary>
    internal class SprechstundenBedarf : Profil
    {
        /// <summary>
        /// Version 
        /// </summary>
        public SprechstundenBedarf()
        {
            ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_PracticeSupply";
            ProfilVersion = Umgebung.Instanz.KbvErpVersion;

            // With the type left at NichtGesetzt, no payer extension is written at all.
            KostentraegerIk = "";
            KostentraegerName = "";
            KostentraegerTyp = VersichertenArtTyp.NichtGesetzt;

            MedikationDaten = null;
            PackungAnzahl = 0;

            AusstellungsDatum = null;
            Aussteller = null;
        }

        /// <summary>
        /// Lokale Url der SprechstundenBedarf im aktuellen Document
        /// </summary>
        public override string LokaleUrl
        {
            // Referenced from the Composition's PracticeSupply section as 'SupplyRequest/'
            // followed by the GUID.
            get { return "SupplyRequest/" + ObjektId; }
        }

        /// <summary>
        /// Kostenträger identifikation nummer
        /// </summary>
        public string KostentraegerIk { get; set; }

        /// <summary>
        /// Kostenträger name
        /// </summary>
        public string KostentraegerName { get; set; }

        /// <summary>
        /// Kostenträger Versichererart
        /// </summary>
        public VersichertenArtTyp KostentraegerTyp { get; set; }

        /// <summary>
        /// Medikation
        /// </summary>
        public Medikation MedikationDaten { get; set; }

        /// <summary>
        /// Anzahl Packungen 
        /// </summary>
        public decimal PackungAnzahl { get; set; }

        /// <summary>
        /// Zu Standardzeit (UTC)
        /// </summary>
        public DateTime? AusstellungsDatum { get; set; }

        /// <summary>
        /// Aussteller 
        /// </summary>
        public Arzt Aussteller { get; set; }

        /// <summary>
        /// Wandeln In Fhir
        /// </summary>
        /// <returns></returns>
        public override Resource WandelnInFhir()
        {
            SupplyRequest fObjekt = new SupplyRequest();

            try
            {
                fObjekt.Id = ObjektId;
                fObjekt.Meta = WandelnInMeta();

                // The payer extension is built only when KostentraegerTyp is set; its ik part is
                // added only for a non-empty IK, while the name and kostentraegertyp parts are
                // always added.
                if (KostentraegerTyp != VersichertenArtTyp.NichtGesetzt)
                {
                    var kostentraegerErw = new Extension 
                    {
                        Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_PracticeSupply_Payor"
                    };

                    if (!string.IsNullOrEmpty(KostentraegerIk))
                    {
                        kostentraegerErw.Extension.Add(new Extension
                        {
                            Url = "ik",
                            Value = new Identifier 
                            {
                                System = "http://fhir.de/NamingSystem/arge-ik/iknr",
                                Value = KostentraegerIk
                            }
                        });
                    }

                    // The sub-extension URL switches from 'name' to 'Name' once the current time
                    // reaches ProfilWechselZeit, and the value is KostentraegerName.Left(45).
                    kostentraegerErw.Extension.Add(new Extension
                    {
                        Url = Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit ? "Name" : "name",
                        Value = new FhirString(KostentraegerName.Left(45))
                    });

                    // The insurance-type code is taken from Hilfsfunktion.GibVersichertenArt for
                    // the chosen KostentraegerTyp.
                    kostentraegerErw.Extension.Add(new Extension
                    {
                        Url = "kostentraegertyp",
                        Value = new Coding
                        {
                            System = "http://fhir.de/CodeSystem/versicherungsart-de-basis",
                            Code = Hilfsfunktion.Instanz.GibVersichertenArt(KostentraegerTyp)
                        }
                    });

                    fObjekt.Extension.Add(kostentraegerErw);
                }

                // A null MedikationDaten fails here and is reported as the wrapped exception.
                fObjekt.Item = new ResourceReference(MedikationDaten.LokaleUrl);

                // The count uses the UCUM annotation unit {Package}, so a PackungAnzahl of 2 is
                // written as 2 {Package}.
                fObjekt.Quantity = new Quantity
                {
                    Value = PackungAnzahl,
                    System = "http://unitsofmeasure.org",
                    Code = "{Package}"
                };

                // The date defaults to the environment's current time and is stored back, so later
                // conversions reuse it.
                if (AusstellungsDatum == null)
                {
                    AusstellungsDatum = Umgebung.Instanz.AktuelleZeit;
                }

                fObjekt.AuthoredOnElement = new FhirDateTime(AusstellungsDatum.Value);
                fObjekt.Requester = new ResourceReference(Aussteller.LokaleUrl);
            }
            catch (Exception ausnahme)
            {
                // Unlike in Rezept, an inner ErezeptException is wrapped here as well, which adds
                // one more layer.
                throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Sprechstundenbedarf-Daten", ausnahme);
            }

            return fObjekt;
        }
    }
}
