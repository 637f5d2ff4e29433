/*
 * Exposes a COM-visible entry point through which a host program sets paths, station, client,
 * login and flags and then opens dialogs or sends and receives DALE-UV data. Each property setter
 * copies its value into one static ConnectKontext shared by all instances and clears
 * _initialisiert, so the next public call runs Initialisierung again. Initialisierung sets up the
 * logger and the local folder and table structure, and the public methods call it lazily before
 * passing the shared context and logger on to views or ConnectClient. Messenger messages about
 * assignment and sending reach the host as COM events.
 */
using Prilaria.Common;
using System;
using System.Windows;
using System.Runtime.InteropServices;
using Prilaria.Connect.Helper;
using System.IO;
using Prilaria.MessageBox.Kontrakt;
using Prilaria.Style.Wpf;
using SkinOrganization = Prilaria.Style.Wpf.SkinOrganization;
using System.Diagnostics;

namespace Prilaria.Connect
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("29047ABC-D402-47F3-B46E-F4A059273A0E")]
    [ComSourceInterfaces(typeof(IConnectEvents))]
    [ProgId("Prilaria.Connect")]
    [ComVisible(true)]
    public class Connect : IConnect
    {
        /// <summary>
        /// Set once the skin has been read from the ini for a path and station, so later changes to
        /// either value do not reload it.
        /// </summary>
        private bool _skinGesetzt;

        private string _elPfad;
        private string _station;
        private string _mandant;

        /// <summary xml:lang="de">
        /// verweist auf den ELO-Pfad
        /// </summary>
        public string ElPfad
        {
            get
            {
                return _elPfad;
            }
            set
            {
                _elPfad = value;
                ConnectKontext.ElPfad = _elPfad;
                _initialisiert = false;
                // Whichever of ElPfad and Station is set second loads the skin, and only once both
                // are non-empty.
                if (!String.IsNullOrEmpty(_station) && !String.IsNullOrEmpty(_elPfad) && !_skinGesetzt)
                {
                    SkinOrganization.SkinOrganizer.ReadSkinValueFromIni(ElPfad, Station);
                    _skinGesetzt = true;
                }
            }
        }
        /// <summary xml:lang="de">
        /// verweist auf die Station
        /// </summary>
        public string Station
        {
            get
            {
                return _station;
            }
            set
            {
                _station = value;
                ConnectKontext.Station = _station;
                _initialisiert = false;
                if (!String.IsNullOrEmpty(_station) && !String.IsNullOrEmpty(_elPfad) && !_skinGesetzt)
                {
                    SkinOrganization.SkinOrganizer.ReadSkinValueFromIni(ElPfad, Station);
                    _skinGesetzt = true;
                }
            }
        }
        /// <summary xml:lang="de">
        /// verweist auf den Mandanten im Elo
        /// </summary>
        public string Mandant
        {
            get
            {
                return _mandant;
            }
            set
            {
                _mandant = value;
                ConnectKontext.Mandant = _mandant;
                _initialisiert = false;
            }
        }

        /// <summary>
        /// Defaults to "el". This default reaches ConnectKontext only when the setter runs or when
        /// Initialisierung copies it.
        /// </summary>
        private string _login = "el";
        /// <summary xml:lang="de">
        /// verweist auf den angemeldeten Benutzer
        /// </summary>
        public string Login
        {
            get
            {
                return _login;
            }
            set
            {
                _login = value;
                ConnectKontext.Login = _login;
                _initialisiert = false;
            }
        }

        /// <summary xml:lang="de">
        /// legt fest, dass der ELO auf einer Nebenstelle ist 
        /// </summary>
        public bool IstNebenstelle
        {
            get
            {
                return _istNebenstelle;
            }
            set
            {
                _istNebenstelle = value;
                ConnectKontext.IstNebenstelle = _istNebenstelle;
                _initialisiert = false;
            }
        }

        private static ConnectKontext _connectKontext = null;
        /// <summary>
        /// Lazy, double-checked creation of the one context shared by every Connect instance in the
        /// process. The second null check inside the lock stops two threads that both saw null from
        /// each creating a context.
        /// </summary>
        public static ConnectKontext ConnectKontext
        {
            get
            {
                if (_connectKontext == null)
                {
                    lock (_creationLock)
                    {
                        if (_connectKontext == null)
                        {
                            _connectKontext = new ConnectKontext(null);
                        }
                    }
                }
                return _connectKontext;
            }
        }

        private static readonly object _creationLock = new object();
        private bool _istNebenstelle;
        private bool _istTestModus;

        /// <summary>
        /// Unlike the other settings, this value is not copied into ConnectKontext here; setting it
        /// only forces a new initialization.
        /// </summary>
        public bool IstTestModus
        {
            get
            {
                return _istTestModus;
            }
            set
            {
                _istTestModus = value;
                _initialisiert = false;
            }

        }

        /// <summary>
        /// Per-instance reference to the shared context, assigned in Initialisierung and null
        /// before the first public call.
        /// </summary>
        private ConnectKontext _kontext;
        private Prilaria.Logger.ILogger _logger;

        /// <summary>
        /// Registers with the default messenger so that ZugeordnetMessage and VersendetMessage are
        /// raised as ArztbriefZugeordnet and ArztbriefVersendet; the null-conditional invoke skips
        /// an event that has no handler. The logger taken here is the instance that exists before
        /// Logger.Init has run.
        /// </summary>
        public Connect()
        {
            _logger = Prilaria.Logger.Logger.Instance;
            Messaging.Messenger.Default.Register<Messaging.ZugeordnetMessage>(this, (m) =>
            {
                ArztbriefZugeordnet?.Invoke(m.Message);
            });
            Messaging.Messenger.Default.Register<Messaging.VersendetMessage>(this, (m) =>
            {
                ArztbriefVersendet?.Invoke(m.Message);
            });
        }

        private bool _initialisiert = false;
        #region private methoden

        /// <summary>
        /// Logger.Init runs first so the following log entries go to the configured path and
        /// station. The context is refreshed from the current property values and then the local
        /// structure is created. If a step throws, the error is logged and _initialisiert stays
        /// false, so the next public call tries again, while _kontext is already set because it is
        /// assigned before the try.
        /// </summary>
        private void Initialisierung()
        {
            Prilaria.Logger.Logger.Init(ElPfad, Station);

            _logger = Prilaria.Logger.Logger.Instance;

            _logger.Log(Prilaria.Logger.Enum.LogStufe.Info, "Initialisierung");

            ConnectKontext.ElPfad = ElPfad;
            ConnectKontext.Mandant = Mandant;
            ConnectKontext.Station = Station;
            ConnectKontext.Login = Login;
            ConnectKontext.IstNebenstelle = IstNebenstelle;
            _kontext = ConnectKontext;

            try
            {
                // 1. die lokale (el)-Struktur herstellen, vororganisieren
                Data.DataService d = new Data.DataService(_kontext, _logger);
                _kontext.ElLokalPfad = d.GetLocalDirectory();
                System.IO.Directory.CreateDirectory(Path.Combine(_kontext.GetConnectDataPath()));
                System.IO.Directory.CreateDirectory(Path.Combine(_kontext.GetConnectPath(), "logs"));
                // CreateDirectory leaves existing folders alone, so these steps can be repeated;
                // the account table is created only when kom_acc.dbf is missing, whereas
                // CreateConfigTabelle runs on every initialization.
                if (!File.Exists(Path.Combine(_kontext.GetConnectPath(), "kom_acc.dbf")))
                    d.CreateAccountTable();
                System.IO.Directory.CreateDirectory(_kontext.GetConnectTempPath());
                d.CreateConfigTabelle();

                _initialisiert = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei der Initialisierung");
                return;
            }
        }

        #endregion

        #region public methoden
        public event ParamEventHandler ArztbriefVersandClosed;
        public event ParamEventHandler ZentraleClosed;
        public event ParamEventHandler OpenKrankenblatt;
        public event ParamEventHandler ArztbriefVersendet;
        public event ParamEventHandler ArztbriefZugeordnet;
        #region obsolet

        /// <summary>
        /// Keeps the interface member available, does nothing and returns false.
        /// </summary>
        public bool CloseKrankenBlatt(string patNr)
        {
            return false;
        }

        #endregion

        /// <summary xml:lang="de">
        /// startet den Versand-Dialog
        /// </summary>
        public string SendArztbrief(string parameter)
        {
            if (!_initialisiert)
                Initialisierung();


            // The parameter string goes unparsed to the progress view model. ShowDialog blocks
            // until the progress view closes, and then the model's Result is returned to the host.
            _logger.Debug(parameter);

            Prilaria.Connect.ViewModels.ProgressViewModel progressViewModel = new Prilaria.Connect.ViewModels.ProgressViewModel(_kontext, _logger);
            progressViewModel.Params = parameter;

            Prilaria.Connect.Views.ProgressView progressView = new Prilaria.Connect.Views.ProgressView(progressViewModel)
            {
                Beschreibung = "Versende Arztbrief",
                IsIndeterminate = true
            };
            progressView.ShowDialog();

            return progressViewModel.Result;
        }

        /// <summary xml:lang="de">
        /// startet den virtuelles Verzeichnis-Dialog
        /// </summary>
        public string ShowAdressVerzeichnis()
        {
            if (!_initialisiert)
                Initialisierung();
            string res = string.Empty;
            var vzdView = new Prilaria.Connect.Views.VzdView(_kontext, _logger);
            bool? result = vzdView.ShowDialog();
            // Returns the Mail of the selected entry; the result is an empty string when
            // ShowDialog returns null, and null when the view has no Result.
            if (result.HasValue)
            {
                res = vzdView.Result?.Mail;
            }
            return res;
        }

        public void ShowArztbriefVersand(string patNr, string lanrSender, string lanrEmpfaenger, string pdf,
            string profil, bool sofort = false)
        {
            // Shows only a message that the method is obsolete; it ignores its parameters and does
            // not initialize.
            Prilaria.MessageBox.Kontrakt.IMessageBox mhe = new Prilaria.MessageBox.Kontrakt.MessageBoxErzeuger().Erstellen();
            mhe.Show("ShowArztbriefVersand ist obsolet nicht mehr benutzen.");
        }
        /// <summary xml:lang="de">
        /// startet den Message-Dialog
        /// </summary>
        public void ShowMessage(string messagePfad)
        {
            if (!_initialisiert)
                Initialisierung();

            Prilaria.Connect.Views.ShowMessage sm = new Prilaria.Connect.Views.ShowMessage(messagePfad);
            // Show is not modal, so the call returns at once while the window stays open.
            sm.Show();

        }

        /// <summary xml:lang="de">
        /// startet den Zentrale-Dialog
        /// </summary>
        public void ShowZentrale(int handle = 0)
        {
            if (!_initialisiert)
                Initialisierung();
            var zentrale = new Prilaria.Connect.Views.Zentrale(_kontext, _logger);
            // Opens the Zentrale as a modal dialog and returns when it closes.
            zentrale.ShowDialog();

        }

        /// <summary xml:lang="de">
        /// sendet die DALE UV-Abrechnung 
        /// </summary>
        public string SendDaleUvAbrechnung(string parameter)
        {
            if (!_initialisiert)
                Initialisierung();

            _logger.Debug(parameter);

            // The parameter string is parsed into key/value properties, and From, To, Subject,
            // Auftragsdatei and Nutzdatendatei are read from it for the client call.
            Prilaria.Common.SlProperties prop = new SlProperties();
            prop.Load(parameter);

            var From = prop.GetProperty("From");
            var To = prop.GetProperty("To");
            var Subject = prop.GetProperty("Subject");
            var Auftragsdatei = prop.GetProperty("Auftragsdatei");
            var Nutzdatendatei = prop.GetProperty("Nutzdatendatei");
            try
            {
                ConnectClient client = new ConnectClient(_kontext, _logger);
                var resultDale = client.SendDaleUvAbrechnung(From, To, Subject, Auftragsdatei, Nutzdatendatei);
                return resultDale.Result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // On any exception the host gets the same key=value result format as on success;
                // for a message "Timeout" this is "Erfolgreich=N", a line break and "Fehler="
                // followed by "Timeout" as converted by InsertElLinebreak.
                return "Erfolgreich=N" + Environment.NewLine + "Fehler=" + SlUtils.InsertElLinebreak(ex.Message);
            }
        }

        /// <summary xml:lang="de">
        /// ruft die DALE UV-Quittung ab 
        /// </summary>
        public string ReceiveDaleUvQuittung(string parameter)
        {
            if (!_initialisiert)
                Initialisierung();

            _logger.Debug(parameter);

            Prilaria.Common.SlProperties prop = new SlProperties();
            prop.Load(parameter);

            // Only the To key is read; the client fetches the receipt for that address and its
            // result string is passed through unchanged.
            var To = prop.GetProperty("To");
            try
            {
                ConnectClient client = new ConnectClient(_kontext, _logger);
                var resultDale = client.GetDaleUvQuittung(To);
                return resultDale.Result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                return "Erfolgreich=N" + Environment.NewLine + "Fehler=" + SlUtils.InsertElLinebreak(ex.Message);
            }
        }
        #endregion



        /// <summary>
        /// Shared signature of all five host events, each carrying a single string.
        /// </summary>
        public delegate void ParamEventHandler(string param);
    }
}
