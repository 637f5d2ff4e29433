/*
 * Holds string constants for IHE XDS registry work, grouped into four classes with no state and no
 * methods. Ihe carries stored-query identifiers, stored-query names, query parameter names, one
 * format code and response status URNs; IheIdentifier and IheDocumentEntry hold
 * classification-scheme and external-identifier UUIDs for submission sets and document entries;
 * IheXds holds code-system OIDs. All members are public const strings, so their values are
 * compiled into each calling assembly and a change takes effect there only after that assembly is
 * rebuilt.
 */
using System;
using System.Collections.Generic;

namespace Prilaria.TI.Konnektor
{
    //IHE-Query-Identifier https://art-decor.org/decor/services/XPath.xql?prefix=ihe-&search=identifier
    
    /// <summary>
    /// Identifier für den XDS-Query.
    /// </summary>
    public class Ihe
    {
        #region "Query Identifiers (Stored-Queries)"

        /// <summary>
        /// Stored-query identifiers are written as urn:uuid: strings; being plain strings, they
        /// match only by exact, case-sensitive comparison, so a single changed character gives a
        /// different identifier.
        /// </summary>
        public const string QueryFindDocuments = "urn:uuid:14d4debf-8f97-4251-9a74-a90016b0af0d";
        public const string QueryFindDocumentsByTitle = "urn:uuid:ab474085-82b5-402d-8115-3f37cb1e2405";
        /// <summary>
        /// The submission-set queries below sit next to the document queries; each constant stands
        /// alone and none is derived from another.
        /// </summary>
        public const string QueryFindSubmissionSets = "urn:uuid:f26abbcb-ac74-4422-8a30-edb644bbc1a9";
        public const string QueryFindDocumentsByReferenceId = "urn:uuid:12941a89-e02e-4be5-967c-ce4bfc8fe492";
        public const string QueryGetSubmissionSets = "urn:uuid:51224314-5390-4169-9b91-b1980040715a";
        public const string QueryGetSubmissionSetsAndContents = "urn:uuid:e8e3cb2c-e39c-46b9-99e4-c12f57260b83";
        /// <summary>
        /// QueryGetAll has the same suffix as the GetAll name constant further down, but the two
        /// hold different values: one is the identifier, the other the name.
        /// </summary>
        public const string QueryGetAll = "urn:uuid:10b545ea-725c-446d-9b95-8aeb444eddf3";
        public const string QueryGetDocuments = "urn:uuid:5c4f972b-d56b-40ac-a5fc-c8ca9b40b9d4";
        /// <summary>
        /// The two association queries have no matching constant in the name list below, so code
        /// that maps between identifiers and names must handle a missing name.
        /// </summary>
        public const string QueryGetAssociations = "urn:uuid:a7ae438b-4bc2-4642-93e9-be891f7bb155";
        public const string QueryGetDocumentsAndAssociations = "urn:uuid:bab9529a-4a10-40b3-a01f-f68a615d247a";
        public const string QueryGetRelatedDocuments = "urn:uuid:d90e5407-b356-4d91-a89f-873917b4b0e6";
        /// <summary>
        /// The folder queries close the identifier list; together there are fifteen identifiers
        /// here against thirteen names below.
        /// </summary>
        public const string QueryFindFolders = "urn:uuid:958f3006-baad-4929-a4de-ff1114824431";
        public const string QueryGetFolders = "urn:uuid:5737b14c-8a1a-4539-b659-e03a34a5e1e4";
        public const string QueryGetFoldersForDocument = "urn:uuid:10cae35a-c7f9-4cf5-b61e-fc3278ffb578";
        public const string QueryGetFolderAndContents = "urn:uuid:b909a503-523d-4517-8acf-8e5834dfc4c7";

        #endregion "Query Identifiers (Stored-Queries)"

        #region "Query Namen (Stored-Queries)"

