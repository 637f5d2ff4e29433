/*
 * Connects to a mailbox over POP3 and SMTP with TLS, using connection data looked up through
 * TiAdapterClient for the account's client module, to list headers, download, delete and send
 * messages. Every public method opens its own connection through GetPop3Client or GetSmtpClient
 * and closes it before returning, so no connection is kept between calls. Messages are tracked
 * across calls by POP3 UID: GetMessageHeaders records each Uid, and GetMessages,
 * GetMessagesWithResult and DeleteMessage map those Uids back to current server positions. The
 * connection properties on the instance are overwritten on every connect, so they hold the values
 * of the most recent one.
 */
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Cryptography;
using MimeKit.Utils;
using Prilaria.Common;
using Prilaria.Connect.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Prilaria.Connect.KIM
{
    public class MailClient
    {
        /// <summary>
        /// Filled in by GetPop3Client and GetSmtpClient from the client module data; any value set
        /// beforehand is overwritten on the next connect.
        /// </summary>
        public string Pop3Login { get; set; }
        public string SmtpLogin { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        /// <summary>
        /// These defaults only last until the first connect replaces both ports with the client
        /// module's ports.
        /// </summary>
        public int Pop3Port { get; set; } = 995;
        public int SmtpPort { get; set; } = 465;
        private IKontext _kontext;
        private ILogger _logger;

        public MailClient(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger ?? Logger.Instance;
        }

        /// <summary>
        /// Resolves the account's client module through a new TiAdapterClient, stores its address
        /// and ports in the instance properties, then connects with TLS and logs in; the caller
        /// owns the returned client and must dispose it.
        /// </summary>
        private async Task<Pop3Client> GetPop3Client(KomAccount account)
        {
            TiAdapterClient adapter = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
            adapter.Init(_kontext.Mandant);
            Konnektor konnektor = adapter.KonnektorDaten;
            Mandant mandant = adapter.MandantDaten;
            ClientModul cm = adapter.GibClientModul(account.CmId);
            Host = cm.IpAdresse;
            Pop3Port = cm.Pop3Port;
            SmtpPort = cm.SmtpPort;
            string hba = "*";
            // The login packs the routing data into one '#'-separated user name: mailbox address,
            // service URL with port 995, TiMandant, ClientId, Station, the literal "*" and
            // KonnektorId, in that order.
            Pop3Login = $"{account.Mail}#{cm.DienstUrl}:995#{mandant.TiMandant}#{konnektor.ClientId}#{_kontext.Station}#{hba}#{konnektor.KonnektorId}";
            Password = account.Password;
            Pop3Client pop3 = new Pop3Client();
            // -1 turns off MailKit's read/write timeout, so a stalled server keeps the call
            // waiting indefinitely.
            pop3.Timeout = -1;
            pop3.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServer);
            // SslOnConnect starts TLS at once on connect instead of upgrading a plain connection
            // with STARTTLS.
            await pop3.ConnectAsync(Host, Pop3Port, SecureSocketOptions.SslOnConnect).ConfigureAwait(false); //mit tls
            await pop3.AuthenticateAsync(Pop3Login, Password).ConfigureAwait(false);
            return pop3;
        }

        /// <summary>
        /// Same lookup as GetPop3Client but connects to the SMTP port; it also overwrites Pop3Port,
        /// so both port properties reflect the latest module read.
        /// </summary>
        private async Task<DsnSmtpClient> GetSmtpClient(KomAccount account)
        {
            TiAdapterClient adapter = new TiAdapterClient(_kontext.ElPfad, _kontext.Station);
            adapter.Init(_kontext.Mandant);
            Konnektor konnektor = adapter.KonnektorDaten;
            Mandant mandant = adapter.MandantDaten;
            ClientModul cm = adapter.GibClientModul(account.CmId);
            Host = cm.IpAdresse;
            Pop3Port = cm.Pop3Port;
            SmtpPort = cm.SmtpPort;
            // Differs from the POP3 login only by port 465 in the service URL and by having no "*"
            // field between Station and KonnektorId.
            SmtpLogin = $"{account.Mail}#{cm.DienstUrl}:465#{mandant.TiMandant}#{konnektor.ClientId}#{_kontext.Station}#{konnektor.KonnektorId}";
            Password = account.Password;
            DsnSmtpClient smtp = new DsnSmtpClient();
            smtp.Timeout = -1;
            smtp.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServer);
            await smtp.ConnectAsync(Host, SmtpPort, SecureSocketOptions.SslOnConnect).ConfigureAwait(false); //mit tls
            await smtp.AuthenticateAsync(SmtpLogin, Password).ConfigureAwait(false);
            return smtp;
        }

        /// <summary>
        /// Downloads only the header block of each message in the mailbox and turns it into a
        /// MessageHeader, in server order; an empty mailbox yields an empty list.
        /// </summary>
        public async Task<List<MessageHeader>> GetMessageHeaders(KomAccount account)
        {
            List<MessageHeader> headerList = new List<MessageHeader>();
            using (Pop3Client pop3 = await GetPop3Client(account).ConfigureAwait(false))
            {
                int count = await pop3.GetMessageCountAsync().ConfigureAwait(false);
                // UIDL and LIST are only sent when there is at least one message.
                if (count > 0)
                {
                    // uids and sizes are both indexed by zero-based message position, the same
                    // index GetStreamAsync takes, so entry i of each describes the same message.
                    IList<string> uids = await pop3.GetMessageUidsAsync().ConfigureAwait(false); //bevor im die uids der Mails von der Mailbox holt
                    IList<int> sizes = await pop3.GetMessageSizesAsync().ConfigureAwait(false);
                    for (int i = 0; i < count; i++)
                    {


                        MessageHeader messageHeader = new MessageHeader();
                        // true requests only the headers, so message bodies are not transferred
                        // here.
                        using (System.IO.Stream st = await pop3.GetStreamAsync(i, true).ConfigureAwait(false))
                        {
                            HeaderList headers = HeaderList.Load(st);
                            messageHeader.Absender = headers[HeaderId.From];
                            messageHeader.Betreff = headers[HeaderId.Subject];
                            messageHeader.Datum = headers[HeaderId.Date];
                            messageHeader.Dienstkennung = headers["X-KIM-Dienstkennung"];
                            messageHeader.DispositionNotificationTo = headers[HeaderId.DispositionNotificationTo];
                            messageHeader.Empfaenger = headers[HeaderId.To];
                            messageHeader.InReplyTo = headers[HeaderId.InReplyTo];
                            messageHeader.MessageId = headers[HeaderId.MessageId];
                            messageHeader.ReturnPath = headers[HeaderId.ReturnPath];
                            messageHeader.Uid = uids[i];
                            // Mail Größe ermitteln
                            messageHeader.Size = sizes[i];
                            // A parsable X-KIM-KAS-Size header replaces the LIST size: with LIST
                            // 2048 and header "5242880", Size becomes 5242880, while a header
                            // "abc" keeps 2048.
                            string size = headers["X-KIM-KAS-Size"];
                            if(!string.IsNullOrEmpty(size) && int.TryParse(size, out int groesse))
                            {
                                messageHeader.Size = groesse;
                            }
                            //Dienstkennung aus Header holen DSN ist RFC 3462
                            if (ContentType.TryParse(headers[HeaderId.ContentType], out ContentType type))
                            {
                                // A Content-Type with report-type=delivery-status overrides any
                                // Dienstkennung header with "DSN"; an unparsable Content-Type
                                // leaves the value as read.
                                if (type.Parameters["report-type"] == "delivery-status")
                                {
                                    messageHeader.Dienstkennung = "DSN";
                                }
                            }
                        }
                        headerList.Add(messageHeader);
                    }


                }
                // Disconnect(true) sends QUIT before the using block disposes the client.
                pop3.Disconnect(true);
            }

            return headerList;
        }

        /// <summary>
        /// Downloads full messages for the given headers over one connection, in the order of the
        /// list; any fetch error ends the whole call and the messages already downloaded are not
        /// returned.
        /// </summary>
        public async Task<List<MimeMessage>> GetMessages(KomAccount account, List<MessageHeader> headers, IProgress<string> progress = null)
        {
            List<MimeMessage> messages = new List<MimeMessage>();
            using (Pop3Client pop3 = await GetPop3Client(account).ConfigureAwait(false))
            {
                // POP3 message positions only hold within one session, so each Uid is looked up
                // again in the current UIDL list.
                IList<string> uids = await pop3.GetMessageUidsAsync().ConfigureAwait(false); //bevor im die uids der Mails von der Mailbox holt
                List<int> indices = new List<int>();
                foreach (MessageHeader header in headers)
                {
                    // A Uid no longer on the server gives -1, which is passed on to
                    // GetMessageAsync unchanged.
                    int index = uids.IndexOf(header.Uid);
                    indices.Add(index);
                }
                for(int i=0; i < indices.Count; i++)
                {
                    // Size / 1024 is integer division: 5242880 bytes shows as 5120 KB, anything
                    // under 1024 bytes as 0 KB.
                    progress?.Report($"Rufe Nachricht {i+1} von {indices.Count} ab {headers[i].Dienstkennung} Größe {headers[i].Size / 1024} KB");
                    var message = await pop3.GetMessageAsync(indices[i]).ConfigureAwait(false);
                    messages.Add(message);                    
                }
                pop3.Disconnect(true);
            }
            return messages;
        }

        /// <summary>
        /// Like GetMessages, but records one ReceiveMailResult per attempted fetch instead of
        /// throwing, so one failed message does not lose the others.
        /// </summary>
        public async Task<List<ReceiveMailResult>> GetMessagesWithResult(KomAccount account, List<MessageHeader> headers, IProgress<string> progress = null)
        {
            List<ReceiveMailResult> result = new List<ReceiveMailResult>();
            using (Pop3Client pop3 = await GetPop3Client(account).ConfigureAwait(false))
            {
                IList<string> uids = await pop3.GetMessageUidsAsync().ConfigureAwait(false); //bevor im die uids der Mails von der Mailbox holt
                List<int> indices = new List<int>();
                foreach (MessageHeader header in headers)
                {
                    int index = uids.IndexOf(header.Uid);
                    indices.Add(index);
                }

                for (int i = 0; i < indices.Count; i++)
                {
                    MimeMessage message = null;
                    try
                    {
                        // Once the connection has dropped, the loop stops; headers after that
                        // point get no entry, so the result can be shorter than headers.
                        if (!pop3.IsConnected)
                        {
                            break;
                        }
                        progress?.Report($"Rufe Nachricht {i + 1} von {indices.Count} ab {headers[i].Dienstkennung} Größe {headers[i].Size / 1024} KB");
                        message = await pop3.GetMessageAsync(indices[i]).ConfigureAwait(false);
                        result.Add(new ReceiveMailResult { Mail = message, Success = true, Header = headers[i] });
                    }
                    catch (Exception ex)
                    {
                        // message is still null when GetMessageAsync threw, so a failed entry
                        // carries only the header and the error text.
                        result.Add(new ReceiveMailResult { Mail = message, Success = false, Header = headers[i], Error = ex.Message });
                        Console.WriteLine(ex);
                    }
                    message = null;
                }
                pop3.Disconnect(true);
            }
            return result;
        }

        /// <summary>
        /// Marks each server message whose UIDL value matches a Uid in deleteHeaders for deletion;
        /// Uids not found are ignored and a repeated Uid still deletes its message once.
        /// </summary>
        public async Task DeleteMessage(KomAccount account, List<MessageHeader> deleteHeaders)
        {
            using (Pop3Client pop3 = await GetPop3Client(account).ConfigureAwait(false))
            {
                int count = await pop3.GetMessageCountAsync().ConfigureAwait(false);
                if (count > 0)
                {
                    IList<string> uids = await pop3.GetMessageUidsAsync().ConfigureAwait(false);

                    for (int i = 0; i < count; i++)
                    {
                        string uid = uids[i];
                        if (deleteHeaders.Any(h => h.Uid == uid))
                        {
                            // POP3 only removes marked messages when the session ends with QUIT,
                            // which DisconnectAsync(true) sends below; if the method throws before
                            // that, nothing is deleted.
                            await pop3.DeleteMessageAsync(i).ConfigureAwait(false);
                        }
                    }
                }
                await pop3.DisconnectAsync(true).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends the messages in order over one SMTP connection and returns one SendMailResult per
        /// message; if connecting or logging in fails, it returns a single failed result without
        /// MessageId and nothing is sent.
        /// </summary>
        public async Task<List<SendMailResult>> SendMessages(KomAccount account, List<MimeMessage> messages, bool dsn = false, IProgress<string> progress = null)
        {
            List<SendMailResult> result = new List<SendMailResult>();
            DsnSmtpClient smtp = null;            
            try
            {                
                smtp = await GetSmtpClient(account).ConfigureAwait(false);
                // The dsn flag is set once on the connection, so it applies to every message in
                // this call.
                smtp.Zustellbestätigung = dsn;
                for (int i=0; i<messages.Count; i++)
                {
                    progress?.Report($"Sende Nachricht {i+1} von {messages.Count}");
                    // A per-message error is logged and recorded, and sending continues with the
                    // next message on the same connection.
                    try
                    {
                        await smtp.SendAsync(messages[i]).ConfigureAwait(false);
                        result.Add(new SendMailResult { Success = true, MessageId = messages[i].MessageId });
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                        result.Add(new SendMailResult { Success = false, MessageId = messages[i].MessageId, Error = ex.Message });
                    }
                }                               
            }
            catch (AuthenticationException ex)
            {
                // Rückgabe als string enthält ebenfalls den Statuscode als int (Beispiel je nach Dienstkennung 202,203,204,245)
                string err = "Fehler bei der Authentifizierung.\n" + ex.Message;
                // The SMTP reply code behind the authentication failure selects a specific German
                // error text; any other cause keeps the generic text with the exception message.
                if(ex.InnerException is SmtpCommandException sce)
                {
                    switch (sce.StatusCode)
                    {
                        case SmtpStatusCode.TemporaryAuthenticationFailure:
                            err = "Die Verbindung zwischen dem Clientmodul und dem KIM-Fachdienst kann nicht aufgebaut werden. Bitte prüfen Sie, ob die Routen auf den Konnektor korrekt gesetzt sind.";
                            break;
                        case SmtpStatusCode.SyntaxError:
                            err = "Syntax des Aufrufkontexts ist fehlerhaft oder unvollständig.";
                            break;
                        case SmtpStatusCode.CommandParameterNotImplemented:
                            err = "Das Clientsystem verwendet für die SMTP-Authentifizierung einen anderen Mechanismus als PLAIN oder LOGIN.";
                            break;
                        case SmtpStatusCode.AuthenticationInvalidCredentials:
                            err = $"Die Authentisierung gegenüber dem KIM-Fachdienst ist fehlgeschlagen. Bitte überprüfen Sie die Zugangsdaten für das Postfach {sce.Mailbox}.";
                            break;
                        default:
                            err = $"Fehler bei der Authentifizierung.\n" + ex.Message;
                            break;
                    }
                }
                result.Add(new SendMailResult { Success = false, Error = err });
                _logger.Error(ex);
            }
            catch (Exception ex)
            {
                result.Add(new SendMailResult { Success = false, Error = SlUtils.GetExceptionMessages(ex) });
                _logger.Error(ex);
            }
            finally
            {
                // smtp stays null when GetSmtpClient throws, leaving nothing to close; otherwise
                // QUIT is sent and the client disposed on both the success and the error path.
                if(smtp != null)
                {
                    await smtp.DisconnectAsync(true).ConfigureAwait(false);
                    smtp.Dispose();
                }
            }
            
            return result;
        }  

       

        private bool ValidateServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

    }

    public class MailClientException : Exception { }
}
