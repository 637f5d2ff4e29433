/*
 * Hosts the eRezept dialog as a thin view over one VmErp instance, which is also its data context.
 * Button handlers hand the work to the view model, pass callbacks that switch the busy indicator
 * on and off, and show any returned error text in a message box. An empty string from the view
 * model means success. Closing asks the user to confirm unless the view model reports an activated
 * prescription or an initialisation error.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Prilaria.Common.Wpf;
using Prilaria.ERezept.Daten;

namespace Prilaria.ERezept.Gui
{
    /// <summary>
    /// Interaction logic for ErpWindow.xaml
    /// </summary>
    public partial class ErpWindow : WindowBase
    {
        /// <summary>
        /// Created once in the constructor and kept for the window's lifetime, so bindings and
        /// handlers always share the same state.
        /// </summary>
        private VmErp _vm;
        
         public ErpWindow()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            _vm = new VmErp();
            // Bindings in the XAML resolve against this view model, so it must be assigned before
            // any of them are evaluated.
            DataContext = _vm;
        }

        /// <summary>
        /// Only forwards to the view model; the window itself keeps no copy of the process or the
        /// medication ids.
        /// </summary>
        internal void Init(Prozess prozess, string[] medikationIds)
        {
            _vm.Init(prozess, medikationIds);
        }

        private async void Anzeigen_Click(object sender, RoutedEventArgs e)
        {
            // The wait text is set before the await so the busy indicator shows it as soon as the
            // view model invokes the first callback.
            _vm.WartenText = "Die eRezept-Vorschau wird erstellt und im Browser angezeigt";
            var fehler = await _vm.AnzeigeMedikation(
                () => BusyIndicatorControl.IsBusy = true,
                () => BusyIndicatorControl.IsBusy = false);

            // A non-empty result is treated as an error message and shown as is.
            if (fehler != "")
                NachrichtAnzeige.ShowMessagebox(fehler, "Fehler bei der Vorschau des eRezepts", MessageBoxButton.OK, MessageBoxImage.Error, this);
        }

        private async void Signieren_Click(object sender, RoutedEventArgs e)
        {
            _vm.WartenText = "Das eRezept wird signiert und an den Fachdienst gesendet." + System.Environment.NewLine + "Achten Sie auf das Kartenterminal.";
            var ergebnis = await _vm.SignierenUndAktivieren(
                () => BusyIndicatorControl.IsBusy = true,
                () => BusyIndicatorControl.IsBusy = false);

            if (ergebnis != "")
            {
                // On failure the window stays open so the user can retry; on success Close runs
                // the closing handler, which still decides whether to ask for confirmation.
                NachrichtAnzeige.ShowMessagebox(ergebnis, "Fehler beim Signieren oder Aktivieren des eRezepts", MessageBoxButton.OK, MessageBoxImage.Error, this);
            }
            else
            {
                Close();
            }
        }

        private void LesenHba_Click(object sender, RoutedEventArgs e)
        {
            _vm.EinlesenHba();
        }

        private void Fenster_Schliessen(object sender, CancelEventArgs e)
        {
            // The prompt is skipped only when the current action is Aktivieren or initialisation
            // failed; every other state asks first.
            if (_vm.AktionAktuell != AktionTyp.Aktivieren && !_vm.IstInitFehler)
            {
                var vRetM = NachrichtAnzeige.ShowMessagebox("Der Vorgang für das eRezept ist noch nicht abgeschlossen. Das Rezept wurde noch nicht aktiviert!"
                    + System.Environment.NewLine + System.Environment.NewLine
                    + "Wollen Sie den Vorgang trotzdem abbrechen?",
                    "Das eRezept wurde noch nicht fertiggestellt",
                    MessageBoxButton.YesNo, MessageBoxImage.Warning, this);

                if (vRetM == MessageBoxResult.No)
                {
                    // Cancelling the event keeps the window open.
                    e.Cancel = true;
                    return;
                }
            }

            e.Cancel = false;
        }

        private void FreischaltenHba_Click(object sender, RoutedEventArgs e)
        {
            string fehler = _vm.FreischaltenHba();
            if (fehler != "")
            {
                NachrichtAnzeige.ShowMessagebox(fehler, "Fehler bei der HBA-Freischaltung", MessageBoxButton.OK, MessageBoxImage.Error, this);
            }
            else
            {
                NachrichtAnzeige.ShowMessagebox("Der HBA wurde erfolgreich freigeschaltet.", "HBA freigeschaltet", MessageBoxButton.OK, MessageBoxImage.Information, this);
            }
        }

        private void FensterFertig(object sender, System.EventArgs e)
        {
            // After a failed initialisation the window closes at once, and because IstInitFehler
            // is true the closing handler does not prompt.
            if (_vm.IstInitFehler)
                Close();
        }
    }
}
