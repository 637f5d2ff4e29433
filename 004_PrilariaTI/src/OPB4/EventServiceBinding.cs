namespace Prilaria.TI.OPB4 {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="EventServiceBinding", Namespace="http://ws.gematik.de/conn/EventService/WSDL/v7.2")]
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
    public class EventServiceBinding : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback SubscribeOperationCompleted;
        
        private System.Threading.SendOrPostCallback UnsubscribeOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSubscriptionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetResourceInformationOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCardTerminalsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCardsOperationCompleted;

        private System.Threading.SendOrPostCallback RenewSubscriptionsOperationCompleted;

        /// <remarks/>
        public EventServiceBinding() {
            this.Url = "http://ti-konnektor/eventservice";
        }
        
        /// <remarks/>
        public event SubscribeCompletedEventHandler SubscribeCompleted;
        
        /// <remarks/>
        public event UnsubscribeCompletedEventHandler UnsubscribeCompleted;
        
        /// <remarks/>
        public event GetSubscriptionCompletedEventHandler GetSubscriptionCompleted;
        
        /// <remarks/>
        public event GetResourceInformationCompletedEventHandler GetResourceInformationCompleted;
        
        /// <remarks/>
        public event GetCardTerminalsCompletedEventHandler GetCardTerminalsCompleted;
        
        /// <remarks/>
        public event GetCardsCompletedEventHandler GetCardsCompleted;

        /// <remarks/>
        public event RenewSubscriptionsCompletedEventHandler RenewSubscriptionsCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#Subscribe", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("SubscribeResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public SubscribeResponse Subscribe([System.Xml.Serialization.XmlElementAttribute("Subscribe", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] Subscribe Subscribe1) {
            object[] results = this.Invoke("Subscribe", new object[] {
                        Subscribe1});
            return ((SubscribeResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSubscribe(Subscribe Subscribe1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Subscribe", new object[] {
                        Subscribe1}, callback, asyncState);
        }
        
        /// <remarks/>
        public SubscribeResponse EndSubscribe(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((SubscribeResponse)(results[0]));
        }
        
        /// <remarks/>
        public void SubscribeAsync(Subscribe Subscribe1) {
            this.SubscribeAsync(Subscribe1, null);
        }
        
        /// <remarks/>
        public void SubscribeAsync(Subscribe Subscribe1, object userState) {
            if ((this.SubscribeOperationCompleted == null)) {
                this.SubscribeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubscribeOperationCompleted);
            }
            this.InvokeAsync("Subscribe", new object[] {
                        Subscribe1}, this.SubscribeOperationCompleted, userState);
        }
        
        private void OnSubscribeOperationCompleted(object arg) {
            if ((this.SubscribeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubscribeCompleted(this, new SubscribeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#Unsubscribe", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("UnsubscribeResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public UnsubscribeResponse Unsubscribe([System.Xml.Serialization.XmlElementAttribute("Unsubscribe", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] Unsubscribe Unsubscribe1) {
            object[] results = this.Invoke("Unsubscribe", new object[] {
                        Unsubscribe1});
            return ((UnsubscribeResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUnsubscribe(Unsubscribe Unsubscribe1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Unsubscribe", new object[] {
                        Unsubscribe1}, callback, asyncState);
        }
        
        /// <remarks/>
        public UnsubscribeResponse EndUnsubscribe(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((UnsubscribeResponse)(results[0]));
        }
        
        /// <remarks/>
        public void UnsubscribeAsync(Unsubscribe Unsubscribe1) {
            this.UnsubscribeAsync(Unsubscribe1, null);
        }
        
        /// <remarks/>
        public void UnsubscribeAsync(Unsubscribe Unsubscribe1, object userState) {
            if ((this.UnsubscribeOperationCompleted == null)) {
                this.UnsubscribeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUnsubscribeOperationCompleted);
            }
            this.InvokeAsync("Unsubscribe", new object[] {
                        Unsubscribe1}, this.UnsubscribeOperationCompleted, userState);
        }
        
        private void OnUnsubscribeOperationCompleted(object arg) {
            if ((this.UnsubscribeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UnsubscribeCompleted(this, new UnsubscribeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#GetSubscription", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetSubscriptionResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public GetSubscriptionResponse GetSubscription([System.Xml.Serialization.XmlElementAttribute("GetSubscription", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] GetSubscription GetSubscription1) {
            object[] results = this.Invoke("GetSubscription", new object[] {
                        GetSubscription1});
            return ((GetSubscriptionResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetSubscription(GetSubscription GetSubscription1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetSubscription", new object[] {
                        GetSubscription1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetSubscriptionResponse EndGetSubscription(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetSubscriptionResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetSubscriptionAsync(GetSubscription GetSubscription1) {
            this.GetSubscriptionAsync(GetSubscription1, null);
        }
        
        /// <remarks/>
        public void GetSubscriptionAsync(GetSubscription GetSubscription1, object userState) {
            if ((this.GetSubscriptionOperationCompleted == null)) {
                this.GetSubscriptionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSubscriptionOperationCompleted);
            }
            this.InvokeAsync("GetSubscription", new object[] {
                        GetSubscription1}, this.GetSubscriptionOperationCompleted, userState);
        }
        
        private void OnGetSubscriptionOperationCompleted(object arg) {
            if ((this.GetSubscriptionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSubscriptionCompleted(this, new GetSubscriptionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#GetResourceInformation", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetResourceInformationResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public GetResourceInformationResponse GetResourceInformation([System.Xml.Serialization.XmlElementAttribute("GetResourceInformation", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] GetResourceInformation GetResourceInformation1) {
            object[] results = this.Invoke("GetResourceInformation", new object[] {
                        GetResourceInformation1});
            return ((GetResourceInformationResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetResourceInformation(GetResourceInformation GetResourceInformation1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetResourceInformation", new object[] {
                        GetResourceInformation1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetResourceInformationResponse EndGetResourceInformation(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetResourceInformationResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetResourceInformationAsync(GetResourceInformation GetResourceInformation1) {
            this.GetResourceInformationAsync(GetResourceInformation1, null);
        }
        
        /// <remarks/>
        public void GetResourceInformationAsync(GetResourceInformation GetResourceInformation1, object userState) {
            if ((this.GetResourceInformationOperationCompleted == null)) {
                this.GetResourceInformationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetResourceInformationOperationCompleted);
            }
            this.InvokeAsync("GetResourceInformation", new object[] {
                        GetResourceInformation1}, this.GetResourceInformationOperationCompleted, userState);
        }
        
        private void OnGetResourceInformationOperationCompleted(object arg) {
            if ((this.GetResourceInformationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetResourceInformationCompleted(this, new GetResourceInformationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#GetCardTerminals", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetCardTerminalsResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public GetCardTerminalsResponse GetCardTerminals([System.Xml.Serialization.XmlElementAttribute("GetCardTerminals", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] GetCardTerminals GetCardTerminals1) {
            object[] results = this.Invoke("GetCardTerminals", new object[] {
                        GetCardTerminals1});
            return ((GetCardTerminalsResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCardTerminals(GetCardTerminals GetCardTerminals1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCardTerminals", new object[] {
                        GetCardTerminals1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetCardTerminalsResponse EndGetCardTerminals(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetCardTerminalsResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetCardTerminalsAsync(GetCardTerminals GetCardTerminals1) {
            this.GetCardTerminalsAsync(GetCardTerminals1, null);
        }
        
        /// <remarks/>
        public void GetCardTerminalsAsync(GetCardTerminals GetCardTerminals1, object userState) {
            if ((this.GetCardTerminalsOperationCompleted == null)) {
                this.GetCardTerminalsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCardTerminalsOperationCompleted);
            }
            this.InvokeAsync("GetCardTerminals", new object[] {
                        GetCardTerminals1}, this.GetCardTerminalsOperationCompleted, userState);
        }
        
        private void OnGetCardTerminalsOperationCompleted(object arg) {
            if ((this.GetCardTerminalsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCardTerminalsCompleted(this, new GetCardTerminalsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#GetCards", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetCardsResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public GetCardsResponse GetCards([System.Xml.Serialization.XmlElementAttribute("GetCards", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] GetCards GetCards1) {
            object[] results = this.Invoke("GetCards", new object[] {
                        GetCards1});
            return ((GetCardsResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetCards(GetCards GetCards1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCards", new object[] {
                        GetCards1}, callback, asyncState);
        }
        
        /// <remarks/>
        public GetCardsResponse EndGetCards(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GetCardsResponse)(results[0]));
        }
        
        /// <remarks/>
        public void GetCardsAsync(GetCards GetCards1) {
            this.GetCardsAsync(GetCards1, null);
        }
        
        /// <remarks/>
        public void GetCardsAsync(GetCards GetCards1, object userState) {
            if ((this.GetCardsOperationCompleted == null)) {
                this.GetCardsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCardsOperationCompleted);
            }
            this.InvokeAsync("GetCards", new object[] {
                        GetCards1}, this.GetCardsOperationCompleted, userState);
        }
        
        private void OnGetCardsOperationCompleted(object arg) {
            if ((this.GetCardsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCardsCompleted(this, new GetCardsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://ws.gematik.de/conn/EventService/v7.2#RenewSubscriptions", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("RenewSubscriptionsResponse", Namespace="http://ws.gematik.de/conn/EventService/v7.2")]
        public RenewSubscriptionsResponse RenewSubscriptions([System.Xml.Serialization.XmlElementAttribute("RenewSubscriptions", Namespace="http://ws.gematik.de/conn/EventService/v7.2")] RenewSubscriptions RenewSubscriptions1) {
            object[] results = this.Invoke("RenewSubscriptions", new object[] {
                        RenewSubscriptions1});
            return ((RenewSubscriptionsResponse)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRenewSubscriptions(RenewSubscriptions RenewSubscriptions1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenewSubscriptions", new object[] {
                        RenewSubscriptions1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RenewSubscriptionsResponse EndRenewSubscriptions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RenewSubscriptionsResponse)(results[0]));
        }
        
        /// <remarks/>
        public void RenewSubscriptionsAsync(RenewSubscriptions RenewSubscriptions1) {
            this.RenewSubscriptionsAsync(RenewSubscriptions1, null);
        }
        
        /// <remarks/>
        public void RenewSubscriptionsAsync(RenewSubscriptions RenewSubscriptions1, object userState) {
            if ((this.RenewSubscriptionsOperationCompleted == null)) {
                this.RenewSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRenewSubscriptionsOperationCompleted);
            }
            this.InvokeAsync("RenewSubscriptions", new object[] {
                        RenewSubscriptions1}, this.RenewSubscriptionsOperationCompleted, userState);
        }
        
        private void OnRenewSubscriptionsOperationCompleted(object arg) {
            if ((this.RenewSubscriptionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenewSubscriptionsCompleted(this, new RenewSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}
