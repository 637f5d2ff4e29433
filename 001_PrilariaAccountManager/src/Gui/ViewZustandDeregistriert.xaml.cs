/*
 * Shows a deregistered account. It creates VmZustandDeregistriert from the parameter bundle as
 * DataContext, and its three buttons forward to re-registering, querying the account status and
 * deleting the account, with no confirmation asked in this view.
 */
using System.Windows;
using Prilaria.AccountManager.Bo;
using System.Windows.Controls;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandDeregistriert : UserControl
    {
        internal ViewZustandDeregistriert(ViewZustandParameter parameter, IAccountLogger logger)
        {
            InitializeComponent();
            Vm = new VmZustandDeregistriert(parameter, logger);
            this.DataContext = Vm;
        }

        private VmZustandDeregistriert Vm { get; set; }

        private void Reregistrieren_Click(object sender, RoutedEventArgs e)
        {
            Vm.ReregistrierenKonto();
        }

        private void AbfragenStatus_Click(object sender, RoutedEventArgs e)
        {
            Vm.AbfragenKontoStatus();
        }

        private void LoeschenKontoClick(object sender, RoutedEventArgs e)
        {
            Vm.LoeschenKonto();
        }
    }
}
