namespace Prilaria.TI.OPB4 {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CertificateServiceBinding", Namespace="http://ws.gematik.de/conn/CertificateService/WSDL/v6.0")]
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
    public class CertificateServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public CertificateServiceBinding()
        {
          this.Url = "http://ti-konnektor/certificateservice";
        }

        private System.Threading.SendOrPostCallback CheckCertificateExpirationOperationCompleted;

        private System.Threading.SendOrPostCallback ReadCardCertificateOperationCompleted;

        private System.Threading.SendOrPostCallback VerifyCertificateOperationCompleted;

        /// <remarks/>
        public event CheckCertificateExpirationCompletedEventHandler CheckCertificateExpirationCompleted;

        /// <remarks/>
        public event ReadCardCertificateCompletedEventHandler ReadCardCertificateCompleted;

        /// <remarks/>
        public event VerifyCertificateCompletedEventHandler VerifyCertificateCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CertificateService/v6.0#CheckCertificateExpiration", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("CheckCertificateExpirationResponse", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")]
        public CheckCertificateExpirationResponse CheckCertificateExpiration([System.Xml.Serialization.XmlElementAttribute("CheckCertificateExpiration", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")] CheckCertificateExpiration CheckCertificateExpiration1) {
            object[] results = this.Invoke("CheckCertificateExpiration", new object[] {
                        CheckCertificateExpiration1});
            return ((CheckCertificateExpirationResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginCheckCertificateExpiration(CheckCertificateExpiration CheckCertificateExpiration1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckCertificateExpiration", new object[] {
                        CheckCertificateExpiration1}, callback, asyncState);
        }

        /// <remarks/>
        public CheckCertificateExpirationResponse EndCheckCertificateExpiration(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((CheckCertificateExpirationResponse)(results[0]));
        }

        /// <remarks/>
        public void CheckCertificateExpirationAsync(CheckCertificateExpiration CheckCertificateExpiration1) {
            this.CheckCertificateExpirationAsync(CheckCertificateExpiration1, null);
        }

        /// <remarks/>
        public void CheckCertificateExpirationAsync(CheckCertificateExpiration CheckCertificateExpiration1, object userState) {
            if ((this.CheckCertificateExpirationOperationCompleted == null)) {
                this.CheckCertificateExpirationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckCertificateExpirationOperationCompleted);
            }
            this.InvokeAsync("CheckCertificateExpiration", new object[] {
                        CheckCertificateExpiration1}, this.CheckCertificateExpirationOperationCompleted, userState);
        }

        private void OnCheckCertificateExpirationOperationCompleted(object arg) {
            if ((this.CheckCertificateExpirationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckCertificateExpirationCompleted(this, new CheckCertificateExpirationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CertificateService/v6.0#ReadCardCertificate", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadCardCertificateResponse", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")]
        public ReadCardCertificateResponse ReadCardCertificate([System.Xml.Serialization.XmlElementAttribute("ReadCardCertificate", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")] ReadCardCertificate ReadCardCertificate1) {
            object[] results = this.Invoke("ReadCardCertificate", new object[] {
                        ReadCardCertificate1});
            return ((ReadCardCertificateResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadCardCertificate(ReadCardCertificate ReadCardCertificate1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadCardCertificate", new object[] {
                        ReadCardCertificate1}, callback, asyncState);
        }

        /// <remarks/>
        public ReadCardCertificateResponse EndReadCardCertificate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadCardCertificateResponse)(results[0]));
        }

        /// <remarks/>
        public void ReadCardCertificateAsync(ReadCardCertificate ReadCardCertificate1) {
            this.ReadCardCertificateAsync(ReadCardCertificate1, null);
        }

        /// <remarks/>
        public void ReadCardCertificateAsync(ReadCardCertificate ReadCardCertificate1, object userState) {
            if ((this.ReadCardCertificateOperationCompleted == null)) {
                this.ReadCardCertificateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadCardCertificateOperationCompleted);
            }
            this.InvokeAsync("ReadCardCertificate", new object[] {
                        ReadCardCertificate1}, this.ReadCardCertificateOperationCompleted, userState);
        }

        private void OnReadCardCertificateOperationCompleted(object arg) {
            if ((this.ReadCardCertificateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadCardCertificateCompleted(this, new ReadCardCertificateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CertificateService/v6.0#VerifyCertificate", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifyCertificateResponse", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")]
        public VerifyCertificateResponse VerifyCertificate([System.Xml.Serialization.XmlElementAttribute("VerifyCertificate", Namespace="http://ws.gematik.de/conn/CertificateService/v6.0")] VerifyCertificate VerifyCertificate1) {
            object[] results = this.Invoke("VerifyCertificate", new object[] {
                        VerifyCertificate1});
            return ((VerifyCertificateResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginVerifyCertificate(VerifyCertificate VerifyCertificate1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyCertificate", new object[] {
                        VerifyCertificate1}, callback, asyncState);
        }

        /// <remarks/>
        public VerifyCertificateResponse EndVerifyCertificate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((VerifyCertificateResponse)(results[0]));
        }

        /// <remarks/>
        public void VerifyCertificateAsync(VerifyCertificate VerifyCertificate1) {
            this.VerifyCertificateAsync(VerifyCertificate1, null);
        }

        /// <remarks/>
        public void VerifyCertificateAsync(VerifyCertificate VerifyCertificate1, object userState) {
            if ((this.VerifyCertificateOperationCompleted == null)) {
                this.VerifyCertificateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifyCertificateOperationCompleted);
            }
            this.InvokeAsync("VerifyCertificate", new object[] {
                        VerifyCertificate1}, this.VerifyCertificateOperationCompleted, userState);
        }

        private void OnVerifyCertificateOperationCompleted(object arg) {
            if ((this.VerifyCertificateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifyCertificateCompleted(this, new VerifyCertificateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="AMTSServiceBinding", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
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
    public class AMTSServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public AMTSServiceBinding()
        {
            this.Url = "http://unspecified";
        }

        private System.Threading.SendOrPostCallback ReadMPOperationCompleted;

        private System.Threading.SendOrPostCallback WriteMPOperationCompleted;

        private System.Threading.SendOrPostCallback ReadConsentOperationCompleted;

        private System.Threading.SendOrPostCallback WriteConsentOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteConsentOperationCompleted;

        /// <remarks/>
        public event ReadMPCompletedEventHandler ReadMPCompleted;

        /// <remarks/>
        public event WriteMPCompletedEventHandler WriteMPCompleted;

        /// <remarks/>
        public event ReadConsentCompletedEventHandler ReadConsentCompleted;

        /// <remarks/>
        public event WriteConsentCompletedEventHandler WriteConsentCompleted;

        /// <remarks/>
        public event DeleteConsentCompletedEventHandler DeleteConsentCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/amtss/AMTSService/WSDL/v1.0#ReadMP", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadMPResponse", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
        public ReadMPResponse ReadMP([System.Xml.Serialization.XmlElementAttribute("ReadMP", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")] ReadMP ReadMP1) {
            object[] results = this.Invoke("ReadMP", new object[] {
                        ReadMP1});
            return ((ReadMPResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadMP(ReadMP ReadMP1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadMP", new object[] {
                        ReadMP1}, callback, asyncState);
        }

        /// <remarks/>
        public ReadMPResponse EndReadMP(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadMPResponse)(results[0]));
        }

        /// <remarks/>
        public void ReadMPAsync(ReadMP ReadMP1) {
            this.ReadMPAsync(ReadMP1, null);
        }

        /// <remarks/>
        public void ReadMPAsync(ReadMP ReadMP1, object userState) {
            if ((this.ReadMPOperationCompleted == null)) {
                this.ReadMPOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadMPOperationCompleted);
            }
            this.InvokeAsync("ReadMP", new object[] {
                        ReadMP1}, this.ReadMPOperationCompleted, userState);
        }

        private void OnReadMPOperationCompleted(object arg) {
            if ((this.ReadMPCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadMPCompleted(this, new ReadMPCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/amtss/AMTSService/WSDL/v1.0#WriteMP", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("WriteMPResponse", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
        public WriteMPResponse WriteMP([System.Xml.Serialization.XmlElementAttribute("WriteMP", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")] WriteMP WriteMP1) {
            object[] results = this.Invoke("WriteMP", new object[] {
                        WriteMP1});
            return ((WriteMPResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginWriteMP(WriteMP WriteMP1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WriteMP", new object[] {
                        WriteMP1}, callback, asyncState);
        }

        /// <remarks/>
        public WriteMPResponse EndWriteMP(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((WriteMPResponse)(results[0]));
        }

        /// <remarks/>
        public void WriteMPAsync(WriteMP WriteMP1) {
            this.WriteMPAsync(WriteMP1, null);
        }

        /// <remarks/>
        public void WriteMPAsync(WriteMP WriteMP1, object userState) {
            if ((this.WriteMPOperationCompleted == null)) {
                this.WriteMPOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteMPOperationCompleted);
            }
            this.InvokeAsync("WriteMP", new object[] {
                        WriteMP1}, this.WriteMPOperationCompleted, userState);
        }

        private void OnWriteMPOperationCompleted(object arg) {
            if ((this.WriteMPCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteMPCompleted(this, new WriteMPCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/amtss/AMTSService/WSDL/v1.0#ReadConsent", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadConsentResponse", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
        public ReadConsentResponse ReadConsent([System.Xml.Serialization.XmlElementAttribute("ReadConsent", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")] ReadConsent ReadConsent1) {
            object[] results = this.Invoke("ReadConsent", new object[] {
                        ReadConsent1});
            return ((ReadConsentResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadConsent(ReadConsent ReadConsent1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadConsent", new object[] {
                        ReadConsent1}, callback, asyncState);
        }

        /// <remarks/>
        public ReadConsentResponse EndReadConsent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadConsentResponse)(results[0]));
        }

        /// <remarks/>
        public void ReadConsentAsync(ReadConsent ReadConsent1) {
            this.ReadConsentAsync(ReadConsent1, null);
        }

        /// <remarks/>
        public void ReadConsentAsync(ReadConsent ReadConsent1, object userState) {
            if ((this.ReadConsentOperationCompleted == null)) {
                this.ReadConsentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadConsentOperationCompleted);
            }
            this.InvokeAsync("ReadConsent", new object[] {
                        ReadConsent1}, this.ReadConsentOperationCompleted, userState);
        }

        private void OnReadConsentOperationCompleted(object arg) {
            if ((this.ReadConsentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadConsentCompleted(this, new ReadConsentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/amtss/AMTSService/WSDL/v1.0#WriteConsent", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("WriteConsentResponse", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
        public WriteConsentResponse WriteConsent([System.Xml.Serialization.XmlElementAttribute("WriteConsent", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")] WriteConsent WriteConsent1) {
            object[] results = this.Invoke("WriteConsent", new object[] {
                        WriteConsent1});
            return ((WriteConsentResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginWriteConsent(WriteConsent WriteConsent1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WriteConsent", new object[] {
                        WriteConsent1}, callback, asyncState);
        }

        /// <remarks/>
        public WriteConsentResponse EndWriteConsent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((WriteConsentResponse)(results[0]));
        }

        /// <remarks/>
        public void WriteConsentAsync(WriteConsent WriteConsent1) {
            this.WriteConsentAsync(WriteConsent1, null);
        }

        /// <remarks/>
        public void WriteConsentAsync(WriteConsent WriteConsent1, object userState) {
            if ((this.WriteConsentOperationCompleted == null)) {
                this.WriteConsentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteConsentOperationCompleted);
            }
            this.InvokeAsync("WriteConsent", new object[] {
                        WriteConsent1}, this.WriteConsentOperationCompleted, userState);
        }

        private void OnWriteConsentOperationCompleted(object arg) {
            if ((this.WriteConsentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteConsentCompleted(this, new WriteConsentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/amtss/AMTSService/WSDL/v1.0#DeleteConsent", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeleteConsentResponse", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")]
        public DeleteConsentResponse DeleteConsent([System.Xml.Serialization.XmlElementAttribute("DeleteConsent", Namespace="http://ws.gematik.de/conn/amts/AMTSService/v1.0")] DeleteConsent DeleteConsent1) {
            object[] results = this.Invoke("DeleteConsent", new object[] {
                        DeleteConsent1});
            return ((DeleteConsentResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginDeleteConsent(DeleteConsent DeleteConsent1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteConsent", new object[] {
                        DeleteConsent1}, callback, asyncState);
        }

        /// <remarks/>
        public DeleteConsentResponse EndDeleteConsent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((DeleteConsentResponse)(results[0]));
        }

        /// <remarks/>
        public void DeleteConsentAsync(DeleteConsent DeleteConsent1) {
            this.DeleteConsentAsync(DeleteConsent1, null);
        }

        /// <remarks/>
        public void DeleteConsentAsync(DeleteConsent DeleteConsent1, object userState) {
            if ((this.DeleteConsentOperationCompleted == null)) {
                this.DeleteConsentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteConsentOperationCompleted);
            }
            this.InvokeAsync("DeleteConsent", new object[] {
                        DeleteConsent1}, this.DeleteConsentOperationCompleted, userState);
        }

        private void OnDeleteConsentOperationCompleted(object arg) {
            if ((this.DeleteConsentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteConsentCompleted(this, new DeleteConsentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="VSDServiceBinding", Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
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
    public class VSDServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        public VSDServiceBinding()
        {
            this.Url = "http://unspecified";
        }

        private System.Threading.SendOrPostCallback ReadVSDOperationCompleted;

        /// <remarks/>
        public event ReadVSDCompletedEventHandler ReadVSDCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/vsds/VSDService/v6.0#ReadVSD", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadVSDResponse", Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2")]
        public ReadVSDResponse ReadVSD([System.Xml.Serialization.XmlElementAttribute("ReadVSD", Namespace="http://ws.gematik.de/conn/vsds/VSDService/v5.2")] ReadVSD ReadVSD1) {
            object[] results = this.Invoke("ReadVSD", new object[] {
                        ReadVSD1});
            return ((ReadVSDResponse)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginReadVSD(ReadVSD ReadVSD1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadVSD", new object[] {
                        ReadVSD1}, callback, asyncState);
        }

        /// <remarks/>
        public ReadVSDResponse EndReadVSD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadVSDResponse)(results[0]));
        }

        /// <remarks/>
        public void ReadVSDAsync(ReadVSD ReadVSD1) {
            this.ReadVSDAsync(ReadVSD1, null);
        }

        /// <remarks/>
        public void ReadVSDAsync(ReadVSD ReadVSD1, object userState) {
            if ((this.ReadVSDOperationCompleted == null)) {
                this.ReadVSDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadVSDOperationCompleted);
            }
            this.InvokeAsync("ReadVSD", new object[] {
                        ReadVSD1}, this.ReadVSDOperationCompleted, userState);
        }

        private void OnReadVSDOperationCompleted(object arg) {
            if ((this.ReadVSDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadVSDCompleted(this, new ReadVSDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
