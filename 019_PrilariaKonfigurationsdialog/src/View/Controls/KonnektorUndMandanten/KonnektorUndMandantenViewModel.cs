/*
 * View model for the connector and client settings. It loads the connected connector, its client
 * and the management login once through the data manager and exposes their fields as bindable
 * properties. Edits, saves, deletes and dialogs go back through that data manager. Most properties
 * read and write straight into the current KonnektorModel and MandantenModel objects. Whenever
 * those objects are replaced, a change notification with an empty name makes the view re-read
 * everything. The client's EL client and workstation fall back to the connection information while
 * the client has no value of its own.
 */
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.ExplorerDialog;
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten.Konnektor;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using static Prilaria.Konfigurationsdialog.Model.ArbeitsplatzModel;
using System.Runtime.CompilerServices;

namespace Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten
{
    class KonnektorUndMandantenViewModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Tab Erlaubnis
        /// <summary>
        /// Other tabs open only once a client exists whose Id is not the empty string. A null Id
        /// also passes this check.
        /// </summary>
        public bool DarfNutzerMitAllenTabsInteragieren => VerbundenerMandant != null && VerbundenerMandant.Id != string.Empty;
        #endregion

        private DataManager _dataManager;
        /// <summary>
        /// Makes a second Initialisieren call return at once, so it neither reloads the data nor
        /// overwrites edits held in memory.
        /// </summary>
        private bool _ersteInitialisierungBereitsErfolgt;

        public Verbindungsinformationen Verbindungsinformationen;

        public KonnektorUndMandantenViewModel()
        {
            // Empty models let bindings that are read before Initialisieren find non-null objects.
            VerbundenerKonnektor = new KonnektorModel();
            VerbundenerMandant = new MandantenModel();
        }

        public void Initialisieren(DataManager dataManager, Verbindungsinformationen verbindungsinformationen)
        {
            if (_ersteInitialisierungBereitsErfolgt)
                return;

            _dataManager = dataManager;
            Verbindungsinformationen = verbindungsinformationen;

            VerbundenerKonnektor = _dataManager.GibVerbundenenKonnektor();
            // A connector ID of 0 is treated as no connector. The client lookup is then skipped
            // and an empty client model is used instead.
            VerbundenerMandant = VerbundenerKonnektor.KonnektorID != 0 ? _dataManager.GibVerbundenenMandant(VerbundenerKonnektor.KonnektorID) : new MandantenModel();
            GibManagementDaten();

            _ersteInitialisierungBereitsErfolgt = true;
            // Raised after the flag is set so that the bindings, which were read before, and the
            // bound tabs re-read everything with the loaded connector and client.
            OnPropertyChanged(String.Empty);
        }

        #region Konnektor Area

        #region Bindings
        public KonnektorModel VerbundenerKonnektor { get; set; }
        /// <summary>
        /// A connector counts as created when its name or its hostname differs from the empty
        /// string. Several getters below show empty values until this holds.
        /// </summary>
        public bool IstKonnektorAngelegt => VerbundenerKonnektor.Name != string.Empty || VerbundenerKonnektor.Hostname != string.Empty;
        public bool DarfKonnektorHinzufuegen => !IstKonnektorAngelegt;
        public string Konnektorname { get => VerbundenerKonnektor.Name; set { VerbundenerKonnektor.Name = value; OnPropertyChanged(nameof(this.IstKonnektorAngelegt)); }  }
        public string HerstellerId { get => VerbundenerKonnektor.HerstellerID; }
        /// <summary>
        /// A version whose text form is "0.0" is shown as empty. For example, 0.0 becomes "" while
        /// 1.2 stays "1.2".
        /// </summary>
        public string HwVersion { get { var x = VerbundenerKonnektor.HWVersion.ToString(); return x == "0.0" ? string.Empty : x; } }
        public string FwVersion { get { var x = VerbundenerKonnektor.FWVersion.ToString(); return x == "0.0" ? string.Empty : x; } }
        public string ProduktTypVersion { get { var x = VerbundenerKonnektor.ProduktTypVersion.ToString(); return x == "0.0" ? string.Empty : x; } }
        public bool IstAktiv { get => VerbundenerKonnektor.Aktiv; }
        /// <summary>
        /// Shows the ID only for a created connector, but the setter writes the value through in
        /// every case.
        /// </summary>
        public string ClientId { get => IstKonnektorAngelegt ? VerbundenerKonnektor.ClientID : string.Empty; set => VerbundenerKonnektor.ClientID = value; }
        public bool BenutztSis { get => VerbundenerKonnektor.BenutztSIS; set => VerbundenerKonnektor.BenutztSIS = value; }
        public bool UeberwachtKonnektorverbindung { get => VerbundenerKonnektor.CheckKonnektorVerbindung; set => VerbundenerKonnektor.CheckKonnektorVerbindung = value; }
        public bool IstUpdateTest { get => VerbundenerKonnektor.IstUpdateTest; set => VerbundenerKonnektor.IstUpdateTest = value; }
        public bool IstZertifikateTest { get => VerbundenerKonnektor.IstZertifikatTest; set => VerbundenerKonnektor.IstZertifikatTest = value; }
        public bool BenutztKomfortsignatur { get => VerbundenerKonnektor.BenutzenKomfortSignatur; set => VerbundenerKonnektor.BenutzenKomfortSignatur = value; }

