/*
 * Displays a message loaded from an EML file path through ShowMessageViewModel and lets the user
 * open or save the selected attachment. Double-clicking an attachment and the open button both
 * call OpenAnhang; the save button calls SaveAnhang.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Common.Wpf;
using Prilaria.Connect.ViewModels;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for ShowMessage.xaml
    /// </summary>
    public partial class ShowMessage : WindowBase
    {
        ShowMessageViewModel _vm;
        public ShowMessage(string emlPfad)
        {
            InitializeComponent();
            _vm = new ShowMessageViewModel();
            DataContext = _vm;
            // A failure while loading the message is logged and swallowed, so the window still
            // opens with whatever state the view model has.
            try
            {
                _vm.ChangeMessage(emlPfad);
            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(ex);
            }
        }


        private void lbAnhang_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on an actual list item counts; clicks on empty list space give
            // no container and do nothing.
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                var selected = this.lbAnhang.SelectedItem as Anhang;
                if (selected != null)
                {
                    // Reads the view model from DataContext rather than _vm, so it acts on
                    // whatever DataContext currently holds.
                    var vm = this.DataContext as ShowMessageViewModel;
                    if (vm != null)
                    {
                        vm.OpenAnhang(selected);
                    }
                }
            }
        }

        private void AnhangOpen_Click(object sender, RoutedEventArgs e)
        {
            // With no attachment selected, the button does nothing.
            var selected = this.lbAnhang.SelectedItem as Anhang;
            if (selected != null)
            {
                var vm = this.DataContext as ShowMessageViewModel;
                if (vm != null)
                {
                    vm.OpenAnhang(selected);
                }
            }
        }

        private void AnhangSave_Click(object sender, RoutedEventArgs e)
        {
            var selected = this.lbAnhang.SelectedItem as Anhang;
            if (selected != null)
            {
                var vm = this.DataContext as ShowMessageViewModel;
                if (vm != null)
                {
                    vm.SaveAnhang(selected);
                }
            }
        }
    }
}
