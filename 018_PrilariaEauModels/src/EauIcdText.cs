/*
 * Converts a free-text diagnosis into a FHIR Condition whose code holds only text, with no coding,
 * and a fixed confirmed verification status. Patient and doctor are referenced by Id when set and
 * omitted otherwise; EauComposition links this resource in its ICD_Text section.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using Hl7.Fhir.Model;

    public class EauIcdText : ProfilBase
    {
        public EauIcdText()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_Text";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public string DiagnoseText { get; set; }

        public EauPatient Patient { get; set; }

        public EauPractitioner Arzt { get; set; }

        public override Resource ToFhir()
        {
            var icdTxt = new Condition();
            icdTxt.Id = Id.ToString();
            icdTxt.Meta = new Meta();
            icdTxt.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            icdTxt.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");
            icdTxt.Code = new CodeableConcept();
            // DiagnoseText is written as given, with no length or emptiness check.
            icdTxt.Code.TextElement = new FhirString(DiagnoseText);

            if (Patient != null)
            {
                icdTxt.Subject = new ResourceReference($"Patient/{Patient.Id.ToString()}");
            }

            if (Arzt != null)
            {
                icdTxt.Asserter = new ResourceReference($"Practitioner/{Arzt.Id.ToString()}");
            }

            return icdTxt;
        }
    }
}
