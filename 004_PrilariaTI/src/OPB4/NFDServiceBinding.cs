namespace Prilaria.TI.OPB4 {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="NFDServiceBinding", Namespace="http://ws.gematik.de/conn/nfds/NFDService/WSDL/v1.0")]
    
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
    public class NFDServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ReadNFDOperationCompleted;
        
        private System.Threading.SendOrPostCallback WriteNFDOperationCompleted;
        
        private System.Threading.SendOrPostCallback EraseNFDOperationCompleted;
        
        /// <remarks/>
        public NFDServiceBinding() {
            this.Url = "http://unspecified";
        }
        
        /// <remarks/>
        public event ReadNFDCompletedEventHandler ReadNFDCompleted;
        
        /// <remarks/>
        public event WriteNFDCompletedEventHandler WriteNFDCompleted;
        
        /// <remarks/>
        public event EraseNFDCompletedEventHandler EraseNFDCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/NFDService/WSDL/v1.0#ReadNFD", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadNFDResponse", Namespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0")]
        public ReadNFDResponse ReadNFD([System.Xml.Serialization.XmlElementAttribute("ReadNFD", Namespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0")] ReadNFD ReadNFD1) {
            object[] results = this.Invoke("ReadNFD", new object[] {
                        ReadNFD1});
            return ((ReadNFDResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginReadNFD(ReadNFD ReadNFD1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadNFD", new object[] {
                        ReadNFD1}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReadNFDResponse EndReadNFD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadNFDResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ReadNFDAsync(ReadNFD ReadNFD1) {
            this.ReadNFDAsync(ReadNFD1, null);
        }
        
        /// <remarks/>
        public void ReadNFDAsync(ReadNFD ReadNFD1, object userState) {
            if ((this.ReadNFDOperationCompleted == null)) {
                this.ReadNFDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadNFDOperationCompleted);
            }
            this.InvokeAsync("ReadNFD", new object[] {
                        ReadNFD1}, this.ReadNFDOperationCompleted, userState);
        }
        
        private void OnReadNFDOperationCompleted(object arg) {
            if ((this.ReadNFDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadNFDCompleted(this, new ReadNFDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/NFDService/WSDL/v1.0#WriteNFD", RequestNamespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0", ResponseNamespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Status")]
        public Status2 WriteNFD([System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")] ContextType Context, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string EhcHandle, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string HpcHandle, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] NFDDocument) {
            object[] results = this.Invoke("WriteNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        NFDDocument});
            return ((Status2)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginWriteNFD(ContextType Context, string EhcHandle, string HpcHandle, byte[] NFDDocument, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WriteNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        NFDDocument}, callback, asyncState);
        }
        
        /// <remarks/>
        public Status2 EndWriteNFD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Status2)(results[0]));
        }
        
        /// <remarks/>
        public void WriteNFDAsync(ContextType Context, string EhcHandle, string HpcHandle, byte[] NFDDocument) {
            this.WriteNFDAsync(Context, EhcHandle, HpcHandle, NFDDocument, null);
        }
        
        /// <remarks/>
        public void WriteNFDAsync(ContextType Context, string EhcHandle, string HpcHandle, byte[] NFDDocument, object userState) {
            if ((this.WriteNFDOperationCompleted == null)) {
                this.WriteNFDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteNFDOperationCompleted);
            }
            this.InvokeAsync("WriteNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        NFDDocument}, this.WriteNFDOperationCompleted, userState);
        }
        
        private void OnWriteNFDOperationCompleted(object arg) {
            if ((this.WriteNFDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteNFDCompleted(this, new WriteNFDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/NFDService/WSDL/v1.0#EraseNFD", RequestNamespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0", ResponseNamespace="http://ws.gematik.de/conn/nfds/NFDService/v1.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Status")]
        public Status2 EraseNFD([System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")] ContextType Context, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string EhcHandle, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string HpcHandle) {
            object[] results = this.Invoke("EraseNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle});
            return ((Status2)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEraseNFD(ContextType Context, string EhcHandle, string HpcHandle, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EraseNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle}, callback, asyncState);
        }
        
        /// <remarks/>
        public Status2 EndEraseNFD(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Status2)(results[0]));
        }
        
        /// <remarks/>
        public void EraseNFDAsync(ContextType Context, string EhcHandle, string HpcHandle) {
            this.EraseNFDAsync(Context, EhcHandle, HpcHandle, null);
        }
        
        /// <remarks/>
        public void EraseNFDAsync(ContextType Context, string EhcHandle, string HpcHandle, object userState) {
            if ((this.EraseNFDOperationCompleted == null)) {
                this.EraseNFDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEraseNFDOperationCompleted);
            }
            this.InvokeAsync("EraseNFD", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle}, this.EraseNFDOperationCompleted, userState);
        }
        
        private void OnEraseNFDOperationCompleted(object arg) {
            if ((this.EraseNFDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EraseNFDCompleted(this, new EraseNFDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
