using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Logging;
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Sicherheitstoken für ERP-Fachdienst
    /// </summary>
    internal class AccsessToken : IDisposable
    {
        /// <summary>
        /// Disposed
        /// </summary>
        private bool _istDisposed;

        /// <summary>
        /// Datenspeicher
        /// </summary>
        private DatenManager _datenManager;

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger _logger;

        /// <summary>
        /// Hilfsfeld welches den Zeitpunkt des letztenUpdate's festhält
        /// </summary>
        private DateTime? _letztesUpdate;

        /// <summary>
        /// Konstructor
        /// </summary>
        /// <param name="datenManager">Datenspeicher</param>
        /// <param name="logger">Logger</param>
        public AccsessToken(DatenManager datenManager, ILogger logger)
        {
            _datenManager = datenManager;
            _logger = logger;
            _letztesUpdate = null;
            _istDisposed = false;
            AutorisierungsCode = new SecureString();
            AccessTokenWert = new SecureString();
        }

        /// <summary>
        /// Autorisierungsschlüssel
        /// </summary>
        private SecureString AutorisierungsCode { get; set; }

        /// <summary>
        /// Access-Token
        /// </summary>
        private SecureString AccessTokenWert { get; set; }

        /// <summary>
        /// Objekt löschen
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Objekt Löschen
        /// </summary>
        /// <param name="disposing">Dispose</param>
        private void Dispose(bool disposing)
        {
            if (!_istDisposed)
            {
                if (disposing)
                {
                    // Managed Ressourcen löschen
                    AutorisierungsCode.Dispose();
                    AccessTokenWert.Dispose();
                }

                // Setting this flag makes repeated Dispose calls do nothing.
                _istDisposed = true;
            }
        }

        /// <summary>
        /// Zugriffstoken ermitteln
        /// </summary>
        /// <param name="neuesTokenHolen">Mit true wird gezwungen ein neues Token zu holen, false handelt automatisch anhand der letzen Gültigkeit</param>
        /// <returns>Accesstoken</returns>
        public SecureString ErmittelnAccessToken(bool neuesTokenHolen = false)
        {
            // A first call, or a forced one, always fetches. Otherwise the cached token is reused
            // until it is about to expire.
            if ((_letztesUpdate != null) && (!neuesTokenHolen))
            {
                // Prüfen ob Access-Token ist aufgelaufen
                TimeSpan verfallszeit = Umgebung.Instanz.AccessTokenDauer - new TimeSpan(0, 0, 45);
                // The cached token is renewed once its age exceeds AccessTokenDauer minus 45
                // seconds. For example, with a 5-minute duration a new token is fetched after 4
                // minutes 15 seconds.
                if ((DateTime.Now - ((DateTime)_letztesUpdate)) > verfallszeit)
                {
                    HolenAccessToken();
                }
            }
            else
            {
                HolenAccessToken();
            }
            // This is the internal instance. The next refresh or Dispose disposes it, so callers
            // must not hold it across calls. It is empty when the fetch did not produce a token.
            return AccessTokenWert;
        }

        /// <summary>
        /// Access Token vom IDP Fachdienst holen
        /// </summary>
        private void HolenAccessToken()
        {
            AutorisierungsCode.Dispose();
            AutorisierungsCode = new SecureString();
            AccessTokenWert.Dispose();
            AccessTokenWert = new SecureString();
            // The timestamp is cleared before fetching. If any step fails or yields nothing, the
            // next call fetches again instead of reusing an empty token.
            _letztesUpdate = null;

            // Anonyme-Autentifizerung am VAU vom IDP Fachdienst machen
            Daten.IdpDirectoryData idpDirectoryData = new Daten.IdpDirectoryData(_datenManager);
            idpDirectoryData.Initialisieren();

            Daten.Autorisierung autorisierung = new Daten.Autorisierung(_logger);
            // This same challenge value is passed to both the code request and the token request.
            long challenge = autorisierung.ErmittelnChallenge(idpDirectoryData);

            // Authentifizierung am VAU vom IDP Fachdienst machen
            X509Certificate2 smcbZertifikat = _datenManager.GibSmcbZertfikat();
            string challengeJwt = autorisierung.ErstellenChallengeJwt(smcbZertifikat);
            if (challengeJwt != "")
            {
                SHA256Managed crypt = new SHA256Managed();
                // The card signs the SHA-256 hash of the UTF-8 bytes of the challenge JWT, not the
                // JWT itself.
                byte[] challangeHash = crypt.ComputeHash(Encoding.UTF8.GetBytes(challengeJwt));
                byte[] challengeUnterschrift = _datenManager.SignierenChallenge(challangeHash);
                AutorisierungsCode = autorisierung.ErmittelnAutorisierungsCode(challenge, challengeJwt, challengeUnterschrift, idpDirectoryData);

                // Access-Token holen
                if (AutorisierungsCode.Length > 0)
                {
                    AccessTokenWert = autorisierung.ErmittelnAccessToken(challenge, AutorisierungsCode, idpDirectoryData);
                    _letztesUpdate = DateTime.Now;
                }
            }
        }
    }
}