        public OnlineUeberpruefung OnlineCheck
        {
            get
            {
                return VerbundenerKonnektor.OnlineCheck;
            }
            set => VerbundenerKonnektor.OnlineCheck = value;
        }


        public string Hostname { get => VerbundenerKonnektor.Hostname; set { VerbundenerKonnektor.Hostname = value; OnPropertyChanged(nameof(this.IstKonnektorAngelegt)); } }

        public string ServerZertifikatPfad
        {
            // Shows the path relative to the EL path. Both strings are upper-cased, the EL path is
            // removed and leading backslashes are trimmed. For example, with ElPfad C:\EL a stored
            // C:\EL\TI\Keys\a.cer reads as TI\KEYS\A.CER. Without connection information the
            // getter returns "".
            get => this.Verbindungsinformationen != null ? VerbundenerKonnektor.ServerZertifikatPfad.ToUpper().Replace(Verbindungsinformationen.ElPfad.ToUpper(), "").TrimStart('\\') : "";
            set
            {
                // Stores the value exactly as given and does not add the EL path back in front of
                // it.
                VerbundenerKonnektor.ServerZertifikatPfad = value;
                OnPropertyChanged(nameof(DarfMandantHinzufuegen));
            }
        }
        /// <summary>
        /// Checked maps to TlsServerUndClient and unchecked maps to Keine. The Keine flag is a
        /// separate read-only getter, so a value other than these two makes both flags read false.
        /// </summary>
        public bool ServicesVerbindung { get => VerbundenerKonnektor.ServicesVerbindung == Authentisierung.TlsServerUndClient; set => VerbundenerKonnektor.ServicesVerbindung = value ? Authentisierung.TlsServerUndClient : Authentisierung.Keine; }
        public bool ServicesVerbindungKeine { get => VerbundenerKonnektor.ServicesVerbindung == Authentisierung.Keine; }
        public bool ServiceDienstVerbindung { get => VerbundenerKonnektor.ServiceDienstVerbindung == Authentisierung.TlsServerUndClient; set => VerbundenerKonnektor.ServiceDienstVerbindung = value ? Authentisierung.TlsServerUndClient : Authentisierung.Keine; }
        public bool ServiceDienstVerbindungKeine { get => VerbundenerKonnektor.ServiceDienstVerbindung == Authentisierung.Keine; }
        
        public string ServiceAbfrageportHttp
        {
            // Empty when no port is stored or when no connector is created yet.
            get => !VerbundenerKonnektor.ServiceDienstPort.HasValue || !IstKonnektorAngelegt ? string.Empty : VerbundenerKonnektor.ServiceDienstPort.ToString();
            set
            {
                // Accepts any text that int.TryParse reads as below 100000, zero and negative
                // numbers included. Anything else, such as "abc" or "123456", clears the port to
                // null.
                if (value != null && int.TryParse(value, out int worked) && worked < 100000)
                    VerbundenerKonnektor.ServiceDienstPort = worked;
                else
                    VerbundenerKonnektor.ServiceDienstPort = null;
            }
        }

