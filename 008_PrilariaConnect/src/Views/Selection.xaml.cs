/*
 * Shows a list of Selectable items in a dialog that is its own DataContext. On load, the first
 * item is selected and focused. Double-clicking an item or pressing Return stores the selected
 * item in Result and sets DialogResult to true, which ends ShowDialog. If the dialog is closed any
 * other way, Result keeps its previous value, null unless set by the caller.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Common.Wpf;
using Prilaria.Connect.Common;
using Prilaria.Connect.Helper;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for Selection.xaml
    /// </summary>
    public partial class Selection : WindowBase
    {
        ObservableCollection<Selectable> _selectables;

        public ObservableCollection<Selectable> Selectables
        {
            get { return _selectables; }
            // Skips the change notification when the same collection instance is assigned again.
            set
            {
                if (_selectables == value) return;
                _selectables = value;
                RaisePropertyChanged("Selectables");
            }
        }

        public Selectable Result { get; set; }




        public Selection(IEnumerable<Selectable> liste)
        {
            InitializeComponent();
            // The items are copied into a new collection, so later changes to liste do not reach
            // the list box.
            this.Selectables = new ObservableCollection<Selectable>(liste);
            this.DataContext = this;
        }

        public string Info { get; set; }


        private void lstSelection_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Resolves the clicked element to its ListBoxItem, so double-clicks on empty space or
            // on the scrollbar are ignored.
            var item = ItemsControl.ContainerFromElement(sender as ListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
            {
                var selected = this.lstSelection.SelectedItem as Selectable;
                if (selected != null)
                {
                    this.Result = selected;
                    this.DialogResult = true;
                }
            }
        }


        private void lstSelection_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var selected = this.lstSelection.SelectedItem as Selectable;
                if (selected != null)
                {
                    this.Result = selected;
                    this.DialogResult = true;
                }
                // Return is marked handled even with no selection, so the list box does not
                // process that key any further.
                e.Handled = true;
            }
        }

        private void selection_Loaded(object sender, RoutedEventArgs e)
        {
            if (lstSelection.HasItems)
            {
                lstSelection.SelectedIndex = 0;
                // The container may not have been generated yet, which is why it is checked for
                // null before being focused.
                var li = (ListBoxItem)lstSelection.ItemContainerGenerator.ContainerFromIndex(0);
                if (li != null) li.Focus();
            }
        }

        private void selection_SourceInitialized(object sender, System.EventArgs e)
        {
            NativeHelper.HideMinimizeWindowButton(this);
            NativeHelper.HideMaximizeWindowButton(this);
            NativeHelper.HideWindowMenu(this);
        }
    }
}
