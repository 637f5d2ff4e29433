/*
 * Produces a FHIR List in changes mode that cancels an earlier certificate. Its single entry is
 * marked deleted and points to the cancelled document only by an identifier built from EauId, not
 * by a resource reference.
 */
namespace Prilaria.Eau.Models
{
    using System;
    using Hl7.Fhir.Model;

    public class EauAuStorno : ProfilBase
    {
        public EauAuStorno()
        {
            Id = Guid.NewGuid();
            Version = new Version(1, 1, 0);
            Profil = "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_Storno";
        }

        public Guid EauId { get; set; }

        public override Resource ToFhir()
        {
            var list = new List();
            list.Id = Id.ToString();
            list.Meta = new Meta();
            list.Meta.ProfileElement.Add(new FhirUri(ProfilString));
            list.Status = List.ListStatus.Current;
            list.Mode = ListMode.Changes;
            var entry = new List.EntryComponent();
            entry.DeletedElement = new FhirBoolean(true);
            // Uses the same urn:uuid: form that EauBundle writes as its bundle identifier, so
            // EauId must hold the Id of the cancelled bundle.
            var identifier = new Identifier("urn:ietf:rfc:3986", EauId.ToUrnUuid());
            entry.Item = new ResourceReference();
            entry.Item.Identifier = identifier;
            list.Entry.Add(entry);
            return list;
        }
    }
}
