/*
 * Produces one FHIR ServiceRequest per selected follow-up step, each pointing to the patient, the
 * practitioner and a Condition through their Guids. Patient, Arzt and AU must be set before ToFhir
 * whenever any flag is true, because GetServiceRequest dereferences all three. The list is built
 * on the first call and then cached, so later changes to flags or text do not show up.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;


namespace Prilaria.Eau.Models
{
    public class EauServiceRequest : ProfilBase
    {
        public bool DArzt { get; set; }
        public bool Reha { get; set; }
        public bool Wiedereingliederung { get; set; }
        public bool Sonstige { get; set; }

        public string SonstigeText { get; set; }

        public EauPatient Patient { get; set; }
        public EauPractitioner Arzt { get; set; }

        public EauAu AU { get; set; }
        public EauServiceRequest()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_ServiceRequest_steps";
            Version = new Version(1, 1, 0);


            Id = Guid.NewGuid();
        }


        private ServiceRequest GetServiceRequest(string typ)
        {
            var sr = new ServiceRequest();
            // Each request gets its own new Guid, unrelated to Id; the cache in ToFhir keeps these
            // ids stable across calls.
            sr.Id = Guid.NewGuid().ToString();
            sr.Meta = new Meta();
            sr.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            sr.Status = RequestStatus.Active;
            sr.Intent = RequestIntent.Proposal;
            sr.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_WeitereSchritte_Type", typ);
            sr.Subject = new ResourceReference("Patient/" + this.Patient.Id);
            sr.Requester = new ResourceReference("Practitioner/" + this.Arzt.Id);
            sr.ReasonReference.Add(new ResourceReference($"Condition/{this.AU.Id}"));
            return sr;
        }

        List<Resource> _temp;

        /// <summary>
        /// Erstellt eine FHIR ressorce aus den Eigenschaften
        /// </summary>
        /// <returns></returns>
        public List<Resource> ToFhir()
        {
            if (_temp == null)
            {
                var result = new List<Resource>();

                // Requests are appended in a fixed order: d_arzt, reha, wiedereingliederung,
                // sonstige. If no flag is set, the result is an empty list, which is also cached.
                if (DArzt)
                {
                    var dArzt = GetServiceRequest("d_arzt");
                    result.Add(dArzt);
                }

                if (Reha)
                {
                    var reha = GetServiceRequest("reha");
                    result.Add(reha);
                }

                if (Wiedereingliederung)
                {
                    var wied = GetServiceRequest("wiedereingliederung");
                    result.Add(wied);
                }

                if (Sonstige)
                {
                    var sons = GetServiceRequest("sonstige");
                    // Only the sonstige request carries free text, taken from SonstigeText.
                    sons.Code.Text = SonstigeText;
                    result.Add(sons);
                }

                _temp = result;
            }
            return _temp;

        }
    }
}
