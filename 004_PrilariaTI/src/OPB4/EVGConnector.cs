using Prilaria.Logger;
using System;
using System.Diagnostics;

namespace Prilaria.TI.OPB4
{   
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadConsentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;
        internal ReadConsentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }
        public ReadConsentResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadConsentResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class WriteConsentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {    
        private object[] results;

        internal WriteConsentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public WriteConsentResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((WriteConsentResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class DeleteConsentCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {    
        private object[] results;

        internal DeleteConsentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public DeleteConsentResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((DeleteConsentResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class ReadVSDCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {    
        private object[] results;

        internal ReadVSDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public ReadVSDResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((ReadVSDResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class RequestCardCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {    
        private object[] results;

        internal RequestCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, 
                object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public RequestCardResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((RequestCardResponse)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCode("wsdl", "4.8.3928.0")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.ComponentModel.DesignerCategory("code")]
    public class EjectCardCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {    
        private object[] results;

        internal EjectCardCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, 
                object userState) : 
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public EjectCardResponse Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((EjectCardResponse)(this.results[0]));
            }
        }
    }
  }
