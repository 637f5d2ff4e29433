/*
 * Collects resources via AddResource and wraps them into a FHIR document Bundle in the order they
 * were added. The bundle's identifier is derived from the constructor's Id, while its resource id
 * and timestamp are regenerated on every ToFhir call.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;


namespace Prilaria.Eau.Models
{
    public class EauStornoBundle : ProfilBase
    {
        private const string LocalUrl = "http://el.local/fhir/";

        private List<Resource> Eintraege { get; set; } = new List<Resource>();



        public EauStornoBundle()
        {
            Id = Guid.NewGuid();
            Version = new System.Version(1, 1, 0);
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno_Bundle";
        }



        public void AddResource(Resource eintrag)
        {
            // Null entries are dropped silently instead of producing an empty bundle entry.
            if (eintrag == null)
            {
                return;
            }

            Eintraege.Add(eintrag);
        }



        public override Resource ToFhir()
        {
            var outbundle = new Hl7.Fhir.Model.Bundle();
            outbundle.Id = Guid.NewGuid().ToString();

            outbundle.Meta = new Meta();
            outbundle.Meta.ProfileElement.Add(new FhirUri(ProfilString));

            var id = new Identifier("urn:ietf:rfc:3986", Id.ToUrnUuid());
            outbundle.Identifier = id;
            outbundle.Type = Hl7.Fhir.Model.Bundle.BundleType.Document;
            outbundle.TimestampElement = Instant.Now();

            foreach (var eintrag in Eintraege)
            {
                var bundleEintrag = new Bundle.EntryComponent();
                // The full URL is LocalUrl followed by the resource's type name, a slash and its
                // id, e.g. LocalUrl + "Practitioner/" + the Guid string.
                bundleEintrag.FullUrlElement = new FhirUri(LocalUrl + eintrag.TypeName + "/" + eintrag.Id);
                bundleEintrag.Resource = eintrag;

                outbundle.Entry.Add(bundleEintrag);
            }

            return outbundle;
        }
    }
}
