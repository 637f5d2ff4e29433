/*
 * Groups one account's messages into three folder view models and refills them on demand:
 * LoadMessages empties every folder, reads the account's messages through a new DataService and
 * sorts each into a folder by its Folder value, oldest first. Each folder holds a back reference
 * to this view model, and Ordner lists the same three instances that the Inbox, Outbox and Sent
 * properties return.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prilaria.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect.ViewModels
{
    /// <summary>
    /// Ein Postfach im Baum der Zentrale mit seinen Ordnern Posteingang (inbox), Postausgang (outbox) und Gesendet (sent).
    /// </summary>
    public class PostfachViewModel : BindableBase
    {
        private readonly IKontext _kontext;
        private readonly ILogger _logger;
        private bool _isSelected;
        private bool _isExpanded;

        public PostfachViewModel(IKontext kontext, KomAccount account, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            Account = account;
            Inbox = new InboxViewModel(kontext, logger) { Name = "Posteingang", Postfach = this };
            Outbox = new OutboxViewModel(kontext, logger) { Name = "Postausgang", Postfach = this };
            Sent = new OrdnerViewModel(kontext, logger) { Name = "Gesendet", Postfach = this };
            // These are the same instances as Inbox, Outbox and Sent, so clearing through Ordner
            // empties those properties' lists too.
            Ordner = new ObservableCollection<OrdnerViewModel> { Inbox, Outbox, Sent };
        }

        public KomAccount Account { get; }

        /// <summary>
        /// A non-empty AccountName gives "AccountName (Mail)", for example "Praxis" becomes "Praxis
        /// (" plus the mail plus ")"; a null or empty AccountName gives only the Mail.
        /// </summary>
        public string Name => string.IsNullOrEmpty(Account.AccountName) ? Account.Mail : $"{Account.AccountName} ({Account.Mail})";

        public ObservableCollection<OrdnerViewModel> Ordner { get; }

        public OrdnerViewModel Inbox { get; }

        public OrdnerViewModel Outbox { get; }

        public OrdnerViewModel Sent { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Liest die Nachrichten des Kontos neu und verteilt sie nach ihrem Ordner, nach Datum sortiert.
        /// </summary>
        public void LoadMessages()
        {
            // Folders are cleared before the try, so a failed load leaves them empty or partly
            // filled instead of showing the previous messages.
            foreach (var ordner in Ordner)
            {
                ordner.Messages.Clear();
            }

            try
            {
                var messages = new DataService(_kontext, _logger).SelectMessages(Account.Id);
                // Ascending by Datum, so each folder lists its oldest message first.
                foreach (var message in messages.OrderBy(m => m.Datum))
                {
                    // "outbox" and "sent" are compared case-sensitively; any other value, null
                    // included, goes to the inbox.
                    var ordner = message.Folder == "outbox" ? Outbox : message.Folder == "sent" ? Sent : Inbox;
                    ordner.Messages.Add(new MessageViewModel
                    {
                        SelectedMessage = message,
                        Ordner = ordner,
                        Von = message.SenderLang,
                        An = message.EmpfaengerLang,
                        Betreff = message.Betreff,
                        Datum = message.Datum,
                        Typ = message.Typ,
                        Zugeordnet = message.Zugeordnet,
                        Patient = message.PatientenInfo,
                        QuittungAngefordert = message.QuittungAngefordert,
                        QuittungErhalten = message.QuittungErhalten,
                        QuittungVersendet = message.QuittungVersendet
                    });
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; messages added before the error stay in their folders.
                _logger.Error(ex, $"Fehler beim Laden der Nachrichten von {Account.Mail}");
            }
        }
    }
}
