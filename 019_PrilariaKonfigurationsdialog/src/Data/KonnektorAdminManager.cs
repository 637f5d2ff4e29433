/*
 * Handles the administrator login for the Konnektor's management interface. It checks entered
 * credentials by logging in; on success it stores them through the TiAdapter for the current
 * Konnektor and logs out again. Initialisieren must be called first: it sets the TiAdapter client,
 * loads the stored admin record for the current Konnektor and initialises the management client
 * with the Konnektor's URL and HerstellerId. The stored record is read only there, so
 * KorrekteAdmindatenEingetragen and GibAdminDaten reflect the state at initialisation.
 */
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.KonnektorManager;
using Prilaria.TiAdapter;
using System;
using System.Linq;

namespace Prilaria.Konfigurationsdialog.Data
{
    /// <summary>
    /// Manager für den Zugang Konnektoradmin
    /// </summary>
    class KonnektorAdminManager
    {
    #region Felder

        private IKonfigurationLogger _logger;

        /// <summary>
        /// Created anew on every Initialisieren call.
        /// </summary>
        private KonnektorManagerClient _managerClient;
        /// <summary>
        /// Cached at initialisation; storing new credentials in UeberpruefenAdminDaten does not
        /// refresh it.
        /// </summary>
        private KonnektorAdmin _admin;
        private TiAdapterClient _tiAdapterClient;

    #endregion

    #region Konstruktoren

        /// <summary>
        /// Konstruktor des KonnektorAdminMangers
        /// </summary>
        public KonnektorAdminManager()
        {
        }

        /// <summary>
        /// Initialisiert den KonnektorAdminManager
        /// </summary>
        /// <param name="tiAdapterClient">Der TiAdapterClient</param>
        /// <param name="logger">Der KonfigurationsdialogLogger</param>
        internal void Initialisieren(TiAdapterClient tiAdapterClient, IKonfigurationLogger logger)
        {
            this._tiAdapterClient = tiAdapterClient;

            this._logger = logger;

            this._managerClient = new KonnektorManagerClient();
            // Must follow the client assignment above, because the lookup reads it. An
            // initialisation failure of the management client below is only logged; later logins
            // then fail and report false.
            this._admin = this.GibRichtigenAdmin();

            try
            {
                this._logger.Info("Versuche KonnektorManagerClient zu initialisieren." +
                        "\nHostname: " + this._tiAdapterClient.KonnektorDaten.Url +
                        "\nHersteller-ID:" + this._tiAdapterClient.KonnektorDaten.HerstellerId + "\n");

                this._managerClient.Init(this._tiAdapterClient.KonnektorDaten.Url, this._tiAdapterClient.KonnektorDaten.HerstellerId);
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Initialisieren des KonnektorManagerClients ist ein Fehler aufgetreten.", false);
            }
        }

    #endregion

    #region Methoden

        /// <summary>
        /// Überprüffen der Admin-Daten für den KonnektorManager
        /// </summary>
        /// <returns></returns>
        public bool UeberpruefenAdminDaten(string nutzername, string passwort)
        {
            bool loginStatus;
            try
            {
                loginStatus = this.VersucheEinzuloggen(nutzername, passwort);
                // Credentials are stored only after a successful login; if storing throws, the
                // catch returns false and the logout is skipped.
                if (loginStatus == true)
                {
                    this._tiAdapterClient.EintragenKonnektorAdmin(new KonnektorAdmin()
                    {
                        Passwort = passwort,
                        KonnektorId = this._tiAdapterClient.KonnektorDaten.KonnektorId,
                        Kontoname = nutzername
                    });

                    // The logout result is ignored and does not change the returned value.
                    this.VersucheAuszuloggen();
                }
            }
            catch
            {
                loginStatus = false;
            }

            return loginStatus;
        }

        /// <summary>
        /// True wenn die Adminzugangsdaten in die Datebank eingetragen wurden.
        /// </summary>
        public bool KorrekteAdmindatenEingetragen
        {
            // Both name and password must be non-empty in the record cached at initialisation.
            get { return !string.IsNullOrEmpty(this._admin.Kontoname) && !string.IsNullOrEmpty(this._admin.Passwort); }
        }

        /// <summary>
        /// Gibt das aktuelle Admin Datensatz zurück
        /// </summary>
        /// <returns></returns>
        public KonnektorAdmin GibAdminDaten()
        {
            return this._admin;
        }

    #endregion

    #region private Methoden

        /// <summary>
        /// Versucht, sich einzuloggen
        /// </summary>
        /// <returns></returns>
        private bool VersucheEinzuloggen(string nutzername, string passwort)
        {
            try
            {
                this._logger.Info("Versuche KonnektorManager einzuloggen");
                this._managerClient.Login(nutzername, passwort);
                // Any exception from Login counts as unusable credentials and becomes false.
                return true;
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Konnektor-Management-Login ist ein Fehler" +
                                                "aufgetreten. Eventuell wurden falsche Daten verwendet.", false);
                return false;
            }
        }

        /// <summary>
        /// Versucht den Benutzer von dem Konnektor abzumelden. Dies kann bei der Trennung
        /// der Verbindung an einem Endpunkt erfolgen.
        /// </summary>
        /// <returns></returns>
        private bool VersucheAuszuloggen()
        {
            try
            {
                this._logger.Info("Versuche KonnektorManager auszuloggen.");
                this._managerClient.Logout();
                return true;
            }
            catch (Exception e)
            {
                this._logger.Fehler(e, "Beim Ausloggen aus dem Konnektormanagement ist ein Fehler aufgetreten", false);
                return false;
            }
        }

        /// <summary>
        /// Gibt den Konnektor-Admin für den aktuellen Konnektor zurück.
        /// </summary>
        /// <returns></returns>
        private KonnektorAdmin GibRichtigenAdmin()
        {
            try
            {
                // First throws on an empty list; that and any adapter error are caught and give an
                // empty KonnektorAdmin instead.
                return this._tiAdapterClient.GibKonnektorAdmins(this._tiAdapterClient.KonnektorDaten.KonnektorId).First();
            }
            catch
            {
                return new KonnektorAdmin();
            }
        }

    #endregion

    }
}
