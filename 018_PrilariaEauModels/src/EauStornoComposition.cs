/*
 * Builds the FHIR Composition for a cancellation, linking the practitioner, the practice and the
 * cancelled entry by the Guids of the given model objects. Each link is added only when its
 * property is set, so a missing part yields a composition without author, custodian or section
 * rather than an error. The references match the ids those objects give their own resources, as
 * long as the same instances are converted for the bundle.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;


namespace Prilaria.Eau.Models
{
    public class EauStornoComposition : ProfilBase
    {
        /// <summary>
        /// Behandelnder Arzt
        /// </summary>
        public EauPractitioner Arzt { get; set; }

        /// <summary>
        /// Praxis des Arztes
        /// </summary>
        public EauOrganization Praxis { get; set; }

        /// <summary>
        /// Die EAU welche storniert werden soll
        /// </summary>
        public EauAuStorno Storno { get; set; }

        /// <summary>
        /// Datum, an dem die Stornierung zur Webservicekomponente abgesendet bzw. am E-AU-
        /// Dienst eingestellt wird
        /// </summary>
        public DateTime Stornierungsdatum { get; set; }


        public EauStornoComposition()
        {
            Id = Guid.NewGuid();
            Version = new System.Version(1, 1, 0);
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Composition";
        }



        /// <summary>
        /// Erstellt eine FHIR Ressource
        /// </summary>
        /// <returns></returns>
        public override Resource ToFhir()
        {
            var outcomposition = new Hl7.Fhir.Model.Composition();
            outcomposition.Id = Id.ToString();

            outcomposition.Meta = new Meta();
            outcomposition.Meta.ProfileElement.Add(new FhirUri(ProfilString));

            outcomposition.Status = CompositionStatus.Final;

            outcomposition.Type = new CodeableConcept();
            // The form type is fixed to the code "e013".
            outcomposition.Type.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e013"));


            // Only the date part of Stornierungsdatum is written, in yyyy-MM-dd form; the time of
            // day is dropped, and an unset value yields the DateTime.MinValue date.
            outcomposition.Date = Stornierungsdatum.ToString("yyyy-MM-dd");

            if (Arzt != null)
            {
                var author = new ResourceReference("Practitioner/" + Arzt.Id.ToString());
                author.Type = "Practitioner";

                outcomposition.Author.Add(author);
            }

            outcomposition.TitleElement = new FhirString("Storno eAU");

            if (Praxis != null)
            {
                outcomposition.Custodian = new ResourceReference("Organization/" + Praxis.Id.ToString());
            }

            if (Storno != null)
            {
                var secion = new Composition.SectionComponent();
                // The cancelled entry is referenced as a List with Storno's Id.
                secion.Entry.Add(new ResourceReference("List/" + Storno.Id.ToString()));

                outcomposition.Section.Add(secion);
            }

            return outcomposition;
        }

    }
}
