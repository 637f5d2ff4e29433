/*
 * Collects FHIR resources that are already converted and wraps them in a FHIR document Bundle.
 * Callers add resources with AddResource and then call ToFhir. Each resource becomes one entry in
 * insertion order, with a fullUrl built from a local base, the resource type name and its Id.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using System.Collections.Generic;
    using Hl7.Fhir.Model;

    public class EauBundle : ProfilBase
    {
        private const string LocalUrl = "http://el.local/fhir/";

        public EauBundle()
        {
            Version = new Version(1, 1, 0);
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Bundle";
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Null resources are skipped, so optional parts can be passed in without a check.
        /// </summary>
        public void AddResource(Resource eintrag)
        {
            if (eintrag != null)
            {
                Eintraege.Add(eintrag);
            }
        }

        public override Resource ToFhir()
        {
            var bundle = new Bundle();
            // The resource id is a fresh Guid on every call and is separate from Id, which feeds
            // only the bundle identifier. Two calls therefore give different ids but the same
            // identifier.
            bundle.IdElement = new Id(Guid.NewGuid().ToString());
            bundle.Meta = new Meta();
            bundle.Meta.LastUpdatedElement = Instant.Now();
            bundle.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            bundle.Identifier = new Identifier("urn:ietf:rfc:3986", Id.ToUrnUuid());
            bundle.Type = Bundle.BundleType.Document;
            bundle.TimestampElement = Instant.Now();
            foreach (var eintrag in Eintraege)
            {
                var entry = new Bundle.EntryComponent();
                // For example, a Condition with Id abc gets a fullUrl ending in Condition/abc,
                // which matches the relative references the other models write.
                entry.FullUrlElement = new FhirUri(LocalUrl + eintrag.TypeName + "/" + eintrag.Id);
                entry.Resource = eintrag;
                bundle.Entry.Add(entry);
            }

            return bundle;
        }

        private List<Resource> Eintraege { get; set; } = new List<Resource>();
    }
}
