/*
 * Builds the KBV e-prescription Composition that ties the other resources of a prescription
 * together. The constructor fixes the profile URL and version and creates empty Asv, Verordnung
 * and SprechstundenBedarf parts, and callers then fill in the remaining references. WandelnInFhir
 * turns the object into a Composition whose subject, authors, attester, custodian and sections
 * point to the other resources through their LokaleUrl or ObjektId. It writes defaults back into
 * StatusKennzeichen and ErstellungsDatum, so a second call reuses them. Aussteller and Praxis must
 * be set before conversion.
 */
using Hl7.Fhir.Model;
using System;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Rezept mit seine Daten
    /// </summary>
    internal class Rezept : Profil
    {
        /// <summary>
        /// Version
        /// </summary>
        public Rezept()
        {
            ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Composition";
            // The version is read from the shared Umgebung instance at construction time;
            // WandelnInMeta later emits ProfilUrl and this version joined by '|'.
            ProfilVersion = Umgebung.Instanz.KbvErpVersion;

            // The references start unset; WandelnInFhir treats a null PatientDaten,
            // Verantwortlicher or VersicherungVerhaeltnis as optional, but dereferences Aussteller
            // and Praxis without a check.
            StatusKennzeichen = StatsusKennzeichenTyp.NichtGesetzt;
            PkvTarif = PkvTarifTyp.NichtGesetzt;
            PatientDaten = null;
            ErstellungsDatum = null;
            Aussteller = null;
            Praxis = null;
            Verantwortlicher = null;
            VersicherungVerhaeltnis = null;

            IstSprechstundenBedarf = false;
            // These three are created here so that WandelnInFhir can read AsvDaten.AsvNummer and
            // the LokaleUrl of either section target without null checks.
            AsvDaten = new Asv();
            VerordnungDaten = new Verordnung();
            PraxisBedarf = new SprechstundenBedarf();
        }

        /// <summary>
        /// Lokale Url des Rezepts im aktuellen Document
        /// </summary>
        public override string LokaleUrl
        {
            // Other resources reference the Composition by this string, 'Composition/' followed by
            // the GUID assigned in the Profil constructor.
            get { return "Composition/" + ObjektId; }
        }

        /// <summary>
        /// Status kennzeichen
        /// </summary>
        public StatsusKennzeichenTyp StatusKennzeichen { get; set; }

        /// <summary>
        /// Pkv Tarif
        /// </summary>
        public PkvTarifTyp PkvTarif { get; set; }

        /// <summary>
        /// Patient
        /// </summary>
        public Patient PatientDaten { get; set; }

        /// <summary>
        /// Erstellungsdatum oder Datum der letzten Änderung (Zu Standardzeit (UTC)
        /// </summary>
        public DateTime? ErstellungsDatum { get; set; }

        /// <summary>
        /// Aussteller
        /// </summary>
        public Arzt Aussteller { get; set; }

        /// <summary>
        /// Verantwortlicher 
        /// </summary>
        public Arzt Verantwortlicher { get; set; }

        /// <summary>
        /// Die ausstellende Praxis
        /// </summary>
        public Organisation Praxis { get; set; }

        /// <summary>
        /// Ist Sprechstundenbedarf der durch Entfall der Pflicht ab 1.4.2022 aber weiterhin möglich ist
        /// </summary>
        public bool IstSprechstundenBedarf { get; set; }

        /// <summary>
        /// Versichertenverhältnis (nicht für Sprechstundenbedarf benutzt)
        /// </summary>
        public AllgemeineAngaben VersicherungVerhaeltnis { get; set; }

        /// <summary>
        /// Ambulante spezialfachliche Versorgung (nicht für Sprechstundenbedarf benutzt)
        /// </summary>
        public Asv AsvDaten { get; set; }

        /// <summary>
        /// Verordnungsdaten (nicht für Sprechstundenbedarf benutzt)
        /// </summary>
        public Verordnung VerordnungDaten { get; set; }

        /// <summary>
        /// Sprechstundenbedarf
        /// </summary>
        public SprechstundenBedarf PraxisBedarf { get; set; }

        /// <summary>
        /// Wandeln In Fhir
        /// </summary>
        /// <returns></returns>
        public override Resource WandelnInFhir()
        {
            Composition fObjekt = new Composition();

            try
            {
                fObjekt.Id = ObjektId;
                fObjekt.Meta = WandelnInMeta();

                // An unset status is stored back into the object as Ohne, so the legal-basis code
                // becomes '00'.
                if (StatusKennzeichen == StatsusKennzeichenTyp.NichtGesetzt)
                {
                    StatusKennzeichen = StatsusKennzeichenTyp.Ohne;
                }

                // Maps the status to its KBV code, e.g. TssErsatzverordnung gives '17'; an enum
                // value not listed yields a null code, but the extension is still added.
                var rechtsgrundlage = new Extension
                {
                    Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Legal_basis",
                    Value = new Coding
                    {
                        System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_STATUSKENNZEICHEN",
                        Code = StatusKennzeichen switch
                        {
                            StatsusKennzeichenTyp.Ohne => "00",
                            StatsusKennzeichenTyp.Asv => "01",
                            StatsusKennzeichenTyp.Entlassung => "04",
                            StatsusKennzeichenTyp.Tss => "07",
                            StatsusKennzeichenTyp.Ersatzverordnung => "10",
                            StatsusKennzeichenTyp.AsvErsatzverordnung => "11",
                            StatsusKennzeichenTyp.EntlassungErsatzverordnung => "14",
                            StatsusKennzeichenTyp.TssErsatzverordnung => "17",
                            _ => null,
                        }
                    }
                };

                fObjekt.Extension.Add(rechtsgrundlage);

                // The PKV tariff extension is written only when a tariff was chosen, e.g.
                // Basistarif becomes code '03'.
                if (PkvTarif != PkvTarifTyp.NichtGesetzt)
                {
                    var privatePkvTarif = new Extension
                    {
                        Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_PKV_Tariff",
                        Value = new Coding
                        {
                            System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_PKV_TARIFF",
                            Code = PkvTarif switch
                            {
                                PkvTarifTyp.Individualtarif => "01",
                                PkvTarifTyp.Standardtarif => "02",
                                PkvTarifTyp.Basistarif => "03",
                                PkvTarifTyp.Notlagentarif => "04",
                                _ => null,
                            }
                        }
                    };

                    fObjekt.Extension.Add(privatePkvTarif);
                }

                // The status is always final and the form type is fixed to code e16A, whatever the
                // other fields hold.
                fObjekt.Status = CompositionStatus.Final;

                fObjekt.Type = new CodeableConcept();
                fObjekt.Type.Coding.Add(new Coding
                {
                    System = "https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART",
                    Code = "e16A"
                });

                // Without PatientDaten the Composition carries no subject.
                if (PatientDaten != null)
                {
                    fObjekt.Subject = new ResourceReference(PatientDaten.LokaleUrl);
                }

                // The creation time defaults to the environment's current time and is stored back,
                // so repeated conversions carry the same date.
                if (ErstellungsDatum == null)
                {
                    ErstellungsDatum = Umgebung.Instanz.AktuelleZeit;
                }
                fObjekt.DateElement = new FhirDateTime(ErstellungsDatum.Value);

                // The first author is built from Aussteller.ObjektId with an explicit Practitioner
                // type rather than from LokaleUrl; a null Aussteller fails here and is wrapped in
                // the catch below.
                fObjekt.Author.Add(new ResourceReference
                {
                    Reference = $"Practitioner/{Aussteller.ObjektId}",
                    Type = "Practitioner",
                });

                // A second author of type Device, identified by the KBV test number, is added only
                // when the environment supplies a non-empty number.
                if (!string.IsNullOrEmpty(Umgebung.Instanz.KbvPruefNummer))
                {
                    fObjekt.Author.Add(new ResourceReference
                    {
                        Type = "Device",
                        Identifier = new Identifier
                        {
                            System = "https://fhir.kbv.de/NamingSystem/KBV_NS_FOR_Pruefnummer",
                            Value = Umgebung.Instanz.KbvPruefNummer,
                        }
                    });
                }

                fObjekt.Title = "elektronische Arzneimittelverordnung";

                // A Verantwortlicher is recorded as legal attester only when the issuer is a
                // doctor in training or a substitute doctor; for any other issuer type it does not
                // appear in the Composition.
                if (Verantwortlicher != null)
                {
                    //Wenn abweichend vom Aussteller
                    if (Aussteller!.Typ == ArztTyp.ArztInWeiterbildung || Aussteller.Typ == ArztTyp.VertreterArzt)
                    {
                        fObjekt.Attester.Add(new Composition.AttesterComponent
                        {
                            Mode = Composition.CompositionAttestationMode.Legal,
                            Party = new ResourceReference(Verantwortlicher.LokaleUrl)
                        });
                    }
                }

                // The custodian points to the practice's local URL.
                fObjekt.Custodian = new ResourceReference(Praxis.LokaleUrl);

                // Exactly one of the Prescription or PracticeSupply sections is added, chosen by
                // IstSprechstundenBedarf; the Coverage and ASV sections may follow, giving up to
                // three sections.
                if (!IstSprechstundenBedarf)
                {
                    fObjekt.Section.Add(ErstellenSektion("Prescription", VerordnungDaten.LokaleUrl));
                }
                else
                {
                    fObjekt.Section.Add(ErstellenSektion("PracticeSupply", PraxisBedarf.LokaleUrl));
                }

                if (VersicherungVerhaeltnis != null)
                {
                    fObjekt.Section.Add(ErstellenSektion("Coverage", VersicherungVerhaeltnis.LokaleUrl));
                }

                // The ASV section depends on a non-empty AsvNummer, not merely on AsvDaten being
                // present.
                if (!string.IsNullOrEmpty(AsvDaten.AsvNummer))
                {
                    fObjekt.Section.Add(ErstellenSektion("FOR_PractitionerRole", AsvDaten.LokaleUrl));
                }
            }
            catch (ErezeptException exc)
            {
                // An ErezeptException from inner calls is passed on as it is, and only other
                // exceptions are wrapped, so callers see a single ErezeptException layer.
                throw exc;
            }
            catch (Exception ausnahme)
            {
                throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Rezept-Daten", ausnahme);
            }

            return fObjekt;
        }

        /// <summary>
        /// Builds one section coded with the KBV section type that holds a single entry reference,
        /// e.g. code 'Prescription' with VerordnungDaten.LokaleUrl.
        /// </summary>
        private Composition.SectionComponent ErstellenSektion(string code, string entry)
        {
            var anw = new Composition.SectionComponent
            {
                Code = new CodeableConcept()
            };

            anw.Code.Coding.Add(new Coding 
            {
                System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_Section_Type",
                Code = code
            });

            anw.Entry.Add(new ResourceReference(entry));

            return anw;
        }
    }
}
