namespace Prilaria.TI.OPB4 {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SignatureServiceBinding", Namespace="http://ws.gematik.de/conn/SignatureService/WSDL/v7.5")]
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
    public class SignatureServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback VerifyDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback SignDocumentOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetJobNumberOperationCompleted;
        
        private System.Threading.SendOrPostCallback StopSignatureOperationCompleted;
        
        private System.Threading.SendOrPostCallback ActivateComfortSignatureOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeactivateComfortSignatureOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSignatureModeOperationCompleted;
        
        public SignatureServiceBinding() {
            this.Url = "http://ti-konnektor/signatureservice";
        }
        
        public event VerifyDocumentCompletedEventHandler VerifyDocumentCompleted;
        
        public event SignDocumentCompletedEventHandler SignDocumentCompleted;
        
        public event GetJobNumberCompletedEventHandler GetJobNumberCompleted;
        
        public event StopSignatureCompletedEventHandler StopSignatureCompleted;
        
        public event ActivateComfortSignatureCompletedEventHandler ActivateComfortSignatureCompleted;
        
        public event DeactivateComfortSignatureCompletedEventHandler DeactivateComfortSignatureCompleted;
        
        public event GetSignatureModeCompletedEventHandler GetSignatureModeCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#VerifyDocument", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifyDocumentResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public VerifyDocumentResponse VerifyDocument([System.Xml.Serialization.XmlElementAttribute("VerifyDocument", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] VerifyDocument VerifyDocument1) {
            object[] results = this.Invoke("VerifyDocument", new object[] {
                        VerifyDocument1});
            return ((VerifyDocumentResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginVerifyDocument(VerifyDocument VerifyDocument1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyDocument", new object[] {
                        VerifyDocument1}, callback, asyncState);
        }
        
        public VerifyDocumentResponse EndVerifyDocument(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((VerifyDocumentResponse)(results[0]));
        }
        
        public void VerifyDocumentAsync(VerifyDocument VerifyDocument1) {
            this.VerifyDocumentAsync(VerifyDocument1, null);
        }
        
