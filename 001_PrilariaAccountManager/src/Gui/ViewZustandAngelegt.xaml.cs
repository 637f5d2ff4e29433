/*
 * Shows an account that has been created but not yet registered. The view model is built from the
 * parameter bundle, and the two buttons forward to deleting or registering the account.
 */
using System.Windows;
using Prilaria.AccountManager.Bo;
using System.Windows.Controls;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Gui
{
    public partial class ViewZustandAngelegt : UserControl
    {
        internal ViewZustandAngelegt(ViewZustandParameter parameter, IAccountLogger logger)
        {
            InitializeComponent();
            Vm = new VmZustandAngelegt(parameter, logger);
            this.DataContext = Vm;
        }

        private VmZustandAngelegt Vm { get; set; }

        private void KontoLoeschen_Click(object sender, RoutedEventArgs e)
        {
            Vm.LoeschenKonto();
        }

        private void KontoRegistrieren_Click(object sender, RoutedEventArgs e)
        {
            Vm.RegistrierenKonto();
        }
    }
}
