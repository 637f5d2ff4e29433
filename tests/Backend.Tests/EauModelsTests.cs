using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Prilaria.Eau.Models;
using Xunit;

namespace Backend.Tests
{
    public class EauModelsTests
    {
        static T RoundTrip<T>(Resource r) where T : Resource => new FhirXmlParser().Parse<T>(new FhirXmlSerializer(new SerializerSettings { Pretty = true }).SerializeToString(r));

        [Fact]
        public void EauBundle_FromModels_SerialisesAndReferencesParts()
        {
            var patient = new EauPatient { Vorname = "Erika", Nachname = "Muster", Geburtsdatum = new DateTime(1970, 5, 1), VersNr = "A123456789" };
            var arzt = new EauPractitioner { Vorname = "Hans", Nachname = "Arzt", Lanr = "123456601" };
            var au = new EauAu { Patient = patient, Arzt = arzt, Ursachen = new List<int> { 1 }, Erstbescheinigung = false, Endbescheinigung = true,
                Seit = new DateTime(2024, 3, 1), VoraussichtlichBis = new DateTime(2024, 3, 8) };
            var icd = new EauIcd { Patient = patient, Arzt = arzt, Code = "J06.9", Diagnosesicherheit = "G", Icd10Version = "2024" };
            var composition = new EauComposition { Patient = patient, Autor = arzt, VerantwortlicherArzt = arzt, AU = au, Icds = { icd }, Ausstellungsdatum = new DateTime(2024, 3, 1, 10, 0, 0) };
            var eau = new EauBundle();
            foreach (var teil in new ProfilBase[] { composition, au, icd }) eau.AddResource(teil.ToFhir());
            eau.AddResource(patient.ToFhir());
            eau.AddResource(arzt.ToFhir());
            eau.AddResource(null);

            var bundle = RoundTrip<Bundle>(eau.ToFhir());
            Assert.Equal("urn:uuid:" + eau.Id, bundle.Identifier.Value);
            Assert.Equal("https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle|1.1.0", bundle.Meta.Profile.Single());
            Assert.Equal(5, bundle.Entry.Count);
            var comp = (Composition)bundle.Entry[0].Resource;
            Assert.Equal("FOLGE_END", comp.Type.Coding[0].Code);
            Assert.Equal("2024-03-01", comp.Date);
            Assert.Equal(new[] { "AU_Condition", "ICD" }, comp.Section.Select(s => s.Code.Coding[0].Code));
            var cond = (Condition)bundle.Entry[1].Resource;
            Assert.Equal("Patient/" + patient.Id, cond.Subject.Reference);
            var period = (Period)cond.Onset;
            Assert.Null(period.Start); // Folgebescheinigung: nur das Ende
            Assert.Equal("2024-03-08", period.End);
            Assert.Equal("confirmed", ((Condition)bundle.Entry[2].Resource).VerificationStatus.Coding[0].Code);
            Assert.Equal("http://el.local/fhir/Patient/" + patient.Id, bundle.Entry[3].FullUrl);
        }

        [Fact]
        public void StornoBundle_MarksEarlierEauDeleted()
        {
            var eauId = Guid.NewGuid();
            var storno = new EauAuStorno { EauId = eauId };
            var praxis = new EauOrganization { Bsnr = "123456700", Name = "Praxis" };
            var sb = new EauStornoBundle();
            sb.AddResource(new EauStornoComposition { Storno = storno, Praxis = praxis, Stornierungsdatum = new DateTime(2024, 3, 2) }.ToFhir());
            sb.AddResource(storno.ToFhir());

            var bundle = RoundTrip<Bundle>(sb.ToFhir());
            var comp = (Composition)bundle.Entry[0].Resource;
            Assert.Equal("e013", comp.Type.Coding[0].Code);
            Assert.Equal("List/" + storno.Id, comp.Section[0].Entry[0].Reference);
            Assert.Equal("Organization/" + praxis.Id, comp.Custodian.Reference);
            var entry = ((List)bundle.Entry[1].Resource).Entry.Single();
            Assert.True(entry.Deleted);
            Assert.Equal("urn:uuid:" + eauId, entry.Item.Identifier.Value);
        }

        [Fact]
        public void Fehlermeldung_ReadsKassenFehler()
        {
            var id = new Extension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_health_insurance_Practitioner_Identifier", null);
            id.AddExtension("Bundle-Identifier", new Identifier("urn:ietf:rfc:3986", "urn:uuid:1234"));
            id.AddExtension("Message-ID", new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_EAU_Message_ID_KIM", "m-1"));
            var issue = new OperationOutcome.IssueComponent { Severity = OperationOutcome.IssueSeverity.Error, Code = OperationOutcome.IssueType.Invalid,
                Details = new CodeableConcept { Coding = { new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_EAU_AU_ERROR_KASSE", "101", "Versicherter unbekannt") } } };
            issue.Extension.Add(id);
            var oo = new OperationOutcome { Meta = new Meta { Profile = new[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.1.0" } }, Issue = { issue } };

            var fehler = EauFehlermeldung.Parse(new FhirXmlSerializer().SerializeToString(oo));
            Assert.Equal("1234", fehler.BundleId);
            Assert.Equal("m-1", fehler.MessageId);
            Assert.Equal("101", fehler.Code);
            Assert.Equal("Versicherter unbekannt", fehler.Display);
        }
    }
}
