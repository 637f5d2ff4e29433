/*
 * Shows the form for a new account. The constructor builds VmZustandNeu from the parameter bundle
 * and the main window, and the buttons forward to re-reading cards, cancelling and saving the new
 * account.
 */
using System.Windows;
using Prilaria.AccountManager.Bo;
using System.Windows.Controls;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandNeu : UserControl
    {
        /// <summary>
        /// The main window is passed separately to the view model, although the bundle also has a
        /// Hauptfenster property.
        /// </summary>
        internal ViewZustandNeu(ViewZustandParameter parameter, IAccountLogger logger, DependencyObject hauptFenster)
        {
            InitializeComponent();
            Vm = new VmZustandNeu(parameter, logger, hauptFenster);
            this.DataContext = Vm;
        }

        private VmZustandNeu Vm { get; set; }

        private void EinlesenKartenNeu_Click(object sender, RoutedEventArgs e)
        {
            Vm.EinlesenKarten();
        }

        private void NeuesKontoErstellenAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Vm.AbbrechenNeuesKonto();
        }

        private void NeuesKontoErstellen_Click(object sender, RoutedEventArgs e)
        {
            Vm.SpeichernKonto();
        }
    }
}
