/*
 * Collects delivery-status and insurer-error mails from the KIM account chosen for eAUs and
 * applies them to the stored eAU records. AlleAbrufen first downloads matching mails, stores each
 * one in the message table and as an .eml file, and deletes it from the server. Receive then
 * reloads every unprocessed stored notification from that file, finds the eAU it refers to, and
 * updates both the EauDto and the record's Back property string. It marks the message processed
 * and returns the distinct AU ids it touched. Rueckmeldung always receives a property string with
 * the success flag, whatever path Receive takes.
 */
using MimeKit;
using Prilaria.Common;
using Prilaria.Connect;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Eau.Data;
using Prilaria.Eau.Dto;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using MessageHeader = Prilaria.Connect.KIM.MessageHeader;

namespace Prilaria.Eau
{
    public class ReceiveViewModel : BindableBase
    {
        public List<SignedEau> Eaus { get; set; } = new List<SignedEau>();
        Kontext _kontext;
        private ILogger _logger;

        /// <summary>
        /// A null context or logger falls back to the shared EauClient.Kontext and Logger.Instance.
        /// </summary>
        public ReceiveViewModel(Kontext kontext, ILogger logger = null)
        {
            _kontext = kontext ?? EauClient.Kontext;
            _logger = logger ?? Logger.Instance;
        }
        public string Ids { get; set; }

        /// <summary>
        /// Set only in Receive's finally block, as a Properties string with Erfolgreich J or N and,
        /// on failure, the Fehler text. These properties raise no change notifications.
        /// </summary>
        public string Rueckmeldung { get; set; }

        public List<string> Result { get; set; }

