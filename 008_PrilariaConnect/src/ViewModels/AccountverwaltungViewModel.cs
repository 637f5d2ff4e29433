/*
 * Manages the mail accounts shown in the account administration view and the settings for fetching
 * eAU messages. Nothing is loaded on construction: LoadAccounts must run first to fill Accounts
 * from the data service and read the eAU settings. Every eAU configuration key is its base name
 * plus the context suffix. Each command is built lazily and cached, and each action opens its own
 * DataService over the shared context and logger. New accounts exist only in Accounts until
 * SaveCommand upserts them, derives their Id from the mail address and creates their inbox and
 * sent folders.
 */
using MimeKit;
using MimeKit.Utils;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Connect.Views;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Prilaria.Connect.ViewModels
{
    public class AccountverwaltungViewModel: BindableBase
    {
		/// <summary>
		/// Set together with BusyMessage while the test message is being sent, and reset in the
		/// finally block of ExecuteSendTestCommand.
		/// </summary>
		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			set => SetProperty(ref _isBusy, value);
		}
		private string _busyMessage;

		public string BusyMessage
		{
			get => _busyMessage;
			set => SetProperty(ref _busyMessage, value);
		}
        private ObservableCollection<KomAccount> _accounts = new ObservableCollection<KomAccount>();
        private KomAccount _currentAccount;
        private string _eauKimAccount;
        private string _eauStation;
        private int _eauIntervall;
        private bool _eauAbrufAktiv;

        public ObservableCollection<KomAccount> Accounts { get => _accounts; set => SetProperty(ref _accounts, value); }
        public KomAccount CurrentAccount { get => _currentAccount; set => SetProperty(ref _currentAccount, value); }
		public string EauKimAccount { get => _eauKimAccount; set => SetProperty(ref _eauKimAccount, value); }
		public string EauStation { get => _eauStation; set => SetProperty(ref _eauStation, value); }
		public int EauIntervall { get => _eauIntervall; set => SetProperty(ref _eauIntervall, value); }
		/// <summary>
		/// The setter stores the flag as "J" or "N" only when SetProperty reports an actual change,
		/// so assigning the same value writes nothing. Storage errors are logged and swallowed,
		/// which leaves the property changed but the stored value as it was.
		/// </summary>
		public bool EauAbrufAktiv
		{
			get => _eauAbrufAktiv;
			set
			{
				if (SetProperty(ref _eauAbrufAktiv, value))
				{
					try
					{
                        var dataService = new DataService(_kontext, _logger);
                        dataService.SetConfig("eauAbruf" + _kontext.GetSuffix(), value ? "J" : "N");
                    }
                    catch (Exception e)
					{
                        _logger?.Error(e);
					}
				}
			}
		}
		private RelayCommand _saveCommand;
		public RelayCommand SaveCommand
		{
			get
			{
				return _saveCommand ?? (_saveCommand = new RelayCommand(ExecuteSaveCommand, CanExecuteSaveCommand));
			}
		}
		/// <summary>
		/// The Id is recomputed from the mail hash on every save, so changing the mail gives the
		/// account a new Id and therefore a different folder path from GetConnectAccountPath.
		/// </summary>
		void ExecuteSaveCommand()
		{
			if (CurrentAccount != null)
			{
                // A blank or whitespace-only mail stops the save before anything is written, since
                // the Id cannot be derived without it.
                if(!string.IsNullOrWhiteSpace(CurrentAccount.Mail))
				{
                    CurrentAccount.Id = KomUtils.GetMd5HashFromMail(CurrentAccount.Mail);
                }
				else
				{
					new MessageBoxErzeuger().Erstellen().Show("Bitte eine Mailadresse eingeben");
					return;
                }

                var dataService = new DataService(_kontext, _logger);
                int result = dataService.UpsertAccount(CurrentAccount);

				// Only a result of exactly 1 counts as success; any other value reports an error
				// and creates no folders.
				if (result == 1)
                {
					new MessageBoxErzeuger().Erstellen().Show("Erfolgreich gespeichert.");
                    // CreateDirectory does nothing for folders that already exist, so saving an
                    // existing account again leaves its folders as they are.
                    var path = _kontext.GetConnectAccountPath(CurrentAccount.Id);
					Directory.CreateDirectory(path);
					Directory.CreateDirectory(Path.Combine(path, "inbox"));
					Directory.CreateDirectory(Path.Combine(path, "sent"));

					// The message table is created only when messages.dbf is missing from the
					// account folder, so an existing table is not created again.
					if (!File.Exists(Path.Combine(_kontext.GetConnectAccountPath(CurrentAccount.Id), "messages.dbf")))
					{
                        dataService.CreateMessageTabelle(CurrentAccount.Id);
                    }
				}
				else
				{
					new MessageBoxErzeuger().Erstellen().Show("Fehler beim Speichern.");
                }
			}
		}
		private bool CanExecuteSaveCommand()
		{
			return CurrentAccount != null;
		}
		private RelayCommand _newCommand;
		private Prilaria.Connect.Interfaces.IKontext _kontext;
		private Prilaria.Logger.ILogger _logger;
		private RelayCommand _selectEauAccountCommand;
		private RelayCommand _selectEauStationCommand;

		public RelayCommand NewCommand
		{
			get
			{
				return _newCommand ?? (_newCommand = new RelayCommand(ExecuteNewCommand));
			}
		}
		/// <summary>
		/// There are three outcomes. Yes looks up an address in the directory dialog, No adds a
		/// placeholder named "Neuer Account" with no mail or Id, and Cancel does nothing. Neither
		/// new account is stored until SaveCommand runs.
		/// </summary>
		void ExecuteNewCommand()
		{
			var result = new MessageBoxErzeuger().Erstellen().Show("Bestehenden Account im Verzeichnisdienst suchen?", null, MessageBoxButton.YesNoCancel);
			if (result == MessageBoxResult.Yes)
			{
				var vzdView = new VzdView(_kontext, _logger);
				var answer = vzdView.ShowDialog();
				// An account is added only when the dialog returns a value and its Result holds an
				// address.
				if(answer.HasValue)
				{
					var adresse = vzdView.Result;
					if (adresse != null)
					{
						var newAccount = new KomAccount();
						newAccount.AccountTyp = KomAccountType.Kim;
						newAccount.AccountName = adresse.Name;
						newAccount.Mail = adresse.Mail;
						newAccount.Id = KomUtils.GetMd5HashFromMail(newAccount.Mail);
						Accounts.Add(newAccount);
						CurrentAccount = newAccount;
					}
				}
            }
			if (result == MessageBoxResult.No)
			{
				var newAccount = new KomAccount();
				newAccount.AccountTyp = KomAccountType.Kim;
				newAccount.AccountName = "Neuer Account";
				Accounts.Add(newAccount);
				CurrentAccount = newAccount;
			}
		}
		private RelayCommand _deleteCommand;
		public RelayCommand DeleteCommand
		{
			get
			{
				return _deleteCommand ?? (_deleteCommand = new RelayCommand(ExecuteDeleteCommand));
			}
		}
		void ExecuteDeleteCommand()
		{
			// The account is captured before the confirmation dialog, so the same instance is
			// deleted from storage and then removed from Accounts.
			var deletedAccount = CurrentAccount;
			var result = new MessageBoxErzeuger().Erstellen().Show("Wirklich löschen?", "Löschen", MessageBoxButton.YesNo);
			if(result == MessageBoxResult.Yes)
			{
                var dataService = new DataService(_kontext, _logger);
                dataService.DeleteAccount(deletedAccount);
				Accounts.Remove(deletedAccount);
			}
		}
		private RelayCommand _dgnCommand;
		public RelayCommand DgnCommand
		{
			get
			{
				return _dgnCommand ?? (_dgnCommand = new RelayCommand(ExecuteDgnCommand));
			}
		}
		/// <summary>
		/// Creating a KIM account through the account manager requires the entered answer to match
		/// exactly one of the three super pins computed from mandantInfo.Bsnr with indices 1, 2 and
		/// 3.
		/// </summary>
		void ExecuteDgnCommand()
		{
			var ds = new DataService(_kontext, _logger);
			var mandantInfo = ds.SelectMandantInfo();
			var inputDialog = new InputDialog($"Bitte Super-Pin Mandant {mandantInfo.Id} eingeben.", true, $"Eingabe Super-Pin Mandant {mandantInfo.Id}");
			inputDialog.ShowDialog();
			// Proceeds only when the input dialog was confirmed with true; a false or null result
			// ends without a message.
			if (inputDialog.DialogResult.HasValue)
			{
				if (inputDialog.DialogResult.Value is true)
				{
                    var spin1 = SlUtils.GetSuperPin(mandantInfo.Bsnr, 1);
                    var spin2 = SlUtils.GetSuperPin(mandantInfo.Bsnr, 2);
                    var spin3 = SlUtils.GetSuperPin(mandantInfo.Bsnr, 3);

                    var answer = inputDialog.Answer;
					if (spin1 == answer || spin2 == answer || spin3 == answer)
					{
						var providerFactory = new Prilaria.AccountManager.AccountManagerClient();
						// Both Initialisierung and ErstellenKimAccount signal success with the
						// string "OK". Any other string is shown to the user as the error text,
						// and only full success reloads the account list.
						var initResult = providerFactory.Initialisierung(_kontext.Mandant, _kontext.ElPfad, _kontext.Station, false, _kontext.ElLokalPfad);
						if(initResult == "OK")
						{
							var result = providerFactory.ErstellenKimAccount();
							if (result == "OK")
							{
								LoadAccounts();
							}
							else
							{
								new MessageBoxErzeuger().Erstellen().Show(result);
							}
						}
						else
						{
							new MessageBoxErzeuger().Erstellen().Show(initResult);
						}
					}
					else
					{
						new MessageBoxErzeuger().Erstellen().Show($"Die eingegebene Pin-Nummer ist falsch!", "Falsche Pin-Nummer", MessageBoxButton.OK, MessageBoxImage.Warning);
					}
				}
			}
		}
		private RelayCommand _sendTestCommand;
        public RelayCommand SendTestCommand
        {
            get
            {
                return _sendTestCommand ?? (_sendTestCommand = new RelayCommand(async () => await ExecuteSendTestCommand()));
            }
        }
        /// <summary>
        /// Sends a test mail from the selected account to its own address. The .eml is written to
        /// the temp folder as test.eml before sending. After a successful send, the message is
        /// first recorded in the message table. The file is then moved under the account's sent
        /// folder, into the subfolder from KomUtils.GetMessageFilePath, and named after the message
        /// Id.
        /// </summary>
        private async Task ExecuteSendTestCommand()
        {
            if (CurrentAccount == null)
            {
                new MessageBoxErzeuger().Erstellen().Show("Bitte einen Account auswählen.");
				return;
            }

            var account = CurrentAccount;

            if (string.IsNullOrWhiteSpace(account.Mail))
            {
                new MessageBoxErzeuger().Erstellen().Show("Bitte eine Mailadresse eingeben");
                return;
            }

            var mimeMessage = account.GetCommonMimeMessage(true);
            mimeMessage.To.Add(MailboxAddress.Parse(account.Mail));
            mimeMessage.Subject = "Testnachricht Accountverwaltung";
            var messageBody = new TextPart();
            messageBody.ContentTransferEncoding = ContentEncoding.EightBit;
            messageBody.Text = "Dies ist eine Testnachricht um zu überprüfen, ob die Einrichtung des KIM-Accounts erfolgreich war.";

            //MimeMessage
            mimeMessage.Body = messageBody;

            //eml erstellen
            var emlPfad = Path.Combine(_kontext.GetConnectTempPath(), "test.eml");
            mimeMessage.WriteTo(emlPfad);

            try
            {
				BusyMessage = "Versende Testnachricht";
				IsBusy = true;
				var client = new MailClient(_kontext, _logger);
                // Only the first result is examined, since exactly one message is passed in.
                var results = await client.SendMessages(account, new List<MimeMessage>() { mimeMessage }, false);
                var result = results.FirstOrDefault();

                if (result != null && result.Success)
                {
					var dataService = new DataService(_kontext, _logger);
                    Message msg = mimeMessage.GetMessageFromMimeMessage(account, "sent");
                    dataService.InsertMessages(account.Id, msg);
					var folderPath = Path.Combine(_kontext.GetConnectAccountPath(account.Id), "sent", KomUtils.GetMessageFilePath(msg.Id.ToString()), msg.Id + ".eml");
					Directory.CreateDirectory(Path.GetDirectoryName(folderPath));
					// An exception from the move lands in the catch below, after the send and the
					// database insert have already happened.
					File.Move(emlPfad, folderPath);
                    new MessageBoxErzeuger().Erstellen().Show("Nachricht erfolgreich versendet.");
                    return;
                }
                else
                {
                    // Shows the status and error of the first result; if results is empty, both
                    // parts render empty.
                    string message = $"Senden der Testnachricht fehlgeschlagen.\nStatus: {results.FirstOrDefault()?.Success} Message: {results.FirstOrDefault()?.Error}";
					_logger.Error(message);
                    new MessageBoxErzeuger().Erstellen().Show(message);
                    return;
                }
            }
			catch(Exception e)
			{
				_logger.Error(e);
                new MessageBoxErzeuger().Erstellen().Show(e.Message);
                return;
            }
			finally
			{
				// Runs on every exit path, including the returns inside try, so the busy state is
				// cleared after each attempt.
				IsBusy = false;
			}
        }
        public AccountverwaltungViewModel(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
        }
        /// <summary>
        /// Refills the existing Accounts instance in place instead of assigning a new collection,
        /// so anything holding that instance sees the new contents.
        /// </summary>
        public void LoadAccounts()
        {
            var dataService = new DataService(_kontext, _logger);
            var accounts = dataService.SelectAccounts();
            Accounts.Clear();
            Accounts.AddRange(accounts);
            
            var conEauAccount = dataService.GetConfig("eauAccount" + _kontext.GetSuffix());
            EauKimAccount = conEauAccount?.Value;

            var conEauStation = dataService.GetConfig("eauStation" + _kontext.GetSuffix());
            EauStation = conEauStation?.Value;

            // A missing or non-numeric interval falls back to 10; for example, a stored "abc" or
            // no entry at all gives EauIntervall = 10.
            if (int.TryParse(dataService.GetConfig("eauIntervall" + _kontext.GetSuffix())?.Value, out var intervall))
            {
                EauIntervall = intervall;
            }
            else
            {
                EauIntervall = 10;
            }

            // Only "J" switches the flag on. This goes through the setter, which writes "J" back
            // if the flag was false before. Any other value leaves EauAbrufAktiv as it is rather
            // than clearing it.
            if (dataService.GetConfig("eauAbruf" + _kontext.GetSuffix())?.Value == "J")
            {
                EauAbrufAktiv = true;
            }
        }
		public RelayCommand SelectEauAccountCommand
		{
			get
			{
				return _selectEauAccountCommand ?? (_selectEauAccountCommand = new RelayCommand(ExecuteSelectEauAccountCommand));
			}
		}
		/// <summary>
		/// Offers every loaded account by its mail address. Only a chosen KomAccount is stored, and
		/// the setting keeps the mail address, not the account Id.
		/// </summary>
		void ExecuteSelectEauAccountCommand()
		{
			var selectables = new List<Selectable>();
			foreach (var komAccount in Accounts)
			{
                selectables.Add(new Selectable(komAccount, komAccount.Mail));
			}
			var selection = new Selection(selectables);
			selection.Info = "Bitte wählen Sie den Account aus, der für die Verarbeitung der eAU verwendet werden soll.";
			selection.ShowDialog();
			var result = selection.Result;
			if(result?.Item is KomAccount account)
			{
                var dataService = new DataService(_kontext, _logger);
				dataService.SetConfig("eauAccount" + _kontext.GetSuffix() , account.Mail);
				EauKimAccount = account.Mail;
            }
		}
		public RelayCommand SelectEauStationCommand
		{
			get
			{
				return _selectEauStationCommand ?? (_selectEauStationCommand = new RelayCommand(ExecuteSelectEauStationCommand));
			}
		}
		/// <summary>
		/// Uses the station of the current context with no selection dialog; the station is stored
		/// and shown at once.
		/// </summary>
		void ExecuteSelectEauStationCommand()
		{
            var dataService = new DataService(_kontext, _logger);
			dataService.SetConfig("eauStation" + _kontext.GetSuffix(), _kontext.Station);
			EauStation = _kontext.Station;
		}
		/// <summary>
		/// Persists the interval as its decimal string, which LoadAccounts parses back.
		/// EauIntervall itself is not changed here, and errors are only logged.
		/// </summary>
		public void SaveIntervall(int intervall)
		{
			try
			{
                var dataService = new DataService(_kontext, _logger);
                dataService.SetConfig("eauIntervall" + _kontext.GetSuffix(), intervall.ToString());
            }
			catch (Exception e)
			{
				_logger.Error(e, "Fehler beim Speichern des Abrufintervalls");
			}
		}
	}
}
