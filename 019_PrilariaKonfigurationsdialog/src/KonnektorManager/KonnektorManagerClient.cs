using System;
using System.Net;
using System.Text;

namespace Prilaria.KonnektorManager
{
    /// <summary>
    /// Login to the management interface of the Konnektor. The vendors' admin protocols are not known
    /// here: Login checks the account with HTTP Basic authentication against the vendor's management
    /// address (the one the dialog opens in the browser) and throws when the Konnektor refuses it.
    /// </summary>
    public class KonnektorManagerClient
    {
        private string _adresse;
        private string _anmeldung;

        /// <summary>
        /// Sets the management address for the vendor; unknown vendors have none.
        /// </summary>
        public void Init(string url, string herstellerId)
        {
            switch (herstellerId)
            {
                case "SECUN":
                    _adresse = "https://" + url + ":8500/management/";
                    break;
                case "RISEG":
                    _adresse = "https://" + url + ":8443/";
                    break;
                default:
                    throw new NotSupportedException("Für den Hersteller '" + herstellerId + "' ist kein Konnektormanagement bekannt.");
            }
        }

        public void Login(string nutzername, string passwort)
        {
            if (_adresse == null)
                throw new InvalidOperationException("Der KonnektorManagerClient wurde nicht initialisiert.");
            var anmeldung = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(nutzername + ":" + passwort));
            var anfrage = (HttpWebRequest)WebRequest.Create(_adresse);
            anfrage.Headers[HttpRequestHeader.Authorization] = anmeldung;
            anfrage.Timeout = 10000;
            // Non-2xx answers (401 for wrong data) throw a WebException.
            using (anfrage.GetResponse())
            {
            }
            _anmeldung = anmeldung;
        }

        public void Logout()
        {
            if (_anmeldung == null)
                throw new InvalidOperationException("Es besteht keine Anmeldung am Konnektormanagement.");
            _anmeldung = null;
        }
    }
}
