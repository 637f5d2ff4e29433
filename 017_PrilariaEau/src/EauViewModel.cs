/*
 * View model for the dialog that signs eAUs and their cancellations and sends them as KIM mail.
 * LadeEaus fills Eaus from database records and LadeKarten fills Karten. SignCommand then picks
 * the configured KIM account, validates the eAUs, finds recipient addresses by IK, signs with the
 * selected card, mails each item and writes its status back into the record's back text. Result
 * gives the caller a key/value outcome; it starts as a user-abort text and is replaced on every
 * run. IsBusy gates both commands and the window's closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.KIM;
using Prilaria.Eau.Data;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Models;
using Prilaria.HzV.Database;
using Prilaria.Logger;
using Prilaria.TiAdapter;
using MailClient = Prilaria.Connect.KIM.MailClient;
using MimeKit.Cryptography;
using System.Diagnostics;

namespace Prilaria.Eau
{
    public class EauViewModel : BindableBase
    {
        private readonly Kontext _kontext;

        private readonly ILogger _logger;

        private bool _isBusy = false;
        /// <summary>
        /// Set for the length of a sign run; CanExecuteSignCommand, CanExecuteViewCommand and the
        /// window's Closing handler all read it.
        /// </summary>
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

        private RelayCommand _signCommand;
        public RelayCommand SignCommand => _signCommand ?? (_signCommand =
            new RelayCommand(ExecuteSignCommand, CanExecuteSignCommand));

        private RelayCommand<SignedEau> _viewCommand;
        public RelayCommand<SignedEau> ViewCommand => _viewCommand ?? (_viewCommand =
            new RelayCommand<SignedEau>(ExecuteViewCommand, CanExecuteViewCommand));

        private KarteMitTerminal _selectedCard;
        public KarteMitTerminal SelectedCard
        {
            get => _selectedCard;
            set => SetProperty(ref _selectedCard, value);
        }

        /// <summary>
        /// Filled by LadeEaus. The sign run reads the items and updates their Empfaenger, Fehler
        /// and Valide values in place.
        /// </summary>
        private ObservableCollection<SignedEau> _eaus = new ObservableCollection<SignedEau>();

        public ObservableCollection<SignedEau> Eaus
        {
            get => _eaus;
            set => SetProperty(ref _eaus, value);
        }

        /// <summary>
        /// Set by the view. ExecuteSignCommand calls it from its finally block, so every run ends
        /// with the dialog closing.
        /// </summary>
        public Action Close { get; set; }

        public ObservableCollection<KarteMitTerminal> Karten { get; set; } = new ObservableCollection<KarteMitTerminal>();

        /// <summary>
        /// If the dialog closes before a sign run, the caller receives this abort outcome as
        /// key=value lines.
        /// </summary>
        public string Result { get; set; } = "Erfolgreich=N\r\nFehler=Abbruch durch Benutzer";


        public EauViewModel(Kontext kontext, ILogger logger = null)
        {
            _kontext = kontext;
            _logger = logger ?? Logger.Instance;
        }

        private const string DienstkennungLieferung = "eAU;Lieferung;V1.0";
        private const string DienstkennungStornoLieferung = "eAU;Storno-Arzt;V1.0";
        /// <summary>
        /// The two mail builders below only use the V1.1 service identifiers.
        /// </summary>
        private const string DienstkennungLieferungV110 = "eAU;Lieferung;V1.1";
        private const string DienstkennungStornoLieferungV110 = "eAU;Storno-Arzt;V1.1";
        /// <summary>
        /// Sent as the X-KIM-Sendersystem header on both kinds of mail.
        /// </summary>
        private const string SenderSystem = "EL;V24.1.2";



        /// <summary>
        /// Delivery and cancellation mails differ only in the service header, the subject and file
        /// prefix, and the eAU versus eAUStorno Content-Description; change both together.
        /// </summary>
        private MimeKit.MimeMessage CreateEauMail(string id, string from, string to, Stream eauStream)
        {
            var msg = new MimeKit.MimeMessage();
            msg.Headers.Add("X-KIM-Dienstkennung", DienstkennungLieferungV110);
            msg.Headers.Add("X-KIM-Sendersystem", SenderSystem);
            msg.Subject = "EEAU0_" + id;
            msg.From.Add(MimeKit.MailboxAddress.Parse(from));
            msg.To.Add(MimeKit.MailboxAddress.Parse(to));
            msg.ReplyTo.Add(MimeKit.MailboxAddress.Parse(from));

            // The signed document goes as a single base64 attachment of type
            // application/octet-stream inside a multipart body.
            var data = new MimeKit.MimePart("application/octet-stream")
            {
                ContentTransferEncoding = MimeKit.ContentEncoding.Base64,
                ContentDisposition = new MimeKit.ContentDisposition("attachment"),
            };
            data.Headers.Add(MimeKit.HeaderId.ContentDescription, "eAU");
            // MimeContent reads the stream when the message is written out, so the stream must
            // stay open until the send has finished.
            var dataContent = new MimeKit.MimeContent(eauStream);
            data.Content = dataContent;
            data.FileName = "EEAU0_" + id + ".p7s";

            var multi = new MimeKit.Multipart();
            multi.Add(data);

            msg.Body = multi;
            // The caller stores this generated id in the back properties under MessageID or
            // StornoMessageID.
            msg.MessageId = MimeKit.Utils.MimeUtils.GenerateMessageId("el.local");
            return msg;
        }

        private MimeKit.MimeMessage CreateEauStornoMail(string id, string from, string to, Stream eauStornoStream)
        {
            var msg = new MimeKit.MimeMessage();
            msg.Headers.Add("X-KIM-Dienstkennung", DienstkennungStornoLieferungV110);
            msg.Headers.Add("X-KIM-Sendersystem", SenderSystem);
            // The subject and file name put Storno_ after the prefix; for an id 123 the attachment
            // is named EEAU0_Storno_123.p7s.
            msg.Subject = "EEAU0_Storno_" + id;
            msg.From.Add(MimeKit.MailboxAddress.Parse(from));
            msg.To.Add(MimeKit.MailboxAddress.Parse(to));
            msg.ReplyTo.Add(MimeKit.MailboxAddress.Parse(from));

            var data = new MimeKit.MimePart("application/octet-stream")
            {
                ContentTransferEncoding = MimeKit.ContentEncoding.Base64,
                ContentDisposition = new MimeKit.ContentDisposition("attachment"),
            };
            data.Headers.Add(MimeKit.HeaderId.ContentDescription, "eAUStorno");
            var dataContent = new MimeKit.MimeContent(eauStornoStream);
            data.Content = dataContent;
            data.FileName = "EEAU0_Storno_" + id + ".p7s";

            var multi = new MimeKit.Multipart();
            multi.Add(data);

            msg.Body = multi;
            msg.MessageId = MimeKit.Utils.MimeUtils.GenerateMessageId("el.local");
            return msg;
        }
        /// <summary>
        /// Runs one full sign-and-send pass. Because the method is async void, the outer
        /// try/finally reports every failure in Result, clears IsBusy and closes the dialog.
        /// </summary>
        private async void ExecuteSignCommand()
        {
            // An empty Result tells the finally block to build the outcome itself. The two account
            // checks below set Result before they return early, and that value is kept.
            Result = "";

            var fehler = new StringBuilder();
            try
            {   
                IsBusy = true;

                _logger.Debug("Ermittle KIM-Account zum Versand der eAU");
                // eAU-Account ermitteln
                var dbService = new Data.DataService(_kontext, _logger);
                var ds = new Prilaria.Connect.Data.DataService(_kontext, _logger);
                var accounts = ds.SelectAccounts();
                if (accounts.Count==0)
                {
                    _logger.Error("Kein KIM-Account für den Versand gefunden");
                    var resultPro = new Properties();
                    resultPro.SetProperty("Erfolgreich", "N");
                    resultPro.SetProperty("Fehler", "Kein Account für eAU gefunden. Bitte prüfen Sie die Einstellungen.");
                    Result = resultPro.Store();
                    return;
                }

                // The config key ends with the context suffix. The match against the account mail
                // ignores case, and a missing config value leaves account null.
                var eauAccount = ds.GetConfig("eauAccount" + _kontext.GetSuffix());
                var account = accounts.FirstOrDefault(a => a.Mail.ToLowerInvariant() == eauAccount?.Value?.ToLowerInvariant());
                if (account == null)
                {
                    _logger.Error("Kein KIM-Account für den Versand gefunden");
                    var resultAccount = new Properties();
                    resultAccount.SetProperty("Erfolgreich", "N");
                    resultAccount.SetProperty("Fehler", "Kein Account für eAU-Versand ausgewählt. Bitte prüfen Sie in den Connect-Account-Einstellungen, ob ein KIM-Account für die Verarbeitung der eAUs ausgewählt wurde..");
                    Result = resultAccount.Store();
                    return;
                }

                _logger.Debug("Account für den Versand: " + account.Mail);
                BusyMessage = "Validiere eAUs.";
                // Validation runs on a pool thread and sets Valide and Fehler on every item; only
                // items marked Valide get a recipient lookup below.
                await Task.Run(() => { ValidateEaus(); });
                var helper = new EauHelper(_kontext,_logger);

                BusyMessage = "Ermittle Empfangsadressen der eAUs";
                _logger.Debug("Ermittle Empfangsadressen der eAUs");
                // The lookup tries the item's own IK first. If that finds nothing, it tries the IK
                // list from GetIks and clears the error again when that finds a mail.
                foreach (var eau in Eaus.Where(eau => eau.Valide))
                {
                    var mail = helper.GetEmpfaengerMail(eau.Ik);
                    if (!string.IsNullOrEmpty(mail))
                    {
                        _logger.Debug("Empfänger für " + eau.Id + " => " + mail);
                        eau.Empfaenger = mail;
                    }
                    else
                    { 
                        _logger.Debug("Empfänger für " + eau.Id + " => nicht gefunden");
                        eau.Fehler = "Kein Empfänger für die IK " + eau.Ik + " gefunden.";

                        var iks = dbService.GetIks(eau.Ik);

                        var mailIk = helper.GetEmpfaengerMail(iks);
                        if (!string.IsNullOrEmpty(mailIk))
                        {
                            eau.Fehler = "";
                            _logger.Debug("Empfänger für " + eau.Id + " => " + mailIk);
                            eau.Empfaenger = mailIk;
                        }
                    }
                }

                // If no card is selected, this line throws and the outer catch reports the
                // exception message.
                BusyMessage = $"Signiere eAUs mit {SelectedCard.Karte.Typ} des Karteninhabers {SelectedCard.Karte.Inhaber}.\r\nBitte beachten Sie etwaige Hinweise auf dem Kartenterminal.";

                _logger.Debug($"Signiere eAUs mit {SelectedCard.Karte.Typ} des Karteninhabers {SelectedCard.Karte}");
                var signClient = new SignClient(_kontext, _logger);
                // The full list goes to signing, not only the valid items. The loop below treats
                // any returned item that has Fehler set as failed.
                var result = await Task.Run(() => { return signClient.SignEaus(Eaus.ToList(), SelectedCard.Karte); });

                var mailClient = new MailClient(_kontext, _logger);

                // Each signed item ends in one of three ways: an earlier error, a missing
                // recipient, or a send attempt. All three write the item's properties back through
                // UpdateEauBack.
                foreach (var eau in result)
                {
                    var newEau = new EauDto();
                    newEau.Id = eau.Id;

                    var format = "dd.MM.yyyy HH:mm:ss";
                    // For a Storno, props starts from the stored back text, so the cancel keys are
                    // added to the existing keys. For an eAU, props starts empty and the text
                    // written holds only the keys set in this pass.
                    var props = new Properties();
                    if (eau.Storno)
                    {
                        props.Load(eau.Back);
                    }
                    
                    if (!string.IsNullOrEmpty(eau.Fehler))
                    {
                        fehler.AppendLine(eau.Fehler);
                        
                        if(eau.Storno)
                        {
                            props["StornoSent"] = "N";
                            // Only this error branch passes the text through InsertElLinebreak;
                            // the other branches store Fehler unchanged.
                            props["StornoSentError"] = SlUtils.InsertElLinebreak(eau.Fehler);
                        }
                        else
                        {
                            props["Sent"] = "N";
                            props["SentError"] = SlUtils.InsertElLinebreak(eau.Fehler);
                        }

                        // Timestamps are written as day.month.year with a 24-hour time.
                        props["LastUpdate"] = DateTime.Now.ToString(format);
                        _logger.Debug("Aktualisiere eau_back für eAU/Storno " + eau.AuId + " mit " + props.Store());
                        dbService.UpdateEauBack(eau.AuId, props.Store());
                        continue;
                    }

                    if (string.IsNullOrEmpty(eau.Empfaenger))
                    {
                        _logger.Error("Kein Versand der eAU/Storno " + eau.Id + " da keine Empfangsadresse im Vzd ermittelt");
                        // The same message goes into the item's Fehler and into the summary
                        // collected for Result.
                        eau.Fehler = "Aufgrund der fehlenden Empfangsadresse der zuständigen Krankenkasse " + eau.Krankenkasse + " des Patienten " + eau.Patient + ", kann die eAU nicht übermittelt werden. Bitte drucken Sie dem Patienten das Exemplar \"Ausfertigung Krankenkasse\" der eAU aus.";
                        fehler.AppendLine("Aufgrund der fehlenden Empfangsadresse der zuständigen Krankenkasse " + eau.Krankenkasse + " des Patienten " + eau.Patient + ", kann die eAU nicht übermittelt werden. Bitte drucken Sie dem Patienten das Exemplar \"Ausfertigung Krankenkasse\" der eAU aus.");
                        
                        if(eau.Storno)
                        {
                            props["StornoSent"] = "N";
                            props["StornoSentError"] = eau.Fehler;
                        }
                        else
                        {
                            props["Sent"] = "N";
                            props["SentError"] = eau.Fehler;
                        }

                        props["LastUpdate"] = DateTime.Now.ToString(format);
                        _logger.Debug("Aktualisiere eau_back für eAU/Storno " + eau.AuId + " mit " + props.Store());
                        dbService.UpdateEauBack(eau.AuId, props.Store());
                        continue;
                    }

                    BusyMessage = "Versende eAU/Storno " + eau.Id;
                    // P7s holds the signed document that becomes the .p7s attachment.
                    var data = new MemoryStream(eau.P7s);

                    //eau kim mail bauen
                    var mimeMessage = eau.Storno ? CreateEauStornoMail(eau.Id,account.Mail,eau.Empfaenger, data) : CreateEauMail(eau.Id,account.Mail,eau.Empfaenger,data);
                    props["MailEmpfaenger"] = eau.Empfaenger;
                    props["MailSender"] = account.Mail;
                    // The message id is stored before sending, so it is written back even when the
                    // send fails.
                    if (eau.Storno)
                    {
                        props["StornoMessageID"] = mimeMessage.MessageId;
                    }
                    else
                    {
                        props["MessageID"] = mimeMessage.MessageId;
                    }

                    try
                    {
                        // Only this one message is sent. ConfigureAwait(false) lets the rest of
                        // the run, including BusyMessage updates and Close, continue off the UI
                        // thread.
                        var response = (await mailClient.SendMessages(account,new List<MimeKit.MimeMessage> {mimeMessage}, true)
                            .ConfigureAwait(false)).FirstOrDefault();

                        // With a null response no status or error is recorded; only the recipient,
                        // sender, message id and LastUpdate are written back.
                        if (response != null)
                        {
                            if (response.Success)
                            {
                                //db schreiben
                                newEau.MessageID = mimeMessage.MessageId;
                                newEau.AuId = eau.AuId;
                                // StornierteEau gets the record's AuId for both kinds of item.
                                newEau.StornierteEau = eau.AuId;
                                newEau.PatNr = eau.PatNr;
                                newEau.NamePatient = eau.Patient;
                                newEau.NameKrankenkasse = eau.Krankenkasse;
                                newEau.SendeZeitpunkt = DateTime.Now;
                                newEau.LetzteAktualisierung = newEau.SendeZeitpunkt.Value;
                                newEau.MailEmpfaenger = eau.Empfaenger;
                                newEau.MailSender = account.Mail;
                                if (eau.Storno)
                                {
                                    // newEau.Id is the signed document id from LadeEaus, stored
                                    // under StornoID or EauID depending on the kind.
                                    props["StornoID"] = newEau.Id;
                                    newEau.IstStornoNachricht = true;

                                    props["StornoSent"] = "J";
                                    props["StornoSentDatum"] = DateTime.Now.ToString(format);
                                }
                                else
                                {
                                    props["EauID"] = newEau.Id;

                                    props["Sent"] = "J";
                                    props["SentDatum"] = DateTime.Now.ToString(format);
                                }
                                

                                // A sent record is inserted only after a successful send.
                                dbService.InsertEaus(new List<EauDto> {newEau});
                            }
                            else
                            {
                                eau.Fehler = response.Error;
                                fehler.AppendLine(response.Error);

                                if(eau.Storno)
                                {
                                    props["StornoSent"] = "N";
                                    props["StornoSentError"] = eau.Fehler;
                                }
                                else
                                {
                                    props["Sent"] = "N";
                                    props["SentError"] = eau.Fehler;
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        // Send errors are caught for each item, so the remaining items are still
                        // sent.
                        _logger.Error(ex, "Fehler bei Versand der eAU-KIM-Mail");
                        eau.Fehler = ex.Message;
                        fehler.AppendLine(ex.Message);

                        if(eau.Storno)
                        {
                            props["StornoSent"] = "N";
                            props["StornoSentError"] = eau.Fehler;
                        }
                        else
                        {
                            props["Sent"] = "N";
                            props["SentError"] = eau.Fehler;
                        }
                    }

                    // Reached after every send attempt, so each attempted item gets a fresh
                    // LastUpdate and its properties written back.
                    props["LastUpdate"] = DateTime.Now.ToString(format);
                    _logger.Debug("Aktualisiere eau_back für eAU/Storno " + eau.AuId + " mit " + props.Store());
                    dbService.UpdateEauBack(eau.AuId, props.Store());
                }
            }
            catch (Exception ex)
            {
                // Errors outside the per-item send, such as in account lookup, signing or a
                // database write, end the loop; items not yet processed get no back update.
                _logger.Error(ex, "Fehler bei SignCommand");
                fehler.AppendLine(ex.Message);
            }
            finally
            {
                IsBusy = false;

                var properties = new Properties();
                // Result is non-empty here only when an account check returned early.
                if (string.IsNullOrEmpty(Result))
                {
                    if (fehler.Length > 0)
                    {
                        properties["Erfolgreich"] = "N";
                        // The summary joins all per-item errors line by line.
                        properties["Fehler"] = SlUtils.InsertElLinebreak(fehler.ToString().Trim());
                    }
                    else
                    {
                        properties["Erfolgreich"] = "J";
                    }

                    Result = properties.Store();
                }
                // Called on every path, early returns included.
                Close?.Invoke();
            }
            
            
        }
        private bool CanExecuteSignCommand()
        {
            return !IsBusy;
        }

        /// <summary>
        /// Opens the item's XML in a modal stylesheet window and passes its Storno flag along.
        /// </summary>
        private void ExecuteViewCommand(SignedEau parameter)
        {
            if(parameter != null)
            {
                var view = new StylesheetView();
                view.Xml = parameter.Xml;
                view.IstStorno = parameter.Storno;
                view.ShowDialog();
            }
        }

        private bool CanExecuteViewCommand(SignedEau parameter)
        {
            return !IsBusy;
        }

        /// <summary>
        /// Marks each item in Eaus valid or invalid. HzV items whose LANR matches a doctor of the
        /// mandant with a non-empty HaevgId are first checked through HPM. An HPM error marks the
        /// item invalid and skips the local check. Every other item, including one that HPM passed,
        /// is decided by FhirValidator.ValidateEau, which is the only place Valide is set to true.
        /// </summary>
        private void ValidateEaus()
        {
            //Validieren
            string serverUrl = "http://localhost:22220/Service/";
            
            var elHzVKontext = new ElHzVKontext
            {
                ElPfad = _kontext.ElPfad,
                Station = _kontext.Station
            };

            // The HPM host is looked up once, and only if some item is HzV. If the lookup fails,
            // the local default URL stays in use.
            if (Eaus.Any(eau => eau.HzV))
            {
                try
                {
                    var ds = new Data.DataService(_kontext, _logger);
                    var host = ds.GetHpmServer();
                    serverUrl = "http://" + host + "/Service/";
                }
                catch (Exception e)
                {
                    _logger?.Error(e);
                }
            }

            foreach (var eau in Eaus)
            {
                if (eau.HzV)
                {
                    try
                    {
                        // The mandant is loaded again for each HzV item.
                        var mandant = MandantDB.GetMandant(elHzVKontext, _kontext.Mandant);
                        if (mandant != null)
                        {
                            var arzt = mandant.Aerzte
                                .Where(a => a.Lanr == eau.Lanr).FirstOrDefault();

                            if (arzt != null && !string.IsNullOrEmpty(arzt.HaevgId))
                            {
                                //via Hpm validieren
                                var valResult = FhirValidator.ValidateHpm(eau.Xml, serverUrl, arzt);
                                if (!string.IsNullOrEmpty(valResult))
                                {
                                    eau.Validierungsfehler = valResult;
                                    eau.Fehler = "Validierungsfehler: " + valResult;
                                    eau.Valide = false;
                                    continue;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Any HPM failure is only logged, and the item falls through to the local
                        // check below.
                        _logger?.Error(e, "Fehler beim Versuch der Validierung via HPM");
                    }
                }

                if(!FhirValidator.ValidateEau(eau.Xml, out string error))
                {
                    eau.Validierungsfehler = error;
                    eau.Fehler = "Validierungsfehler: " + error;
                    eau.Valide = false;
                }
                else
                {
                    eau.Valide = true;
                }
            }
            
        }

        /// <summary>
        /// Adds the connector's HBA cards and then its SMC-B cards to Karten without clearing it
        /// first. Each card is paired with the terminal whose TerminalId matches, or with null when
        /// none matches. Other card types are left out. Errors are logged and can leave the list
        /// partly filled.
        /// </summary>
        public void LadeKarten()
        {
            var tia = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
            try
            {
                tia.Init(_kontext.Mandant);
                var karten = tia.GibAlleKarten();
                var terminals = tia.GibAlleTerminals();

                var hbas = karten.Where(k => k.Typ == KarteTyp.Hba);
                var smcbs = karten.Where(k => k.Typ == KarteTyp.Smcb);

                if(hbas.Any())
                {
                    foreach (var hba in hbas)
                    {
                        var terminal = terminals.Where(t => t.TerminalId == hba.Terminal).FirstOrDefault();
                        Karten.Add(new KarteMitTerminal { Karte = hba, Terminal = terminal });
                    }

                }

                if (smcbs.Any())
                {
                    foreach (var smcb in smcbs)
                    {
                        var terminal = terminals.Where(t => t.TerminalId == smcb.Terminal).FirstOrDefault();
                        Karten.Add(new KarteMitTerminal { Karte = smcb, Terminal = terminal });
                    }

                }

                // The collection's current item becomes the first entry, which is an HBA whenever
                // one exists.
                CollectionViewSource.GetDefaultView(Karten).MoveCurrentToFirst();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der Karten");
            }
        }

        /// <summary>
        /// Replaces Eaus with one SignedEau per record found for the semicolon-separated ids; for
        /// example "12;15" selects records 12 and 15. Id is the document id from the generated XML,
        /// and AuId is the database record id later used for back updates.
        /// </summary>
        public void LadeEaus(string ids)
        {
            var idList = ids.Split(new char[] { ';' });
            var ds = new Data.DataService(_kontext, null);

            var res = ds.SelectEaus(idList);

            var helper = new EauHelper(_kontext,_logger);

            Eaus.Clear();
            foreach (var eau in res)
            {
                var xml = helper.GetEauXml(eau);
                var ik = helper.GetDomainId(eau);
                var patient = helper.GetPatient(eau);
                var kk = helper.GetKrankenkasse(eau);
                var hzv = helper.GetHzV(eau);
                Eaus.Add(new SignedEau
                {
                    HzV = hzv,
                    Id = xml.Item2,
                    AuId = eau.Id.ToString(),
                    Ik = ik,
                    Patient = patient,
                    PatNr = eau.PatNr,
                    Xml = xml.Item1,
                    Krankenkasse = kk,
                    Storno = eau.Storniert,
                    Back = eau.Back,
                    Lanr = helper.GetLanrAutor(eau)
                });
            }
        }
    }
}
