namespace Prilaria.TI.OPB4 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DPEServiceBinding", Namespace="http://ws.gematik.de/conn/nfds/DPEService/WSDL/v1.0")]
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
    public class DPEServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ReadDPEOperationCompleted;
        
        private System.Threading.SendOrPostCallback WriteDPEOperationCompleted;
        
        private System.Threading.SendOrPostCallback EraseDPEOperationCompleted;
        
        /// <remarks/>
        public DPEServiceBinding() {
            this.Url = "http://unspecified";
        }
        
        /// <remarks/>
        public event ReadDPECompletedEventHandler ReadDPECompleted;
        
        /// <remarks/>
        public event WriteDPECompletedEventHandler WriteDPECompleted;
        
        /// <remarks/>
        public event EraseDPECompletedEventHandler EraseDPECompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/WSDL/DPEService/v1.0#ReadDPE", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ReadDPEResponse", Namespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0")]
        public ReadDPEResponse ReadDPE([System.Xml.Serialization.XmlElementAttribute("ReadDPE", Namespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0")] ReadDPE ReadDPE1) {
            object[] results = this.Invoke("ReadDPE", new object[] {
                        ReadDPE1});
            return ((ReadDPEResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginReadDPE(ReadDPE ReadDPE1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ReadDPE", new object[] {
                        ReadDPE1}, callback, asyncState);
        }
        
        /// <remarks/>
        public ReadDPEResponse EndReadDPE(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ReadDPEResponse)(results[0]));
        }
        
        /// <remarks/>
        public void ReadDPEAsync(ReadDPE ReadDPE1) {
            this.ReadDPEAsync(ReadDPE1, null);
        }
        
        /// <remarks/>
        public void ReadDPEAsync(ReadDPE ReadDPE1, object userState) {
            if ((this.ReadDPEOperationCompleted == null)) {
                this.ReadDPEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReadDPEOperationCompleted);
            }
            this.InvokeAsync("ReadDPE", new object[] {
                        ReadDPE1}, this.ReadDPEOperationCompleted, userState);
        }
        
        private void OnReadDPEOperationCompleted(object arg) {
            if ((this.ReadDPECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReadDPECompleted(this, new ReadDPECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/WSDL/DPEService/v1.0#WriteDPE", RequestNamespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0", ResponseNamespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Status")]
        public Status1 WriteDPE([System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")] ContextType Context, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string EhcHandle, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string HpcHandle, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] DPEDocument) {
            object[] results = this.Invoke("WriteDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        DPEDocument});
            return ((Status1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginWriteDPE(ContextType Context, string EhcHandle, string HpcHandle, byte[] DPEDocument, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("WriteDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        DPEDocument}, callback, asyncState);
        }
        
        /// <remarks/>
        public Status1 EndWriteDPE(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Status1)(results[0]));
        }
        
        /// <remarks/>
        public void WriteDPEAsync(ContextType Context, string EhcHandle, string HpcHandle, byte[] DPEDocument) {
            this.WriteDPEAsync(Context, EhcHandle, HpcHandle, DPEDocument, null);
        }
        
        /// <remarks/>
        public void WriteDPEAsync(ContextType Context, string EhcHandle, string HpcHandle, byte[] DPEDocument, object userState) {
            if ((this.WriteDPEOperationCompleted == null)) {
                this.WriteDPEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWriteDPEOperationCompleted);
            }
            this.InvokeAsync("WriteDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle,
                        DPEDocument}, this.WriteDPEOperationCompleted, userState);
        }
        
        private void OnWriteDPEOperationCompleted(object arg) {
            if ((this.WriteDPECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WriteDPECompleted(this, new WriteDPECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/nfds/WSDL/DPEService/v1.0#EraseDPE", RequestNamespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0", ResponseNamespace="http://ws.gematik.de/conn/nfds/DPEService/v1.0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Status")]
        public Status1 EraseDPE([System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorContext/v2.0")] ContextType Context, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string EhcHandle, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://ws.gematik.de/conn/ConnectorCommon/v5.0")] string HpcHandle) {
            object[] results = this.Invoke("EraseDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle});
            return ((Status1)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEraseDPE(ContextType Context, string EhcHandle, string HpcHandle, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EraseDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle}, callback, asyncState);
        }
        
        /// <remarks/>
        public Status1 EndEraseDPE(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Status1)(results[0]));
        }
        
        /// <remarks/>
        public void EraseDPEAsync(ContextType Context, string EhcHandle, string HpcHandle) {
            this.EraseDPEAsync(Context, EhcHandle, HpcHandle, null);
        }
        
        /// <remarks/>
        public void EraseDPEAsync(ContextType Context, string EhcHandle, string HpcHandle, object userState) {
            if ((this.EraseDPEOperationCompleted == null)) {
                this.EraseDPEOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEraseDPEOperationCompleted);
            }
            this.InvokeAsync("EraseDPE", new object[] {
                        Context,
                        EhcHandle,
                        HpcHandle}, this.EraseDPEOperationCompleted, userState);
        }
        
        private void OnEraseDPEOperationCompleted(object arg) {
            if ((this.EraseDPECompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EraseDPECompleted(this, new EraseDPECompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