        /// <summary>
        /// Each query name equals its constant's own name as a string. Nothing in this class links
        /// a name to its identifier above, so any pairing of the two is kept by the calling code.
        /// </summary>
        public const string FindDocuments = "FindDocuments";
        public const string FindDocumentsByTitle = "FindDocumentsByTitle";
        public const string FindSubmissionSets = "FindSubmissionSets";
        public const string FindDocumentsByReferenceID = "FindDocumentsByReferenceID";
        public const string GetSubmissionSets = "GetSubmissionSets";
        public const string GetSubmissionSetsAndContents = "GetSubmissionSetsAndContents";
        /// <summary>
        /// Same text as the suffix of QueryGetAll, but this is the name, not the identifier;
        /// passing one where the other is expected will not match.
        /// </summary>
        public const string GetAll = "GetAll";
        public const string GetDocuments = "GetDocuments";
        public const string GetRelatedDocuments = "GetRelatedDocuments";
        public const string GetFolders = "GetFolders";
        public const string GetFolderAndContents = "GetFolderAndContents";
        public const string GetFoldersForDocument = "GetFoldersForDocument";
        /// <summary>
        /// FindFolders comes last here although its identifier sits before GetFolders above; the
        /// order of the two lists differs, so they cannot be paired by position.
        /// </summary>
        public const string FindFolders = "FindFolders";

        #endregion "Query Namen (Stored-Queries)"

        #region "Query Metadaten"

        // Document Entry
        public const string XdsDocumentEntryClassCode = "$XDSDocumentEntryClassCode";
        /// <summary>
        /// These document-entry parameter names, like the class code above, keep the leading '$'
        /// inside the value itself, so any lookup or comparison against them must include that
        /// character.
        /// </summary>
        public const string XdsDocumentEntryPatientId = "$XDSDocumentEntryPatientId";
        public const string XdsDocumentEntryStatus = "$XDSDocumentEntryStatus";
        public const string XdsDocumentEntryTypeCode = "$XDSDocumentEntryTypeCode";
        public const string XdsDocumentEntryPracticeSettingCode = "$XDSDocumentEntryPracticeSettingCode";
        /// <summary>
        /// CreationTimeFrom and CreationTimeTo bound one time range as a pair; the service start
        /// and stop times below follow the same From and To pattern, giving three ranges in all.
        /// </summary>
        public const string XdsDocumentEntryCreationTimeFrom = "$XDSDocumentEntryCreationTimeFrom";
        public const string XdsDocumentEntryCreationTimeTo = "$XDSDocumentEntryCreationTimeTo";
        public const string XdsDocumentEntryServiceStartTimeFrom = "$XDSDocumentEntryServiceStartTimeFrom";
        public const string XdsDocumentEntryServiceStartTimeTo = "$XDSDocumentEntryServiceStartTimeTo";
        public const string XdsDocumentEntryServiceStopTimeFrom = "$XDSDocumentEntryServiceStopTimeFrom";
        public const string XdsDocumentEntryServiceStopTimeTo = "$XDSDocumentEntryServiceStopTimeTo";
        /// <summary>
        /// The code-list parameters from here on each name one document-entry attribute; their
        /// values repeat the constant name with the '$' and the XDS prefix in upper case.
        /// </summary>
        public const string XdsDocumentEntryHealthcareFacilityTypeCode = "$XDSDocumentEntryHealthcareFacilityTypeCode";
        public const string XdsDocumentEntryEventCodeList = "$XDSDocumentEntryEventCodeList";
        public const string XdsDocumentEntryConfidentialityCode = "$XDSDocumentEntryConfidentialityCode";
        public const string XdsDocumentEntryAuthorPerson = "$XDSDocumentEntryAuthorPerson";
        public const string XdsDocumentEntryFormatCode = "$XDSDocumentEntryFormatCode";
        public const string XdsDocumentEntryType = "$XDSDocumentEntryType";
        /// <summary>
        /// The title parameter sits among the code parameters; its value follows the same
        /// '$XDSDocumentEntry' prefix as the rest of this group.
        /// </summary>
        public const string XdsDocumentEntryTitle = "$XDSDocumentEntryTitle";
        public const string XdsDocumentEntryAuthorInstitution = "$XDSDocumentEntryAuthorInstitution";

