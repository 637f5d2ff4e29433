namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;
	using System.Xml;

	/// <summary>
	/// COM interface of ContainerReadCertificate; only its members are visible to COM clients.
	/// </summary>
	[Guid("F5321A37-6CD7-458B-A30F-55537F67443E")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerReadCertificate
	{
		string CardHandle { get; set; }
		string[] CertList { get; set; }
		string CryptType { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerReadCertificateResultat; only its members are visible to COM clients.
	/// </summary>
	[Guid("FD5F4CA8-D0E5-47B7-BD81-A357452A5A44")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerReadCertificateResultat
	{
		X509DataInfo[] CertDataList { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerReadConsent; only its members are visible to COM clients.
	/// </summary>
	[Guid("3CDB18E0-B392-4C49-A4A2-C93038689CEB")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerReadConsent
	{
		string ConsentData { get; set; }
		bool EGKValid { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerReadEmp; only its members are visible to COM clients.
	/// </summary>
	[Guid("D04C17DD-F5A7-474B-B378-B275ABE60DC9")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerReadEmp
	{
		string EGKUsage { get; set; }
		bool EGKValid { get; set; }
		string MpData { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerSignRequest; only its members are visible to COM clients.
	/// </summary>
	[Guid("F3E17CBA-A746-4890-A846-21C40EDE078E")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerSignRequest
	{
		SignaturRequest[] arrRequests { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerSignResultat; only its members are visible to COM clients.
	/// </summary>
	[Guid("A4C64C9A-F241-452B-BB78-10DE069FF085")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerSignResultat
	{
		SignResultat[] SignResultate { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerVerifyCertificate; only its members are visible to COM clients.
	/// </summary>
	[Guid("A5C18B19-F5DE-476F-83C4-87DD8DAC8A09")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerVerifyCertificate
	{
		System.DateTime VerificationTime { get; set; }
		byte[] Zertifikat { get; set; }
	}

	/// <summary>
	/// COM interface of ContainerVerifyRequest; only its members are visible to COM clients.
	/// </summary>
	[Guid("10D6BD77-A3A3-4398-9615-11A34E4DD2F9")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerVerifyRequest
	{
		Dokument Dokument { get; set; }
		VerifyDocumentOptInputs VerifyOptionalInputs { get; set; }
		object SignatureObject { get; set; }
		string SignatureObjectSchemaRefs { get; set; }
	}

	/// <summary>
	/// COM interface of ExternalAuthenticateResultat; only its members are visible to COM clients.
	/// </summary>
	[Guid("942AEDBC-33C4-43B4-AC3F-DD2763945ECE")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IExternalAuthenticateResultat
	{
		object Signatorobjekt { get; set; }
		string SchemaRefs { get; set; }
	}

	/// <summary>
	/// COM interface of InkludierObjekt; only its members are visible to COM clients.
	/// </summary>
	[Guid("28730555-2C76-4CBF-89DF-377880FD7F20")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IInkludierObjekt
	{
		bool createReference { get; set; }
		bool hasObjectTagsAndAttributesSet { get; set; }
		string ObjId { get; set; }
		string WhichDocument { get; set; }
	}

	/// <summary>
	/// COM interface of KartenRequest; only its members are visible to COM clients.
	/// </summary>
	[Guid("BC7B8A6F-4B1C-4B38-99DE-25A79357A611")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKartenRequest
	{
		bool AlreadyInserted { get; set; }
		KartenInfo Karte { get; set; }
	}

	/// <summary>
	/// COM interface of NamensIdentifiziertyp; only its members are visible to COM clients.
	/// </summary>
	[Guid("1F284959-B726-46F5-A261-FFDB619B1A28")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface INamensIdentifiziertyp
	{
		string Format { get; set; }
		string NameQualifier { get; set; }
		string Value { get; set; }
	}

	/// <summary>
	/// COM interface of OIAttachement; only its members are visible to COM clients.
	/// </summary>
	[Guid("0E29FEED-76E0-4CBC-84B4-E3C18634DFAC")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IOIAttachement
	{
		byte[] Data { get; set; }
		string RefURI { get; set; }
	}

	/// <summary>
	/// COM interface of OIProperty; only its members are visible to COM clients.
	/// </summary>
	[Guid("C5218217-D690-40E6-A6D8-5DA01948A41C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IOIProperty
	{
		string Identifier { get; set; }
		XmlElement[] Value { get; set; }
	}

	/// <summary>
	/// COM interface of OptInSchema; only its members are visible to COM clients.
	/// </summary>
	[Guid("65806917-2258-4E35-8E02-A7E86681EEBD")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IOptInSchema
	{
		string ID { get; set; }
		object Item { get; set; }
		string RefType { get; set; }
		string RefURI { get; set; }
		string SchemaRefs { get; set; }
	}

	/// <summary>
	/// COM interface of OptInputs; only its members are visible to COM clients.
	/// </summary>
	[Guid("0C2DEEC7-A843-43C5-B37C-5B41CC296384")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IOptInputs
	{
		string DigestMethodAlgorithm { get; set; }
		byte[] DigestValue { get; set; }
		string SignaturePolicyIdentifier { get; set; }
		string SignaturePolicyLocation { get; set; }
		bool IncludeEContent { get; set; }
		bool IncludeEContentSpecified { get; set; }
		InkludierObjekt[] IncludeObjects { get; set; }
	}

	/// <summary>
	/// COM interface of ReturnVerifyReport; only its members are visible to COM clients.
	/// </summary>
	[Guid("37BB3BD6-6FD4-4C31-87F4-C6E7048B63BC")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IReturnVerifyReport
	{
		bool ExpandBinaryValues { get; set; }
		bool IncludeCertificateValues { get; set; }
		bool IncludeRevocationValues { get; set; }
		bool IncludeVerifier { get; set; }
		string ReportDetailLevel { get; set; }
	}

	/// <summary>
	/// COM interface of SignResultat; only its members are visible to COM clients.
	/// </summary>
	[Guid("32CF4556-9CB8-4E17-952D-3CBB2B50893A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISignResultat
	{
		Dokument DokumentMitSignatur { get; set; }
		string RequestID { get; set; }
		string SignaturobjektSchemarefs { get; set; }
		object Signaturobjekt { get; set; }
		Verifikationsbericht Verifikationsbericht { get; set; }
		string Status { get; set; }
		Fehler Fehler { get; set; }
	}

	/// <summary>
	/// COM interface of SignaturRequest; only its members are visible to COM clients.
	/// </summary>
	[Guid("801DF41E-027F-4E91-BB41-39A88FA92548")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISignaturRequest
	{
		Dokument Dokument { get; set; }
		bool IncludeRevocationInfo { get; set; }
		OptInputs OptionalInputs { get; set; }
		string RequestID { get; set; }
		OIProperty[] SignedProperties { get; set; }
		OIProperty[] UnsignedProperties { get; set; }
		string ReturnUpdatedSignaturTyp { get; set; }
		string SignaturTyp { get; set; }
		OptInSchema[] Schemas { get; set; }
		bool SigPlacCreateEnvelopedSignature { get; set; }
		string SigPlacItem { get; set; }
		string SigPlacItemElementName { get; set; }
		string SigPlacWhichDocument { get; set; }
		OIAttachement[] ViewerInfoStyleSheets { get; set; }
	}

	/// <summary>
	/// COM interface of Signaturmodus; only its members are visible to COM clients.
	/// </summary>
	[Guid("26C735F9-26AA-45E6-9CD8-BC8BF8D58753")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISignaturmodus
	{
		string MaxComfort { get; set; }
		string Signaturstatus { get; set; }
		string Timer { get; set; }
		string CountRemaining { get; set; }
		string Modus { get; set; }
		string TimeRemaining { get; set; }
	}

	/// <summary>
	/// COM interface of Subskription; only its members are visible to COM clients.
	/// </summary>
	[Guid("508F4AC8-65CA-41B4-9A6F-B611C841548C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISubskription
	{
		string EventTo { get; set; }
		string Topic { get; set; }
		System.DateTime TerminationTime { get; set; }
		string SubscriptionID { get; set; }
		string Filter { get; set; }
	}

	/// <summary>
	/// COM interface of Verifikationsbericht; only its members are visible to COM clients.
	/// </summary>
	[Guid("090461FA-DC13-45F6-89F6-3EEECB70DCF8")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVerifikationsbericht
	{
		System.DateTime Verifizierungszeit { get; set; }
		VerifizierIdentitaet VerifizierIdentitaet { get; set; }
	}

	/// <summary>
	/// COM interface of VerifizierIdentitaet; only its members are visible to COM clients.
	/// </summary>
	[Guid("F8966AD1-674F-47EA-AE84-19CC463582AC")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVerifizierIdentitaet
	{
		XmlElement[] Andere { get; set; }
		NamensIdentifiziertyp Saml1 { get; set; }
		NamensIdentifiziertyp Saml2 { get; set; }
		object[] Objekte { get; set; }
		string[] Objekttypen { get; set; }
	}

	/// <summary>
	/// COM interface of VerifyDocumentOptInputs; only its members are visible to COM clients.
	/// </summary>
	[Guid("778EA4E8-9B27-4115-B2C8-0B7824AAE40E")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVerifyDocumentOptInputs
	{
		string AdditionalKeyInfoId { get; set; }
		ReturnVerifyReport returnVerifyReport { get; set; }
		OptInSchema[] Schemas { get; set; }
		object UseVerificationTimeType { get; set; }
		object VerifyManifests { get; set; }
		OIAttachement[] ViewerInfoStyleSheets { get; set; }
	}

	/// <summary>
	/// COM interface of X509DataInfo; only its members are visible to COM clients.
	/// </summary>
	[Guid("E0408C17-CCC6-4774-8945-B1EBB11DEB17")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IX509DataInfo
	{
		string CertRef { get; set; }
		object DataObject { get; set; }
		string ZertifikatSeriennummer { get; set; }
		string ZertifikatHerausgeber { get; set; }
	}

	/// <summary>
	/// COM interface of Zertifikatsablauf; only its members are visible to COM clients.
	/// </summary>
	[Guid("E15D5C62-A1C6-48D5-8854-B16ACF2EE732")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IZertifikatsablauf
	{
		string CardHandle { get; set; }
		string CtID { get; set; }
		string ICCSN { get; set; }
		string serialNumber { get; set; }
		string subject_commonName { get; set; }
		System.DateTime validity { get; set; }
	}
//MISSING 
}
