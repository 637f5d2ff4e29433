using System;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Prilaria.TI.OPB4 {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CardServiceBinding", Namespace="http://ws.gematik.de/conn/CardService/WSDL/v8.1")]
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
    public class CardServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback VerifyPinOperationCompleted;
        
        private System.Threading.SendOrPostCallback ChangePinOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnblockPinOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetPinStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback EnablePinOperationCompleted;
        
        private System.Threading.SendOrPostCallback DisablePinOperationCompleted;
        
        /// <remarks/>
        public CardServiceBinding() {
            this.Url = "http://ti-konnektor/cardservice";
        }
        
        /// <remarks/>
        public event VerifyPinCompletedEventHandler VerifyPinCompleted;
        
        /// <remarks/>
        public event ChangePinCompletedEventHandler ChangePinCompleted;
        
        /// <remarks/>
        public event UnblockPinCompletedEventHandler UnblockPinCompleted;
        
        /// <remarks/>
        public event GetPinStatusCompletedEventHandler GetPinStatusCompleted;
        
        /// <remarks/>
        public event EnablePinCompletedEventHandler EnablePinCompleted;
        
        /// <remarks/>
        public event DisablePinCompletedEventHandler DisablePinCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#VerifyPin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("VerifyPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType VerifyPin([System.Xml.Serialization.XmlElementAttribute("VerifyPin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] VerifyPin VerifyPin1) {
            object[] results = this.Invoke("VerifyPin", new object[] {
                        VerifyPin1});
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginVerifyPin(VerifyPin VerifyPin1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("VerifyPin", new object[] {
                        VerifyPin1}, callback, asyncState);
        }
        
        /// <remarks/>
        public PinResponseType EndVerifyPin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public void VerifyPinAsync(VerifyPin VerifyPin1) {
            this.VerifyPinAsync(VerifyPin1, null);
        }
        
        /// <remarks/>
        public void VerifyPinAsync(VerifyPin VerifyPin1, object userState) {
            if ((this.VerifyPinOperationCompleted == null)) {
                this.VerifyPinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnVerifyPinOperationCompleted);
            }
            this.InvokeAsync("VerifyPin", new object[] {
                        VerifyPin1}, this.VerifyPinOperationCompleted, userState);
        }
        
        private void OnVerifyPinOperationCompleted(object arg) {
            if ((this.VerifyPinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.VerifyPinCompleted(this, new VerifyPinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#ChangePin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("ChangePinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType ChangePin([System.Xml.Serialization.XmlElementAttribute("ChangePin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] ChangePin ChangePin1) {
            object[] results = this.Invoke("ChangePin", new object[] {
                        ChangePin1});
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginChangePin(ChangePin ChangePin1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ChangePin", new object[] {
                        ChangePin1}, callback, asyncState);
        }
        
        /// <remarks/>
        public PinResponseType EndChangePin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public void ChangePinAsync(ChangePin ChangePin1) {
            this.ChangePinAsync(ChangePin1, null);
        }
        
        /// <remarks/>
        public void ChangePinAsync(ChangePin ChangePin1, object userState) {
            if ((this.ChangePinOperationCompleted == null)) {
                this.ChangePinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnChangePinOperationCompleted);
            }
            this.InvokeAsync("ChangePin", new object[] {
                        ChangePin1}, this.ChangePinOperationCompleted, userState);
        }
        
        private void OnChangePinOperationCompleted(object arg) {
            if ((this.ChangePinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ChangePinCompleted(this, new ChangePinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#UnblockPin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("UnblockPinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType UnblockPin([System.Xml.Serialization.XmlElementAttribute("UnblockPin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] UnblockPin UnblockPin1) {
            object[] results = this.Invoke("UnblockPin", new object[] {
                        UnblockPin1});
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnblockPin(UnblockPin UnblockPin1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UnblockPin", new object[] {
                        UnblockPin1}, callback, asyncState);
        }
        
        /// <remarks/>
        public PinResponseType EndUnblockPin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public void UnblockPinAsync(UnblockPin UnblockPin1) {
            this.UnblockPinAsync(UnblockPin1, null);
        }
        
        /// <remarks/>
        public void UnblockPinAsync(UnblockPin UnblockPin1, object userState) {
            if ((this.UnblockPinOperationCompleted == null)) {
                this.UnblockPinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnblockPinOperationCompleted);
            }
            this.InvokeAsync("UnblockPin", new object[] {
                        UnblockPin1}, this.UnblockPinOperationCompleted, userState);
        }
        
        private void OnUnblockPinOperationCompleted(object arg) {
            if ((this.UnblockPinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnblockPinCompleted(this, new UnblockPinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#GetPinStatus", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetPinStatusResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public GetPinStatusResponse GetPinStatus([System.Xml.Serialization.XmlElementAttribute("GetPinStatus", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] GetPinStatus GetPinStatus1) {
            object[] results = this.Invoke("GetPinStatus", new object[] {
                        GetPinStatus1});
            return ((GetPinStatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetPinStatus(GetPinStatus GetPinStatus1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetPinStatus", new object[] {
                        GetPinStatus1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetPinStatusResponse EndGetPinStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetPinStatusResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetPinStatusAsync(GetPinStatus GetPinStatus1) {
            this.GetPinStatusAsync(GetPinStatus1, null);
        }
        
        /// <remarks/>
        public void GetPinStatusAsync(GetPinStatus GetPinStatus1, object userState) {
            if ((this.GetPinStatusOperationCompleted == null)) {
                this.GetPinStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetPinStatusOperationCompleted);
            }
            this.InvokeAsync("GetPinStatus", new object[] {
                        GetPinStatus1}, this.GetPinStatusOperationCompleted, userState);
        }
        
        private void OnGetPinStatusOperationCompleted(object arg) {
            if ((this.GetPinStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetPinStatusCompleted(this, new GetPinStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#EnablePin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("EnablePinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType EnablePin([System.Xml.Serialization.XmlElementAttribute("EnablePin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] EnablePin EnablePin1) {
            object[] results = this.Invoke("EnablePin", new object[] {
                        EnablePin1});
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginEnablePin(EnablePin EnablePin1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("EnablePin", new object[] {
                        EnablePin1}, callback, asyncState);
        }
        
        /// <remarks/>
        public PinResponseType EndEnablePin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public void EnablePinAsync(EnablePin EnablePin1) {
            this.EnablePinAsync(EnablePin1, null);
        }
        
        /// <remarks/>
        public void EnablePinAsync(EnablePin EnablePin1, object userState) {
            if ((this.EnablePinOperationCompleted == null)) {
                this.EnablePinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEnablePinOperationCompleted);
            }
            this.InvokeAsync("EnablePin", new object[] {
                        EnablePin1}, this.EnablePinOperationCompleted, userState);
        }
        
        private void OnEnablePinOperationCompleted(object arg) {
            if ((this.EnablePinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EnablePinCompleted(this, new EnablePinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/CardService/v8.1#DisablePin", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("DisablePinResponse", Namespace="http://ws.gematik.de/conn/CardService/v8.1")]
        public PinResponseType DisablePin([System.Xml.Serialization.XmlElementAttribute("DisablePin", Namespace="http://ws.gematik.de/conn/CardService/v8.1")] DisablePin DisablePin1) {
            object[] results = this.Invoke("DisablePin", new object[] {
                        DisablePin1});
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDisablePin(DisablePin DisablePin1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DisablePin", new object[] {
                        DisablePin1}, callback, asyncState);
        }
        
        /// <remarks/>
        public PinResponseType EndDisablePin(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PinResponseType)(results[0]));
        }
        
        /// <remarks/>
        public void DisablePinAsync(DisablePin DisablePin1) {
            this.DisablePinAsync(DisablePin1, null);
        }
        
        /// <remarks/>
        public void DisablePinAsync(DisablePin DisablePin1, object userState) {
            if ((this.DisablePinOperationCompleted == null)) {
                this.DisablePinOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDisablePinOperationCompleted);
            }
            this.InvokeAsync("DisablePin", new object[] {
                        DisablePin1}, this.DisablePinOperationCompleted, userState);
        }
        
        private void OnDisablePinOperationCompleted(object arg) {
            if ((this.DisablePinCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DisablePinCompleted(this, new DisablePinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
