/*
 * Builds an eAU cancellation bundle from a cancellation composition and the cancellation list,
 * round-trips it through FHIR XML, and checks the result. The composition must be typed e013,
 * point at the list and name the practice as custodian. The list's single entry must be flagged
 * deleted and identify the cancelled eAU by its urn:uuid.
 */
using System;
using System.Linq;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using Prilaria.Eau.Models;
using Xunit;

namespace Backend.Tests
{
    public class EauModelsTests
    {
        /// <summary>
        /// Serializes to pretty-printed XML and parses it back, so the assertions see only what
        /// survives the XML form and not the objects that were built in memory.
        /// </summary>
        static T RoundTrip<T>(Resource r) where T : Resource => new FhirXmlParser().Parse<T>(new FhirXmlSerializer(new SerializerSettings { Pretty = true }).SerializeToString(r));

        [Fact]
        public void StornoBundle_MarksEarlierEauDeleted()
        {
            var eauId = Guid.NewGuid();
            var storno = new EauAuStorno { EauId = eauId };
            var praxis = new EauOrganization { Bsnr = "123456700", Name = "Praxis" };
            var sb = new EauStornoBundle();
            // The assertions read Entry[0] as the Composition and Entry[1] as the List, so the
            // composition has to be added before the cancellation list.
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
    }
}
