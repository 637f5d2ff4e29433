using Hilfen;
using Prilaria.Common.Wpf;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using Prilaria.TiAdapter;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Prilaria.Konfigurationsdialog.View.Controls.EreignisseArbeitsplaetze
{
    /// <summary>
    /// Adds the CETP entry of a workstation to the connected Konnektor. Connection type, certificate
    /// and password are the shared ones, which the caller writes to every entry and saves.
    /// </summary>
    public partial class ArbeitsplatzHinzufuegen : WindowBase
    {
        private readonly EreignisseArbeitsplaetzeViewModel _viewModel;

        public bool HatHinzugefuegt { get; private set; }

        internal ArbeitsplatzHinzufuegen(EreignisseArbeitsplaetzeViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            // Offered are the TI workstations without an entry yet.
            ComboBoxArbeitsplatz.ItemsSource = viewModel.AlleArbeitsplaetze.Where(x => !viewModel.CetpDatenDesKonnektors.Any(k => k.Arbeitsplatz == x)).ToList();
        }

        private void NurZahlenInTextbox(object sender, TextCompositionEventArgs e)
        {
            Hilfsmethoden.NurZahlenInTextbox(sender, e);
        }

        private void Hinzufuegen_Click(object sender, RoutedEventArgs e)
        {
            var platz = ComboBoxArbeitsplatz.Text.Trim().ToUpper();
            if (platz == string.Empty || !int.TryParse(TextBoxPort.Text, out int port))
            {
                XceedMessagebox.NeueFehlerMessagebox("Bitte geben Sie einen Arbeitsplatz und einen Port an.", "Angaben unvollständig", false);
                return;
            }
            if (_viewModel.AusgewaehlterKonnektor.CetpDaten.Any(x => x.Arbeitsplatz == platz))
            {
                XceedMessagebox.NeueFehlerMessagebox("Für den Arbeitsplatz " + platz + " besteht bereits eine Konfiguration.", "Arbeitsplatz vorhanden", false);
                return;
            }
            _viewModel.AusgewaehlterKonnektor.CetpDaten.Add(new CetpKonfiguration { Arbeitsplatz = platz, Port = port });
            HatHinzugefuegt = true;
            Close();
        }
    }
}
