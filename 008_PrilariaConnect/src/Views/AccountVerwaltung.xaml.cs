/*
 * Code-behind of the account dialog: it sets a new view model as DataContext, loads the accounts
 * once the window has loaded, and saves the eAU interval when its text box loses focus.
 */
using System.Windows;
using Prilaria.Common.Wpf;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.ViewModels;
using Prilaria.Logger;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Dialog der KIM-Konten und der eAU-Abrufeinstellungen.
    /// </summary>
    public partial class AccountVerwaltung : WindowBase
    {
        private readonly AccountverwaltungViewModel _vm;

        public AccountVerwaltung(IKontext kontext, ILogger logger)
        {
            InitializeComponent();
            _vm = new AccountverwaltungViewModel(kontext, logger);
            DataContext = _vm;
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            _vm.LoadAccounts();
        }

        private void txtIntervall_LostFocus(object sender, RoutedEventArgs e)
        {
            // Saves whatever value the view model currently holds in EauIntervall.
            _vm.SaveIntervall(_vm.EauIntervall);
        }
    }
}