        /// <summary>
        /// Only headers with the service id "DSN" or either version of the insurer-error id are
        /// fetched. Each mail is saved to the database and to disk before its header is queued for
        /// deletion. A message that fails to download stays on the server and is fetched again on
        /// the next run. Errors are logged and rethrown so that Receive's catch block reports them.
        /// </summary>
        private async Task AlleAbrufen(KomAccount account)
        {
            MailClient client = new MailClient(_kontext, _logger);
            Prilaria.Connect.Data.DataService dbService = new Prilaria.Connect.Data.DataService(_kontext, _logger);

            try
            {
                List<MessageHeader> dsnHeaders = (await client.GetMessageHeaders(account)).Where(h => h.Dienstkennung == "DSN" || h.Dienstkennung == "eAU;Fehler-Kasse;V1.0" || h.Dienstkennung == "eAU;Fehler-Kasse;V1.1").ToList();
                if (dsnHeaders.Count > 0)
                {
                    List<MessageHeader> deleteHeaders = new List<MessageHeader>();
                    foreach (var m in await client.GetMessagesWithResult(account, dsnHeaders, null))
                    {
                        if (m.Success)
                        {
                            Message message = MailHelper.GetMessageFromMimeMessage(m.Mail, account, "inbox");
                            dbService.InsertMessages(account.Id, new Message[] { message });
                            // The path is account folder, "inbox", a sub-path derived from the
                            // message id, then "<id>.eml". Receive rebuilds exactly this path to
                            // reload the file, so both places must change together.
                            var path = Path.Combine(KomExtensions.GetConnectAccountPath(_kontext, account.Id), "inbox", KomUtils.GetMessageFilePath(message.Id.ToString()), message.Id.ToString() + ".eml");
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            m.Mail.WriteTo(path);
                            deleteHeaders.Add(m.Header);
                        }
                    }
                    // DeleteMessage is called even when no message succeeded and the list is
                    // empty.
                    await client.DeleteMessage(account, deleteHeaders.ToList());
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the decoded content of the first attachment whose Content-Description is
        /// "eAUFehler-Kasse", read as UTF-8. Returns null when no attachment matches.
        /// </summary>
        private string GetFehlermeldungXml(MimeMessage message)
        {
            foreach (var attachment in message.Attachments)
            {
                if (attachment.Headers[HeaderId.ContentDescription] == "eAUFehler-Kasse")
                {
                    var part = attachment as MimePart;
                    MemoryStream ms = new MemoryStream();
                    part.Content.DecodeTo(ms);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }

            return null;
        }

        /// <summary>
        /// The ids argument is not read. The account is the one whose mail address matches the
        /// "eauAccount" config entry for the context suffix, compared case-insensitively. Without
        /// that entry no account matches. Both early exits return null, and the finally block turns
        /// the collected text into an Erfolgreich=N feedback.
        /// </summary>
        public async Task<List<string>> Receive(string ids)
        {
            StringBuilder fehlerSb = new StringBuilder();
            try
            {
                List<string> result = new List<string>();
                Prilaria.Eau.Data.DataService dbService = new Prilaria.Eau.Data.DataService(_kontext, _logger);
                Prilaria.Connect.Data.DataService kimDbService = new Prilaria.Connect.Data.DataService(_kontext, _logger);
                EauHelper eauHelper = new EauHelper(_kontext, _logger);
                var accounts = kimDbService.SelectAccounts();
                if (accounts.Count == 0)
                {
                    fehlerSb.Append("Kein Account für eAU gefunden. Bitte prüfen Sie die Einstellungen.");
                    return null;

                }                
                Config eauAccount = kimDbService.GetConfig("eauAccount" + _kontext.GetSuffix());
                var account = accounts.FirstOrDefault(a => a.Mail.ToLowerInvariant() == eauAccount?.Value?.ToLowerInvariant());
                if (account == null)
                {
                    fehlerSb.Append("Kein Account für eAU ausgewählt. Bitte prüfen Sie in den Connect-Account-Einstellungen, ob ein KIM-Account für die Verarbeitung der eAUs ausgewählt wurde..");
                    return null;
                }

                // ConfigureAwait(false) lets the rest of Receive, including the property setters,
                // continue on a thread-pool thread.
                await AlleAbrufen(account).ConfigureAwait(false);


                var messages = kimDbService.SelectMessages(account.Id);
                var dsnMessages = messages.Where(m => m.Typ == MessageType.MailInDeliveryStatusNotification && !m.Verarbeitet);
                // The delivery status links back to the sent eAU through the In-Reply-To header. A
                // notification whose eAU is not found is left unprocessed and is tried again on
                // every call.
                foreach (var dsnMessage in dsnMessages)
                {
                    var mimeMessage = await MimeMessage.LoadAsync(Path.Combine(KomExtensions.GetConnectAccountPath(_kontext, account.Id), "inbox", KomUtils.GetMessageFilePath(dsnMessage.Id.ToString()), dsnMessage.Id.ToString() + ".eml")).ConfigureAwait(false);
                    string delivery = MailHelper.ProcessDeliveryStatusNotification(mimeMessage);
                    var messageId = mimeMessage.InReplyTo;
                    EauDto eauDto = dbService.SelectEauDtoByMessageId(messageId);

                    if (eauDto != null)
                    {
                        eauDto.DsnErhalten = DateTime.Now;
                        eauDto.LetzteAktualisierung = DateTime.Now;
                        // Only "delivered" or "relayed" set success and only "failed" clears it.
                        // Any other status keeps the previous value but still records the receipt
                        // time and marks the message processed.
                        if (delivery == "delivered" || delivery == "relayed")
                            eauDto.DsnErfolgreich = true;
                        if (delivery == "failed")
                            eauDto.DsnErfolgreich = false;
                        dbService.UpdateEauDto(eauDto);
                        var back = dbService.SelectEaus(new List<string>() { eauDto.AuId }).FirstOrDefault();
                        if (back != null)
                        {
                            // The existing Back properties are loaded and changed key by key, so
                            // keys not written here stay as they were.
                            Properties properties = new Properties(back.Back);
                            if (eauDto.IstStornoNachricht)
                            {
                                properties["StornoDSN"] = "J";
                                properties["StornoDSNResult"] = eauDto.DsnErfolgreich ? "Erfolgreich" : "NichtZustellbar";
                            }
                            else
                            {
                                properties["DSN"] = "J";
                                properties["DSNResult"] = eauDto.DsnErfolgreich ? "Erfolgreich" : "NichtZustellbar";
                            }
                            properties["LastUpdate"] = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                            dbService.UpdateEauBack(eauDto.AuId, properties.Store());
                        }
                        dsnMessage.Verarbeitet = true;
                        kimDbService.UpdateMessages(account.Id, new Message[] { dsnMessage });
                        result.Add(eauDto.AuId);
                    }
                }
                var faultMessages = messages.Where(m => (m.Typ == MessageType.FaultLoadAndStore || m.Typ == MessageType.FaultReceiveExchange) && !m.Verarbeitet);
                foreach (var dsnMessage in faultMessages)
                {
                    var mimeMessage = await MimeMessage.LoadAsync(Path.Combine(KomExtensions.GetConnectAccountPath(_kontext, account.Id), "inbox", KomUtils.GetMessageFilePath(dsnMessage.Id.ToString()), dsnMessage.Id.ToString() + ".eml")).ConfigureAwait(false);
                    // A fault mail is handled only when a code could be parsed. Otherwise it stays
                    // unprocessed. The two ids are checked independently: ursprungsId against the
                    // record id, ursprungsIdOrig against the stored message id.
                    var (fehlerCode, freiText, ursprungsId, ursprungsIdOrig) = FhirHelper.ParseFehlernachricht(GetFehlermeldungXml(mimeMessage));
                    if (fehlerCode != null)
                    {

                        if (!string.IsNullOrEmpty(ursprungsId))
                        {
                            var eauDto = dbService.SelectEauDtoById(ursprungsId);
                            if (eauDto != null)
                            {
                                string patname = eauDto.NamePatient;
                                string kkname = eauDto.NameKrankenkasse;
                                var meldung = Fehlermeldungen.GetMeldung(fehlerCode, eauDto.SendeZeitpunkt?.ToString("dd.MM.yyyy"), patname, kkname);
                                // The stored text is the free text, then the code in parentheses,
                                // then the catalogue message built from code, send date, patient
                                // and insurer names.
                                string meldungGesamt = freiText + " (Code: " + fehlerCode + ")\n\n" + meldung;
                                eauDto.Fehlermeldung = SlUtils.InsertElLinebreak(meldungGesamt);
                                eauDto.LetzteAktualisierung = DateTime.Now;
                                eauDto.FehlerCode = fehlerCode;
                                eauDto.HatFehler = true;
                                dbService.UpdateEauDto(eauDto);
                                var back = dbService.SelectEaus(new List<string>() { eauDto.AuId }).FirstOrDefault();
                                if (back != null)
                                {
                                    Properties properties = new Properties(back.Back);
                                    if (eauDto.IstStornoNachricht)
                                    {
                                        properties["StornoErrorCode"] = eauDto.FehlerCode;
                                        properties["StornoSentError"] = eauDto.Fehlermeldung;
                                    }
                                    else
                                    {
                                        properties["ErrorCode"] = eauDto.FehlerCode;
                                        properties["SentError"] = eauDto.Fehlermeldung;
                                    }
                                    properties["LastUpdate"] = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                                    dbService.UpdateEauBack(eauDto.AuId, properties.Store());
                                }
                                
                                dsnMessage.Verarbeitet = true;
                                kimDbService.UpdateMessages(account.Id, new Message[] { dsnMessage });
                                result.Add(eauDto.AuId);
                            }
                        }
                        // When both ids resolve, two records are updated, or the same one twice.
                        // The Distinct at the end removes repeated AU ids.
                        if (!string.IsNullOrEmpty(ursprungsIdOrig))
                        {
                            EauDto eauDto = dbService.SelectEauDtoByMessageId(ursprungsIdOrig);
                            if (eauDto != null)
                            {
                                string patname = eauDto.NamePatient;
                                string kkname = eauDto.NameKrankenkasse;
                                var meldung = Fehlermeldungen.GetMeldung(fehlerCode, eauDto.SendeZeitpunkt?.ToString("dd.MM.yyyy"), patname, kkname);
                                string meldungGesamt = freiText + " (Code: " + fehlerCode + ")\n\n" + meldung;
                                eauDto.Fehlermeldung = SlUtils.InsertElLinebreak(meldungGesamt);
                                eauDto.LetzteAktualisierung = DateTime.Now;
                                eauDto.FehlerCode = fehlerCode;
                                eauDto.HatFehler = true;
                                dbService.UpdateEauDto(eauDto);
                                var back = dbService.SelectEaus(new List<string>() { eauDto.AuId }).FirstOrDefault();
                                if (back != null)
                                {
                                    Properties properties = new Properties(back.Back);
                                    if (eauDto.IstStornoNachricht)
                                    {
                                        properties["StornoErrorCode"] = eauDto.FehlerCode;
                                        properties["StornoSentError"] = eauDto.Fehlermeldung;
                                    }
                                    else
                                    {
                                        properties["ErrorCode"] = eauDto.FehlerCode;
                                        properties["SentError"] = eauDto.Fehlermeldung;
                                    }
                                    properties["LastUpdate"] = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                                    dbService.UpdateEauBack(eauDto.AuId, properties.Store());
                                }
                                dsnMessage.Verarbeitet = true;
                                kimDbService.UpdateMessages(account.Id, new Message[] { dsnMessage });
                                result.Add(eauDto.AuId);
                            }
                        }
                    }
                }

                // Result is replaced only here and in the catch block. The early returns leave it
                // unchanged.
                Result = result.Distinct().ToList();
                return Result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der Rückmeldungen");
                fehlerSb.AppendLine(ex.Message);
                // After the catch the method falls through to the final return null, so callers
                // get null both on failure and on the early exits.
                Result = null;
            }
            finally
            {
                // Runs after every return and every caught exception. Any text collected in
                // fehlerSb marks the run as failed.
                Properties properties = new Properties();
                if (fehlerSb.Length > 0)
                {
                    properties["Erfolgreich"] = "N";
                    properties["Fehler"] = SlUtils.InsertElLinebreak(fehlerSb.ToString().Trim());
                }
                else
                {
                    properties["Erfolgreich"] = "J";
                }
                Rueckmeldung = properties.Store();
            }
            return null;
        }

    }
}