        // SubmissionSet
        public const string XdsSubmissionSetPatientId = "$XDSSubmissionSetPatientId";
        /// <summary>
        /// Submission-set parameters use the same '$'-prefixed naming as the document-entry ones;
        /// SubmissionTimeFrom and SubmissionTimeTo bound one range as a pair.
        /// </summary>
        public const string XdsSubmissionSetSubmissionTimeFrom = "$XDSSubmissionSetSubmissionTimeFrom";
        public const string XdsSubmissionSetSubmissionTimeTo = "$XDSSubmissionSetSubmissionTimeTo";
        public const string XdsSubmissionSetAuthorPerson = "$XDSSubmissionSetAuthorPerson";
        public const string XdsSubmissionSetSourceId = "$XDSSubmissionSetSourceId";
        public const string XdsSubmissionSetTypeCode = "$XDSSubmissionSetContentType";

        // Folder
        public const string XdsFolderPatientId = "$XDSFolderPatientId";
        /// <summary>
        /// Folder parameters follow the same pattern; LastUpdateTimeFrom and LastUpdateTimeTo bound
        /// one range as a pair.
        /// </summary>
        public const string XdsFolderLastUpdateTimeFrom = "$XDSFolderLastUpdateTimeFrom";
        public const string XdsFolderLastUpdateTimeTo = "$XDSFolderLastUpdateTimeTo";
        /// <summary>
        /// Code list and status complete the folder parameters; like the rest, they keep the '$'
        /// prefix in the value.
        /// </summary>
        public const string XdsFolderCodeList = "$XDSFolderCodeList";
        public const string XdsFolderStatus = "$XDSFolderStatus";

        // restliche
        public const string XdsDocumentEntryUuid = "$XDSDocumentEntryEntryUUID";
        /// <summary>
        /// The remaining parameter names are not grouped by object kind; they cover entry UUIDs,
        /// unique ids and statuses for submission sets, documents and folders.
        /// </summary>
        public const string XdsSubmissionSetStatus = "$XDSSubmissionSetStatus";
        public const string XdsSubmissionSetEntryUuid = "$XDSSubmissionSetEntryUUID";
        public const string XdsSubmissionSetUniqueId = "$XDSSubmissionSetUniqueId";
        /// <summary>
        /// Unlike its neighbours, this value has no XDS prefix and starts with a lower-case letter
        /// after the '$', so it must be compared with that exact casing.
        /// </summary>
        public const string XdsPatientId = "$patientId";
        public const string XdsDocumentEntryUniqueId = "$XDSDocumentEntryUniqueId";
        public const string XdsFolderEntryUniqueId = "$XDSFolderEntryUniqueId";
        public const string XdsFolderEntryUuid = "$XDSFolderEntryUUID";
        /// <summary>
        /// Also lower case after the '$' and with no object kind in its name, unlike the
        /// entry-specific UUID parameters above it.
        /// </summary>
        public const string XdsUuid = "$uuid";
        public const string XdsReferenceIdList = " urn:ihe:iti:xds:2013:referenceIdList";

        #endregion "Query Metadaten"

        #region Format Codes

        /// <summary>
        /// The only format-code constant here; it is a whole URN string, so a format code that
        /// differs in any part, including its trailing version part, does not match it.
        /// </summary>
        public const string FormatCodeEArztbrief = "urn:gematik:ig:Arztbrief:r3.1";
        
        #endregion

        #region "ResponseStatus"

