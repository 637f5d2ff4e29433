/*
 * Declares the data objects passed in and out of the Konnektor calls: request containers, result
 * containers and the nested parts they carry, such as documents, signature options, certificate
 * data and error details. Almost every class is exposed to COM with a fixed Guid and no generated
 * class interface, so COM clients reach its members only through the interface it implements. The
 * classes are plain property bags with no validation or defaults beyond the CLR's own. Only three
 * add behaviour: Subskription, KartenRequest and ContainerReadEmp print their fields line by line,
 * and ePADownload writes its content to a file.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Xml;

    /// <summary>
    /// The fixed Guid keeps the COM class id the same across builds, so registered clients keep
    /// binding to it. ClassInterfaceType.None stops the runtime from generating a class interface,
    /// so clients see only ISubskription. Each attributed class below follows the same pattern.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C91AB6EB-6251-4099-8FE2-B997C06B7B1E")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Subskription : ISubskription
    {
        public string EventTo { get; set; }
        public string Topic { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset TerminationTime reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public System.DateTime TerminationTime { get; set; }
        public string SubscriptionID { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// Builds one "Name: value" line per property, each ended by Environment.NewLine. A null
        /// string property concatenates as empty text, so an unset subscription prints empty values
        /// instead of throwing.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            output.AppendLine("EventTo: " +  this.EventTo);
            output.AppendLine("Topic: " + this.Topic);
            // DateTime.ToString() uses the current culture, so the same TerminationTime can print
            // differently on machines with different regional settings.
            output.AppendLine("TerminationTime: " +  this.TerminationTime.ToString());
            output.AppendLine("SubscriptionID: " + this.SubscriptionID);
            output.AppendLine("Filter: " + this.Filter);
            return output.ToString();
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("541FA10F-EAC3-4D13-97E8-AF72A673429E")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class KartenRequest : IKartenRequest
    {
        /// <summary>
        /// Defaults to false when the caller does not set it.
        /// </summary>
        public bool AlreadyInserted { get; set; }
        public KartenInfo Karte { get; set; }

        /// <summary>
        /// Unlike the other ToString overrides, this one dereferences a nested object, so Karte
        /// must be set before calling it.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            // bool.ToString() yields "True" or "False".
            output.AppendLine("AlreadyInserted: " + this.AlreadyInserted.ToString());
            // Calls KartenInfo's own ToString. If Karte is null, this line throws
            // NullReferenceException.
            output.AppendLine("Karte: " + this.Karte.ToString());
            return output.ToString();
        }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("395F3ADA-D345-4606-8182-70C4A3EA0F3B")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerReadEmp : IContainerReadEmp
    {
        public string EGKUsage { get; set; }
        /// <summary>
        /// Defaults to false, so an unset result reads as not valid.
        /// </summary>
        public bool EGKValid { get; set; }
        public string MpData { get; set; }

        /// <summary>
        /// Same line-per-field layout as Subskription.ToString. A null EGKUsage or MpData prints as
        /// an empty value.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder output = new System.Text.StringBuilder();
            output.AppendLine("EGKUsage: " + this.EGKUsage);
            output.AppendLine("EGKValid: " + this.EGKValid.ToString());
            output.AppendLine("MpData: " + this.MpData);
            return output.ToString();
        }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("8BBF0F05-3137-43A3-A424-D723586FA187")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerReadConsent : IContainerReadConsent
    {
        /// <summary>
        /// ContainerReadConsent has no ToString override, so printing it shows only the type name.
        /// </summary>
        public string ConsentData { get; set; }
        public bool EGKValid { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3F713F72-90C7-4EC1-81B4-92BE12591566")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerSignRequest : IContainerSignRequest
    {
        /// <summary>
        /// Holds the signature requests sent together. Nothing here checks for null or for an empty
        /// array.
        /// </summary>
        public SignaturRequest[] arrRequests { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("0CB87D95-A7B9-44AD-A19F-2E883CB235DB")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class SignaturRequest : ISignaturRequest
    {
        public Dokument Dokument { get; set; }
        /// <summary>
        /// Both bools default to false unless the caller sets them.
        /// </summary>
        public bool IncludeRevocationInfo { get; set; }
        public OptInputs OptionalInputs { get; set; }
        public string RequestID { get; set; }
        /// <summary>
        /// Signed and unsigned properties share one type. Which list a property sits in decides
        /// whether it falls under the signature.
        /// </summary>
        public OIProperty[] SignedProperties { get; set; }
        public OIProperty[] UnsignedProperties { get; set; }
        /// <summary>
        /// Both signature-type values are free strings. This class does not check them against any
        /// list.
        /// </summary>
        public string ReturnUpdatedSignaturTyp { get; set; }
        public string SignaturTyp { get; set; }
        public OptInSchema[] Schemas { get; set; }
        /// <summary>
        /// This flag and the three SigPlac strings below form one group of placement settings. They
        /// are stored together but not checked against each other.
        /// </summary>
        public bool SigPlacCreateEnvelopedSignature { get; set; }
        public string SigPlacItem { get; set; }
        public string SigPlacItemElementName { get; set; }
        public string SigPlacWhichDocument { get; set; }
        public OIAttachement[] ViewerInfoStyleSheets { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9233B348-3F75-460C-B5F2-C45DAF6955BD")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OIAttachement : IOIAttachement
    {
        /// <summary>
        /// Carries raw bytes, with RefURI as a plain string next to them.
        /// </summary>
        public byte[] Data { get; set; }
        public string RefURI { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("B1001BC4-F126-4767-9E95-708670A71F13")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OptInSchema : IOptInSchema
    {
        public string ID { get; set; }
        /// <summary>
        /// Typed as object, so over COM it marshals as a VARIANT. Callers must know which concrete
        /// type they store.
        /// </summary>
        public object Item { get; set; }
        public string RefType { get; set; }
        public string RefURI { get; set; }
        public string SchemaRefs { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("5BB6479C-C592-4737-9F98-09855544A7FA")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OIProperty : IOIProperty
    {
        public string Identifier { get; set; }
        /// <summary>
        /// Value is an array of XML elements, so one identifier can carry several elements.
        /// </summary>
        public XmlElement[] Value { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9B24F8CE-E370-4701-B16A-5270F9417F60")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Dokument : IDokument
    {
        public string ID { get; set; }
        /// <summary>
        /// Like OptInSchema.Item, the payload is untyped object. Dokument also adds ShortText next
        /// to the same reference fields.
        /// </summary>
        public object Item { get; set; }
        public string RefType { get; set; }
        public string RefURI { get; set; }
        public string SchemaRefs { get; set; }
        public string ShortText { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("532DA3CB-EE0D-4780-9057-1D774406D6CE")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class OptInputs : IOptInputs
    {
        public string DigestMethodAlgorithm { get; set; }
        /// <summary>
        /// DigestValue is a byte array and DigestMethodAlgorithm a string. Nothing here checks that
        /// the two belong together.
        /// </summary>
        public byte[] DigestValue { get; set; }
        public string SignaturePolicyIdentifier { get; set; }
        public string SignaturePolicyLocation { get; set; }
        /// <summary>
        /// A bool defaults to false, so IncludeEContent alone cannot show whether the caller set
        /// it. The paired Specified flag carries that information.
        /// </summary>
        public bool IncludeEContent { get; set; }
        public bool IncludeEContentSpecified { get; set; }
        /// <summary>
        /// Array of InkludierObjekt entries. It may be null or empty, and this class does not check
        /// either case.
        /// </summary>
        public InkludierObjekt[] IncludeObjects { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("21F06674-9B86-41B9-8988-5E6BC070CA76")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class InkludierObjekt : IInkludierObjekt
    {
        /// <summary>
        /// Two bools with lowercase names, both false until set.
        /// </summary>
        public bool createReference { get; set; }
        public bool hasObjectTagsAndAttributesSet { get; set; }
        public string ObjId { get; set; }
        public string WhichDocument { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("4C55DE07-AA4A-43D2-94F3-CB77677ADC90")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerSignResultat : IContainerSignResultat
    {
        /// <summary>
        /// One SignResultat per entry. This class does not link entries to requests; each result
        /// carries its own RequestID for that.
        /// </summary>
        public SignResultat[] SignResultate { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F4474597-0AC3-4261-99C4-CD49B372FCF8")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class SignResultat : ISignResultat
    { 
        /// <summary>
        /// Reuses the Dokument type for the signed output.
        /// </summary>
        public Dokument DokumentMitSignatur { get; set; }
        public string RequestID { get; set; }
        public string SignaturobjektSchemarefs { get; set; }
        /// <summary>
        /// Untyped like the other Item fields, with SignaturobjektSchemarefs as its string
        /// companion.
        /// </summary>
        public object Signaturobjekt { get; set; }
        public Verifikationsbericht Verifikationsbericht { get; set; }
        /// <summary>
        /// Status is a free string and Fehler a separate object. Nothing here makes one depend on
        /// the other.
        /// </summary>
        public string Status { get; set; }
        public Fehler Fehler { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3EBAA4A8-BAF2-4C4C-A850-85E0C9822A7D")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Verifikationsbericht : IVerifikationsbericht
    {
        /// <summary>
        /// Unset, the time reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime Verifizierungszeit { get; set; }
        public VerifizierIdentitaet VerifizierIdentitaet { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("A8E793F5-9AE5-4E1D-AB45-5D0B7C585C0A")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class VerifizierIdentitaet : IVerifizierIdentitaet
    {
        public XmlElement[] Andere { get; set; }
        /// <summary>
        /// Saml1 and Saml2 share one type. Either, both or neither may be set; nothing here
        /// enforces a choice.
        /// </summary>
        public NamensIdentifiziertyp Saml1 { get; set; }
        public NamensIdentifiziertyp Saml2 { get; set; }
        /// <summary>
        /// Objekte is untyped object[] and Objekttypen a separate string[]. No code here ties their
        /// lengths together.
        /// </summary>
        public object[] Objekte { get; set; }
        public string[] Objekttypen { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C91BCE94-A8B2-4E89-8592-574E252774B4")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class NamensIdentifiziertyp : INamensIdentifiziertyp
    {
        public string Format { get; set; }
        public string NameQualifier { get; set; }
        public string Value { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("0D3F272E-1ED9-47DA-8041-5779A706C826")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerVerifyRequest : IContainerVerifyRequest
    {
        public Dokument Dokument { get; set; }
        /// <summary>
        /// Options live in their own object. Its returnVerifyReport member controls report detail.
        /// </summary>
        public VerifyDocumentOptInputs VerifyOptionalInputs { get; set; }
        /// <summary>
        /// The signature travels as untyped object, with SignatureObjectSchemaRefs as a separate
        /// string.
        /// </summary>
        public object SignatureObject { get; set; }
        public string SignatureObjectSchemaRefs { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("422771F2-EF67-4CFF-B81F-39425F9A3F85")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class VerifyDocumentOptInputs : IVerifyDocumentOptInputs
    {
        public string AdditionalKeyInfoId { get; set; }
        /// <summary>
        /// Property name starts lowercase while its type starts uppercase. Callers must use the
        /// name as it stands.
        /// </summary>
        public ReturnVerifyReport returnVerifyReport { get; set; }
        public OptInSchema[] Schemas { get; set; }
        /// <summary>
        /// Both members are typed object, so COM callers may pass any VARIANT-compatible value.
        /// </summary>
        public object UseVerificationTimeType { get; set; }
        public object VerifyManifests { get; set; }
        public OIAttachement[] ViewerInfoStyleSheets { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("3CD29D83-DA17-4FF7-8F37-B136CD28D7AE")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ReturnVerifyReport : IReturnVerifyReport
    {
        /// <summary>
        /// All four flags default to false. ReportDetailLevel is a free string with no default.
        /// </summary>
        public bool ExpandBinaryValues { get; set; }
        public bool IncludeCertificateValues { get; set; }
        public bool IncludeRevocationValues { get; set; }
        public bool IncludeVerifier { get; set; }
        public string ReportDetailLevel { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("732F9F7C-7C3A-43C4-9BBA-D09BBED5B06A")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerVerifyResultat : IContainerVerifyResultat
    {
        public Dokument DokumentMitSignatur { get; set; }
        public string UpdatedSignatureSchemaRefs { get; set; }
        public object UpdatedSignatureItem { get; set; }
        public string UpdatedSignatureType { get; set; }
        /// <summary>
        /// The property name is spelled HigLevelResult. COM and .NET callers must use that exact
        /// name.
        /// </summary>
        public string HigLevelResult { get; set; }
        /// <summary>
        /// Unset, the timestamp reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime VerificationResultTimestamp { get; set; }
        public string TimestampType { get; set; }
        /// <summary>
        /// A jagged array: each element is its own byte array, so the entries may differ in length.
        /// </summary>
        public byte[][] PruefZertifikat { get; set; }
    }


    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("E3E89599-3B98-4EEB-97BF-B68C1EB1B50E")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerNfdResultat : IContainerNfdResultat
    {
        /// <summary>
        /// All four members hold plain values. The timestamp defaults to DateTime.MinValue.
        /// </summary>
        public string NFDDokument { get; set; }
        public string VRHighLevelResult { get; set; }
        public System.DateTime VRTimestamp { get; set; }
        public string VRTimestampType { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("7F816491-849E-4B54-8E56-C180BF764A2B")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerReadCertificate : IContainerReadCertificate
    {
        public string CardHandle { get; set; }
        /// <summary>
        /// CertList is a string array, CardHandle and CryptType single strings.
        /// </summary>
        public string[] CertList { get; set; }
        public string CryptType { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F810F5F4-DF3B-402A-A0E5-526E215B8BAD")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerReadCertificateResultat : IContainerReadCertificateResultat
    {
        /// <summary>
        /// One X509DataInfo per returned certificate entry. The array may be null if nothing set
        /// it.
        /// </summary>
        public X509DataInfo[] CertDataList { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("D39EF63B-1DDD-4690-B16B-64DDAF4AAFA3")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class X509DataInfo :IX509DataInfo
    {
        public string CertRef { get; set; }
        public object DataObject { get; set; }
        /// <summary>
        /// Certificate bytes are kept as byte[]. Serial number and issuer are separate strings, not
        /// parsed from those bytes here.
        /// </summary>
        public byte [] Zertifikat { get; set; }
        public string ZertifikatSeriennummer { get; set; }
        public string ZertifikatHerausgeber { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("D7ECFC63-BFC3-4392-B51B-22A8C84B20E0")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerVerifyCertificate : IContainerVerifyCertificate
    {
        /// <summary>
        /// Unset, VerificationTime reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime VerificationTime { get; set; }
        public byte[] Zertifikat { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("CA9C0910-8098-4387-A840-74CE01F1D46A")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerVerifyCertificateResultat : IContainerVerifyCertificateResultat
    {
        public string[] RoleList { get; set; }
        /// <summary>
        /// Result and error fields sit side by side. Nothing here clears the error fields when a
        /// result is present.
        /// </summary>
        public string VerificationResult { get; set; }
        public string ErrorID { get; set; }
        public System.DateTime ErrorTimestamp { get; set; }
        public FehlerTrace[] ErrorTraces { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("4A393241-94B4-4A5E-AB0E-7472B3922A80")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerCheckCertificateExpiration : IContainerCheckCertificateExpiration
    {
        public string CardHandle { get; set; }
        public string CryptType { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("18A19287-A105-463C-BF97-5EB3F7131ED3")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ContainerCheckCertificateResultat : IContainerCheckCertificateResultat
    { 
        public string ErrorID { get; set; }
        public System.DateTime ErrorTimestamp { get; set; }
        public FehlerTrace[] ErrorTraces { get; set; }
        /// <summary>
        /// Ablaufliste holds one Zertifikatsablauf per entry. CheckResult and the error fields are
        /// set independently.
        /// </summary>
        public Zertifikatsablauf[] Ablaufliste { get; set; }
        public string CheckResult { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("F4AF1853-B207-4995-8889-11B98F0BFA10")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Zertifikatsablauf : IZertifikatsablauf
    { 
        public string CardHandle { get; set; }
        public string CtID { get; set; }
        public string ICCSN { get; set; }
        public string serialNumber { get; set; }
        public string subject_commonName { get; set; }
        /// <summary>
        /// Typed as DateTime, so an unset entry reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime validity { get; set; }
    }
    /// <summary>
    /// Unlike its neighbours, ePaAutorisierung implements no interface, though it carries the same
    /// COM attributes.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("1C5EF154-50DB-4EA6-9088-B03C22665AF3")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ePaAutorisierung
    {
        public string KVNR { get; set; }
        public string HomeCommunityId { get; set; }
        /// <summary>
        /// Unset, GueltigBis reads as DateTime.MinValue.
        /// </summary>
        public System.DateTime GueltigBis { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("129B2069-A14A-4FD5-A1CD-5193D167CDEB")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AuthParameter : IAuthParameter
    { 
        public string KartenHandle { get; set; }
        public string MimeType { get; set; }
        /// <summary>
        /// Despite its name, the property is typed byte[], so it holds bytes, not Base64 text.
        /// </summary>
        public byte[] Base64Value { get; set; }
        public string Id { get; set; }
        public string RefType { get; set; }
        public string RefUri { get; set; }
        public string SchemaRefs { get; set; }
        public string SignatureType { get; set; }
        public string SignatureSchemes { get; set; }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("D0375495-7D31-4021-98C4-44EDB9154B16")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ExternalAuthenticateResultat : IExternalAuthenticateResultat
    {
        /// <summary>
        /// Signatorobjekt is untyped object, paired with the SchemaRefs string.
        /// </summary>
        public object Signatorobjekt { get; set; }
        public string SchemaRefs { get; set; }
    }

    /// <summary>
    /// ePADownload has no COM attributes or interface. It holds the downloaded content as either
    /// text or bytes.
    /// </summary>
    public class ePADownload
    {
        public string inhalt { get; set; }
        public string documentId { get; set; }
        public string mimeType { get; set; }
        public byte[] inhaltBytes { get; set; }
        /// <summary>
        /// Writes the content to lcOutput in three steps. First, a mimeType of "text/plain" returns
        /// early and writes nothing. Next, non-blank inhalt is written as text. Last, non-null
        /// inhaltBytes is written as bytes. If both are set, WriteAllBytes replaces the text just
        /// written, so the bytes win. If neither is set, no file is created and nothing is logged.
        /// IO exceptions propagate to the caller.
        /// </summary>
        public void SchreibeDatei(string lcOutput)
        {
            // The == comparison is ordinal and case-sensitive: "Text/Plain" does not match and
            // gets written. A null mimeType also does not match.
            if ("text/plain" == this.mimeType)
            {
                System.Console.WriteLine("Dokument {0} mit Mimeype Text wird nicht geschrieben", lcOutput);
                Prilaria.Logger.Logger.Write("Dokument mit Mimetype Text wird nicht geschrieben: " + lcOutput, Prilaria.Logger.LogLevel.Debug);
                return;
            }

            // Null, empty or whitespace-only inhalt is skipped. WriteAllText creates or overwrites
            // the file and writes UTF-8 without a BOM.
            if (!string.IsNullOrWhiteSpace(this.inhalt))
            {
                System.IO.File.WriteAllText(lcOutput, this.inhalt);
                System.Console.WriteLine("Dokument {0} mit Stringinhalt geschrieben", lcOutput);
                Prilaria.Logger.Logger.Write("Dokument mit Stringinhalt geschrieben: " + lcOutput, Prilaria.Logger.LogLevel.Debug);
            }
            // Any non-null array is written, so an empty array still creates or truncates the file
            // to zero bytes.
            if (this.inhaltBytes != null)
            {
                System.IO.File.WriteAllBytes(lcOutput, this.inhaltBytes);
                System.Console.WriteLine("Dokument {0} mit Bytearray geschrieben", lcOutput);
                Prilaria.Logger.Logger.Write("Dokument mit Bytearray geschrieben: " + lcOutput, Prilaria.Logger.LogLevel.Debug);
            }
        }
    }
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("C8D47DCB-78EA-4C36-8078-332FA83F8542")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class Signaturmodus : ISignaturmodus
    { 
        /// <summary>
        /// Every member is a string, including Timer, CountRemaining and TimeRemaining, so any
        /// numbers arrive as text and are not parsed here.
        /// </summary>
        public string MaxComfort { get; set; }
        public string Signaturstatus { get; set; }
        public string Timer { get; set; }
        public string CountRemaining { get; set; }
        public string Modus { get; set; }
        public string TimeRemaining { get; set; }
    }
    /// <summary>
    /// Plain class with no COM attributes, pairing an application name with a ValidTo date that
    /// defaults to DateTime.MinValue.
    /// </summary>
    public class AutorisierteApplikation
    { 
        public string ApplicationName { get; set; }
        public System.DateTime ValidTo { get; set; }
    }
}
