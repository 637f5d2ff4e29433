/*
 * Drives the main mailbox window. On construction it loads every stored account from the database
 * as a PostfachViewModel, each with its messages loaded and expanded. AlleAbrufenCommand walks
 * each mailbox: it reads the server headers, fetches messages in batches of 100, stores each one
 * in the database and as an .eml file, and matches receipts to sent messages. For messages that
 * need one, it writes an acknowledgement (MDN) into the outbox, sends it, then moves it to sent
 * and deletes the fetched messages from the server. SendCommand sends today's unsent Arztbriefe
 * through ConnectClient and broadcasts each success over the Messenger. Other commands open the
 * account, directory and new-message dialogs and then reload the affected mailboxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using MailKit.Security;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.Views;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;
using MessageHeader = Prilaria.Connect.KIM.MessageHeader;

namespace Prilaria.Connect.ViewModels
{
	public class ZentraleViewModel : BindableBase
	{
		private readonly IKontext _kontext;
		private readonly ILogger _logger;

		public ObservableCollection<PostfachViewModel> Postfaecher { get; set; } = new ObservableCollection<PostfachViewModel>();

		public ObservableCollection<MessageViewModel> Messages { get; set; } = new ObservableCollection<MessageViewModel>();

		RelayCommand _accountCommand;
		public RelayCommand AccountCommand
		{
			get
			{
				// Each command is created lazily on first access and then reused for later
				// bindings.
				return _accountCommand ??= new RelayCommand(ExecuteAccountCommand);
			}
		}

		void ExecuteAccountCommand()
		{
			var view = new AccountVerwaltung(_kontext, _logger);
			view.ShowDialog();
			// Reloads the mailboxes after the modal dialog closes, so added or removed accounts
			// appear in the tree.
			LoadPostfaecher();
		}


		RelayCommand _vzdCommand;
		public RelayCommand VzdCommand
		{
			get
			{
				return _vzdCommand ??= new RelayCommand(ExecuteVzdCommand);
			}
		}

		void ExecuteVzdCommand()
		{
			var view = new VzdView(_kontext, _logger);
			view.ShowDialog();
		}

		/// <summary>
		/// Supplied by the view; it is invoked after new messages were fetched into a mailbox.
		/// </summary>
		public Action ScrollToEndAction { get; set; }

		public ZentraleViewModel(IKontext kontext, ILogger logger)
		{
			_kontext = kontext;
			_logger = logger;

			LoadPostfaecher();

		}

		/// <summary>
		/// Rebuilds the whole mailbox list from the database. Each PostfachViewModel loads its
		/// messages before it is added.
		/// </summary>
		private void LoadPostfaecher()
		{
			var dbService = new DataService(_kontext, _logger);
			var postfaecher = dbService.SelectAccounts();
			Postfaecher.Clear();
			foreach (var p in postfaecher)
			{
				var pvm = new PostfachViewModel(_kontext, p, _logger);
				pvm.LoadMessages();
				pvm.IsExpanded = true;
				Postfaecher.Add(pvm);
			}
		}


		OrdnerViewModel _selectedFolder;
		public OrdnerViewModel SelectedFolder
		{
			get => _selectedFolder;
			set => SetProperty(ref _selectedFolder, value);
		}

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


		private bool _isOpen;
		public bool IsOpen
		{
			get => _isOpen;
			set => SetProperty(ref _isOpen, value);
		}

		RelayCommand<PostfachViewModel> _abrufenCommand;
		public RelayCommand<PostfachViewModel> AbrufenCommand
		{
			get
			{
				return _abrufenCommand ??= new RelayCommand<PostfachViewModel>(async (postfach) => await ExecuteAbrufenCommand(postfach), CanExecuteAbrufenCommand);
			}
		}

		bool CanExecuteAbrufenCommand(PostfachViewModel parameter)
		{
			return true;
		}

		/// <summary>
		/// Prefers a selected mailbox node. Otherwise it returns the mailbox that owns the first
		/// selected folder, or null if nothing is selected.
		/// </summary>
		PostfachViewModel GetSelectedPostfach()
		{
			var selectedItem = Postfaecher.Where(p => p.IsSelected).FirstOrDefault();

			if (selectedItem == null)
			{
				selectedItem = Postfaecher.SelectMany(p => p.Ordner).Where(o => o.IsSelected).FirstOrDefault()?.Postfach;
			}

			return selectedItem;
		}



		async Task ExecuteAbrufenCommand(PostfachViewModel parameter)
		{
		}

		RelayCommand _alleAbrufenCommand;
		public RelayCommand AlleAbrufenCommand
		{
			get
			{
				return _alleAbrufenCommand ??= new RelayCommand(async () => await ExecuteAlleAbrufenCommand());
			}
		}

		/// <summary>
		/// Processes the mailboxes one after another. Each one has its own try/finally, so a
		/// connection or TLS failure is reported for that mailbox and the loop continues with the
		/// next.
		/// </summary>
		async Task ExecuteAlleAbrufenCommand()
		{
			// Example: 250 new headers are fetched as batches of 100, 100 and 50.
			var batchGroesse = 100;
			IsOpen = false;

			var mailClient = new MailClient(_kontext, _logger);
			var dbService = new DataService(_kontext, _logger);

			foreach (var postfach in Postfaecher)
			{
				var account = postfach.Account;
				try
				{
					IsBusy = true;
					BusyMessage = "Ermittle neue Nachrichten für Postfach " + postfach.Name;
					var headers = await mailClient.GetMessageHeaders(account);
					// Headers with this Dienstkennung are left out and are neither fetched nor
					// deleted by this run.
					var filtered = headers.Where(h => h.Dienstkennung != "DALE-UV;Quittung;V1.0").ToList();
					if (filtered.Count > 0)
					{

						var cnt = 0;
						var result = new List<Message>();
						// Advances cnt by the actual batch size. While cnt is below Count, Take
						// always returns at least one header, so the loop ends.
						while (cnt < filtered.Count)
						{
							var batch = filtered.Skip(cnt).Take(batchGroesse).ToList();
							cnt += batch.Count;
							var r = await GetBatch(dbService, account, batch, postfach);
							result.AddRange(r);
						}
						// Counts only messages that GetBatch stored. A count of 1 (and also 0)
						// uses the singular "Nachricht".
						new MessageBoxErzeuger().Erstellen().Show($"{result.Count} Nachricht{(result.Count > 1 ? "en" : "")} empfangen.");
						postfach.LoadMessages();
						ScrollToEndAction?.Invoke();
					}
					else
					{
						new MessageBoxErzeuger().Erstellen().Show("Keine neuen Nachrichten vorhanden.");
					}
				}
				catch (SslHandshakeException ex)
				{
					_logger.Error(ex);
					var exccMsg = SlUtils.GetExceptionMessages(ex);
					new MessageBoxErzeuger().Erstellen().Show($"Fehler bei Abruf der Nachrichten:\nDer TLS-Handshake beim Verbindungsaufbau ist fehlgeschlagen.\n{exccMsg}");
				}
				catch (Exception ex)
				{
					_logger.Error(ex);
					new MessageBoxErzeuger().Erstellen().Show($"Fehler bei Abruf der Nachrichten:\n{ex.Message}");
				}
				finally
				{
					IsBusy = false;
				}
			}
		}

		/// <summary>
		/// Fetches one batch, stores it and returns the messages that were stored. Any exception is
		/// logged and swallowed: the messages collected so far are returned, and the server delete
		/// and MDN sending are skipped if the failure comes before them.
		/// </summary>
		async Task<List<Message>> GetBatch(DataService dbService, KomAccount account, List<MessageHeader> batch, PostfachViewModel postfach)
		{
			var result = new List<Message>();


			try
			{
				BusyMessage = "Rufe neue Nachrichten aus Postfach ab";
				var mailClient = new MailClient(_kontext, _logger);
				var deleteHeaders = new List<MessageHeader>();
				// Progress raises its event on the context where it was created, so the reports
				// can update BusyMessage on the UI thread.
				var progress = new Progress<string>();
				progress.ProgressChanged += Progress_ProgressChanged;
				var messages = await mailClient.GetMessagesWithResult(account, batch, progress);

				var mdns = new List<Message>();

				foreach (var item in messages)
				{
					// Failed downloads are never added to deleteHeaders, so they stay on the
					// server for the next fetch.
					if (item.Success)
					{
						var msg = MailHelper.GetMessageFromMimeMessage(item.Mail, account, "inbox");

						if (msg.Typ == MessageType.Quittung || msg.Typ == MessageType.Quittung_und_Inhaltsdaten)
						{
							// If the original Message-ID cannot be read, the raw mail is saved
							// under ElLokalPfad as <uid>.eml and skipped. It is then neither
							// stored nor deleted from the server.
							try
							{

								var quittungsMessageId = GetMessageIdFromQuittung(item.Mail);

								// A null ID or an unknown ID simply finds no sent message. The
								// receipt itself is still stored as a normal inbox message.
								var found = postfach.Sent.Messages.Where(sent => sent.SelectedMessage.MessageId == quittungsMessageId).FirstOrDefault();

								if (found != null)
								{
									found.SelectedMessage.QuittungErhalten = true;
									found.SelectedMessage.QuittungId = msg.Id.ToString();
									dbService.UpdateMessages(account.Id, found.SelectedMessage);
								}
							}
							catch (Exception ex)
							{
								_logger.Error(ex, $"Fehler beim Ermittlen der Original-Message-ID Quittung mit der UID ({item.Header.Uid})");
								item.Mail.WriteTo(Path.Combine(_kontext.ElLokalPfad, $"{item.Header.Uid}.eml"));
								continue;
							}
						}

						result.Add(msg);

						// The database row is inserted first. The file path is derived from
						// msg.Id, split into subfolders by GetMessageFilePath.
						dbService.InsertMessages(account.Id, msg);

						var filePath = Path.Combine(_kontext.GetConnectAccountPath(account.Id), "inbox", KomUtils.GetMessageFilePath(msg.Id.ToString()), msg.Id + ".eml");
						Directory.CreateDirectory(Path.GetDirectoryName(filePath));
						item.Mail.WriteTo(filePath);

						// The MDN is persisted in the outbox folder and marked as sent in advance.
						// It is transmitted only after all items of the batch, in SendMdns.
						if (KomUtils.IstMdnErforderlich(item.Mail))
						{
							var mdn = KomUtils.GetMdnMimeMessage(item.Mail, account, true);
							var mdnMsg = MailHelper.GetMessageFromMimeMessage(mdn, account, "outbox");
							dbService.InsertMessages(account.Id, mdnMsg);
							var filePathMdn = Path.Combine(_kontext.GetConnectAccountPath(account.Id), "outbox", KomUtils.GetMessageFilePath(mdnMsg.Id.ToString()), mdnMsg.Id + ".eml");
							Directory.CreateDirectory(Path.GetDirectoryName(filePathMdn));
							mdn.WriteTo(filePathMdn);

							mdns.Add(mdnMsg);

							msg.QuittungVersendet = true;
							dbService.UpdateMessages(account.Id, msg);
						}
						deleteHeaders.Add(item.Header);
					}
				}

				BusyMessage = "Löschen der Nachrichten vom Server";
				// Runs only after every successful message was written locally, and removes just
				// those headers.
				await mailClient.DeleteMessage(account, deleteHeaders);

				if (mdns.Count > 0)
				{
					BusyMessage = "Versende Eingangsbestätigungen";
					await SendMdns(mdns, account);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex);
			}

			return result;
		}

		/// <summary>
		/// Scans the body parts for a disposition-notification part and returns the parsed
		/// Original-Message-ID of the first one that has the field. Returns null when no part has
		/// it.
		/// </summary>
		private string GetMessageIdFromQuittung(MimeKit.MimeMessage mimeMessage)
		{
			foreach (var part in mimeMessage.BodyParts)
			{
				if (part is MimeKit.MessageDispositionNotification mdn)
				{
					var origId = mdn.Fields?["Original-Message-ID"];
					if (origId != null)
					{
						return MimeKit.Utils.MimeUtils.ParseMessageId(origId);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Reloads each MDN from its .eml file and sends all of them in one call. Only after that
		/// call succeeds is each file moved to "sent" and its Folder updated. If sending throws,
		/// the files stay where they were and the error is only logged.
		/// </summary>
		private async Task SendMdns(List<Message> mdns, KomAccount account)
		{
			try
			{
				var list = new List<MimeKit.MimeMessage>();

				foreach (var mdn in mdns)
				{
					var mimeMessage = MimeKit.MimeMessage.Load(Path.Combine(_kontext.GetConnectAccountPath(account.Id), mdn.Folder, KomUtils.GetMessageFilePath(mdn.Id.ToString()), mdn.Id + ".eml"));
					list.Add(mimeMessage);
				}

				var mailClient = new MailClient(_kontext, _logger);
				await mailClient.SendMessages(account, list, false);

				var dbService = new DataService(_kontext, _logger);
				foreach (var mdn in mdns)
				{
					var source = Path.Combine(_kontext.GetConnectAccountPath(account.Id), mdn.Folder, KomUtils.GetMessageFilePath(mdn.Id.ToString()), mdn.Id + ".eml");
					var target = Path.Combine(_kontext.GetConnectAccountPath(account.Id), "sent", KomUtils.GetMessageFilePath(mdn.Id.ToString()), mdn.Id + ".eml");
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Move(source, target);
					mdn.Folder = "sent";
					dbService.UpdateMessages(account.Id, mdn);
				}
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Versand der Mdn gescheitert ");
			}
		}



		/// <summary>
		/// Shows each progress report from the mail client directly as the busy text.
		/// </summary>
		private void Progress_ProgressChanged(object sender, string e)
		{
			BusyMessage = e;
		}

		RelayCommand _neueNachrichtCommand;
		public RelayCommand NeueNachrichtCommand
		{
			get
			{
				return _neueNachrichtCommand ??= new RelayCommand(ExecuteNeueNachrichtCommand);
			}
		}

		/// <summary>
		/// Uses the selected mailbox, falling back to the mailbox of the selected folder. Without
		/// either, it asks the user to choose one and stops.
		/// </summary>
		void ExecuteNeueNachrichtCommand()
		{
			var selectedPostfach = Postfaecher.Where(p => p.IsSelected).FirstOrDefault();

			if (selectedPostfach == null)
			{
				if (SelectedFolder != null)
				{
					selectedPostfach = SelectedFolder.Postfach;
				}
				else
				{
					new MessageBoxErzeuger().Erstellen().Show("Bitte wählen Sie ein Postfach aus.", "Kein Postfach gewählt");

					return;
				}
			}

			var dbService = new DataService(_kontext, _logger);

			var account = selectedPostfach.Account;

			var view = new NeueNachricht(_kontext, account, _logger);
			view.ShowDialog();

			// Reloads so a message saved or sent in the dialog appears in the list.
			selectedPostfach.LoadMessages();
		}

		RelayCommand<IEnumerable<Message>> _deleteManyCommand;
		public RelayCommand<IEnumerable<Message>> DeleteManyCommand
		{
			get
			{
				return _deleteManyCommand ??= new RelayCommand<IEnumerable<Message>>(ExecuteDeleteManyCommand);
			}
		}

		void ExecuteDeleteManyCommand(IEnumerable<Message> parameter)
		{
			Console.WriteLine(parameter);

			new MessageBoxErzeuger().Erstellen().Show(parameter?.Count().ToString());
		}

		RelayCommand _sendCommand;
		public RelayCommand SendCommand
		{
			get
			{
				return _sendCommand ??= new RelayCommand(async () => await ExecuteSendCommand());
			}
		}

		/// <summary>
		/// Sends today's Arztbriefe of type "A" that are not yet marked as sent. A reply starting
		/// with "Erfolgreich=J" counts as success. Every other reply or exception is collected and
		/// shown in a single message box at the end.
		/// </summary>
		async Task ExecuteSendCommand()
		{
			IsBusy = true;
			BusyMessage = "Versende Arztbriefe";
			var connectClient = new ConnectClient(_kontext,_logger);
			List<string> fehler = new List<string>();
			try
			{
				var dbService = new DataService(_kontext, _logger);

				var list = dbService.SelectArztbrief(DateTime.Today).Where(arztbrief => !arztbrief.Versendet && arztbrief.Typ == "A").ToList();

				if (list.Count == 0)
				{
					new MessageBoxErzeuger().Erstellen().Show("Keine zu versendenden Arztbrief vorhanden.");
					// Returning here still runs the finally block, so IsBusy is reset. The summary
					// box and the mailbox reload are skipped.
					return;
				}

				foreach (var arztbrief in list)
				{
					if (!arztbrief.Versendet && arztbrief.Typ == "A")
					{
						var posted = await connectClient.SendArztbrief(arztbrief);


						if (posted.StartsWith("Erfolgreich=J"))
						{
							var listout = new List<string>();
							// Published line format: PatNr;yyyy-MM-dd;Id, one line per
							// successfully sent letter.
							listout.Add(arztbrief.PatNr + ";" + arztbrief.Datum.ToString("yyyy-MM-dd") + ";" + arztbrief.Id.ToString());
							var message = string.Join("\r\n", listout);

							Messenger.Default.Send(new VersendetMessage() { Message = message });
						}
						else
						{
							fehler.Add("Fehler beim Versand der Nachricht: " + arztbrief.Id.ToString() + " " + posted);
						}
					}

				}

			}
			catch (Exception ex)
			{
				_logger.Error(ex);
				fehler.Add("Fehler beim Versand: " + ex);
			}
			finally
			{
				IsBusy = false;
			}


			if (fehler.Count > 0)
			{
				new MessageBoxErzeuger().Erstellen().Show(string.Join(Environment.NewLine, fehler));
			}
			else
			{
				new MessageBoxErzeuger().Erstellen().Show("Arztbrief erfolgreich versendet.");
			}

			// Reloads every mailbox, whatever the outcome, so sent items become visible.
			foreach (var postfach in Postfaecher)
			{
				postfach.LoadMessages();
			}
		}

		public ICommand _deleteCommand;
		/// <summary>
		/// Delegates to the selected folder's own delete command. With no folder selected, nothing
		/// happens.
		/// </summary>
		public ICommand DeleteCommand => _deleteCommand ??= (_deleteCommand = new RelayCommand(Delete));

		private void Delete()
		{
			SelectedFolder?.DeleteCommand?.Execute(null);
		}
	}
}
