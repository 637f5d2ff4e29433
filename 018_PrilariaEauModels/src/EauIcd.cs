/*
 * Converts one ICD-10-GM diagnosis into a FHIR Condition. The diagnosis certainty letter is
 * attached to the code as an extension and also sets the clinical and verification statuses. Side
 * localisation is a second extension on the same coding, and patient and doctor are referenced
 * only when they are set.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using Hl7.Fhir.Model;

    public class EauIcd : ProfilBase
    {
        public EauIcd()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_ICD";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public string Code { get; set; }

        public string Diagnosesicherheit { get; set; }

        public string Seitenlokalisation { get; set; }

        public EauPatient Patient { get; set; }
        public EauPractitioner Arzt { get; set; }
        public string Icd10Version { get; set; }

        public override Resource ToFhir()
        {
            var icd = new Condition();
            icd.Id = Id.ToString();
            icd.Meta = new Meta();
            icd.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            // Default verification status. It stays when the certainty is empty or is a letter the
            // switch below does not handle, and in those cases no clinical status is set.
            icd.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "unconfirmed");

            var coding = new Coding("http://fhir.de/CodeSystem/bfarm/icd-10-gm", Code);

            if (!String.IsNullOrEmpty(Diagnosesicherheit))
            {
                var sicherheit = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_DIAGNOSESICHERHEIT", Diagnosesicherheit);

                // Both this extension and the side localisation go on the Coding inside Code, not
                // on the Condition itself.
                coding.AddExtension("http://fhir.de/StructureDefinition/icd-10-gm-diagnosesicherheit", sicherheit);

                // G gives active and confirmed, V gives active and provisional, Z gives resolved
                // and confirmed, and A gives refuted with no clinical status. Matching is
                // case-sensitive, so a lowercase g keeps the unconfirmed default.
                switch (Diagnosesicherheit)
                {
                    case "A":
                        icd.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "refuted");
                        break;
                    case "G":
                        icd.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                        icd.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                        break;
                    case "V":
                        icd.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
                        icd.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "provisional");
                        break;
                    case "Z":
                        icd.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "resolved");
                        icd.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
                        break;
                }
            }

            if (!String.IsNullOrEmpty(Seitenlokalisation))
            {
                var seite = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_ICD_SEITENLOKALISATION", Seitenlokalisation);
                coding.AddExtension("http://fhir.de/StructureDefinition/seitenlokalisation", seite);
            }

            // The version element is set even when Icd10Version is null or empty.
            coding.VersionElement = new FhirString(Icd10Version);
            icd.Code = new CodeableConcept();
            icd.Code.Coding.Add(coding);

            // Unlike EauAu, a missing patient or doctor here only leaves the reference out.
            if (Patient != null)
            {
                icd.Subject = new ResourceReference($"Patient/{Patient.Id.ToString()}");
            }

            if (Arzt != null)
            {
                icd.Asserter = new ResourceReference($"Practitioner/{Arzt.Id.ToString()}");
            }

            return icd;
        }
    }
}
