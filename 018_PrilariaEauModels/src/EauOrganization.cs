/*
 * Holds a practice's identifying number, name, contact data and postal address and turns them into
 * a FHIR Organization through ToFhir. The resource carries the profile and version set in the
 * constructor. Its id is the Guid assigned at construction, so other resources can reference this
 * organization as "Organization/" plus that id. The address line gets street-name and house-number
 * extensions, and a combined street value is split when no separate house number is given.
 */
using Hl7.Fhir.Model;
using System;


namespace Prilaria.Eau.Models
{
    public class EauOrganization : ProfilBase
    {
        public string Bsnr { get; set; }
        public string Name { get; set; }
        public string Telefon { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }

        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Strasse { get; set; }
        public string Hausnummer { get; set; }

        public EauOrganization()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Organization";
            // Together with Profil this forms ProfilString, here the profile URL followed by
            // "|1.1.0".
            Version = new Version(1, 1, 0);


            // A fresh Guid per instance; ToFhir reuses it, so repeated conversions of one object
            // yield the same resource id.
            Id = Guid.NewGuid();
        }


        public override Resource ToFhir()
        {
            var organisation = new Hl7.Fhir.Model.Organization();
            organisation.IdElement = new Id(Id.ToString());
            organisation.Meta = new Meta();
            organisation.Meta.ProfileElement.Add(new FhirUri(ProfilString));

            var id = new Identifier();
            id.Use = Identifier.IdentifierUse.Official;
            var type = new CodeableConcept();
            type.Coding.Add(new Coding("http://terminology.hl7.org/CodeSystem/v2-0203", "BSNR"));
            id.Type = type;
            id.SystemElement = new FhirUri("https://fhir.kbv.de/NamingSystem/KBV_NS_Base_BSNR");
            id.ValueElement = new FhirString(Bsnr);
            organisation.Identifier.Add(id);

            organisation.NameElement = new FhirString(Name);

            // The phone entry is added even when Telefon is null or empty, whereas fax and email
            // below are added only when present.
            organisation.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Phone, null, Telefon));
            if (!string.IsNullOrEmpty(Fax))
            {
                organisation.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Fax, null, Fax));
            }

            if (!string.IsNullOrEmpty(Email))
            {
                organisation.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Email, null, Email));
            }

            var addr = new Address();
            addr.CityElement = new FhirString(Ort);
            addr.PostalCodeElement = new FhirString(Plz);
            addr.Type = Address.AddressType.Both;

            // The line text is Strasse and Hausnummer joined by a space, so an empty Hausnummer
            // leaves a trailing space, e.g. "Hauptstr. 5 ".
            FhirString strasse = new FhirString(Strasse + " " + Hausnummer);

            // With no separate house number, the last space-separated word of Strasse is taken as
            // the number: for "Hauptstr. 5" LastIndexOf gives 9, so the number is "5" and the
            // street name is "Hauptstr.". Without a space, or with only a leading space, no
            // extensions are added; a trailing space yields an empty number.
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

            addr.LineElement.Add(strasse);
            addr.CountryElement = new FhirString("D");

            organisation.Address.Add(addr);

            return organisation;
        }
    }
}
