/*
 * Turns a patient's insurance number, name parts, birth date and address into a FHIR Patient
 * carrying the profile from the constructor and the Guid assigned there as id. The family name is
 * written both as a combined text and as separate extensions for each present part. A missing
 * birth date is encoded as an empty date flagged as unknown. The address holds either a street
 * line or, when HatPostfach is set, a post-box line, optionally followed by a second line for
 * Anschriftenzusatz.
 */
using Hl7.Fhir.Model;
using System;


namespace Prilaria.Eau.Models
{
    public class EauPatient : ProfilBase
    {
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public DateTime? Geburtsdatum { get; set; }

        public string Vorsatzwort { get; set; }
        public string Namenszusatz { get; set; }

        public string Plz { get; set; }
        public string Ort { get; set; }
        /// <summary>
        /// Defaults to "D"; ToFhir also falls back to "D" if this is later set to null or empty.
        /// </summary>
        public string Land { get; set; } = "D";
        public string Strasse { get; set; }
        public string Hausnummer { get; set; }

        /// <summary>
        ///  Liegt im Adressbereich ein Postfach vor, sind die Felder "Strasse" und "Hausnummer" nicht zu belegen.
        /// </summary>
        public bool HatPostfach { get; set; }

        /// <summary>
        /// Bei der Korrespondenz werden 2 Arten von "Postfächer" unterschieden, die durch die Felder "Postfach" und  "Anschriftenzusatz" transportiert werden.
        /// </summary>
        public string Postfach { get; set; }
        /// <summary>
        /// z.B für Großempfänger (Post-DV-Verzeichnis)  zulässige Anschriftszusätze wie z.B. "Briefkasten 123" angegeben werden.
        /// </summary>
        public string Anschriftenzusatz { get; set; }

        public string VersNr { get; set; }


        public string Titel { get; set; }

        public EauPatient()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient";
            Version = new Version(1, 1, 0);

            Id = Guid.NewGuid();
        }


        public override Resource ToFhir()
        {
            var pati = new Hl7.Fhir.Model.Patient();
            pati.IdElement = new Id(Id.ToString());
            pati.Meta = new Meta();
            pati.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            // VersNr becomes the official identifier value and is passed without any check.
            var id = new Identifier("http://fhir.de/sid/gkv/kvid-10", VersNr);
            id.Use = Identifier.IdentifierUse.Official;
            id.Type = new CodeableConcept("http://fhir.de/CodeSystem/identifier-type-de-basis", "GKV");
            pati.Identifier.Add(id);

            var na = new HumanName();
            na.Use = HumanName.NameUse.Official;
            na.GivenElement.Add(new FhirString(Vorname));


            // Built as Namenszusatz, then Vorsatzwort, then Nachname, each present part followed
            // by a space: "Freiherr", "von" and "Berg" give "Freiherr von Berg", with own-name
            // "Berg", namenszusatz "Freiherr" and own-prefix "von" extensions on the same element.
            string fullName = "";

            FhirString familieName = new FhirString();
            familieName.Extension.Add(new Extension()
            {
                Url = "http://hl7.org/fhir/StructureDefinition/humanname-own-name",
                Value = new FhirString(Nachname)
            });
            if (!string.IsNullOrEmpty(Namenszusatz))
            {
                fullName += $"{Namenszusatz} ";
                familieName.Extension.Add(new Extension()
                {
                    Url = "http://fhir.de/StructureDefinition/humanname-namenszusatz",
                    Value = new FhirString(Namenszusatz)
                });
            }
            if (!string.IsNullOrEmpty(Vorsatzwort))
            {
                fullName += $"{Vorsatzwort} ";
                familieName.Extension.Add(new Extension()
                {
                    Url = "http://hl7.org/fhir/StructureDefinition/humanname-own-prefix",
                    Value = new FhirString(Vorsatzwort)
                });
            }
            fullName += Nachname;

            familieName.Value = fullName;
            na.FamilyElement = familieName;

            // Titel goes into the name prefix tagged with qualifier code "AC" and is left out when
            // empty.
            if (!string.IsNullOrEmpty(Titel))
            {
                var titel = new FhirString(Titel);
                titel.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
                na.PrefixElement.Add(titel);
            }
            pati.Name.Add(na);


            if (Geburtsdatum != null)
            {
                // Only year, month and day are kept; any time part of Geburtsdatum is dropped.
                pati.BirthDateElement = new Date(Geburtsdatum.Value.Year, Geburtsdatum.Value.Month, Geburtsdatum.Value.Day);
            }
            else
            {
                // Without a birth date the element is still present, but it has no value and is
                // marked with a data-absent-reason of "unknown".
                pati.BirthDateElement = new Date();
                pati.BirthDateElement.AddExtension("http://hl7.org/fhir/StructureDefinition/data-absent-reason", new Code("unknown"));
            }

            Address addr;
            addr = new Address();
            addr.CountryElement = new FhirString(string.IsNullOrEmpty(Land) ? "D" : Land);
            addr.CityElement = new FhirString(Ort);
            addr.PostalCodeElement = new FhirString(Plz);
            // Postal marks a post-box address; otherwise the address counts as both postal and
            // physical.
            addr.Type = HatPostfach ? Address.AddressType.Postal : Address.AddressType.Both;

            // Same street-line logic as in EauOrganization: an empty Hausnummer makes the last
            // space-separated word of Strasse the house number, e.g. "Am Markt 3" gives "3" and
            // "Am Markt".
            FhirString strasse = new FhirString(Strasse + " " + Hausnummer);

            if (string.IsNullOrEmpty(Hausnummer) && !string.IsNullOrEmpty(Strasse))
            {
                int lengthStrasse = Strasse.LastIndexOf(' ');

                if (lengthStrasse != -1 && lengthStrasse > 0)
                {
                    var hausnr = Strasse.Substring(lengthStrasse + 1);
                    var strassenname = Strasse.Substring(0, lengthStrasse);
                    strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(hausnr));
                    strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(strassenname));
                }
            }
            else
            {
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-houseNumber", new FhirString(Hausnummer));
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-streetName", new FhirString(Strasse));
            }

            // With a post box, the Postfach line takes the place of the street line.
            if (HatPostfach)
            {
                // The street line built above is discarded here, so Strasse and Hausnummer have no
                // effect on the output when HatPostfach is true.
                strasse = new FhirString(Postfach);
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-postBox", new FhirString(Postfach));
            }

            addr.LineElement.Add(strasse);

            // Anschriftenzusatz becomes a separate second line after the street or post-box line,
            // tagged as an additional locator.
            if (!string.IsNullOrEmpty(Anschriftenzusatz))
            {
                strasse = new FhirString(Anschriftenzusatz);
                strasse.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-ADXP-additionalLocator", new FhirString(Anschriftenzusatz));
                addr.LineElement.Add(strasse);
            }

            pati.Address.Add(addr);



            return pati;
        }
    }
}