        public string ServiceAbfrageportTls
        {
            get => !VerbundenerKonnektor.TlsPort.HasValue || !IstKonnektorAngelegt ? string.Empty : VerbundenerKonnektor.TlsPort.ToString();
            set
            {
                // Uses the same parse rule as the HTTP port: a number below 100000 is stored,
                // anything else clears the port to null.
                if (value != null && int.TryParse(value, out int worked) && worked < 100000)
                    VerbundenerKonnektor.TlsPort = worked;
                else
                    VerbundenerKonnektor.TlsPort = null;
            }
        }
        #endregion

        #region Methoden
        internal void LoescheKonnektor()
        {
            _dataManager.LoeschenKonnektor(VerbundenerKonnektor.KonnektorID);
            // Afterwards it re-reads whichever connector the data manager now returns, together
            // with that connector's client, and refreshes every binding.
            AbfragenKonnektor();
        }

        internal void AbfragenKonnektor()
        {
            VerbundenerKonnektor = _dataManager.GibVerbundenenKonnektor();
            VerbundenerMandant = VerbundenerKonnektor.KonnektorID != 0 ? _dataManager.GibVerbundenenMandant(VerbundenerKonnektor.KonnektorID) : new MandantenModel();

            OnPropertyChanged(String.Empty);
        }

        internal void HinzufuegenKonnektor(DependencyObject parentWindow)
        {
            // The dialog receives the current connector object itself and fills it in place. Owner
            // is set to the window that hosts parentWindow.
            var window = new KonnektorHinzufuegen(_dataManager, VerbundenerKonnektor) { Owner = Window.GetWindow(parentWindow)};
            window.ShowDialog();
            // Refreshes only on success. The model was already edited in place, so notifying all
            // properties is enough and nothing is reloaded.
            if (window.IstErfolgreichHinzugefuegt)
                UpdateView();
        }

        internal void SpeichernKonnektordaten()
        {
            _dataManager.AendernKonnektordaten(VerbundenerKonnektor);
        }

        internal void EntferneZertifikat()
        {
            // Clears the client certificate path and saves the connector at once.
            VerbundenerKonnektor.ClientZertifikatPfad = string.Empty;
            SpeichernKonnektordaten();
        }

        public void AendernServerzertifikatPfad()
        {
            // Opens a file dialog under TI\Keys in the EL path, filtered to .cer.
            // Verbindungsinformationen must be set before this is called.
            var explorer = new ExplorerDialogClient(Path.Combine(Verbindungsinformationen.ElPfad, "TI", "Keys"), "Suche Datei", ".cer");
            var gewaehlteDatei = explorer.OeffneDialogUndGibGewaehlteDateiAlsStringZurueck();
            // A null or empty result means no file was chosen, and nothing is changed.
            if (gewaehlteDatei != null && gewaehlteDatei != string.Empty)
            {
                // The full chosen path is stored and saved at once. The getter later shows it
                // relative to ElPfad.
                VerbundenerKonnektor.ServerZertifikatPfad = gewaehlteDatei;
                SpeichernKonnektordaten();
                // Writes the connection defaults into the client model where it has no values of
                // its own, so they are stored on the next save. Until then they are only shown as
                // fallbacks.
                if (string.IsNullOrEmpty(VerbundenerMandant.Mandant_EL))
                    Mandant_EL = Verbindungsinformationen.Elmandant;
                // Goes through the Arbeitsplatz setter, so the stored fallback is upper-cased.
                if (string.IsNullOrEmpty(VerbundenerMandant.Arbeitsplatz))
                    Arbeitsplatz = Verbindungsinformationen.Arbeitsplatz;
                // Each affected binding is notified one by one, because the Mandant_EL and
                // Arbeitsplatz setters used above raise no change themselves.
                OnPropertyChanged(nameof(Mandant_EL));
                OnPropertyChanged(nameof(Arbeitsplatz));
                OnPropertyChanged(nameof(ServerZertifikatPfad));
                OnPropertyChanged(nameof(DarfMandantHinzufuegen));
            }
        }