        public void VerifyDocumentAsync(VerifyDocument VerifyDocument1, object userState) {
            if ((this.VerifyDocumentOperationCompleted == null)) {
                this.VerifyDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifyDocumentOperationCompleted);
            }
            this.InvokeAsync("VerifyDocument", new object[] {
                        VerifyDocument1}, this.VerifyDocumentOperationCompleted, userState);
        }
        
        private void OnVerifyDocumentOperationCompleted(object arg) {
            if ((this.VerifyDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifyDocumentCompleted(this, new VerifyDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#SignDocument", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlArrayAttribute("SignDocumentResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("SignResponse", IsNullable=false)]
        public SignResponse[] SignDocument([System.Xml.Serialization.XmlElementAttribute("SignDocument", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] SignDocument SignDocument1) {
            object[] results = this.Invoke("SignDocument", new object[] {
                        SignDocument1});
            return ((SignResponse[])(results[0]));
        }
        
        public System.IAsyncResult BeginSignDocument(SignDocument SignDocument1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SignDocument", new object[] {
                        SignDocument1}, callback, asyncState);
        }
        
        public SignResponse[] EndSignDocument(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SignResponse[])(results[0]));
        }
        
        public void SignDocumentAsync(SignDocument SignDocument1) {
            this.SignDocumentAsync(SignDocument1, null);
        }
        
        public void SignDocumentAsync(SignDocument SignDocument1, object userState) {
            if ((this.SignDocumentOperationCompleted == null)) {
                this.SignDocumentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSignDocumentOperationCompleted);
            }
            this.InvokeAsync("SignDocument", new object[] {
                        SignDocument1}, this.SignDocumentOperationCompleted, userState);
        }
        
        private void OnSignDocumentOperationCompleted(object arg) {
            if ((this.SignDocumentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SignDocumentCompleted(this, new SignDocumentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#GetJobNumber", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetJobNumberResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public GetJobNumberResponse GetJobNumber([System.Xml.Serialization.XmlElementAttribute("GetJobNumber", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] GetJobNumber GetJobNumber1) {
            object[] results = this.Invoke("GetJobNumber", new object[] {
                        GetJobNumber1});
            return ((GetJobNumberResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginGetJobNumber(GetJobNumber GetJobNumber1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetJobNumber", new object[] {
                        GetJobNumber1}, callback, asyncState);
        }
        
        public GetJobNumberResponse EndGetJobNumber(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetJobNumberResponse)(results[0]));
        }
        
        public void GetJobNumberAsync(GetJobNumber GetJobNumber1) {
            this.GetJobNumberAsync(GetJobNumber1, null);
        }
        
        public void GetJobNumberAsync(GetJobNumber GetJobNumber1, object userState) {
            if ((this.GetJobNumberOperationCompleted == null)) {
                this.GetJobNumberOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetJobNumberOperationCompleted);
            }
            this.InvokeAsync("GetJobNumber", new object[] {
                        GetJobNumber1}, this.GetJobNumberOperationCompleted, userState);
        }
        
        private void OnGetJobNumberOperationCompleted(object arg) {
            if ((this.GetJobNumberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetJobNumberCompleted(this, new GetJobNumberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#StopSignature", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("StopSignatureResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public StopSignatureResponse StopSignature([System.Xml.Serialization.XmlElementAttribute("StopSignature", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] StopSignature StopSignature1) {
            object[] results = this.Invoke("StopSignature", new object[] {
                        StopSignature1});
            return ((StopSignatureResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginStopSignature(StopSignature StopSignature1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("StopSignature", new object[] {
                        StopSignature1}, callback, asyncState);
        }
        
        public StopSignatureResponse EndStopSignature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((StopSignatureResponse)(results[0]));
        }
        
        public void StopSignatureAsync(StopSignature StopSignature1) {
            this.StopSignatureAsync(StopSignature1, null);
        }
        
        public void StopSignatureAsync(StopSignature StopSignature1, object userState) {
            if ((this.StopSignatureOperationCompleted == null)) {
                this.StopSignatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStopSignatureOperationCompleted);
            }
            this.InvokeAsync("StopSignature", new object[] {
                        StopSignature1}, this.StopSignatureOperationCompleted, userState);
        }
        
        private void OnStopSignatureOperationCompleted(object arg) {
            if ((this.StopSignatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StopSignatureCompleted(this, new StopSignatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#ActivateComfortSignature", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ActivateComfortSignatureResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public ActivateComfortSignatureResponse ActivateComfortSignature([System.Xml.Serialization.XmlElementAttribute("ActivateComfortSignature", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] ActivateComfortSignature ActivateComfortSignature1) {
            object[] results = this.Invoke("ActivateComfortSignature", new object[] {
                        ActivateComfortSignature1});
            return ((ActivateComfortSignatureResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginActivateComfortSignature(ActivateComfortSignature ActivateComfortSignature1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ActivateComfortSignature", new object[] {
                        ActivateComfortSignature1}, callback, asyncState);
        }
        
        public ActivateComfortSignatureResponse EndActivateComfortSignature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ActivateComfortSignatureResponse)(results[0]));
        }
        
        public void ActivateComfortSignatureAsync(ActivateComfortSignature ActivateComfortSignature1) {
            this.ActivateComfortSignatureAsync(ActivateComfortSignature1, null);
        }
        
        public void ActivateComfortSignatureAsync(ActivateComfortSignature ActivateComfortSignature1, object userState) {
            if ((this.ActivateComfortSignatureOperationCompleted == null)) {
                this.ActivateComfortSignatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateComfortSignatureOperationCompleted);
            }
            this.InvokeAsync("ActivateComfortSignature", new object[] {
                        ActivateComfortSignature1}, this.ActivateComfortSignatureOperationCompleted, userState);
        }
        
        private void OnActivateComfortSignatureOperationCompleted(object arg) {
            if ((this.ActivateComfortSignatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ActivateComfortSignatureCompleted(this, new ActivateComfortSignatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#DeactivateComfortSignature", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeactivateComfortSignatureResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public DeactivateComfortSignatureResponse DeactivateComfortSignature([System.Xml.Serialization.XmlArrayAttribute("DeactivateComfortSignature", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] [System.Xml.Serialization.XmlArrayItemAttribute("CardHandle", Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0", IsNullable=false)] string[] DeactivateComfortSignature1) {
            object[] results = this.Invoke("DeactivateComfortSignature", new object[] {
                        DeactivateComfortSignature1});
            return ((DeactivateComfortSignatureResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginDeactivateComfortSignature(string[] DeactivateComfortSignature1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeactivateComfortSignature", new object[] {
                        DeactivateComfortSignature1}, callback, asyncState);
        }
        
        public DeactivateComfortSignatureResponse EndDeactivateComfortSignature(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DeactivateComfortSignatureResponse)(results[0]));
        }
        
        public void DeactivateComfortSignatureAsync(string[] DeactivateComfortSignature1) {
            this.DeactivateComfortSignatureAsync(DeactivateComfortSignature1, null);
        }
        
        public void DeactivateComfortSignatureAsync(string[] DeactivateComfortSignature1, object userState) {
            if ((this.DeactivateComfortSignatureOperationCompleted == null)) {
                this.DeactivateComfortSignatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeactivateComfortSignatureOperationCompleted);
            }
            this.InvokeAsync("DeactivateComfortSignature", new object[] {
                        DeactivateComfortSignature1}, this.DeactivateComfortSignatureOperationCompleted, userState);
        }
        
        private void OnDeactivateComfortSignatureOperationCompleted(object arg) {
            if ((this.DeactivateComfortSignatureCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeactivateComfortSignatureCompleted(this, new DeactivateComfortSignatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/SignatureService/v7.5#GetSignatureMode", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSignatureModeResponse", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")]
        public GetSignatureModeResponse GetSignatureMode([System.Xml.Serialization.XmlElementAttribute("GetSignatureMode", Namespace="http://ws.gematik.de/conn/SignatureService/v7.5")] GetSignatureMode GetSignatureMode1) {
            object[] results = this.Invoke("GetSignatureMode", new object[] {
                        GetSignatureMode1});
            return ((GetSignatureModeResponse)(results[0]));
        }
        
        public System.IAsyncResult BeginGetSignatureMode(GetSignatureMode GetSignatureMode1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSignatureMode", new object[] {
                        GetSignatureMode1}, callback, asyncState);
        }
        
        public GetSignatureModeResponse EndGetSignatureMode(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetSignatureModeResponse)(results[0]));
        }
        
        public void GetSignatureModeAsync(GetSignatureMode GetSignatureMode1) {
            this.GetSignatureModeAsync(GetSignatureMode1, null);
        }
        
        public void GetSignatureModeAsync(GetSignatureMode GetSignatureMode1, object userState) {
            if ((this.GetSignatureModeOperationCompleted == null)) {
                this.GetSignatureModeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSignatureModeOperationCompleted);
            }
            this.InvokeAsync("GetSignatureMode", new object[] {
                        GetSignatureMode1}, this.GetSignatureModeOperationCompleted, userState);
        }
        
        private void OnGetSignatureModeOperationCompleted(object arg) {
            if ((this.GetSignatureModeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSignatureModeCompleted(this, new GetSignatureModeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
