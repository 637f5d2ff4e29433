/*
 * Maps incapacity-for-work data onto a FHIR Condition. Optional extensions carry the assessed
 * date, the seven-weeks flag and each cause code, followed by fixed clinical and verification
 * statuses, a document-type code and an onset Period. The Condition references the patient and the
 * asserting practitioner by their model Ids, so Patient, Arzt and Ursachen must all be set before
 * ToFhir runs.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using System.Collections.Generic;
    using Hl7.Fhir.Model;

    public class EauAu : ProfilBase
    {
        public EauAu()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Condition_AU";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public DateTime? FestgestelltAm { get; set; }

        public bool SiebenWochen { get; set; }

        /// <summary>
        /// Cause codes, each turned into one condition-dueTo extension in list order. An empty list
        /// adds no extension, but a null list makes the loop in ToFhir throw.
        /// </summary>
        public List<int> Ursachen { get; set; }
        public EauPatient Patient { get; set; }
        public DateTime? Seit { get; set; }
        public DateTime? VoraussichtlichBis { get; set; }
        public EauPractitioner Arzt { get; set; }
        public bool Endbescheinigung { get; set; }
        public bool Erstbescheinigung { get; set; }

        public override Resource ToFhir()
        {
            var eauAu = new Condition();
            eauAu.Id = Id.ToString();
            eauAu.Meta = new Meta();
            eauAu.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            if (FestgestelltAm.HasValue)
            {
                var ex1 = new Extension("http://hl7.org/fhir/StructureDefinition/condition-assertedDate", new FhirDateTime(FestgestelltAm.Value.ToString("yyyy-MM-dd")));
                eauAu.Extension.Add(ex1);
            }

            if (SiebenWochen)
            {
                eauAu.Extension.Add(new Extension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_7_weeks", new FhirBoolean(true)));
            }

            foreach (var i in Ursachen)
            {
                eauAu.AddExtension("http://hl7.org/fhir/StructureDefinition/condition-dueTo", new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type", i.ToString()));
            }

            eauAu.ClinicalStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-clinical", "active");
            eauAu.VerificationStatus = new CodeableConcept("http://terminology.hl7.org/CodeSystem/condition-ver-status", "confirmed");

            eauAu.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FHIR_DOKUMENTTYPE", "eAU");
            eauAu.Subject = new ResourceReference($"Patient/{Patient.Id.ToString()}");
            var period = new Period();
            // The start date is written only for a first certificate. A follow-up certificate with
            // Seit set still gets a Period that holds only an End.
            if (Erstbescheinigung)
            {
                if (Seit.HasValue)
                {
                    period.Start = Seit.Value.ToString("yyyy-MM-dd");
                }
            }

            if (VoraussichtlichBis.HasValue)
            {
                period.End = VoraussichtlichBis.Value.ToString("yyyy-MM-dd");
            }

            // Onset is assigned even when neither date applies, which leaves an empty Period.
            eauAu.Onset = period;

            eauAu.Asserter = new ResourceReference($"Practitioner/{Arzt.Id.ToString()}");

            return eauAu;
        }
    }
}