        internal void OeffneManagementDialog()
        {
            if (VerbundenerKonnektor != null)
            {
                try
                {
                    // Only these two vendor IDs open a browser at a management address on the
                    // connector's hostname. Any other ID does nothing.
                    switch (VerbundenerKonnektor.HerstellerID)
                    {
                        case "SECUN":
                            Process.Start("https://" + VerbundenerKonnektor.Hostname + ":8500" + "/management/login?returnUrl=%2Flogin");
                            break;
                        case "RISEG":
                            Process.Start("https://" + VerbundenerKonnektor.Hostname + ":8443/#/");
                            break;
                        default:
                            break;
                    }

                }
                catch (Exception e)
                {
                    // Any failure to start the process is rethrown wrapped in
                    // KonfigurationsdialogException, with the original exception kept as the inner
                    // one.
                    throw new KonfigurationsdialogException("Beim Starten des Prozesses zum Öffnen des Managementdialoges ist ein Fehler aufgetreten.", e);
                }
            }
        }

        internal bool ClientmodulZertifikatSchonEingetragen()
        {
            // Checks only the first CETP entry. It returns true when that entry exists and its
            // certificate path is not the empty string.
            return VerbundenerKonnektor.CetpDaten.Any() && VerbundenerKonnektor.CetpDaten.First().ZertifikatPfad != string.Empty;
        }

        internal bool LoeschenArbeitsplatzkonfiguration(string platz)
        {
            var arbeitplatzaenderungErfolgreich = _dataManager.LoeschenCetpKonfiguration(platz);
            // Re-reads the connector from the data manager after the delete. No change
            // notification is raised here, and the client is not reloaded.
            VerbundenerKonnektor = _dataManager.GibVerbundenenKonnektor();
            return arbeitplatzaenderungErfolgreich;

        }
        #endregion

        #endregion

        #region Mandant Area

        #region Bindings
        public MandantenModel VerbundenerMandant { get; set; }
        /// <summary>
        /// Saving needs an Id, an EL client and a workstation. The last two count their
        /// connection-information fallbacks as values.
        /// </summary>
        public bool DarfMandantdatenSpeichern => !string.IsNullOrEmpty(MandantId) && !string.IsNullOrEmpty(Mandant_EL) && !string.IsNullOrEmpty(Arbeitsplatz);
        /// <summary>
        /// Needs a connector with a non-null hostname. When services use TlsServerUndClient, a
        /// server certificate path is also required; with any other setting it is not.
        /// </summary>
        public bool DarfMandantHinzufuegen { get => VerbundenerKonnektor != null && VerbundenerKonnektor.Hostname != null  && (!(VerbundenerKonnektor.ServicesVerbindung == Authentisierung.TlsServerUndClient) || !(string.IsNullOrEmpty(VerbundenerKonnektor.ServerZertifikatPfad))); }
        public string MandantId { get => VerbundenerMandant.Id; set { VerbundenerMandant.Id = value; OnPropertyChanged(nameof(DarfMandantdatenSpeichern)); } }
        public string Smcbiccsn { get => VerbundenerMandant.Smcbiccsn; set { VerbundenerMandant.Smcbiccsn = value; } }

        public string Mandant_EL
        {
            get
            {
                // Uses the connection information's value when the client has none, and "" when
                // that is also missing. The fallback is only displayed until something stores it.
                return string.IsNullOrEmpty(VerbundenerMandant.Mandant_EL) ?  Verbindungsinformationen == null ? "" : Verbindungsinformationen.Elmandant : VerbundenerMandant.Mandant_EL;
            }
            set { VerbundenerMandant.Mandant_EL = value; }
        }
        public int KonID { get; set; }

