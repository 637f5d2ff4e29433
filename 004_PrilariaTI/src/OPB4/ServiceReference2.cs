#pragma warning disable 1591

namespace Prilaria.TI.OPB4 {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
    public class VerifyPin {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
        public ContextType Context;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string CardHandle;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/CardServiceCommon/v2.0")]
        public string PinTyp;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")]
    public class ContextType {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string MandantId;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string ClientSystemId;

        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string WorkplaceId;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")]
        public string UserId;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public class WSDLLocationType {
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Location;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public class VersionType {
        
        public string Abstract;
        
        public EndpointType Endpoint;
        
        public EndpointType EndpointTLS;
        
        public WSDLLocationType WSDL;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string TargetNamespace;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public class EndpointType {
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Location;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/conn/ServiceInformation/v2.0")]
    public class ServiceType {
        
        public string Abstract;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Version", IsNullable=false)]
        public VersionType[] Versions;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://ws.gematik.de/fa/vsdm/vsd/v5.2")]
    public class Kostentraeger {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Kostentraegerkennung;
        
        public string Kostentraegerlaendercode;
        
        public string Name;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://www.w3.org/2001/04/xmlenc#")]
    public class DHKeyValueType {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] P;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Q;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Generator;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Public;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] seed;

        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] pgenCounter;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="http://www.w3.org/2001/04/xmlenc#")]
    public class AgreementMethodType {
        
        [System.Xml.Serialization.XmlElementAttribute("KA-Nonce", DataType="base64Binary")]
        public byte[] KANonce;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlNode[] Any;
        
        public KeyInfoType OriginatorKeyInfo;
        
        public KeyInfoType RecipientKeyInfo;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Algorithm;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class HashValueType {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] HashValue;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="IDREF")]
        public string HashedObject;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class ArchiveTimeStampValidityType {
        
        public VerificationResultType2 FormatOK;
        
        public AlgorithmValidityType DigestAlgorithm;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public AttributeType2[] Attributes;
        
        public ArchiveTimeStampValidityTypeReducedHashTree ReducedHashTree;
        
        public TimeStampValidityType TimeStamp;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string Id;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(TypeName="VerificationResultType", Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class VerificationResultType2 {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ResultMajor;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string ResultMinor;
        
        public InternationalStringType ResultMessage;
        
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class AlgorithmValidityType {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Algorithm;
        
        public AnyType Parameters;
        
        public VerificationResultType2 Suitability;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(TypeName="AttributeType", Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class AttributeType2 {
        
        public VerificationResultType2 Type;

        [System.Xml.Serialization.XmlElementAttribute("Value")]
        public AnyType[] Value;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class TimeStampValidityType {
        
        public VerificationResultType2 FormatOK;
        
        public TstContentType TimeStampContent;
        
        public AlgorithmValidityType MessageHashAlgorithm;
        
        public SignatureValidityType SignatureOK;
        
        public CertificatePathValidityType CertificatePathValidity;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string Id;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class TstContentType {
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
        public TstInfo TstInfo;
        
        public AnyType Other;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(AnonymousType=true, Namespace="urn:oasis:names:tc:dss:1.0:core:schema")]
    public class TstInfo {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SerialNumber;
        
        public System.DateTime CreationTime;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string Policy;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="duration")]
        public string ErrorBound;
        
        [System.ComponentModel.DefaultValueAttribute(false)]
        public bool Ordered;
        
        public NameIdentifierType TSA;
        
        public TstInfo() {
            this.Ordered = false;
        }
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:SAML:1.0:assertion")]
    public class NameIdentifierType {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string NameQualifier;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string Format;
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class CertificatePathValidityVerificationDetailType {
        
        [System.Xml.Serialization.XmlElementAttribute("CertificateValidity")]
        public CertificateValidityType[] CertificateValidity;
        
        public TrustStatusListValidityType TSLValidity;
        
        public VerificationResultType2 TrustAnchor;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class CertificateValidityType {
        
        public X509IssuerSerialType CertificateIdentifier;
        
        public string Subject;
        
        public VerificationResultType2 ChainingOK;
        
        public VerificationResultType2 ValidityPeriodOK;
        
        public VerificationResultType2 ExtensionsOK;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] CertificateValue;
        
        public CertificateContentType CertificateContent;
        
        public SignatureValidityType SignatureOK;
        
        public CertificateStatusType CertificateStatus;
    }
    
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlType(Namespace="urn:oasis:names:tc:dss-x:1.0:profiles:verificationreport:schema#")]
    public class CertificateContentType {
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string Version;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SerialNumber;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string SignatureAlgorithm;
        
        public string Issuer;
        
        public ValidityPeriodType ValidityPeriod;
        
        public string Subject;
        
        public ExtensionsType Extensions;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(LandType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Kostentraeger))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DHKeyValueType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AgreementMethodType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EvidenceRecordValidityType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DetailedSignatureReportType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SPUserNoticeType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QualifyingPropertiesReferenceType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(QualifyingPropertiesType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(GenericTimeStampType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VerifiedUnderSignaturePolicyType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(VerifyUnderSignaturePolicyType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(EncryptedType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SigningTimeInfoType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DetailType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(UpdateSignatureInstructionType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ResponseBaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RequestBaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(DocumentBaseType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SignaturePropertiesType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ManifestType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SPKIDataType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(PGPDataType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrievalMethodType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AdditionalServiceInformationType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(TrustStatusListType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(AttributeDesignatorType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(IncludeObject[]))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(SubscriptionRenewal[]))]
    [System.Web.Services.WebServiceBindingAttribute(Name="CardTerminalServiceBinding", Namespace="http://ws.gematik.de/conn/CardTerminalService/WSDL/v1.1")]
    public class CardTerminalServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        private System.Threading.SendOrPostCallback RequestCardOperationCompleted;
        private System.Threading.SendOrPostCallback EjectCardOperationCompleted;

        public CardTerminalServiceBinding() {
            this.Url = "http://ti-konnektor/cardterminalservice";
        }
        
        public event RequestCardCompletedEventHandler RequestCardCompleted;
        
        public event EjectCardCompletedEventHandler EjectCardCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardTerminalService/v1.1#RequestCard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("RequestCardResponse", Namespace="http://ws.gematik.de/conn/CardTerminalService/v1.1")]
        public RequestCardResponse RequestCard([System.Xml.Serialization.XmlElementAttribute("RequestCard", Namespace="http://ws.gematik.de/conn/CardTerminalService/v1.1")] RequestCard RequestCard1) {
            object[] results = this.Invoke("RequestCard", new object[] {
                        RequestCard1});
            return ((RequestCardResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginRequestCard(RequestCard RequestCard1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RequestCard", new object[] {
                        RequestCard1}, callback, asyncState);
        }
        
        public RequestCardResponse EndRequestCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RequestCardResponse)(results[0]));
        }
        
        public void RequestCardAsync(RequestCard RequestCard1) {
            this.RequestCardAsync(RequestCard1, null);
        }
        
        public void RequestCardAsync(RequestCard RequestCard1, object userState) {
            if ((this.RequestCardOperationCompleted == null)) {
                this.RequestCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRequestCardOperationCompleted);
            }
            this.InvokeAsync("RequestCard", new object[] {
                        RequestCard1}, this.RequestCardOperationCompleted, userState);
        }
        
        private void OnRequestCardOperationCompleted(object arg) {
            if ((this.RequestCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RequestCardCompleted(this, new RequestCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardTerminalService/v1.1#EjectCard", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("EjectCardResponse", Namespace="http://ws.gematik.de/conn/CardTerminalService/v1.1")]
        public EjectCardResponse EjectCard([System.Xml.Serialization.XmlElementAttribute("EjectCard", Namespace="http://ws.gematik.de/conn/CardTerminalService/v1.1")] EjectCard EjectCard1) {
            object[] results = this.Invoke("EjectCard", new object[] {
                        EjectCard1});
            return ((EjectCardResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginEjectCard(EjectCard EjectCard1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EjectCard", new object[] {
                        EjectCard1}, callback, asyncState);
        }
        
        public EjectCardResponse EndEjectCard(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((EjectCardResponse)(results[0]));
        }
        
        public void EjectCardAsync(EjectCard EjectCard1) {
            this.EjectCardAsync(EjectCard1, null);
        }
        
        public void EjectCardAsync(EjectCard EjectCard1, object userState) {
            if ((this.EjectCardOperationCompleted == null)) {
                this.EjectCardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEjectCardOperationCompleted);
            }
            this.InvokeAsync("EjectCard", new object[] {
                        EjectCard1}, this.EjectCardOperationCompleted, userState);
        }
        
        private void OnEjectCardOperationCompleted(object arg) {
            if ((this.EjectCardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EjectCardCompleted(this, new EjectCardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
