using System;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Newtonsoft.Json;
using Prilaria.AccountManager.Ausnahmen;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// HTTP-Client für die Kontofunktionen des Clientmoduls (Abwesenheitsnotiz, Passwort),
    /// mit den Datenklassen aus IbmCmRest.cs
    /// </summary>
    internal class ClientModulRest
    {
        private readonly string _lokaleUrl;
        private readonly HttpClientHandler _clientHandler;

        /// <param name="ipAdresse">Ip-Adresse der Clientmodulinstanz</param>
        /// <param name="httpPort">Port der Clientmodulinstanz</param>
        /// <param name="zertifikatPfad">PKCS#12-Clientzertifikat für die Anmeldung am Clientmodul</param>
        public ClientModulRest(string ipAdresse, int httpPort, string zertifikatPfad, string zertifikatPasswort)
        {
            _lokaleUrl = "https://" + ipAdresse + ":" + httpPort + "/";
            _clientHandler = new HttpClientHandler();
            _clientHandler.SslProtocols = SslProtocols.Tls12;
            if (!string.IsNullOrEmpty(zertifikatPfad) && System.IO.File.Exists(zertifikatPfad))
                _clientHandler.ClientCertificates.Add(new X509Certificate2(zertifikatPfad, zertifikatPasswort));
        }

        public OOOResponse GibAbwesenheit(StandardRequest request)
        {
            return Senden<OOOResponse>("cm/getooo", request, "Abfrage der Abwesenheitsnotiz");
        }

        public OOOResponse SetzenAbwesenheit(OOORequest request)
        {
            return Senden<OOOResponse>("cm/setooo", request, "Eintragung der Abwesenheitsnotiz");
        }

        public StandardResponse AendernPasswort(PasswordRequest request)
        {
            return Senden<StandardResponse>("cm/password", request, "Änderung des Passworts");
        }

        /// <summary>
        /// sendet die Anfrage als JSON; ein HTTP-Fehler oder ein errortext der Antwort wird als RestException geworfen
        /// </summary>
        private T Senden<T>(string pfad, object request, string aktion) where T : StandardResponse
        {
            HttpResponseMessage result;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                var client = new HttpClient(_clientHandler, false);
                result = client.PostAsync(_lokaleUrl + pfad, content).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                throw new RestException("Bei der " + aktion + " war das Clientmodul nicht erreichbar: " + ex.Message);
            }
            if (result.StatusCode != HttpStatusCode.OK)
                throw new RestException("Die " + aktion + " über das Clientmodul war nicht erfolgreich. (" + result.StatusCode.ToString() + ")");
            var antwort = JsonConvert.DeserializeObject<T>(result.Content.ReadAsStringAsync().Result);
            if (!string.IsNullOrEmpty(antwort.errortext))
                throw new RestException("Bei der " + aktion + " ist folgender Fehler aufgetreten: " + antwort.errortext);
            return antwort;
        }
    }
}
