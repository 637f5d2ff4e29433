/*
 * Modal window that collects a new connector's name and hostname through its view model and passes
 * the add request to it when the button is clicked. It reports the result through a public flag
 * that the opener reads once the dialog has closed. If adding fails, the window stays open so the
 * input can be corrected or the add retried.
 */
using Prilaria.Common.Wpf;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.Konfigurationsdialog.Model;
using System.Windows;

namespace Prilaria.Konfigurationsdialog.View.Controls.KonnektorUndMandanten.Konnektor
{
    /// <summary>
    /// Interaktionslogik für KonnektorHinzufuegen.xaml
    /// </summary>
    public partial class KonnektorHinzufuegen : WindowBase
    {
        private readonly KonnektorHinzufuegenViewModel _konnektorHinzufuegenViewModel;
        /// <summary>
        /// Stays false unless the add call returned without throwing. The opener checks it after
        /// ShowDialog returns to decide whether to refresh its view.
        /// </summary>
        public bool IstErfolgreichHinzugefuegt;

        internal KonnektorHinzufuegen(DataManager dataManager, KonnektorModel verbundenerKonnektor)
        {
            InitializeComponent();
            _konnektorHinzufuegenViewModel = new KonnektorHinzufuegenViewModel(dataManager, verbundenerKonnektor);
            DataContext = _konnektorHinzufuegenViewModel;
        }

        private void ButtonKonnektorHinzufuegen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _konnektorHinzufuegenViewModel.HinzufuegenKonnektor();
                XceedMessagebox.NeueInfoMessagebox("Der neue Konnektor wurde erfolgreich hinzugefügt.\nBitte wählen Sie zunächst ein Serverzertifikat aus um die Daten des Mandanten bearbeiten zu können", "");
                // The flag is set before Close, so it already holds true when ShowDialog returns
                // in the opener.
                IstErfolgreichHinzugefuegt = true;
                Close();
            }
            catch
            {
                // Every exception lands here, whatever its kind. The window stays open and the
                // success flag is left unchanged.
                XceedMessagebox.NeueFehlerMessagebox("Beim Hinzufügen eines Konnektors ist ein Fehler aufgetreten. Möglicherweise konnte keine Verbindung mit der Datenbank aufgebaut werden.", "Fehler beim Hinzufügen eines Konnektors", true);
            }
        }
    }
}
