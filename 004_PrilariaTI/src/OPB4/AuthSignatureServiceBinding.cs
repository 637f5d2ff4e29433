namespace Prilaria.TI.OPB4 {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AuthSignatureServiceBinding", Namespace="http://ws.gematik.de/conn/AuthSignatureService/WSDL/v7.4")]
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
    public class AuthSignatureServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ExternalAuthenticateOperationCompleted;
        
        public AuthSignatureServiceBinding() {
            this.Url = "http://ti-konnektor/authsignatureservice";
        }
        
        public event ExternalAuthenticateCompletedEventHandler ExternalAuthenticateCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.4#ExternalAuthenticate", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ExternalAuthenticateResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
        public ExternalAuthenticateResponse ExternalAuthenticate([System.Xml.Serialization.XmlElementAttribute("ExternalAuthenticate", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")] ExternalAuthenticate ExternalAuthenticate1) {
            object[] results = this.Invoke("ExternalAuthenticate", new object[] {
                        ExternalAuthenticate1});
            return ((ExternalAuthenticateResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginExternalAuthenticate(ExternalAuthenticate ExternalAuthenticate1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ExternalAuthenticate", new object[] {
                        ExternalAuthenticate1}, callback, asyncState);
        }
        
        public ExternalAuthenticateResponse EndExternalAuthenticate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ExternalAuthenticateResponse)(results[0]));
        }
        
        public void ExternalAuthenticateAsync(ExternalAuthenticate ExternalAuthenticate1) {
            this.ExternalAuthenticateAsync(ExternalAuthenticate1, null);
        }
        
        public void ExternalAuthenticateAsync(ExternalAuthenticate ExternalAuthenticate1, object userState) {
            if ((this.ExternalAuthenticateOperationCompleted == null)) {
                this.ExternalAuthenticateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnExternalAuthenticateOperationCompleted);
            }
            this.InvokeAsync("ExternalAuthenticate", new object[] {
                        ExternalAuthenticate1}, this.ExternalAuthenticateOperationCompleted, userState);
        }
        
        private void OnExternalAuthenticateOperationCompleted(object arg) {
            if ((this.ExternalAuthenticateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ExternalAuthenticateCompleted(this, new ExternalAuthenticateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
