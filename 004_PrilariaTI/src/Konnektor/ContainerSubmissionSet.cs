/*
 * Assembles a ProvideAndRegisterDocumentSetRequest that registers one submission set together with
 * its documents. ToXmlElement builds a SubmitObjectsRequest whose RegistryObjectList holds the
 * SubmissionSet RegistryPackage (time, author, content type, patient id and unique id). For each
 * entry in EpaDokumente, that list then holds the entry's extrinsic object followed by a HasMember
 * association. Afterwards one Document element per entry is appended, pointing at an attachment by
 * content id. Slot and author-classification building comes from the EpaContainer base.
 * Associations and Document elements are tied to documents only by position, so both loops walk
 * EpaDokumente in the same order starting at 1.
 */
namespace Prilaria.TI.Konnektor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Prilaria.Common;
    using Prilaria.TI.Ihe;

    public class ContainerSubmissionSet : EpaContainer
    {
        const string codingScheme = "codingScheme";

        /// <summary>
        /// Optional; when null, the author classification is left out.
        /// </summary>
        public IheAutor Autor { get; set; }
        /// <summary>
        /// Written as the value attribute of the uniqueId ExternalIdentifier, so it must be
        /// non-null when ToXmlElement runs.
        /// </summary>
        public string UniqueId { get; set; }
        /// <summary>
        /// When null, no contentType classification is emitted.
        /// </summary>
        public IHEXDScontentTypeCode ContentTypeCode { get; set; }
        /// <summary>
        /// Null or empty yields a request with only the submission set and no Document elements.
        /// </summary>
        public List<ContainerEpaDokument> EpaDokumente { get; set; }

        public override XElement ToXmlElement(KonnektorKontext kontext)
        {
            // Read once and written by the DateTime? slot overload as a yyyyMMddHHmmss string.
            DateTime dt = DateTime.Now;

            XElement request = new XElement(Namespaces.ihexds + "ProvideAndRegisterDocumentSetRequest");

            XElement submitObjectsRequest = new XElement(Namespaces.ns10 + "SubmitObjectsRequest");
            XElement requestSlotListSubmitObjectsRequest = new XElement(Namespaces.RegRepRs + "RequestSlotList");
            // A null or whitespace HomeCommunityId makes FillSlotValue return null, and
            // XElement.Add ignores null, so the RequestSlotList then stays empty.
            requestSlotListSubmitObjectsRequest.Add(this.FillSlotValue(this.HomeCommunityId, "homeCommunityId"));
            submitObjectsRequest.Add(requestSlotListSubmitObjectsRequest);

            XElement registryObjetcList = new XElement(Namespaces.ns6 + "RegistryObjectList");

            XElement regPackage = new XElement(Namespaces.ns6 + "RegistryPackage");
            regPackage.Add(new XAttribute("objectType", "urn:oasis:names:tc:ebxml-regrep:ObjectType:RegistryObject:RegistryPackage"));
            regPackage.Add(new XAttribute("id", "SubmissionSet"));
            // LINQ to XML ignores added nulls, so the home attribute appears only when
            // HomeCommunityId is non-null.
            regPackage.Add(this.HomeCommunityId == null ? null : new XAttribute("home", this.HomeCommunityId));

            regPackage.Add(new XComment("SubmissionSet.submissionTime"));
            regPackage.Add(this.FillSlotValue(dt, "submissionTime"));

            if (this.Autor != null)
            {
                // The base helper takes a collection, so the single author is wrapped in a list.
                // This scheme is the one for which the base also writes the authorInstitution
                // slot.
                List<IheAutor> autoren = new List<IheAutor>() { this.Autor };
                var element = this.FillAuthorClassification("urn:uuid:a7058bb9-b4e4-4307-ba5b-e3f0ab85e12d", "SubmissionSet", autoren);
                regPackage.Add(new XComment("SubmissionSet.author"));
                regPackage.Add(element);
            }

            regPackage.Add(new XComment("SubmissionSet.contentTypeCode"));
            // The result may be null, in which case Add writes nothing but the preceding XML
            // comment remains.
            var classificationContentType = this.FillClassificationContentType();
            regPackage.Add(classificationContentType);

            regPackage.Add(new XComment("SubmissionSet Classification of RegistryPackage"));
            regPackage.Add(
                new XElement(Namespaces.ns6 + "Classification",
                new XAttribute("classifiedObject", "SubmissionSet"),
                new XAttribute("classificationNode", "urn:uuid:a54d6aa5-d40d-43f9-88c5-b4633d873bdd"),
                new XAttribute("objectType", ObjectTypeRegistryObjectClassification),
                new XAttribute("id", "urn:uuid:" + this.EntryUuid)));

            regPackage.Add(new XComment("SubmissionSet.patientId"));
            // The patient id is KVNR plus the fixed suffix from getIhePatientId.
            XElement extIdentifierPatId = this.FillExternalIdentifierSubmissionSet("urn:uuid:6b5aea1a-874d-4603-a4bc-96a0a7b38446", this.getIhePatientId(), "patientId");

            extIdentifierPatId.Add(FillNameString("XDSSubmissionSet.patientId"));
            regPackage.Add(extIdentifierPatId);

            regPackage.Add(new XComment("SubmissionSet.uniqueId"));
            var externalIentifier = this.FillExternalIdentifierSubmissionSet("urn:uuid:96fdda7c-d067-4183-912e-bf5ee74998a8", this.UniqueId, "uniqueId");
            externalIentifier.Add(FillNameString("XDSSubmissionSet.uniqueId"));
            regPackage.Add(externalIentifier);

            registryObjetcList.Add(new XComment("SubmissionSet"));
            registryObjetcList.Add(regPackage);

            // Document i gets its extrinsic object from FillExtrinsicObject1(i), followed by an
            // association targeting "DocumentEntry-i". With two documents the list reads object 1,
            // association 1, object 2, association 2.
            if (this.EpaDokumente != null && 0 < this.EpaDokumente.Count)
            {
                int i = 1;
                foreach (ContainerEpaDokument doc in this.EpaDokumente)
                {
                    XElement el = doc.FillExtrinsicObject1(i);
                    registryObjetcList.Add(el);
                    registryObjetcList.Add(new XComment("Association verknüpft Dokumente mit SubmissionSet"));
                    registryObjetcList.Add(FillAssociation(i));
                    i++;
                }
            }

            submitObjectsRequest.Add(registryObjetcList);
            // Added before the loop below, so the SubmitObjectsRequest precedes all Document
            // elements inside the request.
            request.Add(submitObjectsRequest);

            if (this.EpaDokumente != null && 0 < this.EpaDokumente.Count)
            {
                System.Console.WriteLine("Befülle Dokumentenblob...");
                int i = 1;
                foreach (ContainerEpaDokument doc in this.EpaDokumente)
                {
                    XElement document = new XElement(Namespaces.ihexds + "Document");
                    document.Add(new XAttribute("id", "DocumentEntry-" + i.ToString()));
                    document.Add(new XElement(Namespaces.xop + "Include", new XAttribute("href", "cid:dokument" + i.ToString() + "@el.local")));
                    request.Add(document);
                    i++;
                }
            }

            return request;
        }

        /// <summary>
        /// Links the SubmissionSet package to "DocumentEntry-i" with a HasMember association whose
        /// id is "association_DocumentEntry-i". It carries a SubmissionSetStatus slot whose value
        /// is "Original".
        /// </summary>
        private XElement FillAssociation(int i)
        {
            System.Console.WriteLine("ContainerEpaDokument.FillAssociation()");

            var association = new XElement(Namespaces.ns6 + "Association",
                new XAttribute("associationType", "urn:oasis:names:tc:ebxml-regrep:AssociationType:HasMember"),
                new XAttribute("sourceObject", "SubmissionSet"),
                new XAttribute("targetObject", "DocumentEntry-" + i.ToString()),
                new XAttribute("id", "association_DocumentEntry-" + i.ToString()),
                this.FillSlotValue("Original", "SubmissionSetStatus"));

            return association;
        }
        /// <summary>
        /// Builds an ExternalIdentifier owned by SubmissionSet. The value must be non-null, and
        /// callers append the Name child themselves.
        /// </summary>
        private XElement FillExternalIdentifierSubmissionSet(string identificationScheme, string value, string id)
        {
            return new XElement(Namespaces.ns6 + "ExternalIdentifier",
                new XAttribute("registryObject", "SubmissionSet"),
                new XAttribute("identificationScheme", identificationScheme),
                new XAttribute("value", value),
                new XAttribute("objectType", "urn:oasis:names:tc:ebxml-regrep:ObjectType:RegistryObject:ExternalIdentifier"),
                new XAttribute("id", id));
        }
        /// <summary>
        /// Returns null when no content type code is set. Otherwise it returns a classification
        /// with id "contentType", nodeRepresentation taken from Code, a codingScheme slot from
        /// CodeSystem and a Name from DisplayName.
        /// </summary>
        private XElement FillClassificationContentType()
        {
            if (this.ContentTypeCode == null) { return null; }

            XElement el = new XElement(Namespaces.ns6 + "Classification");
            el.Add(new XAttribute("classificationScheme", "urn:uuid:aa543740-bdda-424e-8c96-df4873be8500"));
            el.Add(new XAttribute("classifiedObject", "SubmissionSet"));
            el.Add(new XAttribute("nodeRepresentation", this.ContentTypeCode.Code));
            el.Add(new XAttribute("objectType", ObjectTypeRegistryObjectClassification));
            el.Add(new XAttribute("id", "contentType"));
            el.Add(this.FillSlotValue(this.ContentTypeCode.CodeSystem, codingScheme));
            el.Add(FillNameString(this.ContentTypeCode.DisplayName));
            return el;
        }

        /// <summary>
        /// Places the value in the value attribute of Name/LocalizedString; a null value makes
        /// XAttribute throw.
        /// </summary>
        private XElement FillNameString(string value)
        {
            XElement Name = new XElement(Namespaces.ns6 + "Name");
            XElement localizedString = new XElement(Namespaces.ns6 + "LocalizedString");
            localizedString.Add(new XAttribute("value", value));
            Name.Add(localizedString);
            return Name;
        }
    }
}
