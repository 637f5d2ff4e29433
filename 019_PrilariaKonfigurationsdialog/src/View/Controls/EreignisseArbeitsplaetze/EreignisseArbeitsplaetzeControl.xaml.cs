/*
 * Lets the user manage the connector's CETP event configurations: one shared certificate path,
 * password and TLS choice, plus per-workplace entries that can be added, edited and deleted. The
 * UserControl forwards UI events to EreignisseArbeitsplaetzeViewModel, taken from its DataContext
 * and linked to the KonnektorUndMandantenViewModel given to its constructor. The view model keeps
 * a copy of the connector's CetpDaten, rebuilds it after each change and notifies all bindings.
 */
using Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten;
using Prilaria.TiAdapter;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using System;
using Prilaria.Konfigurationsdialog.ExplorerDialog;
using Prilaria.Konfigurationsdialog.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Prilaria.Konfigurationsdialog.View.Controls.EreignisseArbeitsplaetze
{
    /// <summary>
    /// Interaction logic for EreignisseArbeitsplaetzeControl.xaml
    /// </summary>
    public partial class EreignisseArbeitsplaetzeControl : UserControl
    {
        /// <summary>
        /// Assigned from DataContext in UserControl_Initialized and UserControl_Loaded; most
        /// handlers below call through it.
        /// </summary>
        internal EreignisseArbeitsplaetzeViewModel _ereignisseArbeitsplaetzeViewModel;
        private KonnektorUndMandantenViewModel _konUndManVm;

        internal EreignisseArbeitsplaetzeControl(KonnektorUndMandantenViewModel konnektorUndMandantenViewModel)
        {
            _konUndManVm = konnektorUndMandantenViewModel;
            InitializeComponent();
            // Relies on UserControl_Initialized having already taken the view model from
            // DataContext. PasswordBox.Password cannot be data-bound, so the box is filled here by
            // hand and read back in PasswordBoxZertPasswort_PasswordChanged.
            PasswordBoxZertPasswort.Password = _ereignisseArbeitsplaetzeViewModel.ZertifikatPasswort;
        }

        #region Events

        private void BearbeitenArbeitsplatz(object sender, RoutedEventArgs e)
        {
            _ereignisseArbeitsplaetzeViewModel.BearbeitenKonfiguration();
        }

        /// <summary>
        /// Copies the hidden password into the plain text box and swaps visibility;
        /// VersteckePasswort swaps back without copying, so text typed into the plain box never
        /// reaches the view model.
        /// </summary>
        private void ZeigePasswort(object sender, MouseButtonEventArgs e)
        {
            TextboxPasswortUnzensiert.Text = PasswordBoxZertPasswort.Password;
            PasswordBoxZertPasswort.Visibility = Visibility.Hidden;
            TextboxPasswortUnzensiert.Visibility = Visibility.Visible;
        }

        private void VersteckePasswort(object sender, MouseButtonEventArgs e)
        {
            PasswordBoxZertPasswort.Visibility = Visibility.Visible;
            TextboxPasswortUnzensiert.Visibility = Visibility.Hidden;
        }

        private void NeuesZertifikatWaehlen(object sender, RoutedEventArgs e)
        {
            _ereignisseArbeitsplaetzeViewModel.WaehleNeuenZertifikatPfad();
        }

        private void HinzufuegenArbeitsplatz(object sender, RoutedEventArgs e)
        {
            try
            {
                // Holds the number of entries before the dialog; 0 before and 1 after means the
                // first entry was just added, which adds the restart hint.
                var istErsterArbeitsplatz = _ereignisseArbeitsplaetzeViewModel.CetpDatenDesKonnektors.Count;
                var hatHinzugefuegt = _ereignisseArbeitsplaetzeViewModel.HinzufuegenNeueKonfiguration();
                if (hatHinzugefuegt)
                {
                    XceedMessagebox.NeueInfoMessagebox("Neue Konfiguration wurde erfolgreich hinzugefügt", "");

                    if (istErsterArbeitsplatz == 0 && _ereignisseArbeitsplaetzeViewModel.CetpDatenDesKonnektors.Count == 1)
                    {
                        XceedMessagebox.NeueInfoMessagebox($"Sie haben alle nötigen Daten zur Ereignisverwaltung eingetragen.\nBitte starten Sie EL jetzt neu, damit Sie sofort mit der Ereignisverwaltung beginnen können.", "EL bitte neu starten");
                    }
                }  
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Hinzufügen eines Arbeitsplatzes für die Konfiguration ist ein Fehler aufgetreten", "Fehler beim Hinzufügen", true);
            }
        }

        private void CheckKeinTLS(object sender, RoutedEventArgs e)
        {
            // While GroupboxZertifikatseinstellungen is still null, that is, before that element
            // exists, only the controls are handled and IstTls is left as is.
            if (GroupboxZertifikatseinstellungen != null)
            {
                _ereignisseArbeitsplaetzeViewModel.IstTls = false;
            }
            DeaktiviereDiverseEinstellungen();
        }

        private void DeaktiviereDiverseEinstellungen()
        {
            if (IsInitialized)
            {
                TextBoxZertifikatspfad.IsEnabled = false;
                Btn_WaehleZertifikatspfad.IsEnabled = false;
                PasswordBoxZertPasswort.IsEnabled = false;
                Btn_zeigePasswort.IsEnabled = false;
            }
        }

        private void AktiviereDiverseEinstlelungen()
        {
            if (IsInitialized)
            {
                TextBoxZertifikatspfad.IsEnabled = true;
                Btn_WaehleZertifikatspfad.IsEnabled = true;
                PasswordBoxZertPasswort.IsEnabled = true;
                Btn_zeigePasswort.IsEnabled = true;
            }
        }

        private void CheckTLS(object sender, RoutedEventArgs e)
        {
            AktiviereDiverseEinstlelungen();
            _ereignisseArbeitsplaetzeViewModel.IstTls = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the Initialized step so the list is rebuilt from the connector's current
            // CetpDaten when the control is shown.
            if (DataContext is EreignisseArbeitsplaetzeViewModel konUndManVm)
            {
                _ereignisseArbeitsplaetzeViewModel = konUndManVm;
                _ereignisseArbeitsplaetzeViewModel.Initialisieren(_konUndManVm);
            }

            // The radio buttons follow the first entry only, because
            // SpeichereAuthentifizierungsdaten writes the same Verbindung into every entry; with
            // no entries the control starts at no TLS.
            if (_ereignisseArbeitsplaetzeViewModel.CetpDatenDesKonnektors.Any())
            {
                if (_ereignisseArbeitsplaetzeViewModel.CetpDatenDesKonnektors.First().Verbindung != TiVerbindungTyp.KeinTls)
                {
                    RadioButtonTLS.IsChecked = true;
                }
                else
                {
                    RadioButtonKeinTLS.IsChecked = true;
                    DeaktiviereDiverseEinstellungen();
                }
            }
            else
            {
                RadioButtonKeinTLS.IsChecked = true;
            }
        }

        private void LoeschenArbeitsplatzkonfigurations(object sender, RoutedEventArgs e)
        {
            // Only Yes continues; any other answer leaves the configuration untouched.
            var messageboxAutoclosingResult = XceedMessagebox.MessageboxMitEntscheidung("Wollen Sie die gewählte Arbeitsplatzkonfiguration wirklich löschen?", "Löschen bestätigen", "Ja", "Nein", "Abbrechen");

            if (messageboxAutoclosingResult == MessageBoxResult.Yes)
            {
                try
                {
                    var hatGeloescht = _ereignisseArbeitsplaetzeViewModel.LoeschenArbeitsplatzkonfigurations();
                    if (hatGeloescht)
                    {
                        XceedMessagebox.NeueInfoMessagebox("Löschen der Konfiguration erfolgreich", "");
                    }
                    else
                    {
                        XceedMessagebox.NeueFehlerMessagebox("Beim Löschen einer CETP-Konfiguration ist ein Fehler aufgetreten", "Fehler beim Löschen", true);
                    }                
                }
                catch
                {
                    XceedMessagebox.NeueFehlerMessagebox("Beim Löschen der Konfiguration ist ein Fehler aufgetreten", "", true);
                }
            }
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            if (DataContext is EreignisseArbeitsplaetzeViewModel KonUndManVm)
            {
                _ereignisseArbeitsplaetzeViewModel = KonUndManVm;
                _ereignisseArbeitsplaetzeViewModel.Initialisieren(_konUndManVm);
            }
        }

        private void PasswordBoxZertPasswort_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Each change writes straight into AllgemeineEinstellungen; nothing is persisted until
            // SpeichereAuthentifizierungsdaten runs.
            _ereignisseArbeitsplaetzeViewModel.ZertifikatPasswort = ((PasswordBox)sender).Password;
        }

        private void Button_Click_SpeichereAuthentifizierungseinstellungen(object sender, RoutedEventArgs e)
        {
            _ereignisseArbeitsplaetzeViewModel.SpeichereAuthentifizierungsdaten();
            XceedMessagebox.NeueInfoMessagebox("Die Einstellungen wurden erfolgreich gespeichert.", "Speichern erfolgreich.");
        }

        #endregion

    }

    /// <summary>
    /// Backs the control: shared settings live in AllgemeineEinstellungen, the entry list in
    /// CetpDatenDesKonnektors, and connector, client and workplace come from KonUndManVm.
    /// </summary>
    internal class EreignisseArbeitsplaetzeViewModel : INotifyPropertyChanged
    {
        #region Initialisierung

        
        public KonnektorUndMandantenViewModel KonUndManVm { get; set; }

        public EreignisseArbeitsplaetzeViewModel()
        {
            KonUndManVm = new KonnektorUndMandantenViewModel();
            CetpDatenDesKonnektors = new ObservableCollection<CetpKonfiguration>();
            AllgemeineEinstellungen = new CetpKonfiguration();
        }

        /// <summary>
        /// Swaps in the shared view model and copies the connector's CetpDaten into a new
        /// collection, null giving an empty one. The first entry itself, not a copy, becomes
        /// AllgemeineEinstellungen, so path and password edits change that stored entry; with no
        /// entries a detached object with empty path and password is used.
        /// </summary>
        public void Initialisieren(KonnektorUndMandantenViewModel konUndManVm)
        {
            KonUndManVm = konUndManVm;
            CetpDatenDesKonnektors = KonUndManVm.VerbundenerKonnektor.CetpDaten == null
                ? new ObservableCollection<CetpKonfiguration>()
                : new ObservableCollection<CetpKonfiguration>(KonUndManVm.VerbundenerKonnektor.CetpDaten);

            var cetpKonfiguration = CetpDatenDesKonnektors.FirstOrDefault();
            if (cetpKonfiguration != null)
            {
                AllgemeineEinstellungen = cetpKonfiguration;
            }
            else
            {
                AllgemeineEinstellungen = new CetpKonfiguration()
                {
                    ZertifikatPasswort = string.Empty,
                    ZertifikatPfad = string.Empty,
                };
            }
        }

        #endregion

        #region Props

        public KonnektorModel AusgewaehlterKonnektor => KonUndManVm.VerbundenerKonnektor;
        public string DerzeitigerArbeitsplatz => KonUndManVm.Arbeitsplatz;
        public List<string> AlleArbeitsplaetze => KonUndManVm.GibAlleArbeitsplaetze();
        public MandantenModel AusgewaehlterMandant => KonUndManVm.VerbundenerMandant;
        public ObservableCollection<CetpKonfiguration> CetpDatenDesKonnektors { get; set; }
        public CetpKonfiguration GewaehlteKonfiguration { get; set; }

        internal bool HinzufuegenNeueKonfiguration()
        {
            var addWindow = new ArbeitsplatzHinzufuegen(this);
            addWindow.ShowDialog();
            if (addWindow.HatHinzugefuegt)
            {
                AktualisiereAnsicht();
            }
            // Runs even when nothing was added; if the connector still has no entries this creates
            // one default entry from the shared settings.
            SpeichereAuthentifizierungsdaten();
            return addWindow.HatHinzugefuegt;
        }

        internal void BearbeitenKonfiguration()
        {
            var editWindow = new ArbeitsplatzBearbeitenWindow(this);
            // Show is non-modal and returns at once, so the save and refresh below run while the
            // edit window is still open, not after the user's edits.
            editWindow.Show();
            SpeichereAuthentifizierungsdaten();
            AktualisiereAnsicht();
        }

        internal bool LoeschenArbeitsplatzkonfigurations()
        {
            // Expects a selected entry; deletion goes by its Arbeitsplatz through KonUndManVm, and
            // the list is rebuilt whether or not it succeeded.
            var hatGeloescht = KonUndManVm.LoeschenArbeitsplatzkonfiguration(GewaehlteKonfiguration.Arbeitsplatz);
            AktualisiereAnsicht();
            return hatGeloescht;
        }

        #endregion

        #region PropertyChanges

        public CetpKonfiguration AllgemeineEinstellungen { get; set; }

        public string Zertifikatspfad
        {
            get => GetSplittedZertifikatspfad();
            set => AllgemeineEinstellungen.ZertifikatPfad = value;
        }

        /// <summary>
        /// Upper-cases both paths so the EL path is removed regardless of case, then drops leading
        /// backslashes; ElPfad C:\El with path c:\el\TI\Keys\a.p12 gives TI\KEYS\A.P12. Replace
        /// removes the EL path wherever it occurs. Empty when settings or connection info are
        /// missing.
        /// </summary>
        private string GetSplittedZertifikatspfad()
        {
            if (AllgemeineEinstellungen != null && KonUndManVm.Verbindungsinformationen != null)
            {
                var konnektor = KonUndManVm.Verbindungsinformationen.ElPfad.ToUpper();
                var zertifikatspath = AllgemeineEinstellungen.ZertifikatPfad.ToUpper();
                return zertifikatspath.Replace(konnektor, "").TrimStart('\\');
            }
            return "";
        }

        public string ZertifikatPasswort
        {
            get => AllgemeineEinstellungen.ZertifikatPasswort;
            set => AllgemeineEinstellungen.ZertifikatPasswort = value;
        }

        public bool IstTls { get; set; }
        public bool IstKeinTsl => !IstTls;

        internal void WaehleNeuenZertifikatPfad()
        {
            // Opens in the TI\Keys folder below the EL path, looking for .P12 files.
            var explorerDialog = new ExplorerDialogClient(Path.Combine(KonUndManVm.Verbindungsinformationen.ElPfad, "TI", "Keys"),"Suche Datei", ".P12");
            var ergDialog = explorerDialog.OeffneDialogUndGibGewaehlteDateiAlsStringZurueck();
            // A cancelled dialog keeps the current value, but that value is the getter's stripped
            // upper-case form, so it is written back in that form.
            Zertifikatspfad = !string.IsNullOrEmpty(ergDialog) ? ergDialog : Zertifikatspfad;
            OnPropertyChanged(nameof(Zertifikatspfad));
        }

        internal void SpeichereAuthentifizierungsdaten()
        {
            // With no stored entries one is created from the shared settings with port 9011 and
            // the current workplace, and connector and client data are saved; otherwise TLS
            // choice, password and path overwrite every entry, leaving ports and workplaces
            // unchanged.
            if (!AusgewaehlterKonnektor.CetpDaten.Any())
            {
                AusgewaehlterKonnektor.CetpDaten.Add(new CetpKonfiguration
                {
                    ZertifikatPasswort = ZertifikatPasswort,
                    ZertifikatPfad = Zertifikatspfad,
                    Verbindung = IstTls ? TiVerbindungTyp.ServerTlsClientTls : TiVerbindungTyp.KeinTls,
                    Port = 9011,
                    Arbeitsplatz = KonUndManVm.Arbeitsplatz
                });
                KonUndManVm.SpeichernKonnektordaten();
                KonUndManVm.SpeichernMandantDaten();
            }
            else
            {
                foreach (var konfig in AusgewaehlterKonnektor.CetpDaten)
                {
                    konfig.Verbindung = IstTls ? TiVerbindungTyp.ServerTlsClientTls : TiVerbindungTyp.KeinTls;
                    konfig.ZertifikatPasswort = ZertifikatPasswort;
                    konfig.ZertifikatPfad = Zertifikatspfad;
                }
            }
            KonUndManVm.SpeichernKonnektordaten();
            AktualisiereAnsicht();
        }

        internal void AktualisiereAnsicht()
        {
            // The collection copies the connector list, so it shows changes only after this
            // rebuild; its setter raises no notification.
            CetpDatenDesKonnektors = KonUndManVm.VerbundenerKonnektor.CetpDaten == null ? new ObservableCollection<CetpKonfiguration>() : new ObservableCollection<CetpKonfiguration>(KonUndManVm.VerbundenerKonnektor.CetpDaten);
            // An empty property name tells WPF bindings that every property changed, covering the
            // new collection and derived values.
            OnPropertyChanged(string.Empty);
        }

        #endregion

        #region PropertChange Event

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
