/*
 * Edits the port and workstation IPv4 of the CETP entry selected in the view model. The new values
 * are written straight into that entry, then all Konnektor data is saved through the
 * Konnektor-and-Mandant view model before the list is refreshed and the window closes.
 */
using Hilfen;
using Prilaria.Common.Wpf;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.TiAdapter;
using System.Windows;
using System.Windows.Input;

namespace Prilaria.Konfigurationsdialog.View.Controls.EreignisseArbeitsplaetze
{
    /// <summary>
    /// Port and a deviating IPv4 of the chosen CETP entry. The window is not modal, so it saves the
    /// Konnektor itself.
    /// </summary>
    public partial class ArbeitsplatzBearbeitenWindow : WindowBase
    {
        private readonly EreignisseArbeitsplaetzeViewModel _viewModel;
        private readonly CetpKonfiguration _konfiguration;

        internal ArbeitsplatzBearbeitenWindow(EreignisseArbeitsplaetzeViewModel viewModel)
        {
            _viewModel = viewModel;
            // The entry is taken once here, so changing the list selection later does not move
            // this window to another entry. With no selection the fields stay empty and saving is
            // refused.
            _konfiguration = viewModel.GewaehlteKonfiguration;
            InitializeComponent();
            TextBlockArbeitsplatz.Text = _konfiguration?.Arbeitsplatz;
            TextBoxPort.Text = _konfiguration?.Port.ToString();
            TextBoxIpv4.Text = _konfiguration?.ArbeitsplatzIpv4;
        }

        private void NurZahlenInTextbox(object sender, TextCompositionEventArgs e)
        {
            Hilfsmethoden.NurZahlenInTextbox(sender, e);
        }

        private void Speichern_Click(object sender, RoutedEventArgs e)
        {
            // An empty box, or digits beyond the int range such as "99999999999", fail TryParse
            // and leave the entry unchanged.
            if (_konfiguration == null || !int.TryParse(TextBoxPort.Text, out int port))
            {
                XceedMessagebox.NeueFehlerMessagebox("Bitte wählen Sie eine Konfiguration und geben Sie einen Port an.", "Angaben unvollständig", false);
                return;
            }
            // The entry is changed before saving, so if saving throws, the new values stay on the
            // object in memory while the window stays open.
            _konfiguration.Port = port;
            _konfiguration.ArbeitsplatzIpv4 = TextBoxIpv4.Text.Trim();
            try
            {
                _viewModel.KonUndManVm.SpeichernKonnektordaten();
                _viewModel.AktualisiereAnsicht();
                Close();
            }
            catch
            {
                XceedMessagebox.NeueFehlerMessagebox("Beim Speichern der Konfiguration ist ein Fehler aufgetreten.", "Fehler beim Speichern");
            }
        }
    }
}
