/*
 * Builds a FHIR PractitionerRole that links a practitioner to an ASV team number. The role gets
 * its own random Id, points to the practitioner by that model's Id, and names the organization
 * only through an identifier, not through a resource reference.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using Hl7.Fhir.Model;

    public class EauAsv : ProfilBase
    {
        public EauAsv()
        {
            Profil = $"https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_PractitionerRole";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public EauPractitioner Arzt { get; set; }

        public string AsvTeamnummer { get; set; }

        public override Resource ToFhir()
        {
            var fhirAsv = new PractitionerRole();
            fhirAsv.Id = Id.ToString();
            fhirAsv.Meta = new Meta();
            fhirAsv.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            // Arzt must be set before ToFhir is called, or this line throws a
            // NullReferenceException.
            fhirAsv.Practitioner = new ResourceReference($"Practitioner/{Arzt.Id.ToString()}");
            fhirAsv.Organization = new ResourceReference();
            fhirAsv.Organization.Identifier = new Identifier("http://fhir.de/NamingSystem/asv/teamnummer", AsvTeamnummer);
            return fhirAsv;
        }
    }
}
