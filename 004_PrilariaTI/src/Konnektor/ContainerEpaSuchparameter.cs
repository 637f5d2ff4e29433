/*
 * Builds the XML request for a registry document search from the filter properties set on this
 * container. A caller fills the properties, sets QueryName and calls ToXmlElement. ToXmlElement
 * writes defaults back into ReturnType and DocumentEntryStatus, builds an AdhocQueryRequest
 * envelope with a ResponseOption, and then dispatches on QueryName to one of fifteen Prepare
 * methods. Each Prepare method reads only the properties its query needs. It adds a fixed id
 * attribute and one slot per parameter through FillSlotValue, which comes from the base class.
 * Because the defaults are stored on the object, a call to ToXmlElement changes the container it
 * is called on.
 */
using System;
using System.Collections.Generic;
using Prilaria.TI.Ihe;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.InteropServices;
using Prilaria.Logger;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Exposes the class to COM with a fixed Guid and no generated class interface, so COM clients
    /// reach it only through the interfaces it implements, such as IContainerEpaSuchparameter.
    /// Changing the Guid changes the identity that COM clients bind to.
    /// </summary>
    [ComVisible(true)]
    [Guid("F21BE45B-10B1-4B49-8CE4-E179589387D3")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ContainerEpaSuchparameter : EpaContainer, IContainerEpaSuchparameter
    {
        /// <summary>
		/// z. B. 'LeafClass' (Standard) oder 'ObjectRef'
		/// </summary>
        public string ReturnType { get; set; }
        /// <summary>
		/// (Liste) z.B. ('Approved','Deprecated')
		/// </summary>
        public List<IheDocumentEntryStatus> DocumentEntryStatus { get; set; }
        /// <summary>
		/// Wird nicht berücksichtigt
		/// </summary>
        public string comment { get; set; }
        /// <summary>
		/// Name der Suchanfrage, z. B. 'FindDocuments'
		/// </summary>
        public string QueryName { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Allgemeine_Information','BefundbezogeneUntersuchungsergebnisse')
		/// </summary>
        public List<IHEXDSclassCode> Dokumentenklassen { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Befund vom 11.06.2020','Allgemeine Information')
		/// </summary>
        public List<string> Dokumententitel { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Institution A','Institution B')
		/// </summary>
        public List<string> AuthorInstitution { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Herr A','Herr B')
		/// </summary>
        public List<string> AuthorPerson { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? CreationTimeFrom { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? CreationTimeTo { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? FolderLastUpdateTimeFrom { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? FolderLastUpdateTimeTo { get; set; }
        /// <summary>
		/// (Liste) z. B. ('FrequentContent','SupplementaryContent')
		/// </summary>
        public List<IheFolderCodeList> FolderCodeList { get; set; }
        /// <summary>
		/// Approved | Deprecated
		/// </summary>
        public string FolderStatus { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? ServiceStartTimeFrom { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? ServiceStartTimeTo { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? ServiceStopTimeFrom { get; set; }
        /// <summary>
		/// (Range) z. B.  '2020-06-14T10:20:12'
		/// </summary>
        public DateTime? ServiceStopTimeTo { get; set; }
        /// <summary>
		/// (Single) z. B. Herr A
		/// </summary>
        public string SubmissionSetAuthorPerson { get; set; }
        /// <summary>
		/// (Liste) z. B. ('263647007','300629001')
		/// </summary>
        public List<string> SubmissionSetSourceId { get; set; }
        /// <summary>
		/// (Range) '2020-06-11T10: 20: 18'
		/// </summary>
        public DateTime? SubmissionTimeFrom { get; set; }
        /// <summary>
		/// (Range) '2020-06-14T10: 20: 19'
		/// </summary>
        public DateTime? SubmissionTimeTo { get; set; }
        /// <summary>
		/// (Liste) z. B. ('FrequentContent','SupplementaryContent')
		/// </summary>
        public List<IHEXDStypeCode> SubmissionSetTypeCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Approved','Deprecated')
		/// </summary>
        public List<IheDocumentEntryStatus> SubmissionSetStatus { get; set; }
        /// <summary>
		/// (Single) z. B. '1.2.196.1.1002.1.2.4814.3072301926.20200610091845.10'
		/// </summary>
        public string UniqueId { get; set; }
        /// <summary>
		/// (Liste) z. B. ('urn:ihe:pharm:medication-prescription:2015','urn:hl7-de:sdtm:Laborbefund:1.1')
		/// </summary>
        public List<IHEXDSformatCodeDE> FormatCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('InternalUseOnly','VeryRestricted')
		/// </summary>
        public List<IHEXDSconfidentialityCode> ConfidentialityCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Ambulant','Facharzt Augenheilkunde')
		/// </summary>
        public List<IHEXDSpracticeSettingCode> PracticeSettingCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Arztbrief','Karteikarte')
		/// </summary>
        public List<IHEXDStypeCode> TypeCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('Ambulant','PraxisKlinik')
		/// </summary>
        public List<IHEXDShealthcareFacilityTypeCode> HealthcareFacilityTypeCode { get; set; }
        /// <summary>
		/// (Liste) z. B. ('FalldokumentationskontextOP','Krebsnachsorge')
		/// </summary>
        public List<IHEXDSeventCodeList> EventCodeList { get; set; }
        /// <summary>
        /// Entry types sent in the $XDSDocumentEntryType slot by six queries:
        /// GetSubmissionSetsAndContents, GetFolderAndContents, GetRelatedDocuments, GetAll,
        /// FindDocumentsByReferenceID and FindDocuments.
        /// </summary>
        public List<IheDocumentEntryType> Type { get; set; }
        /// <summary>
        /// Read only by PrepareGetRelatedDocuments, which sends it as the $AssociationTypes slot;
        /// every other query ignores it.
        /// </summary>
        public List<string> AssociationTypes { get; set; }

        /// <summary>
        /// Gibt ein XElement mit gefüllten Suchparameter aus dem Container zurück.
        /// </summary>
        public override XElement ToXmlElement(KonnektorKontext meinKontext)
        {
            // Writes the default back into the property, so after a call the object keeps
            // "LeafClass" even if the caller left it empty. A whitespace-only value counts as
            // empty and is replaced too.
            if (string.IsNullOrWhiteSpace(ReturnType))
                ReturnType = "LeafClass";

            // The root carries fixed values: federated false, startIndex 0 and maxResults -1. Its
            // only child so far is a ResponseOption whose returnType comes from ReturnType and
            // which always asks for composed objects.
            XElement AdhocQueryRequest = new XElement(Namespaces.ns8 + "AdhocQueryRequest",
                new XAttribute(XNamespace.Xmlns + "ihexds", Namespaces.ihexds),
                new XAttribute("federated", false),
                new XAttribute("startIndex", 0),
                new XAttribute("maxResults", -1),
                new XElement(Namespaces.ns8 + "ResponseOption",
                    new XAttribute("returnType", ReturnType),
                    new XAttribute("returnComposedObjects", true)
                )
            );

            // Must run before the switch, because FindDocumentsByTitle, GetAll,
            // FindDocumentsByReferenceID and FindDocuments all read DocumentEntryStatus. A null or
            // empty list becomes a one-element list holding Approved, and the replacement stays on
            // the object: an empty list passed in reads as [Approved] afterwards.
            if (DocumentEntryStatus == null || 1 > DocumentEntryStatus.Count)
                DocumentEntryStatus = new List<IheDocumentEntryStatus>() { IheDocumentEntryStatus.Approved };

            XElement AdhocQuery = new XElement(Namespaces.ns6 + "AdhocQuery");
            // XContainer.Add ignores null content, so a null HomeCommunityId adds no home
            // attribute at all. An empty string still produces an empty home attribute.
            AdhocQuery.Add(HomeCommunityId == null ? null : new XAttribute("home", HomeCommunityId));

            // Chooses the query by an exact, case-sensitive match on QueryName, and two cases
            // match raw urn:uuid strings instead of names. A null or unknown QueryName hits no
            // case, so the returned AdhocQuery has no id attribute and no slots, only the optional
            // home attribute.
            switch (QueryName)
            {
                case "FindSubmissionSets":
                    PrepareFindSubmissionSets(AdhocQuery);
                    break;
                case "GetSubmissionSets":
                    PrepareGetSubmissionSets(AdhocQuery);
                    break;
                case "GetSubmissionSetsAndContents":
                    PrepareGetSubmissionSetsAndContents(AdhocQuery);
                    break;
                case "GetAll":
                    PrepareGetAll(AdhocQuery);
                    break;
                case "urn:uuid:a7ae438b-4bc2-4642-93e9-be891f7bb155":
                    PrepareGetAssociations(AdhocQuery);
                    break;
                case "urn:uuid:bab9529a-4a10-40b3-a01f-f68a615d247a":
                    PrepareGetDocumentsAndAssociations(AdhocQuery);
                    break;
                case "GetDocuments":
                    PrepareGetDocuments(AdhocQuery);
                    break;
                case "GetRelatedDocuments":
                    PrepareGetRelatedDocuments(AdhocQuery);
                    break;
                case "GetFolders":
                    PrepareGetFolders(AdhocQuery);
                    break;
                case "GetFoldersForDocument":
                    PrepareGetFoldersForDocument(AdhocQuery);
                    break;
                case "GetFolderAndContents":
                    PrepareGetFolderAndContents(AdhocQuery);
                    break;
                case "FindFolders":
                    PrepareFindFolders(AdhocQuery);
                    break;
                case "FindDocumentsByTitle":
                    PrepareFindDocumentsByTitle(AdhocQuery);
                    break;
                case "FindDocumentsByReferenceID":
                    PrepareFindDocumentsByReferenceId(AdhocQuery);
                    break;
                case "FindDocuments":
                    PrepareFindDocuments(AdhocQuery);
                    break;
            }

            // Appended after every slot has been added, which puts the AdhocQuery after
            // ResponseOption in the request.
            AdhocQueryRequest.Add(AdhocQuery);

            return AdhocQueryRequest;
        }

        /// <summary>
        /// Every Prepare method follows one pattern: it adds the fixed id attribute for its query,
        /// then one slot per parameter. C# picks the FillSlotValue overload by argument type: a
        /// string, a typed list, a nullable DateTime, or a string list plus a second string. The
        /// XComment added here becomes a child node ahead of the slots and does not affect the
        /// attributes.
        /// </summary>
        private void PrepareFindDocumentsByTitle(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XComment("QueryFindDocumentsByTitle"));
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:ab474085-82b5-402d-8115-3f37cb1e2405"));

            // The patient id is wrapped in single quotes before it reaches FillSlotValue. All six
            // queries that send a patient id do this, each under its own slot name.
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$XDSDocumentEntryPatientId"));
            AdhocQuery.Add(FillSlotValue(DocumentEntryStatus, "$XDSDocumentEntryStatus"));

            // The title and author-institution lists use the three-argument overload. The title
            // passes an empty second string, while the institution passes "ID_nicht_bekannt".
            AdhocQuery.Add(FillSlotValue(Dokumententitel, "", "$XDSDocumentEntryTitle"));
            AdhocQuery.Add(FillSlotValue(AuthorInstitution, "ID_nicht_bekannt", "$XDSDocumentEntryAuthorInstitution"));
        }
        private void PrepareGetSubmissionSets(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:51224314-5390-4169-9b91-b1980040715a"));

            // PrepareGetAssociations passes EntryUuid bare into the same $uuid slot, but this
            // method builds a parenthesised, quoted value with the urn:uuid: prefix. For example,
            // EntryUuid abc gives ('urn:uuid:abc'). A null EntryUuid gives ('urn:uuid:'), because
            // string concatenation treats null as empty.
            AdhocQuery.Add(FillSlotValue("('urn:uuid:" + EntryUuid + "')", "$uuid"));
        }
        private void PrepareGetSubmissionSetsAndContents(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:e8e3cb2c-e39c-46b9-99e4-c12f57260b83"));

            // The submission set is identified by EntryUuid and UniqueId, each sent as a single
            // string. The three slots after them carry document entry filters by format,
            // confidentiality and type.
            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSSubmissionSetEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSSubmissionSetUniqueId"));

            AdhocQuery.Add(FillSlotValue(FormatCode, "$XDSDocumentEntryFormatCode"));
            AdhocQuery.Add(FillSlotValue(ConfidentialityCode, "$XDSDocumentEntryConfidentialityCode"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }
        private void PrepareGetDocumentsAndAssociations(XElement AdhocQuery)
        {
            // The id set here is the same urn:uuid string that selected this method in the switch.
            // The same holds for PrepareGetAssociations, so in both cases the QueryName value
            // becomes the query id.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:bab9529a-4a10-40b3-a01f-f68a615d247a"));

            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSDocumentEntryEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSDocumentEntryUniqueId"));
        }
        private void PrepareGetAssociations(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:a7ae438b-4bc2-4642-93e9-be891f7bb155"));

            AdhocQuery.Add(FillSlotValue(EntryUuid, "$uuid"));
        }
        private void PrepareGetFolders(XElement AdhocQuery)
        {
            // Folder lookups send EntryUuid and UniqueId under the folder slot names.
            // PrepareGetFolderAndContents reuses this pair and adds three document filters.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:5737b14c-8a1a-4539-b659-e03a34a5e1e4"));
            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSFolderEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSFolderEntryUniqueId"));
        }
        private void PrepareGetFoldersForDocument(XElement AdhocQuery)
        {
            // Sends the same document slot pair as PrepareGetDocuments and
            // PrepareGetDocumentsAndAssociations; only the id attribute tells these queries apart.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:10cae35a-c7f9-4cf5-b61e-fc3278ffb578"));

            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSDocumentEntryEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSDocumentEntryUniqueId"));
        }
        private void PrepareGetFolderAndContents(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:b909a503-523d-4517-8acf-8e5834dfc4c7"));
            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSFolderEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSFolderEntryUniqueId"));
            AdhocQuery.Add(FillSlotValue(FormatCode, "$XDSDocumentEntryFormatCode"));
            AdhocQuery.Add(FillSlotValue(ConfidentialityCode, "$XDSDocumentEntryConfidentialityCode"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }
        private void PrepareGetDocuments(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:5c4f972b-d56b-40ac-a5fc-c8ca9b40b9d4"));

            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSDocumentEntryEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSDocumentEntryUniqueId"));
        }
        private void PrepareGetRelatedDocuments(XElement AdhocQuery)
        {
            // Besides the EntryUuid and UniqueId document slots, this is the only query that sends
            // AssociationTypes.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:d90e5407-b356-4d91-a89f-873917b4b0e6"));

            AdhocQuery.Add(FillSlotValue(EntryUuid, "$XDSDocumentEntryEntryUUID"));
            AdhocQuery.Add(FillSlotValue(UniqueId, "$XDSDocumentEntryUniqueId"));
            AdhocQuery.Add(FillSlotValue(AssociationTypes, "$AssociationTypes"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }
        private void PrepareGetAll(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:10b545ea-725c-446d-9b95-8aeb444eddf3"));

            // GetAll sends the quoted patient id under the slot name $patientId, while the other
            // five patient queries use an entity-specific slot name.
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$patientId"));

            AdhocQuery.Add(FillSlotValue(DocumentEntryStatus, "$XDSDocumentEntryStatus"));
            AdhocQuery.Add(FillSlotValue(SubmissionSetStatus, "$XDSSubmissionSetStatus"));
            // FolderStatus is a single string, so it goes through the string overload, while the
            // other two status filters are lists. DocumentEntryStatus is never empty here because
            // ToXmlElement set its default, but SubmissionSetStatus has no default.
            AdhocQuery.Add(FillSlotValue(FolderStatus, "$XDSFolderStatus"));

            AdhocQuery.Add(FillSlotValue(FormatCode, "$XDSDocumentEntryFormatCode"));
            AdhocQuery.Add(FillSlotValue(ConfidentialityCode, "$XDSDocumentEntryConfidentialityCode"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }
        private void PrepareFindFolders(XElement AdhocQuery)
        {
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:958f3006-baad-4929-a4de-ff1114824431"));
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$XDSFolderPatientId"));
            // The folder update range is split into two nullable DateTime slots, so From and To
            // are passed separately.
            AdhocQuery.Add(FillSlotValue(FolderLastUpdateTimeFrom, "$XDSFolderLastUpdateTimeFrom"));
            AdhocQuery.Add(FillSlotValue(FolderLastUpdateTimeTo, "$XDSFolderLastUpdateTimeTo"));
            AdhocQuery.Add(FillSlotValue(FolderCodeList, "$XDSFolderCodeList"));
            AdhocQuery.Add(FillSlotValue(FolderStatus, "$XDSFolderStatus"));
        }
        private void PrepareFindDocumentsByReferenceId(XElement AdhocQuery)
        {
            // Sends the same slots in the same order as PrepareFindDocuments. Three things differ:
            // the id attribute, the missing leading XComment, and "ID_nicht_bekannt" instead of an
            // empty string as the second argument for AuthorPerson.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:12941a89-e02e-4be5-967c-ce4bfc8fe492"));
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$XDSDocumentEntryPatientId"));
            AdhocQuery.Add(FillSlotValue(Dokumentenklassen, "$XDSDocumentEntryClassCode"));
            AdhocQuery.Add(FillSlotValue(TypeCode, "$XDSDocumentEntryTypeCode"));
            AdhocQuery.Add(FillSlotValue(PracticeSettingCode, "$XDSDocumentEntryPracticeSettingCode"));
            // Each time range (creation, service start, service stop) becomes two slots, one per
            // end, through the nullable DateTime overload.
            AdhocQuery.Add(FillSlotValue(CreationTimeFrom, "$XDSDocumentEntryCreationTimeFrom"));
            AdhocQuery.Add(FillSlotValue(CreationTimeTo, "$XDSDocumentEntryCreationTimeTo"));
            AdhocQuery.Add(FillSlotValue(ServiceStartTimeFrom, "$XDSDocumentEntryServiceStartTimeFrom"));
            AdhocQuery.Add(FillSlotValue(ServiceStartTimeTo, "$XDSDocumentEntryServiceStartTimeTo"));
            AdhocQuery.Add(FillSlotValue(ServiceStopTimeFrom, "$XDSDocumentEntryServiceStopTimeFrom"));
            AdhocQuery.Add(FillSlotValue(ServiceStopTimeTo, "$XDSDocumentEntryServiceStopTimeTo"));
            AdhocQuery.Add(FillSlotValue(HealthcareFacilityTypeCode, "$XDSDocumentEntryHealthcareFacilityTypeCode"));
            AdhocQuery.Add(FillSlotValue(EventCodeList, "$XDSDocumentEntryEventCodeList"));
            AdhocQuery.Add(FillSlotValue(ConfidentialityCode, "$XDSDocumentEntryConfidentialityCode"));
            AdhocQuery.Add(FillSlotValue(AuthorPerson, "ID_nicht_bekannt", "$XDSDocumentEntryAuthorPerson"));
            AdhocQuery.Add(FillSlotValue(FormatCode, "$XDSDocumentEntryFormatCode"));
            // DocumentEntryStatus holds at least Approved at this point, because ToXmlElement
            // filled it before the switch.
            AdhocQuery.Add(FillSlotValue(DocumentEntryStatus, "$XDSDocumentEntryStatus"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }

        private void PrepareFindDocuments(XElement AdhocQuery)
        {
            // Adds a marker comment node as the first child of the query, as
            // PrepareFindDocumentsByTitle does.
            AdhocQuery.Add(new XComment("QueryFindDocuments"));
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:14d4debf-8f97-4251-9a74-a90016b0af0d"));
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$XDSDocumentEntryPatientId"));
            AdhocQuery.Add(FillSlotValue(Dokumentenklassen, "$XDSDocumentEntryClassCode"));
            AdhocQuery.Add(FillSlotValue(TypeCode, "$XDSDocumentEntryTypeCode"));
            AdhocQuery.Add(FillSlotValue(PracticeSettingCode, "$XDSDocumentEntryPracticeSettingCode"));
            AdhocQuery.Add(FillSlotValue(CreationTimeFrom, "$XDSDocumentEntryCreationTimeFrom"));
            AdhocQuery.Add(FillSlotValue(CreationTimeTo, "$XDSDocumentEntryCreationTimeTo"));
            AdhocQuery.Add(FillSlotValue(ServiceStartTimeFrom, "$XDSDocumentEntryServiceStartTimeFrom"));
            AdhocQuery.Add(FillSlotValue(ServiceStartTimeTo, "$XDSDocumentEntryServiceStartTimeTo"));
            AdhocQuery.Add(FillSlotValue(ServiceStopTimeFrom, "$XDSDocumentEntryServiceStopTimeFrom"));
            AdhocQuery.Add(FillSlotValue(ServiceStopTimeTo, "$XDSDocumentEntryServiceStopTimeTo"));
            AdhocQuery.Add(FillSlotValue(HealthcareFacilityTypeCode, "$XDSDocumentEntryHealthcareFacilityTypeCode"));
            AdhocQuery.Add(FillSlotValue(EventCodeList, "$XDSDocumentEntryEventCodeList"));
            AdhocQuery.Add(FillSlotValue(ConfidentialityCode, "$XDSDocumentEntryConfidentialityCode"));
            // AuthorPerson is passed with an empty second string here, while
            // PrepareFindDocumentsByReferenceId passes "ID_nicht_bekannt" for the same slot.
            AdhocQuery.Add(FillSlotValue(AuthorPerson, "", "$XDSDocumentEntryAuthorPerson"));
            AdhocQuery.Add(FillSlotValue(FormatCode, "$XDSDocumentEntryFormatCode"));
            AdhocQuery.Add(FillSlotValue(DocumentEntryStatus, "$XDSDocumentEntryStatus"));
            AdhocQuery.Add(FillSlotValue(Type, "$XDSDocumentEntryType"));
        }

        private void PrepareFindSubmissionSets(XElement AdhocQuery)
        {
            // Submission set searches are keyed by the quoted patient id plus a submission time
            // range.
            AdhocQuery.Add(new XAttribute("id", "urn:uuid:f26abbcb-ac74-4422-8a30-edb644bbc1a9"));
            AdhocQuery.Add(FillSlotValue("'" + getIhePatientId() + "'", "$XDSSubmissionSetPatientId"));
            AdhocQuery.Add(FillSlotValue(SubmissionTimeFrom, "$XDSSubmissionSetSubmissionTimeFrom"));
            AdhocQuery.Add(FillSlotValue(SubmissionTimeTo, "$XDSSubmissionSetSubmissionTimeTo"));
            // SubmissionSetAuthorPerson is a single string, so it uses the string overload, unlike
            // the document author list.
            AdhocQuery.Add(FillSlotValue(SubmissionSetAuthorPerson, "$XDSSubmissionSetAuthorPerson"));
            AdhocQuery.Add(FillSlotValue(SubmissionSetSourceId, "$XDSSubmissionSetSourceId"));
            // The SubmissionSetTypeCode list is sent under the $XDSSubmissionSetContentType slot
            // name.
            AdhocQuery.Add(FillSlotValue(SubmissionSetTypeCode, "$XDSSubmissionSetContentType"));
            // SubmissionSetStatus gets no default in ToXmlElement, unlike DocumentEntryStatus, so
            // it is sent as the caller left it.
            AdhocQuery.Add(FillSlotValue(SubmissionSetStatus, "$XDSSubmissionSetStatus"));
        }
    }
}
