/*
 * Account-manager base exception that carries, besides the message, an optional instruction text
 * (Handlungsanweisung) and renders the exception chain in two ways: a customer text built from
 * every link of the InnerException chain, and a logger text taken from the innermost exception.
 * The instruction is written and read under one serialization key.
 */
using System;
using System.Runtime.Serialization;

namespace Prilaria.AccountManager.Ausnahmen {
    [Serializable]
    abstract class AccountManagerException : Exception {
        public AccountManagerException() {
            Handlungsanweisung = "";
        }

        /// <summary>
        /// Handlungsanweisung stays null here; KundenAnzeige treats null and empty the same.
        /// </summary>
        public AccountManagerException( string message ) : base( message ) { }
        public AccountManagerException( string message, Exception inner ) : base( message, inner ) { }
        public AccountManagerException( string message, string handlungsAnweisung ) : base( message ) {
            Handlungsanweisung = handlungsAnweisung;
        }
        public AccountManagerException( string message, string handlungsAnweisung, Exception inner ) : base( message, inner ) {
            Handlungsanweisung = handlungsAnweisung;
        }

        public string Handlungsanweisung {
            get; set;
        }
        public string KundenAnzeige() {

            var meldung = "";

            var handlungsanweisungen = "";
            var gruende = "";

            // Only AccountManagerException links add instructions, but any link with a message
            // adds a reason. Example: outer with instruction "A" and message "x" wrapping a plain
            // exception "y" gives "A\n\nx\nweil\ny".
            for( var aktuell = this as Exception; aktuell != null; aktuell = aktuell.InnerException ) {
                var ausnahme = aktuell as AccountManagerException;
                if( ausnahme != null && !string.IsNullOrEmpty( ausnahme.Handlungsanweisung ) ) {
                    if( handlungsanweisungen == "" ) {
                        handlungsanweisungen = ausnahme.Handlungsanweisung;
                    } else {
                        handlungsanweisungen = handlungsanweisungen + "\noder\n" + ausnahme.Handlungsanweisung;
                    }
                }
                    
                if( !string.IsNullOrEmpty( aktuell.Message ) ) {
                    if( gruende == "" ) {
                        gruende = aktuell.Message;
                    } else {
                        gruende = gruende + "\nweil\n" + aktuell.Message;
                    }
                }
            }

            // The blank-line separator appears only when some instruction was found.
            if( handlungsanweisungen != "" ) {
                meldung = handlungsanweisungen + "\n\n";
            }
            meldung += gruende;

            return meldung;
        }

        public string LoggerAnzeige() {
            var current = this as Exception;
            // Only the innermost exception's ToString is returned, so outer messages are left out.
            while( current.InnerException != null ) {
                current = current.InnerException;
            }
            return current.ToString();
        }

        /// <summary>
        /// The key must match the one written in GetObjectData.
        /// </summary>
        protected AccountManagerException( SerializationInfo info, StreamingContext context ) : base( info, context ) {
            this.Handlungsanweisung = info.GetString( "Handlungsanweisung" );
        }

        public override void GetObjectData( SerializationInfo info, StreamingContext context ) {
            base.GetObjectData( info, context );

            info.AddValue( "Handlungsanweisung", this.Handlungsanweisung );
        }
    }
}
