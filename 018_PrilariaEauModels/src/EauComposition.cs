/*
 * Builds the FHIR Composition that heads a certificate document and ties the other models together
 * by reference. Apart from the AU flags, it reads only the Ids of the linked patient,
 * practitioners, practice, AU condition, coverage, ASV role and diagnosis text, so the resources
 * those Ids stand for come from their own ToFhir calls. Sections are appended in a fixed order: AU
 * condition, ICD conditions, coverage, follow-up steps, ASV role, diagnosis text. ToFhir also
 * writes EauTyp back whenever AU is set.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using System.Collections.Generic;
    using Hl7.Fhir.Model;

    public class EauComposition : ProfilBase
    {
        /// <summary>
        /// Fixed value sent as the identifier of a Device author reference; callers cannot change
        /// it.
        /// </summary>
        private const string KbvPruefnummer = "Y/80/2109/36/135";

        public EauComposition()
        {
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Composition";
            Version = new Version(1, 1, 0);
            Id = Guid.NewGuid();
        }

        public EauPractitioner Autor { get; set; }

        public EauPractitioner VerantwortlicherArzt { get; set; }

        public EauPatient Patient { get; set; }

        public EauOrganization Praxis { get; set; }

        public EauAu AU { get; set; }

        public EauIcdText Diagnosetext { get; set; }

        public EauCoverage Kostentraeger { get; set; }

        public EauAsv AsvTeam { get; set; }

        public EauServiceRequest WeitereSchritte { get; set; }

        public DateTime Ausstellungsdatum { get; set; }

        /// <summary>
        /// Default certificate kind. ToFhir replaces it from the AU flags whenever AU is set. An
        /// assigned value survives only when AU is null, and in that case it is not written to the
        /// Composition at all.
        /// </summary>
        public string EauTyp { get; set; } = "ERST";

        /// <summary>
        /// Legal-basis code that ToFhir writes as a Coding extension on every Composition; it is 00
        /// unless assigned.
        /// </summary>
        public string StatusKennzeichen { get; set; } = "00";

        public List<EauIcd> Icds { get; set; } = new List<EauIcd>();

        public override Resource ToFhir()
        {
            var composition = new Composition();
            composition.IdElement = new Id(Id.ToString());
            composition.Meta = new Meta();
            composition.Meta.ProfileElement.Add(new FhirUri(ProfilString));

            var statusKennzeichen = new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_STATUSKENNZEICHEN", StatusKennzeichen);
            composition.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Legal_basis", statusKennzeichen);
            composition.Status = CompositionStatus.Final;
            if (Patient != null)
            {
                composition.Subject = new ResourceReference($"Patient/{Patient.Id.ToString()}");
            }

            // Only the calendar date of Ausstellungsdatum is kept; the time of day is dropped.
            composition.Date = Ausstellungsdatum.ToString("yyyy-MM-dd");
            // Autor, VerantwortlicherArzt, Patient and Praxis are optional here: a null value
            // omits its element instead of throwing.
            if (Autor != null)
            {
                var autorRef = new ResourceReference($"Practitioner/{Autor.Id.ToString()}");
                autorRef.Type = "Practitioner";
                composition.Author.Add(autorRef);
            }

            // The responsible doctor is recorded as a legal attester, separately from the author
            // list.
            if (VerantwortlicherArzt != null)
            {
                var attester = new Composition.AttesterComponent();
                attester.ModeElement = new Code<Composition.CompositionAttestationMode>(Composition.CompositionAttestationMode.Legal);

                attester.Party = new ResourceReference($"Practitioner/{VerantwortlicherArzt.Id.ToString()}");
                composition.Attester.Add(attester);
            }

            // Appended after any practitioner author, so Author holds one or two references, with
            // the device reference last.
            var pruefnummer = new ResourceReference();
            pruefnummer.TypeElement = new FhirUri("Device");
            pruefnummer.Identifier = new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_FOR_Pruefnummer", KbvPruefnummer);
            composition.Author.Add(pruefnummer);

            composition.Title = "Arbeitsunfähigkeit";
            if (Praxis != null)
            {
                composition.Custodian = new ResourceReference($"Organization/{Praxis.Id.ToString()}");
            }

            if (AU != null)
            {
                // The four checks cover every combination of the two flags, so exactly one
                // matches: first only gives ERST, first and end give ERST_END, neither gives
                // FOLGE, and end only gives FOLGE_END.
                if (AU.Erstbescheinigung && !AU.Endbescheinigung)
                {
                    EauTyp = "ERST";
                }

                if (AU.Erstbescheinigung && AU.Endbescheinigung)
                {
                    EauTyp = "ERST_END";
                }

                if (!AU.Erstbescheinigung && !AU.Endbescheinigung)
                {
                    EauTyp = "FOLGE";
                }

                if (!AU.Erstbescheinigung && AU.Endbescheinigung)
                {
                    EauTyp = "FOLGE_END";
                }

                // The type carries the certificate kind together with a fixed form-type code.
                var typeConcept = new CodeableConcept();
                typeConcept.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Type", EauTyp));
                typeConcept.Coding.Add(new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_KBV_FORMULAR_ART", "e010"));
                composition.Type = typeConcept;
                var section = new Composition.SectionComponent();
                section.Entry.Add(new ResourceReference($"Condition/{AU.Id.ToString()}"));
                section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_Condition");
                composition.Section.Add(section);
            }

            // One section per ICD model, in list order. An empty list adds no section, and Icds
            // must not be null.
            foreach (var icd in Icds)
            {
                var section = new Composition.SectionComponent();
                section.Entry.Add(new ResourceReference($"Condition/{icd.Id.ToString()}"));
                section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD");
                composition.Section.Add(section);
            }

            if (Kostentraeger != null)
            {
                var section = new Composition.SectionComponent();
                section.Entry.Add(new ResourceReference($"Coverage/{Kostentraeger.Id.ToString()}"));
                section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "Coverage");
                composition.Section.Add(section);
            }

            if (WeitereSchritte != null)
            {
                // The follow-up model's ToFhir result is enumerated, and each item gets its own
                // AU_weiter section that references it by its Id.
                foreach (var weitererSchritt in WeitereSchritte.ToFhir())
                {
                    var section = new Composition.SectionComponent();
                    section.Entry.Add(new ResourceReference($"ServiceRequest/{weitererSchritt.Id}"));
                    section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "AU_weiter");
                    composition.Section.Add(section);
                }
            }

            if (AsvTeam != null)
            {
                var section = new Composition.SectionComponent();
                section.Entry.Add(new ResourceReference($"PractitionerRole/{AsvTeam.Id.ToString()}"));
                section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "FOR_PractitionerRole");
                composition.Section.Add(section);
            }

            // The diagnosis-text section is always the last one when present.
            if (Diagnosetext != null)
            {
                var section = new Composition.SectionComponent();
                section.Entry.Add(new ResourceReference($"Condition/{Diagnosetext.Id.ToString()}"));
                section.Code = new CodeableConcept("https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Section_Type", "ICD_Text");
                composition.Section.Add(section);
            }

            return composition;
        }
    }
}
