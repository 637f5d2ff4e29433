/*
 * Backs the compose dialog for a new eNachricht. It collects To and Cc addresses, subject, body,
 * an optional receipt request and file attachments, then builds a MimeKit message and sends it
 * through MailClient. On success it stores a database record and the .eml file under the account's
 * sent folder. Recipients come from the VzdView picker or from an autocomplete search, whose
 * result is applied only if no text change in the To or Cc box has cancelled the shared token
 * meanwhile. SendCommand closes the dialog through CloseDialog once Send returns, whether the send
 * succeeded or failed, because Send reports its own errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DateiTypChecker;
using MimeKit;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.Views;
using System.Windows.Input;
using Prilaria.Controls.Wpf;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;

namespace Prilaria.Connect.ViewModels
{
    /// <summary>
    /// Address entry shown in the recipient lists and the suggestions; only Mail goes into the
    /// built message, and the other fields are filled from directory search results by
    /// ParseKimUserToAdresse.
    /// </summary>
    public class Adresse
    {
        public string Mail { get; set; }
        public string Name { get; set; }
        public string PLZ { get; set; }
        public string Ort { get; set; }
        public string Anschrift { get; set; }
        public string Organisation { get; set; }
        public bool IstPerson { get; set; }
    }
    public class NeueNachrichtViewModel : BindableBase
    {
        /// <summary>
        /// The suggestion lists are replaced as a whole after each search rather than edited in
        /// place, so assigning a new List is what raises the property change.
        /// </summary>
        private List<Adresse> _autoCompleteVorschlägeAn;
        private List<Adresse> _autoCompleteVorschlägeCc;
        private ObservableCollection<Adresse> _adressen = new ObservableCollection<Adresse>();
        private ObservableCollection<Adresse> _cc = new ObservableCollection<Adresse>();
        private ObservableCollection<Datei> _anhaenge;

        private bool _mdnAnfordern;
        private string _betreff;
        private string _nachricht;

        private string _fehlerMeldungAn;
        private string _fehlerMeldungCc;
        
        private ICommand _addCommand;
        private ICommand _addCCCommand;
        private ICommand _sendCommand;

        /// <summary>
        /// Shared by the To and Cc autocomplete: a text change in either box cancels and replaces
        /// it, so a pending search for the other box is discarded as well.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private string _busyMessage;
        private bool _isBusy;

        private IKontext _kontext;
        private IKomAccount _account;

        private ILogger _logger;
        private IAdressSuche _adressSuche;

        public string Title => $"Neue eNachricht für {_account.Mail}";
        public ObservableCollection<Adresse> Adressen
        {
            get => _adressen;
            set => SetProperty(ref _adressen, value);
        }

        public List<Adresse> AutoCompleteVorschlägeAn
        {
            get => _autoCompleteVorschlägeAn;
            set => SetProperty(ref _autoCompleteVorschlägeAn, value);
        }

        public List<Adresse> AutoCompleteVorschlägeCc
        {
            get => _autoCompleteVorschlägeCc;
            set => SetProperty(ref _autoCompleteVorschlägeCc, value);
        }

        public ObservableCollection<Adresse> CC
        {
            get => _cc;
            set => SetProperty(ref _cc, value);
        }

        public ObservableCollection<Datei> Anhaenge
        {
            get => _anhaenge;
            set
            {
                SetProperty(ref _anhaenge, value);
                // DateienZuGross is computed from Anhaenge, so replacing the collection must
                // refresh the warning too.
                RaisePropertyChanged("DateienZuGross");
            }
        }

        /// <summary>
        /// Keeps the size warning current when attachments are added or removed; it is attached to
        /// the collection created in the constructor.
        /// </summary>
        private void Anhaenge_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("DateienZuGross");
        }

        public bool MdnAnfordern
        {
            get => _mdnAnfordern;
            set => SetProperty(ref _mdnAnfordern, value);
        }

        public string Betreff
        {
            get => _betreff;
            set => SetProperty(ref _betreff, value);
        }

        public string Nachricht
        {
            get => _nachricht;
            set => SetProperty(ref _nachricht, value);
        }

        public string FehlerMeldungAn
        {
            get => _fehlerMeldungAn;
            set => SetProperty(ref _fehlerMeldungAn, value);
        }

        public string FehlerMeldungCc
        {
            get => _fehlerMeldungCc;
            set => SetProperty(ref _fehlerMeldungCc, value);
        }

        /// <summary>
        /// Write-only sink for the To text box: every text change clears the previous error and
        /// discards any autocomplete result still pending.
        /// </summary>
        public string AnText
        {
            set
            {
                FehlerMeldungAn = string.Empty;
                AutoCompleteSucheAbbrechen();
            }
        }

        public string CcText
        {
            set
            {
                FehlerMeldungCc = string.Empty;
                AutoCompleteSucheAbbrechen();
            }
        }

        /// <summary>
        /// Sums the on-disk sizes of all attachments on every read and shows the warning above
        /// 26214400 bytes (25 × 1024 × 1024); an empty list gives 0 and stays collapsed. Example:
        /// files of 20 MiB and 6 MiB total 27262976 bytes, so the warning is Visible. KannSenden
        /// does not look at this, so sending is not blocked by it.
        /// </summary>
        public Visibility DateienZuGross
        {
            get
            {
                long i = 0;
                foreach (Datei datei in Anhaenge) { i += new FileInfo(datei.KomplettPfad).Length; }
                if (i <= 26214400L) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new RelayCommand(Add));
            }
        }

        public ICommand AddCCCommand
        {
            get
            {
                return _addCCCommand ?? (_addCCCommand = new RelayCommand(AddCC));
            }
        }

        /// <summary>
        /// Created in the constructor with KannSenden as its can-execute check.
        /// </summary>
        public ICommand SendCommand => _sendCommand;

        public ICommand AnhangHinzuCommand { get; }

        public ICommand AutoCompleteSucheAnCommand { get; }

        public ICommand AutoCompleteSucheCcCommand { get; }

        public string BusyMessage
        {
            get => _busyMessage;
            set => SetProperty(ref _busyMessage, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        public NeueNachrichtViewModel(IKontext kontext, IKomAccount account, IAdressSuche adressSuche, ILogger logger = null)
        {
            _kontext = kontext;
            _account = account;
            // Falls back to the shared logger instance when none is passed.
            _logger = logger ?? Logger.Instance;
            _adressSuche = adressSuche;

            _adressSuche = new AdressSuche(_logger, _kontext);

            _sendCommand = new RelayCommand(async () =>
            {
                await Send();
                CloseDialog?.Invoke();
            }, KannSenden);

            // Must exist before AnText or CcText is first set, since AutoCompleteSucheAbbrechen
            // cancels and disposes it.
            _cancellationTokenSource = new CancellationTokenSource();
            Anhaenge = new ObservableCollection<Datei>();
            Anhaenge.CollectionChanged += Anhaenge_CollectionChanged;
            AnhangHinzuCommand = new RelayCommand(AnhangHinzu);
            // The command parameter is the typed search text; the flag decides whether the results
            // go to the Cc or the To properties.
            AutoCompleteSucheAnCommand = new RelayCommand<string>(e => StarteAutoCompleteSuche(e, false));
            AutoCompleteSucheCcCommand = new RelayCommand<string>(e => StarteAutoCompleteSuche(e, true));
        }

        /// <summary>
        /// Fills the message created by the caller with To, Cc, subject, body and attachments. This
        /// runs inside Send's try block, so an address that MailboxAddress.Parse rejects or an
        /// attachment that cannot be opened is shown as an error like a failed send.
        /// </summary>
        private void MailErstellen(MimeMessage mimeMessage)
        {
            foreach (Adresse adresse in Adressen)
                mimeMessage.To.Add(MailboxAddress.Parse(adresse.Mail));
            foreach (Adresse adresse in CC)
                mimeMessage.Cc.Add(MailboxAddress.Parse(adresse.Mail));

            // Writes the trimmed subject back, so a subject of only spaces becomes empty and gets
            // the fallback subject below.
            Betreff = Betreff?.Trim();
            mimeMessage.Subject = string.IsNullOrEmpty(Betreff) ? "eNachricht" : Betreff;
            // Fixed service header added to every message built here.
            mimeMessage.Headers.Add("X-KIM-Dienstkennung", "eNachricht;Lieferung;V2.1");

            // A null body is sent as empty text.
            var textpart = new TextPart { Text = string.IsNullOrEmpty(Nachricht) ? "" : Nachricht };

            // With attachments the body becomes multipart/mixed with the text part first. Entries
            // with an empty path are skipped, so the result can be a multipart holding only the
            // text.
            if (Anhaenge != null && Anhaenge.Count > 0)
            {
                List<MimePart> mimeParts = new List<MimePart>();
                foreach (Datei datei in Anhaenge)
                {
                    if (!string.IsNullOrEmpty(datei.KomplettPfad))
                    {
                        var mimeType = GibMimeType(datei.KomplettPfad);
                        // Without a detected type, MimePart's default content type is used.
                        var mimePart = mimeType != null ? new MimePart(mimeType.Item1, mimeType.Item2) : new MimePart();
                        mimePart.Content = new MimeContent(File.OpenRead(datei.KomplettPfad), ContentEncoding.Default);
                        mimePart.ContentDisposition = new ContentDisposition(ContentDisposition.Attachment);
                        mimePart.ContentTransferEncoding = ContentEncoding.Base64;
                        mimePart.FileName = Path.GetFileName(datei.KomplettPfad);
                        mimeParts.Add(mimePart);
                    }
                }
                var multipart = new Multipart("mixed") { textpart };
                foreach (MimePart mimePart in mimeParts) multipart.Add(mimePart);
                mimeMessage.Body = multipart;
                return;
            }
            mimeMessage.Body = textpart;
        }

        /// <summary>
        /// Builds the message before switching the busy state on, so a rejected address or an
        /// unreadable attachment is reported without the busy indicator showing. Exactly one
        /// message is passed to SendMessages, so the first result is the one for this message.
        /// </summary>
        private async Task Send()
        {
            try
            {
                var mailMessage = KomUtils.GetCommonMimeMessage(_account, MdnAnfordern);
                MailErstellen(mailMessage);

                BusyMessage = "Versende Nachricht";
                IsBusy = true;

                MailClient client = new MailClient(_kontext, _logger);

                List<SendMailResult> result = await client.SendMessages((Common.Models.KomAccount)_account, new List<MimeMessage> { mailMessage }, false, null);

                var sendResult = result.FirstOrDefault();
                // The database record and the .eml file are written only after a successful send.
                // An exception from the database insert is caught below and shown in the same way
                // as a send error.
                if (sendResult.Success)
                {
                    var message = MailInDbSpeichern(mailMessage, MdnAnfordern);
                    MailSpeichern(mailMessage, message);
                    new MessageBoxErzeuger().Erstellen().Show("Versand der eNachricht war erfolgreich.");
                }
                else
                {
                    new MessageBoxErzeuger().Erstellen().Show("Der Versand ist mit folgendem Fehler gescheitert:\n\n" + sendResult.Error);
                }
            }
            catch (Exception e)
            {
                new MessageBoxErzeuger().Erstellen().Show(e.ToString());
                _logger.Error(e);
            }
            finally
            {
                // Reset in finally, so the busy state clears after success, failure and exception
                // alike.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Creates the database row for the sent message in folder "sent" with a new Guid, which
        /// MailSpeichern also uses as the .eml file name, so row and file stay linked. The date is
        /// the clock time of the message's Date header without its offset.
        /// </summary>
        private Message MailInDbSpeichern(MimeMessage mimeMessage, bool mdnAnfordern)
        {
            DataService dataService = new DataService(_kontext, _logger);
            Message mail = new Message
            {
                Account = _account.Id,
                Betreff = mimeMessage.Subject,
                CarbonCopy = mimeMessage.Cc.ToString(),
                Datum = mimeMessage.Date.DateTime,
                EmpfaengerLang = mimeMessage.To.ToString(),
                Folder = "sent",
                Id = Guid.NewGuid(),
                MessageId = mimeMessage.MessageId,
                Sender = mimeMessage.From.FirstOrDefault()?.ToString(),
                SenderLang = mimeMessage.From.ToString(),
                Typ = MessageType.Normal,
            };
            if (mdnAnfordern) mail.QuittungAngefordert = true;
            dataService.InsertMessages(_account.Id, new Message[] { mail });
            return mail;
        }

        /// <summary>
        /// Writes the .eml to account path / sent / GetMessageFilePath(id) / id.eml, the same
        /// layout OrdnerViewModel uses to open and delete messages. Failures are only logged, so a
        /// sent message can end up with a database row but no file, and the user is not told.
        /// </summary>
        private void MailSpeichern(MimeMessage mimeMessage, Message message)
        {
            try
            {
                string path = Path.Combine(_kontext.GetConnectAccountPath(_account.Id), "sent",
                    KomUtils.GetMessageFilePath(message.Id.ToString()), message.Id.ToString() + ".eml");
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                mimeMessage.WriteTo(path);
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Splits the checker's MIME type at the first slash, e.g. "application/pdf" gives
        /// ("application", "pdf"). A null or empty result yields null, so the caller creates a
        /// plain MimePart instead.
        /// </summary>
        private Tuple<string, string> GibMimeType(string dateiPfad)
        {
            var mimeType = new DateiTypCheck().GibMimeType(dateiPfad);
            if (string.IsNullOrEmpty(mimeType)) return null;
            int i = mimeType.IndexOf("/");
            var typ = mimeType.Substring(0, i);
            var untertyp = mimeType.Substring(i + 1);
            return Tuple.Create(typ, untertyp);
        }

        /// <summary>
        /// Opens the directory picker and appends its result to To when the dialog returns true;
        /// the same address can be added more than once.
        /// </summary>
        private void Add()
        {
            var vzd = new VzdView(_kontext, _logger);
            if ((bool)vzd.ShowDialog()) Adressen.Add(vzd.Result);
        }

        private void AddCC()
        {
            var vzd = new VzdView(_kontext, _logger);
            if ((bool)vzd.ShowDialog()) CC.Add(vzd.Result);
        }

        /// <summary>
        /// Cancelling marks the token held by any running search so its result is dropped; a fresh
        /// source is needed because a cancelled source stays cancelled.
        /// </summary>
        private void AutoCompleteSucheAbbrechen()
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Captures the current token before awaiting; if AnText or CcText changes during the
        /// search, that token is cancelled and the stale result is ignored. The search itself runs
        /// to the end, and only its result is discarded.
        /// </summary>
        private async void StarteAutoCompleteSuche(string suchString, bool cc)
        {
            var searchTuple = await AutoCompleteSuche(suchString, _cancellationTokenSource.Token);
            if (searchTuple == null) return;
            if (cc)
            {
                FehlerMeldungCc = searchTuple.Item2;
                AutoCompleteVorschlägeCc = searchTuple.Item1;
                return;
            }
            FehlerMeldungAn = searchTuple.Item2;
            AutoCompleteVorschlägeAn = searchTuple.Item1;
        }

        /// <summary>
        /// The token is checked only after the search and the conversion finish, and a cancelled
        /// search returns null; the search's error text is returned alongside the addresses.
        /// </summary>
        private async Task<Tuple<List<Adresse>, string>> AutoCompleteSuche(string suchString, CancellationToken token)
        {
            var parameter = new SuchParameter { Alles = suchString, NurMail = true };
            var vzdTuple = await _adressSuche.Search(parameter);
            var adresses = ParseKimUserToAdresse(vzdTuple.Item1);
            var fehler = vzdTuple.Item2;

            if (token.IsCancellationRequested) return null;
            return new Tuple<List<Adresse>, string>(adresses, fehler);
        }

        /// <summary>
        /// Flattens users into one Adresse per mail address and copies the user's other fields into
        /// each one; users without a mail list are skipped. Example: a user with two addresses
        /// yields two entries with the same name and place.
        /// </summary>
        private List<Adresse> ParseKimUserToAdresse(List<KimUser> users)
        {
            List<Adresse> adressen = new List<Adresse>();
            foreach (KimUser user in users)
            {
                if (user.Mail == null) continue;
                foreach (string mail in user.Mail)
                {
                    Adresse adresse = new Adresse
                    {
                        Anschrift = user.Adresse,
                        Name = user.Name,
                        Ort = user.Ort,
                        Mail = mail,
                        PLZ = user.Plz,
                        IstPerson = user.IstArzt,
                        Organisation = user.Organisation
                    };
                    adressen.Add(adresse);
                }
            }
            return adressen;
        }

        /// <summary>
        /// Set by the view to close the dialog; the send command invokes it after Send returns.
        /// </summary>
        public Action CloseDialog { get; set; }

        /// <summary>
        /// Only the To list is checked, so a message with Cc recipients alone cannot be sent.
        /// </summary>
        private bool KannSenden()
        {
            return _adressen.Count > 0;
        }

        /// <summary>
        /// Adds a single file per dialog; a path already in the list is ignored.
        /// </summary>
        private void AnhangHinzu()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();
            var result = openFileDialog.ShowDialog();

            if (result == true && NochNichtVorhanden(openFileDialog.FileName))
                Anhaenge.Add(new Datei { KomplettPfad = openFileDialog.FileName });
        }

        /// <summary>
        /// Compares full paths as exact strings, so the same path written with different letter
        /// case counts as a new file.
        /// </summary>
        private bool NochNichtVorhanden(string dateiPfad)
        {
            return Anhaenge.Any(d => d.KomplettPfad == dateiPfad) == false;
        }
    }
}