        /// <summary>
        /// Query status of success
        /// </summary>
        public const string ResponseStatusSuccess = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Success";
        /// <summary>
        /// Query status of partial success. Some requested registry objects were not retrieved
        /// </summary>
        public const string ResponseStatusPartialSuccess = "urn:ihe:iti:2007:ResponseStatusType:PartialSuccess";
        /// <summary>
        /// Query status of failure
        /// </summary>
        public const string ResponseStatusFailure = "urn:oasis:names:tc:ebxml-regrep:ResponseStatusType:Failure";

        #endregion "ResponseStatus"
    }

    /// <summary>
    /// List of Well-known Identifier UUIDs, IDs and URNs for elements in submitted objects
    /// </summary>
    public class IheIdentifier
    {
        /// <summary>
        /// IHE_XDSSubmissionSet.codeList unique identifier for ClassificationNode
        /// </summary>
        public const string SubmissionSetClassificationNode = "urn:uuid:a54d6aa5-d40d-43f9-88c5-b4633d873bdd";

        // IHE Classifications (classificationScheme)

        /// <summary>
        /// Registry Object author attribute
        /// </summary>
        public const string AuthorExternalClassificationScheme = "urn:uuid:a7058bb9-b4e4-4307-ba5b-e3f0ab85e12d";
     
        /// <summary>
        /// Registry Object contentTypeCode attribute
        /// </summary>
        public const string ContentTypeCodeExternalClassificationScheme = "urn:uuid:aa543740-bdda-424e-8c96-df4873be8500";
     
        /// <summary>
        /// SubmissionSet patientId attribute
        /// </summary>
        public const string PatientIdExternalIdentifier = "urn:uuid:6b5aea1a-874d-4603-a4bc-96a0a7b38446";
     
        /// <summary>
        /// SubmissionSet sourceId attribute
        /// </summary>
        public const string SourceIdExternalIdentifier = "urn:uuid:554ac39e-e3fe-47fe-b233-965d2a147832";
     
        /// <summary>
        /// SubmissionSet uniqueId attribute
        /// </summary>
        public const string UniqueIdExternalIdentifier = "urn:uuid:96fdda7c-d067-4183-912e-bf5ee74998a8";
    }

    /// <summary>
    /// Holds UUID constants for document entries: two entry-type identifiers and the
    /// classification-scheme and external-identifier UUIDs of document-entry attributes.
    /// AuthorExternalClassificationScheme, PatientIdExternalIdentifier and
    /// UniqueIdExternalIdentifier share their names with constants in IheIdentifier but hold
    /// different values, so the class name must always be given to pick the right one.
    /// </summary>
    public class IheDocumentEntry
    {
        /// <summary>
        /// The DocumentEntry object must be submitted with availabilityStatus=”Approved” and be changed to “Deprecated” when it is replaced by another document or abandoned.
        /// </summary>
        public const string Stable = "urn:uuid:7edca82f-054d-47f2-a032-9b2a5b5186c1";

        /// <summary>
        /// The DocumentEntry object must be submitted with availabilityStatus=”Approved” and will remain so
        /// </summary>
        public const string OnDemand = "urn:uuid:34268e47-fdf5-41a6-ba33-82133c465248";

        #region Document Entry Attribute UUIDs

        /// <summary>
        /// List of authorPerson values
        /// </summary>
        public const string AuthorExternalClassificationScheme = "urn:uuid:93606bcf-9494-43ec-9b4e-a7748d1a838d";
     
        /// <summary>
        /// Document entry ClassCode attribute
        /// </summary>
        public const string ClassCodeExternalClassificationScheme = "urn:uuid:41a5887f-8865-4c09-adf7-e362475b143a";
     
        /// <summary>
        /// Document entry ConfidentialityCode attribute
        /// </summary>
        public const string ConfidentialityCodeExternalClassificationScheme = "urn:uuid:f4f85eac-e6cb-4883-b524-f2705394840f";
     
        /// <summary>
        /// Document entry EventCodeList attribute
        /// </summary>
        public const string EventCodeListExternalClassificationScheme = "urn:uuid:2c6b8cb7-8b2a-4051-b291-b1ae6a575ef4";
     
