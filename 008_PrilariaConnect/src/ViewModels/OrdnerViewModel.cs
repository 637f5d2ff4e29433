/*
 * Represents one mail folder in the folder tree: it holds the folder's message view models, a
 * default collection view over them and the messages selected in the list. When the view's current
 * item changes, that message is loaded from its .eml file under account path / folder /
 * GetMessageFilePath(id) / id.eml. DeleteCommand removes the selected messages from the database,
 * from the list and from that same file location. Expanding a folder also expands its Postfach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;

namespace Prilaria.Connect.ViewModels
{
    public class OrdnerViewModel : BindableBase
    {
        private bool _isSelected;
        private bool _isExpanded;
        private string _name;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
                // Writes selection changes to the console only.
                Console.WriteLine(string.Format("{0} Selected {1}", Name, IsSelected));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                SetProperty(ref _isExpanded, value);
                Console.WriteLine(string.Format("{0} {1}", Name, IsExpanded));
                // Only expanding is passed up to the Postfach; collapsing a folder leaves the
                // Postfach as it is.
                if (_isExpanded && _postfach != null) _postfach.IsExpanded = value;
            }
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        private PostfachViewModel _postfach;
        public PostfachViewModel Postfach
        {
            get => _postfach;
            set => SetProperty(ref _postfach, value);
        }

        private ObservableCollection<MessageViewModel> _messages = new ObservableCollection<MessageViewModel>();
        public ObservableCollection<MessageViewModel> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }
        private ObservableCollection<MessageViewModel> _selectedMessages = new ObservableCollection<MessageViewModel>();
        public ObservableCollection<MessageViewModel> SelectedMessages
        {
            get => _selectedMessages;
            set => SetProperty(ref _selectedMessages, value);
        }

        private IKontext _kontext;
        private ILogger _logger;

        public ICollectionView MessagesView { get; set; }

        public OrdnerViewModel(IKontext kontext, ILogger logger)
        {
            // The view wraps the collection present at this point; assigning a new Messages
            // collection later does not rebind MessagesView.
            MessagesView = CollectionViewSource.GetDefaultView(Messages);
            MessagesView.CurrentChanged += MessagesView_CurrentChanged;
            _kontext = kontext;
            _logger = logger;
        }

        /// <summary>
        /// Loads the message for the reading pane from the same .eml path layout the compose dialog
        /// writes to; a null current item, such as in an empty list, loads nothing.
        /// </summary>
        private void MessagesView_CurrentChanged(object sender, EventArgs e)
        {
            var actual = MessagesView.CurrentItem as MessageViewModel;
            if (actual != null)
                actual.ChangeMessage(Path.Combine(_kontext.GetConnectAccountPath(actual.SelectedMessage.Account),
                    actual.SelectedMessage.Folder,
                    KomUtils.GetMessageFilePath(actual.SelectedMessage.Id.ToString()),
                    actual.SelectedMessage.Id.ToString() + ".eml"));
        }

        public ICommand _deleteCommand;

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(Delete));

        private void Delete()
        {
            // Works on a copy so the loop is not affected by changes to SelectedMessages while
            // messages are removed; nothing happens without a selection or when the user answers
            // No.
            List<MessageViewModel> messages = SelectedMessages.ToList();
            if (messages.Count > 0 && new MessageBoxErzeuger().Erstellen().Show("Sollen die Nachrichten wirklich gelöscht werden?", "Nachrichten löschen", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                DataService ds = new DataService(_kontext, _logger);
                foreach (MessageViewModel message in messages)
                {
                    ds.DeleteMessages(message.SelectedMessage.Account, new Prilaria.Connect.Common.Models.Message[] { message.SelectedMessage });
                    Messages?.Remove(message);
                    // Moves the current item to the previous position, so CurrentChanged loads
                    // that message into the reading pane.
                    MessagesView.MoveCurrentToPrevious();
                    string path = Path.Combine(_kontext.GetConnectAccountPath(message.SelectedMessage.Account), message.SelectedMessage.Folder,
                        KomUtils.GetMessageFilePath(message.SelectedMessage.Id.ToString()), message.SelectedMessage.Id.ToString() + ".eml");
                    // File deletion errors are only logged; the database row and the list entry
                    // are already gone at this point.
                    try
                    {
                        if (File.Exists(path)) File.Delete(path);
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e);
                    }
                }
            }
        }
    }
}
