/*
 * Lets the user search addresses through VzdViewModel and pick one. Double-clicking an entry in
 * the address list builds an Adresse in Result from that string and from the user selected in the
 * users grid, then sets DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Common.Wpf;
using Prilaria.Connect.Common;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.ViewModels;
using Prilaria.Logger;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for VzdView.xaml
    /// </summary>
    public partial class VzdView : WindowBase
    {
        VzdViewModel _vm;
        public Adresse Result { get; set; }

        public VzdView(IKontext kontext, ILogger logger)
        {
            InitializeComponent();
            _vm = new VzdViewModel(kontext, logger, new AdressSuche(logger, kontext));
            DataContext = _vm;
        }

        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                var selected = lbAdressen.SelectedItem;
                var kUser = dgUsers.SelectedItem as KimUser;
                // Only string items in the address list are accepted; anything else leaves Result
                // unset and the dialog open.
                var str = selected as string;
                if (str != null)
                {
                    // Mail comes from the clicked list entry, and every other field comes from the
                    // user row selected in dgUsers.
                    this.Result = new Adresse()
                    {
                        Mail = str,
                        Anschrift = kUser.Adresse,
                        IstPerson = kUser.IstArzt,
                        Organisation = kUser.Organisation,
                        Ort = kUser.Ort,
                        PLZ = kUser.Plz,
                        Name = kUser.Name,

                    };
                    this.DialogResult = true;
                }
            }

        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the search box so typing can start at once.
            txtSuchname.Focus();
        }
    }
}
