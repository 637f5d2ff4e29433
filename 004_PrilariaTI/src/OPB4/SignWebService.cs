namespace Prilaria.TI.OPB4
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignRequest {
        
        public SignRequestOptionalInputs OptionalInputs;
        
        public DocumentType1 Document;
        
        public bool IncludeRevocationInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestID;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignRequestOptionalInputs {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema", DataType="anyURI")]
        public string SignatureType;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public Properties Properties;
        
        public bool IncludeEContent;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeEContentSpecified;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("IncludeObject", Namespace="urn:oasis:names:tc:dss:1.0:core:schema", IsNullable=false)]
        public IncludeObject[] IncludeObjects;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignaturePlacement SignaturePlacement;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public ReturnUpdatedSignature ReturnUpdatedSignature;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Schema", IsNullable=false)]
        public DocumentType3[] Schemas;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:SignaturePolicy:schema#")]
        public SignaturePolicyDetailsType GenerateUnderSignaturePolicy;
        
        public ViewerInfo ViewerInfo;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Properties {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public Property[] SignedProperties;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)]
        public Property[] UnsignedProperties;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Property {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Identifier;
        
        public AnyType Value;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignaturePlacement {

        [System.Xml.Serialization.XmlElementAttribute("XPathAfter", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("XPathFirstChildOf", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        public string Item;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType2 ItemElementName;

        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string WhichDocument;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool CreateEnvelopedSignature;

        public SignaturePlacement() {
            this.CreateEnvelopedSignature = true;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReturnUpdatedSignature {
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Type;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        public SignResponseOptionalOutputs OptionalOutputs;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignatureObject SignatureObject;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestID;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignResponseOptionalOutputs {
        
        public DocumentType1 DocumentWithSignature;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
        public VerificationReportType VerificationReport;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetJobNumber {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetJobNumberResponse {
        
        public string JobNumber;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class StopSignature {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
        
        public string JobNumber;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class StopSignatureResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ActivateComfortSignature {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ActivateComfortSignatureResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        public SignatureModeEnum SignatureMode;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class DeactivateComfortSignatureResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetSignatureMode {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetSignatureModeResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        public ComfortSignatureStatusEnum ComfortSignatureStatus;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ComfortSignatureMax;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration")]
        public string ComfortSignatureTimer;
        
        public SessionInfo SessionInfo;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SessionInfo {
        
        public SignatureModeEnum SignatureMode;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string CountRemaining;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration")]
        public string TimeRemaining;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ExternalAuthenticate {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
        
        public ExternalAuthenticateOptionalInputs OptionalInputs;
        
        public BinaryDocumentType1 BinaryString;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ExternalAuthenticateOptionalInputs {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema", DataType="anyURI")]
        public string SignatureType;
        
        public SignatureSchemes SignatureSchemes;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SignatureSchemesSpecified;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ExternalAuthenticateResponse {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignatureObject SignatureObject;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VerifyDocument1 {

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;

        public TvMode1 TvMode;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TvModeSpecified;

        public VerifyDocumentOptionalInputs1 OptionalInputs;

        public DocumentType2 Document;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignatureObject SignatureObject;

        public bool IncludeRevocationInfo;

        public VerifyDocument1() {
            this.TvMode = TvMode1.UNCONFIRMED;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VerifyDocumentOptionalInputs1 {
        
        public object VerifyManifests;
        
        public UseVerificationTimeType UseVerificationTime;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public AdditionalKeyInfo AdditionalKeyInfo;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
        public ReturnVerificationReport ReturnVerificationReport;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Schema", IsNullable=false)]
        public DocumentType3[] Schemas;
        
        public ViewerInfo2 ViewerInfo;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ViewerInfo2 {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("XslStylesheet", Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", IsNullable=false)]
        public AttachmentType[] XslStyleSheets;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VerifyDocumentResponse1 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        public VerificationResultType1 VerificationResult;
        
        public VerifyDocumentResponseOptionalOutputs1 OptionalOutputs;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class VerifyDocumentResponseOptionalOutputs1 {
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        [System.Xml.Serialization.XmlArrayItemAttribute("ManifestResult", IsNullable=false)]
        public ManifestResult[] VerifyManifestResults;
        
        public DocumentType2 DocumentWithSignature;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public UpdatedSignatureType UpdatedSignature;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
        public VerificationReportType VerificationReport;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignDocument1 {

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle;

        public SignDocumentCrypt1 Crypt;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CryptSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;

        public TvMode1 TvMode;

        public string JobNumber;

        [System.Xml.Serialization.XmlElementAttribute("SignRequest")]
        public SignRequest1[] SignRequest;

        public SignDocument1() {
            this.TvMode = TvMode1.UNCONFIRMED;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignRequest1 {
        
        public SignRequestOptionalInputs2 OptionalInputs;
        
        public DocumentType2 Document;
        
        public bool IncludeRevocationInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestID;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignRequestOptionalInputs2 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema", DataType="anyURI")]
        public string SignatureType;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public Properties Properties;
        
        public bool IncludeEContent;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeEContentSpecified;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("IncludeObject", Namespace="urn:oasis:names:tc:dss:1.0:core:schema", IsNullable=false)]
        public IncludeObject[] IncludeObjects;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignaturePlacement SignaturePlacement;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public ReturnUpdatedSignature ReturnUpdatedSignature;
        
        [System.Xml.Serialization.XmlArrayAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        [System.Xml.Serialization.XmlArrayItemAttribute("Schema", IsNullable=false)]
        public DocumentType3[] Schemas;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:SignaturePolicy:schema#")]
        public SignaturePolicyDetailsType GenerateUnderSignaturePolicy;
        
        public ViewerInfo2 ViewerInfo;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignResponse1 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
        
        public SignResponseOptionalOutputs1 OptionalOutputs;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public SignatureObject SignatureObject;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string RequestID;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SignResponseOptionalOutputs1 {
        
        public DocumentType2 DocumentWithSignature;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
        public VerificationReportType VerificationReport;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetJobNumber1 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetJobNumberResponse1 {
        
        public string JobNumber;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class StopSignature1 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;
        
        public string JobNumber;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class StopSignatureResponse1 {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public Status Status;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReadDPE {

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string EhcHandle;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string HpcHandle;

        public bool EmergencyIndicator;

        public bool UpdateIndicator;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReadDPEResponse {
        
        public Status1 Status;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] DPEDocument;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Status1 {
        
        public ResultCategoryEnum Result;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/tel/error/v2.0")]
        public Error Error;
    }
}
