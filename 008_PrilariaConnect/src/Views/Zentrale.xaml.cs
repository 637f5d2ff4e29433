/*
 * Code-behind for a window that creates a ZentraleViewModel as its DataContext and uses a
 * DataService as the store for the window's dimensions. Its event handlers push the folder chosen
 * in the tree and the rows marked in the message grid into the view model. They also carry sort
 * descriptions from one folder to the next and block closing while the view model is busy.
 */
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.ViewModels;
using Prilaria.Logger;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaktionslogik für Zentrale.xaml
    /// </summary>
    public partial class Zentrale : Prilaria.Common.Wpf.WindowBase
    {
        private ZentraleViewModel _vm;
        private IKontext _kontext;
        private ILogger _logger;
        public Zentrale(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            InitializeComponent();
            _vm = new ZentraleViewModel(_kontext, _logger);
            DataContext = _vm;
            this.FormDimStore = new DataService(_kontext, _logger);
        }
        /// <summary>
        /// Copy of the sort descriptions taken from the folder left at the previous tree selection
        /// change; null until a folder has been left.
        /// </summary>
        private List<SortDescription> Sorting { get; set; }
        /// <summary>
        /// Each change copies the old folder's sort descriptions, appends the stored Sorting to the
        /// newly selected folder's view, then replaces Sorting with that copy. For example, going
        /// from A to B stores A's sort; a later switch from B to C appends A's sort to C and stores
        /// B's.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            List<SortDescription> lastSortDescriptions = null;

            if (e.OldValue is OrdnerViewModel lastOrdner)
            {
                lastSortDescriptions = lastOrdner.MessagesView.SortDescriptions?.ToList();
            }

            if (e.NewValue is OrdnerViewModel selectedOrdner)
            {
                _vm.SelectedFolder = selectedOrdner;

                if (Sorting != null)
                {
                    foreach (var sortDescription in Sorting)
                    {
                        // Descriptions are added to whatever the new folder's view already has,
                        // not put in its place.
                        selectedOrdner.MessagesView.SortDescriptions.Add(sortDescription);
                    }
                }
            }

            Sorting = lastSortDescriptions?.ToList();
        }

        /// <summary>
        /// Die markierten Nachrichten des Ordners, die sein DeleteCommand löscht.
        /// </summary>
        private void dgMessages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_vm.SelectedFolder != null)
            {
                // A fresh collection is built on each selection change from those selected rows
                // that are MessageViewModel items; with no selected folder, the selection is
                // ignored.
                _vm.SelectedFolder.SelectedMessages = new System.Collections.ObjectModel.ObservableCollection<MessageViewModel>(((DataGrid)sender).SelectedItems.OfType<MessageViewModel>());
            }
        }

        private void zentrale_Closing(object sender, CancelEventArgs e)
        {
            // The window cannot close while the view model is busy. Dimensions are saved on each
            // close attempt, whether it is cancelled or not.
            if (_vm.IsBusy)
            {
                e.Cancel = true;
            }

            SaveFormDimension();
        }

        private void zentrale_Loaded(object sender, RoutedEventArgs e)
        {
            RestoreFormDimension();
            // Selects the inbox of the first mailbox, or null when there are no mailboxes.
            _vm.SelectedFolder = _vm.Postfaecher?.FirstOrDefault()?.Inbox;
        }
    }
}
