/*
 * Forwards attachment actions from the attachment list to the MessageViewModel in DataContext.
 * Each handler takes the list's selected Anhang and calls open, save or signature check. Nothing
 * happens if no item is selected or DataContext is not a MessageViewModel.
 */
using Prilaria.Connect.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prilaria.Connect.Views {
    /// <summary>
    ///     Interaction logic for MessageView.xaml
    /// </summary>
    public partial class MessageView : UserControl {
        public MessageView() {
            InitializeComponent();
        }

        
        private void lbAnhang_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Finds the ListBoxItem that contains the clicked element; this is null when the
            // double-click lands outside any item, such as on empty space.
            var item = ItemsControl.ContainerFromElement(
                sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null) {
                // The container only gates the call; the Anhang passed on comes from SelectedItem.
                var selectedItem = lbAnhang.SelectedItem as Anhang;
                if (selectedItem != null) {
                    var model = DataContext as MessageViewModel;
                    if (model != null) model.OpenAnhang(selectedItem);
                }
            }
        }

        /// <summary>
        /// Acts on the current selection, so with nothing selected the click is ignored.
        /// </summary>
        private void AnhangSave_Click(object sender, RoutedEventArgs e) {
            var selectedItem = lbAnhang.SelectedItem as Anhang;
            if (selectedItem != null) {
                var model = DataContext as MessageViewModel;
                if (model != null) model.SaveAnhang(selectedItem);
            }
        }

        /// <summary>
        /// Passes the selected attachment to CheckSignature.
        /// </summary>
        private void SignaturPruefungClick(object sender, RoutedEventArgs e)
        {
            var selectedItem = lbAnhang.SelectedItem as Anhang;
            if (selectedItem != null)
            {
                var model = DataContext as MessageViewModel;
                if (model != null) model.CheckSignature(selectedItem);
            }
        }

        /// <summary>
        /// Same path as a double-click, without the check that an item was hit.
        /// </summary>
        private void AnhangOpen_Click(object sender, RoutedEventArgs e) {
            var selectedItem = lbAnhang.SelectedItem as Anhang;
            if (selectedItem != null) {
                var model = DataContext as MessageViewModel;
                if (model != null) model.OpenAnhang(selectedItem);
            }
        }
    }
}
