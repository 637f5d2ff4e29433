/*
 * Backs the view of one received message. ChangeMessage parses a stored .eml file with MimeKit,
 * fills the header properties, builds the body text from inline text parts and fills the Anhang
 * collection with attachments and embedded messages. The attachment actions (open, save, signature
 * check through TiAdapterClient) work on the decoded content of those entries. The commands find
 * the message's stored .eml from SelectedMessage's account, folder and Id to forward it, delete
 * it, copy its headers, show it in notepad or assign it to a patient record. SelectedMessage and
 * Anhang are the shared state those commands read, and IsBusy is raised while asynchronous work
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.IO;
using Org.BouncyCastle.X509;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Connect.Messaging;
using Prilaria.Connect.Views;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;

using Prilaria.TiAdapter;
using Microsoft.Win32;
using System.Windows;

namespace Prilaria.Connect.ViewModels
{
	public class MessageViewModel : BindableBase
	{
		private bool _isExpanded;

		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				// Setting true also expands the parent folder view model. Setting false changes
				// only this instance, and a null Ordner is skipped.
				SetProperty(ref _isExpanded, value);

				if (_isExpanded && _ordner != null)
				{
					_ordner.IsExpanded = value;
				}
			}
		}

		/// <summary>
		/// Writes the decoded attachment to a temporary file and passes that path to Process.Start.
		/// Failures are logged and written to the console, never shown to the user.
		/// </summary>
		public void OpenAnhang(Anhang anhang)
		{
			try
			{
				// The name is sanitized first, so characters that are invalid in file names cannot
				// break the temporary path.
				var dateiname = GetAnhangDateiname(anhang.Name);
				// For executable extensions the user must confirm. Any answer other than Yes ends
				// the method before anything is written.
				if (IstAusfuehrbar(dateiname) && new MessageBoxErzeuger().Erstellen().Show($"Der Anhang {dateiname} ist ein Programm. Soll er wirklich geöffnet werden?", "Anhang öffnen", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
				{
					return;
				}
				// GetTempFileName creates a unique empty file. Appending "_" plus the attachment
				// name gives a fresh path that still ends in the attachment's own extension, for
				// example a name ending in "_befund.pdf".
				var path = Path.Combine(Path.GetTempFileName() + "_" + dateiname);

				using (var file = File.Create(path))
				{
					anhang.Attachment.Content.DecodeTo(file);
				}

				Process.Start(path);
			}
			catch (Exception ex)
			{
				_logger.Error(ex, "Fehler beim Öffnen des Anhangs");
				Console.WriteLine(ex);
			}
		}

		/// <summary>
		/// Lets the user pick a target, starting in the Personal (Documents) folder and asking
		/// before overwriting. Write errors are not caught here.
		/// </summary>
		public void SaveAnhang(Anhang selected)
		{
			SaveFileDialog sfd = new SaveFileDialog
			{
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
				OverwritePrompt = true,
				FileName = GetAnhangDateiname(selected.Name)
			};

			// ShowDialog returns a nullable bool, so a cancel (false) or null result writes
			// nothing.
			if (sfd.ShowDialog() == true)
			{
				using (var file = new FileStream(sfd.FileName, FileMode.Create))
				{
					selected.Attachment.Content.DecodeTo(file);
				}
			}
		}

		private static bool IstAusfuehrbar(string dateiname)
		{
			// Trailing dots and spaces are trimmed before taking the extension, so "setup.exe. "
			// is checked as ".exe". A null or extensionless name returns false.
			string ext = Path.GetExtension((dateiname ?? string.Empty).TrimEnd('.', ' ')).ToLowerInvariant();
			if (string.IsNullOrEmpty(ext))
			{
				return false;
			}
			// The PATHEXT entries, lower-cased and split on ';', are combined with the fixed list.
			// For example, "Brief.PDF" gives ".pdf", which is in neither list, so the result is
			// false.
			var pathext = (Environment.GetEnvironmentVariable("PATHEXT") ?? string.Empty).ToLowerInvariant().Split(';');
			string[] weitere = { ".exe", ".com", ".bat", ".cmd", ".scr", ".pif", ".msi", ".msp", ".vbs", ".vbe", ".js", ".jse", ".wsf", ".wsh", ".hta", ".lnk", ".cpl", ".jar", ".appref-ms", ".application" };
			return pathext.Contains(ext) || weitere.Contains(ext);
		}

		private static string GetAnhangDateiname(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return name;
			}
			char[] invalid = Path.GetInvalidFileNameChars();
			// Each invalid character becomes '_' and the length is kept, so "a/b:c.pdf" becomes
			// "a_b_c.pdf". Null or empty names are returned unchanged.
			return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
		}

		public async void CheckSignature(Anhang selected)
		{
			// IsBusy is set before the try block, so the finally block always clears it, even when
			// building the adapter throws.
			IsBusy = true;

			try
			{
				// A new adapter is built for each check from the context's path and station and
				// initialised for the Mandant before use.
				var adapter = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
				adapter.Init(_kontext.Mandant);

				MemoryStream ms = new MemoryStream();
				selected.Attachment.Content.DecodeTo(ms);

				// The verification runs on a thread-pool task so the UI thread stays responsive.
				// It uses the CMS signature type over the full decoded bytes.
				VerifizierungErgebnis result = await Task.Run(() => adapter.VerifizierenDokument(SignaturTypTyp.Cms, "Verifikation eArztbrief", ms.ToArray(), ""));
				// A null result shows no dialog at all.
				if (result is { })
				{
					StringBuilder sb = new StringBuilder();
					// Result values other than these three add no status line; the certificate
					// details below still follow.
					switch (result.Ergebnis)
					{
						case ZertifikatErgebnisTyp.Gueltig:
							sb.AppendLine("Die Signatur des Dokuments ist gültig.");
							break;
						case ZertifikatErgebnisTyp.Ungueltig:
							sb.AppendLine("Die Signatur des Dokuments ist ungültig.");
							break;
						case ZertifikatErgebnisTyp.Uneindeutig:
							sb.AppendLine("Die Signatur des Dokuments ist uneindeutig.");
							break;
					}
					sb.AppendLine();
					List<X509Certificate2> pruefZertifikate = result.Pruefzertifikate;
					if (pruefZertifikate is { })
					{
						// Only the first verification certificate is reported.
						X509Certificate2 cert = pruefZertifikate.FirstOrDefault();
						if (cert is { })
						{
							// The false argument takes the simple name from the subject, not from
							// the issuer.
							string name = cert.GetNameInfo(X509NameType.SimpleName, false);
							sb.Append("Unterschrieben von: ").AppendLine(name).AppendLine()
								.Append("Signaturzertifikat: ").AppendLine(cert.Subject).AppendLine()
								.Append("Gültig ab: ").AppendLine(cert.NotBefore.ToString())
								.Append("Gültig bis: ").AppendLine(cert.NotAfter.ToString()).AppendLine();
						}
					}
					new MessageBoxErzeuger().Erstellen().Show(sb.ToString(), "Prüfergebnis");
				}
			}
			catch (Exception ex)
			{
				// Errors are shown to the user with their message only and are not logged.
				new MessageBoxErzeuger().Erstellen().Show(ex.Message);
			}
			finally
			{
				IsBusy = false;
			}
		}

	    /// <summary>
	    /// Filled by ChangeMessage, emptied by ClearProperties and ChangeMessage, and searched by
	    /// ZuordnenExecute for a CDA document.
	    /// </summary>
	    public ObservableCollection<Anhang> Anhang { get; set; } = new();

		private OrdnerViewModel _ordner;

	    public OrdnerViewModel Ordner
	    {
		    get => _ordner;
		    set => SetProperty(ref _ordner, value);
	    }


		public override string ToString()
		{
			// Returns null until a message has been loaded.
			return Betreff;
		}
		public string GelesenProfil
		{
			get { return _gelesenProfil; }
			set { SetProperty(ref _gelesenProfil, value); }
		}

		private string _gelesenProfil;
		public Action CloseAction { get; set; }

		public string GelesenTooltip
		{
			get { return _gelesenTooltip; }
			set { SetProperty(ref _gelesenTooltip, value); }
		}

		private string _gelesenTooltip;

		public string ZugeordnetTooltip
		{
			get { return _zugeordnetTooltip; }
			set { SetProperty(ref _zugeordnetTooltip, value); }
		}

		private string _zugeordnetTooltip;

		/// <summary>
		/// The stored message record. Its Account, Folder and Id decide the .eml path that the
		/// commands below open, forward, delete or copy.
		/// </summary>
		public Message SelectedMessage
		{
			get { return _selectedMessage; }
			set { SetProperty(ref _selectedMessage, value); }
		}

		private Message _selectedMessage;

		public string Nachricht
		{
			get { return _nachricht; }
			set { SetProperty(ref _nachricht, value); }
		}

		private string _nachricht;

		public string Von
		{
			get { return _von; }
			set { SetProperty(ref _von, value); }
		}

		private string _von;

		public string An
		{
			get { return _an; }
			set { SetProperty(ref _an, value); }
		}

		private string _an;

		public string Betreff
		{
			get { return _betreff; }
			set { SetProperty(ref _betreff, value); }
		}

		private string _betreff;

		public DateTime Datum
		{
			get { return _datum; }
			set { SetProperty(ref _datum, value); }
		}

		private DateTime _datum;

		/// <summary>
		/// Set by ChangeMessage from the X-KIM-Dienstkennung header. It keeps its previous value
		/// when that header is missing.
		/// </summary>
		public MessageType Typ
		{
			get { return _typ; }
			set { SetProperty(ref _typ, value); }
		}

		private MessageType _typ;

		public bool Zugeordnet
		{
			get { return _zugeordnet; }
			set { SetProperty(ref _zugeordnet, value); }
		}

		private bool _zugeordnet;

		public string Patient
		{
			get { return _patient; }
			set { SetProperty(ref _patient, value); }
		}

		private string _patient;

		public bool QuittungAngefordert
		{
			get { return _quittungAngefordert; }
			set { SetProperty(ref _quittungAngefordert, value); }
		}

		private bool _quittungAngefordert;

		public bool QuittungErhalten
		{
			get { return _quittungErhalten; }
			set { SetProperty(ref _quittungErhalten, value); }
		}

		private bool _quittungErhalten;

		public bool QuittungVersendet
		{
			get { return _quittungVersendet; }
			set { SetProperty(ref _quittungVersendet, value); }
		}

		private bool _quittungVersendet;

		public RelayCommand GelesenCommand
		{
			get { return _gelesenCommand; }
			set { SetProperty(ref _gelesenCommand, value); }
		}

		private RelayCommand _gelesenCommand;

		public RelayCommand ZuordnenCommand
		{
			get { return _zuordnenCommand; }
			set { SetProperty(ref _zuordnenCommand, value); }
		}

		private RelayCommand _zuordnenCommand;

		public RelayCommand ImportCommand
		{
			get { return _importCommand; }
			set { SetProperty(ref _importCommand, value); }
		}

		private RelayCommand _importCommand;
		
		/// <summary>
		/// Created on first access and cached. It has no CanExecute, so it is always enabled.
		/// </summary>
		public RelayCommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new RelayCommand(ExecuteDeleteCommand));

		private RelayCommand _deleteCommand;

		/// <summary>
		/// Raised during signature checks and forwarding. CanExecuteWeiterleitenCommand returns
		/// false while it is set.
		/// </summary>
		public bool IsBusy
		{
			get { return _isBusy; }
			set { SetProperty(ref _isBusy, value); }
		}

		private bool _isBusy;
		public RelayCommand WeiterleitenCommand => _weiterleitenCommand ?? (_weiterleitenCommand = new RelayCommand(ExecuteWeiterleitenCommand, CanExecuteWeiterleitenCommand));

		private RelayCommand _weiterleitenCommand;
		private RelayCommand _getMailHeadersCommand;

		/// <summary>
		/// Builds a new multipart/mixed message with the subject "Weiterleitung" from the embedded
		/// messages of the stored .eml. It saves a copy in the temp path and sends it through
		/// MailClient with the message's account. Because the method is async void, every failure
		/// is caught and shown here.
		/// </summary>
		private async void ExecuteWeiterleitenCommand()
		{
			if (SelectedMessage != null)
			{
				// The path layout is account path, folder, KomUtils subpath for the Id, then
				// "<Id>.eml". The same layout appears in the delete, header and notepad commands.
				string path = Path.Combine(_kontext.GetConnectAccountPath(SelectedMessage.Account), SelectedMessage.Folder, KomUtils.GetMessageFilePath(SelectedMessage.Id.ToString()), SelectedMessage.Id + ".eml");

				try
				{
					this.IsBusy = true;
					// If the file is missing, nothing is sent and no message appears.
					if (File.Exists(path))
					{
						var lastMime = MimeMessage.Load(path);

						var newMime = new MimeMessage();
						Multipart multi = new Multipart("mixed");

						newMime.Subject = "Weiterleitung";

						// Only MessagePart entries are carried over, so plain text and file
						// attachments of the stored message are left out.
						foreach (var entity in lastMime.BodyParts)
						{
							if (entity is MessagePart mp)
							{
								multi.Add(mp);
							}
						}
						newMime.Body = multi;
						var folder = Guid.NewGuid();
						// Both To and From are filled from the original message's To addresses.
						newMime.To.AddRange(lastMime.To);
						newMime.From.AddRange(lastMime.To);
						// A new GUID names the temp file, so repeated forwards never collide.
						string newPath = Path.Combine(_kontext.GetConnectTempPath(), folder + ".eml");

						newMime.WriteTo(newPath);

						var ds = new DataService(_kontext, _logger);

						var acc = ds.SelectAccounts().Where(a => a.Id == SelectedMessage.Account).FirstOrDefault();
						MailClient mc = new MailClient(_kontext, _logger);
						await mc.SendMessages(acc, new List<MimeMessage>() { newMime });

						new MessageBoxErzeuger().Erstellen().Show("Erfolgreich weitergeleitet.");
					}
				}
				catch (Exception ex)
				{
					new MessageBoxErzeuger().Erstellen().Show("Fehler bei Weiterleitung:\n" + ex.Message);
					_logger.Error(ex);
				}
				finally
				{
					IsBusy = false;
				}
			}
		}

		private bool CanExecuteWeiterleitenCommand()
		{
			// Forwarding is offered only for messages whose subject is one of two fixed texts: one
			// for a message that could not be decrypted, one for a large KIM message that was not
			// received. It is also disabled while busy. A null SelectedMessage yields false.
			if (SelectedMessage?.Betreff == "Die Nachricht konnte nicht entschlüsselt werden" || SelectedMessage?.Betreff == "Die KIM-Nachricht kann nicht empfangen werden, weil der Empfang großer Nachrichten nicht aktiviert wurde")
			{
				return !IsBusy;
			}
			return false;
		}

		private void ExecuteDeleteCommand()
		{
			// The user is asked first. Nothing happens unless the answer is Yes and a message is
			// selected.
			var ergebnis = new MessageBoxErzeuger().Erstellen().Show("Soll die Nachricht wirklich gelöscht werden?", "Nachricht löschen", MessageBoxButton.YesNo);
			if (ergebnis == MessageBoxResult.Yes && SelectedMessage != null)
			{
				var ds = new DataService(_kontext, _logger);
				// The database entry is removed first, then this view model is taken out of the
				// folder's list, and the folder view's current item moves back.
				ds.DeleteMessages(SelectedMessage.Account, new Message[] { SelectedMessage });
				Ordner?.Messages?.Remove(this);
				Ordner.MessagesView.MoveCurrentToPrevious();

				string path = Path.Combine(_kontext.GetConnectAccountPath(SelectedMessage.Account), SelectedMessage.Folder, KomUtils.GetMessageFilePath(SelectedMessage.Id.ToString()), SelectedMessage.Id + ".eml");
				// File deletion runs after the database deletion. Its failures are only logged, so
				// the record is already gone when the file remains.
				try
				{
					if (File.Exists(path))
					{
						File.Delete(path);
					}
				}
				catch (Exception ex)
				{
					_logger.Error(ex);
				}
			}
		}

		public RelayCommand GetMailHeadersCommand => _getMailHeadersCommand ?? (_getMailHeadersCommand = new RelayCommand(ExecuteGetMailHeadersCommand));

		private void ExecuteGetMailHeadersCommand()
		{
			// Copies every header as its own line, then a blank line, then the file path, to the
			// clipboard as text. A missing file does nothing.
			string path = Path.Combine(_kontext.GetConnectAccountPath(SelectedMessage.Account), SelectedMessage.Folder, KomUtils.GetMessageFilePath(SelectedMessage.Id.ToString()), SelectedMessage.Id + ".eml");
			if (File.Exists(path))
			{
				var mime = MimeMessage.Load(path);
				StringBuilder sb = new StringBuilder();
				foreach (var header in mime.Headers)
				{
					sb.AppendLine(header.ToString());
				}
				sb.AppendLine();
				sb.AppendLine(path);
				Clipboard.SetData(DataFormats.Text, sb.ToString());
				new MessageBoxErzeuger().Erstellen().Show("Messageheader in Zwischenablage kopiert");
			}
		}

		/// <summary>
		/// Both are taken once in the constructor from the global Connect context and the Logger
		/// singleton.
		/// </summary>
		readonly IKontext _kontext;
		readonly ILogger _logger;
		public MessageViewModel()
		{
			_kontext = Connect.ConnectKontext;
			_logger = Logger.Instance;
			// Unlike the lazily built commands, ZuordnenCommand is created here together with its
			// CanExecute check.
			ZuordnenCommand = new RelayCommand(ZuordnenExecute, CanZuordnenExecute);
		}

		private bool CanZuordnenExecute()
		{
			// Assignment is allowed only for Arztbrief messages in the folder named "inbox", the
			// same folder Zuordnen copies the file from.
			if (SelectedMessage?.Typ == Common.Models.MessageType.Arztbrief)
			{
				if (SelectedMessage?.Folder == "inbox")
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Ordnet angezeigte Nachricht einem Krankenblatt zu
		/// </summary>
		/// <param name="patient"></param>
		/// <param name="beschreibung"></param>
		private void Zuordnen(Common.Models.Patient patient, string beschreibung)
		{
			try
			{
				// If no account matches the message's account Id, nothing is assigned and no
				// message is shown.
				var ds = new DataService(_kontext, _logger);
				var acc = ds.SelectAccounts().Where(a => a.Id == SelectedMessage.Account).FirstOrDefault();
				if (acc != null)
				{
					Arztbrief ab = new Arztbrief();
					MandantInfo mandantInfo = ds.SelectMandantInfo();

					// With profiles active, the choices are the Ids of profiles whose Lanr matches
					// a doctor of the practice. A doctor with several profiles adds several
					// choices.
					if (mandantInfo.ProfileAktiv)
					{
						List<Selectable> profile = new List<Selectable>();
						IList<Arzt> aerzte = mandantInfo.Aerzte;
						IList<Profil> profiles = mandantInfo.Profile;
						foreach (var arzt in aerzte)
						{
							foreach (Profil item in profiles.Where(p => p.Lanr == arzt.Lanr))
							{
								Selectable sx = new Selectable(item.Id);
								profile.Add(sx);
							}
						}
						Selection selection = new Selection(profile);
						selection.Info = "Bitte wählen Sie das Profil aus, zu welchem der eArztbrief im Krankenblatt zugeordnet werden soll.";
						selection.ShowDialog();
						Selectable res = selection.Result;
						if (res != null)
						{
							// A choice whose Item is not a string leaves Profil null, which ends
							// in the "no assignment without profile" message below.
							string profil = res.Item as string;
							ab.Profil = profil;
						}
						// Cancelling or choosing nothing returns here, before any file is copied
						// or written.
						if (string.IsNullOrEmpty(ab.Profil))
						{
							new MessageBoxErzeuger().Erstellen().Show("Ohne Profilauswahl ist keine Zuordnung möglich.");
							return;
						}
					}
					else
					{
						ab.Profil = string.Empty;
					}

					ab.Datum = DateTime.Now;

					//Datei kopieren

					string dir = _kontext.GetKVCFilesPath(DateTime.Now);
					// CreateDirectory does nothing if the dated folder already exists.
					Directory.CreateDirectory(dir);
					// The query is lazy, so each Contains call in the loop enumerates the folder
					// again. Names are compared upper-cased and without extension.
					var dateinamen = Directory.EnumerateFiles(dir).Select(f => Path.GetFileNameWithoutExtension(f).ToUpperInvariant());

					// Picks the first free number from 1 to 999, for example L4711_001 and then
					// L4711_002 when the first is taken. If all 999 are taken, no file is copied
					// and Datei stays unset.
					for (int i = 1; i < 1000; i++)
					{
						string filename = $"L{patient.PatNr}_{i:000}";
						if (!dateinamen.Contains(filename))
						{
							string newpath = Path.Combine(dir, filename + ".eml");

							// The source is always the inbox copy under the account. File.Copy
							// does not overwrite, and its exceptions fall through to the outer
							// catch.
							File.Copy(Path.Combine(_kontext.GetConnectAccountPath(acc.Id), "inbox", KomUtils.GetMessageFilePath(SelectedMessage.Id.ToString()), SelectedMessage.Id + ".eml"), newpath);
							ab.Datei = Path.GetFileName(newpath);
							break;
						}
					}
					ab.Email = SelectedMessage.Sender;
					ab.Titel = $"eArztbrief von {SelectedMessage.SenderLang}";
					ab.Beschreibung = beschreibung;
					ab.PatNr = patient.PatNr;
					ab.Typ = "E";
					ab.Modus = "KIM";
					// The message Id links the record back to the message and is the key for the
					// duplicate check below.
					ab.Id = SelectedMessage.Id;
					var arztbriefeInDB = ds.SelectArztbrief(ab.Datum);
					bool erfolg = false;
					// Looks for a record with the same message Id among those SelectArztbrief
					// returns for the current date. A match asks before updating instead of
					// inserting.
					if (arztbriefeInDB.Any(ab => ab.Id == SelectedMessage.Id))
					{
						var ergebnis = new MessageBoxErzeuger().Erstellen().Show("Dieser Arztbrief wurde bereits einem Krankenblatt zugeordnet. Soll diese Zuordnung entfernt und dem gewählten Krankenblatt zugeordnet werden?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);

						// Answering No leaves erfolg false, so the message is not marked as
						// assigned.
						if (ergebnis == MessageBoxResult.Yes)
						{
							try
							{
								ds.UpdateArztbrief(ab);
								erfolg = true;
							}
							catch (Exception ex)
							{
								_logger.Error(ex, "Fehler bei der Arztbriefzuordnung");
								erfolg = false;
							}
						}
					}
					else
					{
						try
						{
							ds.InsertArztbrief(ab);
							erfolg = true;
						}
						catch (Exception ex)
						{
							_logger.Error(ex, "Fehler bei der Arztbriefzuordnung");
							erfolg = false;
						}
					}

					// On success, the treatment period is updated with the letter date as both
					// start and end. The message is then marked as assigned in the record and in
					// this view model and saved.
					if (erfolg)
					{
						ds.UpdateBehandlungszeitraum(patient.PatNr, ab.Datum, ab.Datum);
						SelectedMessage.PatNr = patient.PatNr;
						SelectedMessage.Zugeordnet = true;
						Zugeordnet = true;
						ds.UpdateMessages(acc.Id, new Message[] { _selectedMessage });

						var messenger = global::Prilaria.Connect.Messaging.Messenger.Default;
						var zugeordnetMessage = new ZugeordnetMessage();
						// Listeners receive "PatNr;yyyy-MM-dd;Id" built from the patient, the
						// letter date and the message Id.
						zugeordnetMessage.Message = $"{patient.PatNr};{ab.Datum.ToString("yyyy-MM-dd")};{ab.Id.ToString()}";
						messenger.Send(zugeordnetMessage);
					}
				}
			}
			catch (Exception ex)
			{
				// Any other failure, including a failed file copy, is only logged.
				Logger.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Created on first access and cached, with no CanExecute check.
		/// </summary>
		public RelayCommand OpenEmlCommand => _openEmlCommand ?? (_openEmlCommand = new RelayCommand(ExecuteOpenEmlCommand));

		private RelayCommand _openEmlCommand;

		private void ExecuteOpenEmlCommand()
		{
			if (SelectedMessage != null)
			{
				// Opens the raw stored .eml in notepad. A missing file does nothing, and start
				// errors are shown and logged.
				string path = Path.Combine(_kontext.GetConnectAccountPath(SelectedMessage.Account), SelectedMessage.Folder, KomUtils.GetMessageFilePath(SelectedMessage.Id.ToString()), SelectedMessage.Id + ".eml");
				try
				{
					if (File.Exists(path))
					{
						ProcessStartInfo psi = new ProcessStartInfo("notepad");
						psi.Arguments = path;
						Process.Start(psi);
					}
				}
				catch (Exception ex)
				{
					new MessageBoxErzeuger().Erstellen().Show("Fehler beim Öffnen:\n" + ex.Message);
					_logger.Error(ex);
				}
			}
		}

		private void ZuordnenExecute()
		{
			if (SelectedMessage != null && SelectedMessage.Typ == Common.Models.MessageType.Arztbrief)
			{
				Common.Models.Patient patient = null;

				// Looks for a patient to preselect. The first attachment typed eArztbriefXml ends
				// the search whether or not parsing works. Otherwise, the first .xml attachment
				// that CdaHelper.IstCda accepts ends it.
				foreach (Anhang item in Anhang)
				{
					if (item.Typ == AnhangTyp.eArztbriefXml)
					{
						MemoryBlockStream mbs = new MemoryBlockStream();
						item.Attachment.Content.DecodeTo(mbs);
						// Rewinds after decoding so XDocument.Load reads from the start.
						mbs.Position = 0;
						try
						{
							patient = CdaHelper.GetPatient(XDocument.Load(mbs));
						}
						catch (Exception ex)
						{
							Logger.Instance.Error(ex);
						}
						break;
					}
					else if (item.Name!= null && item.Name.ToLowerInvariant().EndsWith(".xml"))
					{
						MemoryBlockStream mbs = new MemoryBlockStream();
						item.Attachment.Content.DecodeTo(mbs);
						mbs.Position = 0;
						if (CdaHelper.IstCda(mbs))
						{
							// IstCda has read from the stream, so it is rewound again before
							// loading.
							mbs.Position = 0;
							try
							{
								patient = CdaHelper.GetPatient(XDocument.Load(mbs));
							}
							catch (Exception ex)
							{
								Logger.Instance.Error(ex);
							}
							break;
						}
					}
				}

				// The dialog opens even when no patient was found; patient is then null.
				Zuordnen view = new Zuordnen(patient, _kontext, _logger);
				view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				bool? result = view.ShowDialog();
				// Only a confirmed dialog with a selected patient leads to an assignment.
				if (result == true)
				{
					Common.Models.Patient sel = view.Patient;
					string beschreibungBrief = view.Beschreibung;
					if (sel != null)
					{
						Zuordnen(sel, beschreibungBrief);
					}
				}

				// The tooltip is rebuilt after every dialog, including a cancelled one, from the
				// message's Zugeordnet flag.
				string tooltip = "";
				if (SelectedMessage.Zugeordnet)
				{
					tooltip = "Zugeordnet zu Patient: " + SelectedMessage.PatNr;
				}
				ZugeordnetTooltip = tooltip;
			}
		}

		public void ClearProperties()
		{
			// Clears body, selection and attachments only; header properties such as Von, An and
			// Betreff keep their values.
			Nachricht = null;
			SelectedMessage = null;
			Anhang.Clear();
		}

		/// <summary>
		/// Wechselt die angezeigte Nachricht
		/// </summary>
		/// <param name="messagePfad">Pfad zur angezeigten Message</param>
		public void ChangeMessage(string messagePfad)
		{
			// Attachments are cleared first, so entries from the previous message never remain,
			// even when the file is missing.
			this.Anhang.Clear();
			if (!File.Exists(messagePfad))
			{
				// When the file is missing, only the body text changes; header properties keep the
				// previous message's values.
				Nachricht = "Die zugehörige Datei " + messagePfad + " konnte nicht gefunden werden.";
			}
			else
			{
				// The whole file is read into memory before parsing, so the file itself is not
				// kept open.
				var bytes = File.ReadAllBytes(messagePfad);
				MimeMessage mime = null;
				using (MemoryStream stream = new MemoryStream(bytes))
				{
					mime = MimeMessage.Load(stream);
				}

				Von = mime.From.ToString();
				An = mime.To.ToString();
				Betreff = mime.Subject;
				// DateTime drops the offset and keeps the clock time as written in the Date
				// header.
				Datum = mime.Date.DateTime;
				// Field is compared with ==, an exact case-sensitive match. Only the first such
				// header is used.
				var dienstkennung = mime.Headers.Where(h => h.Field == "X-KIM-Dienstkennung");
				if (dienstkennung.Any())
				{
					Typ = KomUtils.GetMessageTypeFromDienstkennung(dienstkennung.First().Value);
				}
				var inhalte = mime.BodyParts;
				StringBuilder sb = new StringBuilder();
				foreach (var it in inhalte)
				{
					// Text parts not marked as attachments are appended to the body, one
					// AppendLine each, in tree order.
					if (it is TextPart tp)
					{
						if (!it.IsAttachment)
						{
							sb.AppendLine(tp.Text);
						}
					}
					else if (it is MessageDispositionNotification mdn)
					{
						HeaderList hl = mdn.Fields;
						if (hl is object)
						{
							var headerIdentifier = hl["Original-Message-ID"];
							var extHeader = hl["Disposition"];
						}
					}
					else if (it is ApplicationPkcs7Signature smime)
					{
						if (smime is object)
						{
							using (MemoryBlockStream mbs = new MemoryBlockStream())
							{
								smime.Content.DecodeTo(mbs);
								mbs.Position = 0;
								X509CertificateParser cp = new X509CertificateParser();
								var pemCert = cp.ReadCertificate(mbs);
							}
						}
					}
					else if (it is MessagePart mp)
					{
						// Embedded messages other than text/rfc822-headers are written into a new
						// message/rfc822 part named "rfc822.eml". That way they can be opened or
						// saved like a file attachment.
						if (!(it is TextRfc822Headers))
						{
							MimePart attachment = new MimePart("message/rfc822");
							attachment.FileName = "rfc822.eml";
							MemoryStream ms = new MemoryStream();
							mp.Message.WriteTo(ms);
							ms.Position = 0;
							attachment.Content = new MimeContent(ms);
							Anhang.Add(new Anhang() { Attachment = attachment, Typ = AnhangTyp.Unbekannt });
						}
					}
				}
				// The body text is set once, after all parts have been scanned.
				Nachricht = sb.ToString();
				foreach (var att in mime.Attachments.OfType<MimePart>())
				{
					// The signature file smime.p7s is skipped, case-insensitively; attachments
					// with no file name still pass this check.
					if (att.FileName?.ToLowerInvariant() != "smime.p7s")
					{
						var cdheader = att.Headers.Where(h => h.Id == HeaderId.ContentDescription).Select(h => h.Value);
						// With a Content-Description, a missing file name becomes the description
						// plus ".pdf" for application/pdf or ".dat" otherwise. For example,
						// "Arztbrief" as a PDF gives "Arztbrief.pdf". The description also decides
						// the attachment type.
						if (cdheader.Count() > 0)
						{
							string filename = att.FileName;
							if (string.IsNullOrEmpty(filename))
							{
								string extension = ".dat";
								if (att.ContentType.IsMimeType("application", "pdf"))
								{
									extension = ".pdf";
								}
								filename = cdheader.First() + extension;
								att.FileName = filename;
							}
							Anhang.Add(new Anhang() { Attachment = att, Datei = att.FileName, Typ = KomUtils.GetAnhangTypFromContentDesc(cdheader.First()) });
						}
						else
						{
							string filename = att.FileName;
							// Without a Content-Description, a missing name becomes
							// "unbekannt.dat" and the type is Unbekannt. The name is written back
							// into the part itself.
							if (string.IsNullOrEmpty(filename))
							{
								filename = "unbekannt.dat";
								att.FileName = filename;
							}
							Anhang.Add(new Anhang() { Attachment = att, Datei = att.FileName, Typ = AnhangTyp.Unbekannt });
						}
					}
				}
				foreach (var att in mime.Attachments.OfType<MessagePart>())
				{
					Console.WriteLine("bla");
				}
			}
		}
	}
}