        /// <summary>
        /// Document entry FormatCode attribute
        /// </summary>
        public const string FormatCodeListExternalClassificationScheme = "urn:uuid:a09d5840-386c-46f2-b5ad-9c3699a4309d";
     
        /// <summary>
        /// Document entry healthcareFacilityTypeCode attribute
        /// </summary>
        public const string HealthcareFacilityTypeCodeExternalClassificationScheme = "urn:uuid:f33fb8ac-18af-42cc-ae0e-ed0b0bdb91e1";
     
        /// <summary>
        /// Document entry patientId attribute
        /// </summary>
        public const string PatientIdExternalIdentifier = "urn:uuid:58a6f841-87b3-4a3e-92fd-a8ffeff98427";
     
        /// <summary>
        /// Document entry practiceSettingCode attribute
        /// </summary>
        public const string PracticeSettingCodeExternalClassificationScheme = "urn:uuid:cccf5598-8b07-4b77-a05e-ae952c785ead";
     
        /// <summary>
        /// Document entry TypeCode attribute
        /// </summary>
        public const string TypeCodeExternalClassificationScheme = "urn:uuid:f0306f51-975f-434e-a61c-c59651d33983";
     
        /// <summary>
        /// Document entry uniqueId attribute
        /// </summary>
        public const string UniqueIdExternalIdentifier = "urn:uuid:2e82c1f6-a085-4c72-9da3-8640a32e42ab";

        #endregion Document Entry Attribute UUIDs
    }

    /// <summary>
    /// Holds code-system OIDs as bare dotted-number strings without a urn:oid: prefix. Several
    /// summaries overlap in wording, such as AuthorRole and AuthorSpeciality or
    /// HealthcareFacilityTypeCode and PracticeSettingCode, so the constant is picked by its name
    /// and not by its summary.
    /// </summary>
    public class IheXds
    {
        /// <summary>
        /// Author speciality / Primary care provider / Participant function
        /// </summary>
        public const string AuthorRole = "1.3.6.1.4.1.19376.3.276.1.5.13";

        /// <summary>
        /// Author Speciality
        /// </summary>
        public const string AuthorSpeciality = "1.2.276.0.76.5.514";
     
        /// <summary>
        /// Class Code / Class
        /// </summary>
        public const string ClassCode = "1.3.6.1.4.1.19376.3.276.1.5.8";
     
        /// <summary>
        /// Document Code / Type
        /// </summary>
        public const string CodeList = "1.3.6.1.4.1.19376.3.276.1.5.7";
     
        /// <summary>
        /// ConfidentialityCode / (confidentiality)
        /// </summary>
        public const string ConfidentialityCode = "2.16.840.1.113883.5.25";
     
        /// <summary>
        /// mime type / ContentType / TypeCode
        /// </summary>
        public const string ContentTypeCode = "1.3.6.1.4.1.19376.3.276.1.5.12";
     
        /// <summary>
        /// Clinical Domain
        /// </summary>
        public const string EventCodeList = "1.3.6.1.4.1.19376.3.276.1.5.15";
     
        /// <summary>
        /// Document Format Code / format (de-facto constraint)
        /// </summary>
        public const string FormatCodeDe = "1.3.6.1.4.1.19376.3.276.1.5.6";

        /// <summary>
        /// HealthcareFacilityType Code / Practicesetting
        /// </summary>
        public const string HealthcareFacilityTypeCode = "1.3.6.1.4.1.19376.3.276.1.5.2";
     
        /// <summary>
        /// Practice Setting Code / Class
        /// </summary>
        public const string PracticeSettingCode = "1.3.6.1.4.1.19376.3.276.1.5.4";
     
        /// <summary>
        /// TypeCode
        /// </summary>
        public const string TypeCode = "1.3.6.1.4.1.19376.3.276.1.5.9";
    }
}
