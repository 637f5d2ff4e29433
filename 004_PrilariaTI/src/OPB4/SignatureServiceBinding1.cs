namespace Prilaria.TI.OPB4 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Threading;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SignatureServiceBinding", Namespace="http://ws.gematik.de/conn/SignatureService/WSDL/v7.4")]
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
    public class SignatureServiceBinding1 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback VerifyDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetJobNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopSignatureOperationCompleted;
        
        /// <remarks/>
        public SignatureServiceBinding1() {
            this.Url = "http://ti-konnektor/signatureservice";
        }
        
        /// <remarks/>
        public event VerifyDocumentCompletedEventHandler1 VerifyDocumentCompleted;
        
        /// <remarks/>
        public event SignDocumentCompletedEventHandler1 SignDocumentCompleted;
        
        /// <remarks/>
        public event GetJobNumberCompletedEventHandler1 GetJobNumberCompleted;
        
        /// <remarks/>
        public event StopSignatureCompletedEventHandler1 StopSignatureCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.4#VerifyDocument", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifyDocumentResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
        public VerifyDocumentResponse1 VerifyDocument([System.Xml.Serialization.XmlElementAttribute("VerifyDocument", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")] VerifyDocument1 VerifyDocument1) {
            object[] results = this.Invoke("VerifyDocument", new object[] {
                        VerifyDocument1});
            return ((VerifyDocumentResponse1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginVerifyDocument(VerifyDocument1 VerifyDocument1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyDocument", new object[] {
                        VerifyDocument1}, callback, asyncState);
        }
        
        /// <remarks/>
        public VerifyDocumentResponse1 EndVerifyDocument(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((VerifyDocumentResponse1)(results[0]));
        }
        
        /// <remarks/>
        public void VerifyDocumentAsync(VerifyDocument1 VerifyDocument1) {
            this.VerifyDocumentAsync(VerifyDocument1, null);
        }
        
        /// <remarks/>
        public void VerifyDocumentAsync(VerifyDocument1 VerifyDocument1, object userState) {
            if ((this.VerifyDocumentOperationCompleted == null)) {
                this.VerifyDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifyDocumentOperationCompleted);
            }
            this.InvokeAsync("VerifyDocument", new object[] {
                        VerifyDocument1}, this.VerifyDocumentOperationCompleted, userState);
        }
        
        private void OnVerifyDocumentOperationCompleted(object arg) {
            if ((this.VerifyDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifyDocumentCompleted(this, new VerifyDocumentCompletedEventArgs1(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.4#SignDocument", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlArrayAttribute("SignDocumentResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("SignResponse", IsNullable=false)]
        public SignResponse1[] SignDocument([System.Xml.Serialization.XmlElementAttribute("SignDocument", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")] SignDocument1 SignDocument1) {
            object[] results = this.Invoke("SignDocument", new object[] {
                        SignDocument1});
            return ((SignResponse1[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSignDocument(SignDocument1 SignDocument1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SignDocument", new object[] {
                        SignDocument1}, callback, asyncState);
        }
        
        /// <remarks/>
        public SignResponse1[] EndSignDocument(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SignResponse1[])(results[0]));
        }
        
        /// <remarks/>
        public void SignDocumentAsync(SignDocument1 SignDocument1) {
            this.SignDocumentAsync(SignDocument1, null);
        }
        
        /// <remarks/>
        public void SignDocumentAsync(SignDocument1 SignDocument1, object userState) {
            if ((this.SignDocumentOperationCompleted == null)) {
                this.SignDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDocumentOperationCompleted);
            }
            this.InvokeAsync("SignDocument", new object[] {
                        SignDocument1}, this.SignDocumentOperationCompleted, userState);
        }
        
        private void OnSignDocumentOperationCompleted(object arg) {
            if ((this.SignDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDocumentCompleted(this, new SignDocumentCompletedEventArgs1(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.4#GetJobNumber", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetJobNumberResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
        public GetJobNumberResponse1 GetJobNumber([System.Xml.Serialization.XmlElementAttribute("GetJobNumber", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")] GetJobNumber1 GetJobNumber1) {
            object[] results = this.Invoke("GetJobNumber", new object[] {
                        GetJobNumber1});
            return ((GetJobNumberResponse1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetJobNumber(GetJobNumber1 GetJobNumber1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetJobNumber", new object[] {
                        GetJobNumber1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetJobNumberResponse1 EndGetJobNumber(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetJobNumberResponse1)(results[0]));
        }
        
        /// <remarks/>
        public void GetJobNumberAsync(GetJobNumber1 GetJobNumber1) {
            this.GetJobNumberAsync(GetJobNumber1, null);
        }
        
        /// <remarks/>
        public void GetJobNumberAsync(GetJobNumber1 GetJobNumber1, object userState) {
            if ((this.GetJobNumberOperationCompleted == null)) {
                this.GetJobNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetJobNumberOperationCompleted);
            }
            this.InvokeAsync("GetJobNumber", new object[] {
                        GetJobNumber1}, this.GetJobNumberOperationCompleted, userState);
        }
        
        private void OnGetJobNumberOperationCompleted(object arg) {
            if ((this.GetJobNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetJobNumberCompleted(this, new GetJobNumberCompletedEventArgs1(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.4#StopSignature", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("StopSignatureResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")]
        public StopSignatureResponse1 StopSignature([System.Xml.Serialization.XmlElementAttribute("StopSignature", Namespace="http://ws.gematik.de/conn/SignatureService/v7.4")] StopSignature1 StopSignature1) {
            object[] results = this.Invoke("StopSignature", new object[] {
                        StopSignature1});
            return ((StopSignatureResponse1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginStopSignature(StopSignature1 StopSignature1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StopSignature", new object[] {
                        StopSignature1}, callback, asyncState);
        }
        
        /// <remarks/>
        public StopSignatureResponse1 EndStopSignature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StopSignatureResponse1)(results[0]));
        }
        
        /// <remarks/>
        public void StopSignatureAsync(StopSignature1 StopSignature1) {
            this.StopSignatureAsync(StopSignature1, null);
        }
        
        /// <remarks/>
        public void StopSignatureAsync(StopSignature1 StopSignature1, object userState) {
            if ((this.StopSignatureOperationCompleted == null)) {
                this.StopSignatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStopSignatureOperationCompleted);
            }
            this.InvokeAsync("StopSignature", new object[] {
                        StopSignature1}, this.StopSignatureOperationCompleted, userState);
        }
        
        private void OnStopSignatureOperationCompleted(object arg) {
            if ((this.StopSignatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StopSignatureCompleted(this, new StopSignatureCompletedEventArgs1(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
