// The async delegates and EventArgs that wsdl writes beside the bindings of this folder (made from the bindings' own Begin/End/On*Completed members).
namespace Prilaria.TI.OPB4
{
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ExternalAuthenticateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ExternalAuthenticateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ExternalAuthenticateResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ExternalAuthenticateResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class VerifyPinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal VerifyPinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public PinResponseType Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ChangePinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ChangePinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public PinResponseType Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class UnblockPinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal UnblockPinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public PinResponseType Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetPinStatusCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetPinStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetPinStatusResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetPinStatusResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class EnablePinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal EnablePinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public PinResponseType Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DisablePinCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal DisablePinCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public PinResponseType Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((PinResponseType)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadDPECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ReadDPECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ReadDPEResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadDPEResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class WriteDPECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal WriteDPECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public Status1 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((Status1)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class EraseDPECompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal EraseDPECompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public Status1 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((Status1)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class SubscribeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal SubscribeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public SubscribeResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((SubscribeResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class UnsubscribeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal UnsubscribeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public UnsubscribeResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((UnsubscribeResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetSubscriptionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetSubscriptionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetSubscriptionResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetSubscriptionResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetResourceInformationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetResourceInformationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetResourceInformationResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetResourceInformationResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetCardTerminalsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetCardTerminalsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetCardTerminalsResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetCardTerminalsResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetCardsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetCardsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetCardsResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetCardsResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class RenewSubscriptionsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal RenewSubscriptionsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public RenewSubscriptionsResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((RenewSubscriptionsResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class CheckCertificateExpirationCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal CheckCertificateExpirationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public CheckCertificateExpirationResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((CheckCertificateExpirationResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadCardCertificateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ReadCardCertificateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ReadCardCertificateResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadCardCertificateResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class VerifyCertificateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal VerifyCertificateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public VerifyCertificateResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((VerifyCertificateResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadMPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ReadMPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ReadMPResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadMPResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class WriteMPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal WriteMPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public WriteMPResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((WriteMPResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadNFDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ReadNFDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ReadNFDResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadNFDResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class WriteNFDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal WriteNFDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public Status2 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((Status2)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class EraseNFDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal EraseNFDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public Status2 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((Status2)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class VerifyDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal VerifyDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public VerifyDocumentResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((VerifyDocumentResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class SignDocumentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal SignDocumentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public SignResponse[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((SignResponse[])(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetJobNumberCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetJobNumberCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetJobNumberResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetJobNumberResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class StopSignatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal StopSignatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public StopSignatureResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((StopSignatureResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ActivateComfortSignatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ActivateComfortSignatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ActivateComfortSignatureResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ActivateComfortSignatureResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DeactivateComfortSignatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal DeactivateComfortSignatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public DeactivateComfortSignatureResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DeactivateComfortSignatureResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetSignatureModeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetSignatureModeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetSignatureModeResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetSignatureModeResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class VerifyDocumentCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal VerifyDocumentCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public VerifyDocumentResponse1 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((VerifyDocumentResponse1)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class SignDocumentCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal SignDocumentCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public SignResponse1[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((SignResponse1[])(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetJobNumberCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal GetJobNumberCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public GetJobNumberResponse1 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((GetJobNumberResponse1)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class StopSignatureCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal StopSignatureCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public StopSignatureResponse1 Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((StopSignatureResponse1)(this.results[0]));
            }
        }
    }

    public delegate void ExternalAuthenticateCompletedEventHandler(object sender, ExternalAuthenticateCompletedEventArgs e);
    public delegate void VerifyPinCompletedEventHandler(object sender, VerifyPinCompletedEventArgs e);
    public delegate void ChangePinCompletedEventHandler(object sender, ChangePinCompletedEventArgs e);
    public delegate void UnblockPinCompletedEventHandler(object sender, UnblockPinCompletedEventArgs e);
    public delegate void GetPinStatusCompletedEventHandler(object sender, GetPinStatusCompletedEventArgs e);
    public delegate void EnablePinCompletedEventHandler(object sender, EnablePinCompletedEventArgs e);
    public delegate void DisablePinCompletedEventHandler(object sender, DisablePinCompletedEventArgs e);
    public delegate void ReadDPECompletedEventHandler(object sender, ReadDPECompletedEventArgs e);
    public delegate void WriteDPECompletedEventHandler(object sender, WriteDPECompletedEventArgs e);
    public delegate void EraseDPECompletedEventHandler(object sender, EraseDPECompletedEventArgs e);
    public delegate void SubscribeCompletedEventHandler(object sender, SubscribeCompletedEventArgs e);
    public delegate void UnsubscribeCompletedEventHandler(object sender, UnsubscribeCompletedEventArgs e);
    public delegate void GetSubscriptionCompletedEventHandler(object sender, GetSubscriptionCompletedEventArgs e);
    public delegate void GetResourceInformationCompletedEventHandler(object sender, GetResourceInformationCompletedEventArgs e);
    public delegate void GetCardTerminalsCompletedEventHandler(object sender, GetCardTerminalsCompletedEventArgs e);
    public delegate void GetCardsCompletedEventHandler(object sender, GetCardsCompletedEventArgs e);
    public delegate void RenewSubscriptionsCompletedEventHandler(object sender, RenewSubscriptionsCompletedEventArgs e);
    public delegate void CheckCertificateExpirationCompletedEventHandler(object sender, CheckCertificateExpirationCompletedEventArgs e);
    public delegate void ReadCardCertificateCompletedEventHandler(object sender, ReadCardCertificateCompletedEventArgs e);
    public delegate void VerifyCertificateCompletedEventHandler(object sender, VerifyCertificateCompletedEventArgs e);
    public delegate void ReadMPCompletedEventHandler(object sender, ReadMPCompletedEventArgs e);
    public delegate void WriteMPCompletedEventHandler(object sender, WriteMPCompletedEventArgs e);
    public delegate void ReadConsentCompletedEventHandler(object sender, ReadConsentCompletedEventArgs e);
    public delegate void WriteConsentCompletedEventHandler(object sender, WriteConsentCompletedEventArgs e);
    public delegate void DeleteConsentCompletedEventHandler(object sender, DeleteConsentCompletedEventArgs e);
    public delegate void ReadVSDCompletedEventHandler(object sender, ReadVSDCompletedEventArgs e);
    public delegate void ReadNFDCompletedEventHandler(object sender, ReadNFDCompletedEventArgs e);
    public delegate void WriteNFDCompletedEventHandler(object sender, WriteNFDCompletedEventArgs e);
    public delegate void EraseNFDCompletedEventHandler(object sender, EraseNFDCompletedEventArgs e);
    public delegate void RequestCardCompletedEventHandler(object sender, RequestCardCompletedEventArgs e);
    public delegate void EjectCardCompletedEventHandler(object sender, EjectCardCompletedEventArgs e);
    public delegate void VerifyDocumentCompletedEventHandler(object sender, VerifyDocumentCompletedEventArgs e);
    public delegate void SignDocumentCompletedEventHandler(object sender, SignDocumentCompletedEventArgs e);
    public delegate void GetJobNumberCompletedEventHandler(object sender, GetJobNumberCompletedEventArgs e);
    public delegate void StopSignatureCompletedEventHandler(object sender, StopSignatureCompletedEventArgs e);
    public delegate void ActivateComfortSignatureCompletedEventHandler(object sender, ActivateComfortSignatureCompletedEventArgs e);
    public delegate void DeactivateComfortSignatureCompletedEventHandler(object sender, DeactivateComfortSignatureCompletedEventArgs e);
    public delegate void GetSignatureModeCompletedEventHandler(object sender, GetSignatureModeCompletedEventArgs e);
    public delegate void VerifyDocumentCompletedEventHandler1(object sender, VerifyDocumentCompletedEventArgs1 e);
    public delegate void SignDocumentCompletedEventHandler1(object sender, SignDocumentCompletedEventArgs1 e);
    public delegate void GetJobNumberCompletedEventHandler1(object sender, GetJobNumberCompletedEventArgs1 e);
    public delegate void StopSignatureCompletedEventHandler1(object sender, StopSignatureCompletedEventArgs1 e);
}