        public string Arbeitsplatz
        {
            get => string.IsNullOrEmpty(VerbundenerMandant.Arbeitsplatz) ? Verbindungsinformationen == null ? "" : Verbindungsinformationen.Arbeitsplatz : VerbundenerMandant.Arbeitsplatz;
            set
            {
                // Stores the value upper-cased, so ab01 becomes AB01. A null value throws here.
                VerbundenerMandant.Arbeitsplatz = value.ToUpper(); 
            }
        }
        #endregion
        #region Methoden
        public void SpeichernMandantDaten()
        {
            // A client without a connector link (KonID 0) is attached to the current connector
            // before it is saved.
            if (VerbundenerMandant.KonID == 0)
                VerbundenerMandant.KonID = VerbundenerKonnektor.KonnektorID;

            // Reading through the getters first copies any displayed fallback into the model, so
            // the saved values match what the view showed.
            var arbeitsplatz = Arbeitsplatz;
            var el = Mandant_EL;
            VerbundenerMandant.Arbeitsplatz = arbeitsplatz;
            VerbundenerMandant.Mandant_EL = el;
            _dataManager.HinzufuegenMandant(VerbundenerMandant);
            // After every client save or delete, the TI adapter client initialisation is tried
            // again.
            _dataManager.VersucheTiAdapterClientZuInitialisieren();
            OnPropertyChanged(nameof(this.DarfNutzerMitAllenTabsInteragieren));
        }

        internal void LoescheMandanten()
        {
            _dataManager.LoeschenMandant(VerbundenerMandant);
            _dataManager.VersucheTiAdapterClientZuInitialisieren();
            // The replacement client starts with the connection defaults already stored, unlike
            // the empty one from the constructor. This needs Verbindungsinformationen to be set.
            VerbundenerMandant = new MandantenModel() { Mandant_EL = Verbindungsinformationen.Elmandant, Arbeitsplatz = Verbindungsinformationen.Arbeitsplatz };
            OnPropertyChanged(String.Empty);
        }
        #endregion
        #endregion

        #region Management Area

        #region Bindings
        public string ManagementBenutzername { get; set; }
        public string ManagementPasswort { get; set; }

        public bool IstEingeloggt { get; set; }


        #endregion

        #region Methoden

        public bool UeberpruefeManagementDaten() { return _dataManager.UeberpruefenAdminDaten(ManagementBenutzername, ManagementPasswort); }

        private void GibManagementDaten()
        {
            var adminDaten = _dataManager.GibKonnektorAdmin();
            ManagementBenutzername = adminDaten.Kontoname;
            ManagementPasswort = adminDaten.Passwort;
        }
        #endregion
        #endregion

        #region SMCB Area

        #region Methods
        private void UpdateView()
        {
            OnPropertyChanged(String.Empty);
        }
        #endregion

        public List<string> SMCBsDesGewaehltenKonnektors
        {
            get
            {
                try
                {
                    // Returns an empty list before initialisation and whenever the fetch throws,
                    // so the binding never receives an exception.
                    return _dataManager != null ? _dataManager.GibAlleSMCBs() : new List<string>();
                }
                catch
                {
                    return new List<string>();
                }
            }
        }

        /// <summary>
        /// True only for a created connector whose admin data the data manager does not report as
        /// correct.
        /// </summary>
        public bool NochKeineGueltigenAdminDaten => IstKonnektorAngelegt && !_dataManager.KorrekteAdmindatenEingetragen;

        #endregion

        internal void FuegeSmcbHinzu()
        {
            // The bound property already writes the SMC-B number into the client model. The save
            // below stores it along with the rest of the client.
            VerbundenerMandant.Smcbiccsn = Smcbiccsn;
            SpeichernMandantDaten();
        }

        public void FrageErneutObNutzerMitAnderenTabsInteragierenDarf()
        {
            OnPropertyChanged(nameof(DarfNutzerMitAllenTabsInteragieren));
        }


        /// <summary>
        /// Reduces the workstation records to their names, keeping the data manager's order.
        /// </summary>
        public List<string> GibAlleArbeitsplaetze() { return _dataManager.GibAlleArbeitsplaetze().Select(x => x.ArbeitsplatzName).ToList(); }

        public void VersucheTiAdapterClientZuInitialisieren()
        {
            _dataManager.VersucheTiAdapterClientZuInitialisieren();
        }
    }
}
