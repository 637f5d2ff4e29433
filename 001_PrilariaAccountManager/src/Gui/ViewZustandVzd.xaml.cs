/*
 * Shows the Vzd state view. It builds VmZustandVzd from the parameter bundle as DataContext and
 * forwards closing and the Telematik-ID comparison to it.
 */
using System.Windows;
using Prilaria.AccountManager.Bo;
using System.Windows.Controls;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandVzd : UserControl
    {
        internal ViewZustandVzd(ViewZustandParameter parameter, IAccountLogger logger)
        {
            InitializeComponent();
            Vm = new VmZustandVzd(parameter, logger);
            this.DataContext = Vm;
        }

        private VmZustandVzd Vm { get; set; }

        private void Schliessen_Click(object sender, RoutedEventArgs e)
        {
            Vm.Schliessen();
        }

        private void VergleichenId_Click(object sender, RoutedEventArgs e)
        {
            Vm.VergleichenTelematikId();
        }
    }
}
