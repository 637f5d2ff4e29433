/*
 * Talks to a client module over HTTPS, posting JSON to endpoints under am/ to query, register or
 * deregister an account for a card handle and to list card handles. The constructor picks the CETP
 * configuration of the given workplace and loads its PKCS#12 client certificate into one TLS 1.2
 * handler that every later request shares. Each account operation first runs the card query with
 * the same credentials and then posts its own request. A status other than 200 or a non-empty
 * errortext becomes a RestException, and any other failure is wrapped in a plain Exception naming
 * the operation. All calls block until the response arrives.
 */
using Newtonsoft.Json;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Interface.Logging;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Adminstrationsmodul für Anmeldung im Clientmodul
    /// </summary>
    class AdministrationsModul
    {
        #region Felder

        /// <summary>
        /// Certificate read from the configured PKCS#12 file; it is null when the constructor
        /// returns before loading it or when the file is empty.
        /// </summary>
        private X509Certificate2 _clientZertifikat;
        /// <summary>
        /// Shared by every HttpClient that the request methods create, carrying the client
        /// certificate and the TLS 1.2 restriction. It stays null when the constructor finds no
        /// usable certificate path, so the request methods rely on that load having succeeded.
        /// </summary>
        private HttpClientHandler _clientHandler;
        private string _mandantId;
        private string _arbeitsPlatz;
        /// <summary>
        /// Taken from konnektor.ClientId and sent as clientSystemId in every request, next to the
        /// mandant and workplace ids.
        /// </summary>
        private string _clientId;
        /// <summary>
        /// Base address to which the endpoint paths are appended, always ending in a slash.
        /// </summary>
        private string _lokaleUrl;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor des Adminstrationsmodul für Anmeldung im Clientmodul
        /// </summary>
        /// <param name="tiMandantId">Mandantenbezeichnung laut TI-Spezifikation.</param>
        /// <param name="arbeitsPlatz">Arbeitsplatzbezeichnung laut TI-Spezifikation</param>
        /// <param name="konnektor">Der Konnektor.</param>
        /// <param name="ipAdresse">Ip-Adresse der Clientmodulinstanz</param>
        /// <param name="httpPort">Port der Clientmodulinstanz</param>
        /// <param name="logger">Die Logger-Instanz.</param>
        public AdministrationsModul( string tiMandantId, string arbeitsPlatz, Konnektor konnektor, string ipAdresse, int httpPort, IAccountLogger logger )
        {
            _mandantId = tiMandantId;
            _arbeitsPlatz = arbeitsPlatz;

            _clientId = konnektor.ClientId;
            LokaleIpAdresse = ipAdresse;
            _lokaleUrl = "https://" + ipAdresse + ":" + httpPort + "/";

            // Takes the first CETP entry whose Arbeitsplatz equals the given workplace exactly,
            // including case; no match yields null.
            var konfiguration = konnektor.CetpDaten.Where( c => c.Arbeitsplatz == _arbeitsPlatz ).FirstOrDefault();
            // A missing entry, an empty path or a file that does not exist only logs an error, and
            // the object is left without a certificate or handler.
            if( konfiguration == null || string.IsNullOrEmpty( konfiguration.ZertifikatPfad ) || !File.Exists( konfiguration.ZertifikatPfad ) )
            {
                logger.Logeintrag( "Es ist keine Clientzertifikat für den Konnektor vorhanden.", LoggingStufe.Fehler );
                return;
            }

            // Errors while reading the file or opening the PKCS#12 data are not caught here and
            // leave the constructor.
            EinlesenClientZertifikat( konfiguration.ZertifikatPfad, konfiguration.ZertifikatPasswort );
        }

        #endregion

        #region Öffentliche Eigenschaften

        public string LokaleIpAdresse { get; private set; }

        #endregion

        #region Öffentliche Methoden

        /// <summary>
        /// Newtonsoft.Json serializes these lower-case property names unchanged, so they form the
        /// JSON field names the client module receives and returns; renaming one changes the wire
        /// format.
        /// </summary>
        private class AmRequest
        {
            public string cardHandle { get; set; }
            public string clientSystemId { get; set; }
            public string mandantId { get; set; }
            public string userId { get; set; }
            public string workplaceId { get; set; }
            public string username { get; set; }
            public string password { get; set; }
        }

        /// <summary>
        /// Unlike AmRequest it carries no card handle and instead sends the list of ICCSNs to
        /// query.
        /// </summary>
        private class CardRequest
        {
            public string clientSystemId { get; set; }
            public string mandantId { get; set; }
            public string userId { get; set; }
            public string workplaceId { get; set; }
            public string username { get; set; }
            public string password { get; set; }
            public string[] iccsns { get; set; }
        }

        /// <summary>
        /// Only errortext and state are evaluated; code is deserialized but not read.
        /// </summary>
        private class StateResponse
        {
            public int code { get; set; }
            public string errortext { get; set; }
            public string state { get; set; }
        }

        private class RegisterResponse
        {
            public int code { get; set; }
            public string errortext { get; set; }
            public string pkcs12 { get; set; }
        }

        /// <summary>
        /// Of these fields GibKarten reads only handle.
        /// </summary>
        private class AmKarte
        {
            public string type { get; set; }
            public string holder { get; set; }
            public string ctId { get; set; }
            public int slotId { get; set; }
            public string handle { get; set; }
        }

        /// <summary>
        /// cards may be absent from the JSON, which leaves it null; GibKarten handles that case.
        /// </summary>
        private class CardResponse
        {
            public int code { get; set; }
            public string errortext { get; set; }
            public AmKarte[] cards { get; set; }
        }

        private class DeregisterResponse
        {
            public int code { get; set; }
            public string errortext { get; set; }
        }

        /// <summary>
        /// Maps the state reported by am/state to a KontoStatusTyp, returning Unbekannt when the
        /// reported state matches none of the cases.
        /// </summary>
        public KontoStatusTyp ErmittelnKontoStatus( string email, string passwort, string kartenHandle, string nutzerId )
        {
            try
            {
                // The card query runs first with the same credentials and a single empty ICCSN;
                // its result is discarded, but any failure it throws stops the status request
                // before it is sent.
                GibKarten( email, passwort, nutzerId, new List<string> { "" } );

                AmRequest requestContent = new AmRequest()
                {
                    cardHandle = kartenHandle,
                    clientSystemId = _clientId,
                    mandantId = _mandantId,
                    workplaceId = _arbeitsPlatz,
                    userId = nutzerId,
                    username = email,
                    password = passwort
                };

                var content = new StringContent( JsonConvert.SerializeObject( requestContent ), Encoding.UTF8, "application/json" );

                var client = new HttpClient( _clientHandler );
                // Blocks the calling thread until the response arrives; a new HttpClient is built
                // per call on the shared handler.
                HttpResponseMessage result = client.PostAsync( _lokaleUrl + "am/state", content ).GetAwaiter().GetResult();

                if( result.StatusCode == HttpStatusCode.OK )
                {
                    StateResponse stateResponse = JsonConvert.DeserializeObject<StateResponse>( result.Content.ReadAsStringAsync().Result );

                    // Success is decided by an empty errortext, not by the code field; a response
                    // without errortext counts as success.
                    if( string.IsNullOrEmpty( stateResponse.errortext ) )
                    {
                        // Comparison ignores case, so "Registered" becomes "registered" and yields
                        // Registriert; a null state throws here and ends up wrapped by the general
                        // catch.
                        switch( stateResponse.state.ToLower() )
                        {
                            case "registered":
                                return KontoStatusTyp.Registriert;
                            case "deregistered":
                                return KontoStatusTyp.Deregistriert;
                            case "unknown ":
                                return KontoStatusTyp.Unbekannt;
                            // Unmatched states leave the switch and reach the return of Unbekannt
                            // after the try block.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        throw new RestException( "Bei der Prüfung des Status der Emailadresse im Clientmodul ist folgender Fehler aufgetreten: " + stateResponse.errortext );
                    }
                }
                else
                {
                    // The enum name of the status is appended, for example "(NotFound)" for a 404.
                    throw new RestException( "Der Status der Emailadresse " + email + " konnte nicht abgefragt werden. (" + result.StatusCode.ToString() + ")" );
                }
            }
            catch( RestException )
            {
                // Rethrows RestException unchanged; without this clause the general catch below
                // would wrap it as well.
                throw;
            }
            catch( Exception ex )
            {

                // Every other failure, such as a TLS or connection error or unreadable JSON, is
                // wrapped with the original as inner exception.
                throw new Exception( "Ausnahme bei der Abfrage des Status für die Emailadresse  " + email + " beim Clientmodul", ex );
            }

            return KontoStatusTyp.Unbekannt;
        }

        /// <summary>
        /// Posts to am/register after the card query and returns true on success; every failure
        /// throws, so the method never returns false.
        /// </summary>
        public bool RegistrierenKonto(string email, string passwort, string kartenHandle, string nutzerId)
        {
            try
            {
                GibKarten( email, passwort, nutzerId, new List<string> { "" } );

                AmRequest requestContent = new AmRequest()
                {
                    cardHandle = kartenHandle,
                    clientSystemId = _clientId,
                    mandantId = _mandantId,
                    workplaceId = _arbeitsPlatz,
                    userId = nutzerId,
                    username = email,
                    password = passwort
                };

                var content = new StringContent( JsonConvert.SerializeObject( requestContent ), Encoding.UTF8, "application/json" );

                var client = new HttpClient( _clientHandler );
                HttpResponseMessage result = client.PostAsync( _lokaleUrl + "am/register", content ).GetAwaiter().GetResult();

                if( result.StatusCode == HttpStatusCode.OK )
                {
                    // The response is read as a StateResponse, and only its errortext is checked.
                    StateResponse stateResponse = JsonConvert.DeserializeObject<StateResponse>( result.Content.ReadAsStringAsync().Result );

                    if( string.IsNullOrEmpty( stateResponse.errortext ) )
                    {
                        return true;
                    }
                    else
                    {
                        throw new RestException( "Bei der Registrierung der Emailadresse ist folgender Fehler aufgetreten: " + stateResponse.errortext );
                    }
                }
                else
                {
                    throw new RestException( "Die Registrierung der Emailadresse " + email + " war nicht erfolgreich. (" + result.StatusCode.ToString() + ")" );
                }
            }
            catch( RestException )
            {
                throw;
            }
            catch( Exception ex )
            {

                throw new Exception( "Ausnahme bei der Registrierung der Emailadresse  " + email + ".", ex );
            }
        }

        /// <summary>
        /// Same flow as RegistrierenKonto against am/deregister; it returns true or throws.
        /// </summary>
        public bool DeregistrierenKonto(string email, string passwort, string kartenHandle, string nutzerId)
        {
            try
            {
                GibKarten( email, passwort, nutzerId, new List<string> { "" } );

                AmRequest requestContent = new AmRequest()
                {
                    cardHandle = kartenHandle,
                    clientSystemId = _clientId,
                    mandantId = _mandantId,
                    workplaceId = _arbeitsPlatz,
                    userId = nutzerId,
                    username = email,
                    password = passwort
                };

                var content = new StringContent( JsonConvert.SerializeObject( requestContent ), Encoding.UTF8, "application/json" );

                var client = new HttpClient( _clientHandler );
                HttpResponseMessage result = client.PostAsync( _lokaleUrl + "am/deregister", content ).GetAwaiter().GetResult();

                if( result.StatusCode == HttpStatusCode.OK )
                {
                    DeregisterResponse deregisterResponse = JsonConvert.DeserializeObject<DeregisterResponse>( result.Content.ReadAsStringAsync().Result );

                    if( string.IsNullOrEmpty( deregisterResponse.errortext ) )
                    {
                        return true;
                    }
                    else
                    {
                        throw new RestException( "Bei der Deregistrierung der Emailadresse ist folgender Fehler aufgetreten: " + deregisterResponse.errortext );
                    }
                }
                else
                {
                    throw new RestException( "Die Deregistrierung der Emailadresse " + email + " war nicht erfolgreich. (" + result.StatusCode.ToString() + ")" );
                }
            }
            catch( RestException )
            {
                throw;
            }
            catch( Exception ex )
            {

                throw new Exception( "Ausnahme bei der Deregistrierung der Emailadresse  " + email + ".", ex );
            }
        }

        /// <summary>
        /// Posts the given ICCSNs to am/cards and returns the handles of the cards the client
        /// module reports, or an empty list when it reports none.
        /// </summary>
        public List<string> GibKarten(string email, string passwort, string nutzerId, List<string> iccsn)
        {
            List<string> cardHandles = new List<string>();

            try
            {
                // iccsn is copied into an array for the request; a null list fails here and
                // surfaces as the wrapping Exception.
                CardRequest requestContent = new CardRequest()
                {                   
                    clientSystemId = _clientId,
                    mandantId = _mandantId,
                    workplaceId = _arbeitsPlatz,
                    userId = nutzerId,
                    username = email,
                    password = passwort,
                    iccsns = iccsn.ToArray()
                };

                var content = new StringContent( JsonConvert.SerializeObject( requestContent ), Encoding.UTF8, "application/json" );

                var client = new HttpClient( _clientHandler );
                HttpResponseMessage result = client.PostAsync( _lokaleUrl + "am/cards", content ).GetAwaiter().GetResult();

                if( result.StatusCode == HttpStatusCode.OK )
                {
                    CardResponse cardResponse = JsonConvert.DeserializeObject<CardResponse>( result.Content.ReadAsStringAsync().Result );

                    if( string.IsNullOrEmpty( cardResponse.errortext ) )
                    {
                        // A response without a cards array yields an empty list rather than an
                        // error.
                        if( cardResponse.cards != null )
                        {
                            foreach( var item in cardResponse.cards )
                            {
                                // Handles keep the order of the response, and a card without a
                                // handle adds a null entry.
                                cardHandles.Add( item.handle );
                            }
                        }
                    }
                    else
                    {
                        throw new RestException( "Bei der Kartenabfrage über das Clientmodul ist folgender Fehler aufgetreten: " + cardResponse.errortext );
                    }
                }
                else
                {
                    throw new RestException( "Die Kartenabfrage über das Clientmodul war nicht erfolgreich. (" + result.StatusCode.ToString() + ")" );
                }
            }
            catch( RestException )
            {
                throw;
            }
            catch( Exception ex )
            {

                throw new Exception( "Ausnahme bei der Kartenabfrage über das Clientmodul.", ex );
            }

            return cardHandles;
        }

        #endregion

        #region Private Methoden

        /// <summary>
        /// Loads the PKCS#12 file and builds the handler used for all requests; it runs once, from
        /// the constructor.
        /// </summary>
        private void EinlesenClientZertifikat( string pfad, string passwort )
        {
            // Both fields are cleared first, so an early return leaves no state from an earlier
            // load.
            _clientZertifikat = null;
            _clientHandler = null;

            byte[] pkcs12Bytes = File.ReadAllBytes( pfad );

            // An empty file returns with no certificate and no handler.
            if( pkcs12Bytes.Length == 0 )
            {
                return;
            }

            // A wrong password or malformed PKCS#12 data throws here, and the exception reaches
            // the caller of the constructor.
            _clientZertifikat = new X509Certificate2( pkcs12Bytes, passwort );

            if( _clientZertifikat == null )
            {
                return;
            }

            _clientHandler = new HttpClientHandler();
            // Limits the connection to TLS 1.2, so a client module offering only other protocol
            // versions cannot be reached.
            _clientHandler.SslProtocols = SslProtocols.Tls12;
            // The certificate is offered to the client module for client authentication during the
            // TLS handshake.
            _clientHandler.ClientCertificates.Add( _clientZertifikat );
        }

        #endregion
    }
}
