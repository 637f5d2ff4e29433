/*
 * Sends eArztbrief and DALE-UV billing mails through MailClient and collects DALE-UV receipts.
 * Each method returns line-based "Key=Value" text such as "Erfolgreich=J/N" and "Fehler=...". Each
 * public method first finds the account whose mail address matches the given address, ignoring
 * case, using a fresh DataService. .eml copies go to the station temp folder from KomExtensions.
 * For a letter, the PDF may be signed through a dialog and a CDA XML attachment is generated;
 * after a successful send, the message is stored in the database and its .eml is moved into the
 * account's sent folder.
 */
using MailKit;
using MimeKit;
using Prilaria.Common;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Connect.ViewModels;
using Prilaria.Connect.Views;
using Prilaria.Logger;
using Prilaria.MessageBox.Kontrakt;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Prilaria.Connect
{
    public class ConnectClient
    {
        private IKontext _kontext;
        private ILogger _logger;

        public ConnectClient(IKontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
        }

        /// <summary>
        /// Sets AlwaysQuote on every Content-Disposition and Content-Type parameter of each body
        /// part that has a Content-Disposition, so values such as file names are written in quotes.
        /// Parts without a disposition, like the plain text body, keep their default quoting. It
        /// must run before the message is serialised or sent to take effect.
        /// </summary>
        private void FormatiereFuerKvDigital(MimeMessage mimeMessage)
        {
            foreach (var bodyPart in mimeMessage.BodyParts)
            {
                if (bodyPart.ContentDisposition != null)
                {
                    foreach (var param in bodyPart.ContentDisposition.Parameters)
                    {
                        param.AlwaysQuote = true;
                    }
                    foreach (var param in bodyPart.ContentType.Parameters)
                    {
                        param.AlwaysQuote = true;
                    }
                }
            }
        }

        /// <summary>
        /// Builds and sends one letter from the PDF in the quarter folder for arztbrief.Datum. It
        /// adds the letter PDF (signed or unsigned), the generated CDA XML, and any extra files to
        /// one multipart/mixed mail. It returns early with an error if the PDF is missing or no
        /// doctor can be determined. If the patient is not found or no account matches
        /// arztbrief.From, it falls through to the generic error at the end.
        /// </summary>
        public async Task<string> SendArztbrief(Prilaria.Connect.Common.Models.Arztbrief arztbrief)
        {
            var mimeAnhaenge = new List<Anhang>();
            var pdfFileName = Path.Combine(_kontext.GetKVCFilesPath(arztbrief.Datum), arztbrief.Datei);
            var sign = arztbrief.Signatur;
            if (File.Exists(pdfFileName))
            {
                var dbService = new DataService(_kontext, _logger);
                var patient = dbService.SelectPatientByPatNr(arztbrief.PatNr);
                Anhang mimeAnhangBrief = null;
                if (sign)
                {
                    var signaturViewModel = new SignaturViewModel(_kontext, _logger);
                    // An empty arztbrief.Id is replaced by a new random Guid, so the signing
                    // dialog always gets an Id.
                    var signedPdf = new SignedPdf
                    {
                        Patient = patient?.Fullname,
                        Id = arztbrief.Id != Guid.Empty ? arztbrief.Id.ToString() : Guid.NewGuid().ToString(),
                        Unsigned = File.ReadAllBytes(pdfFileName)
                    };
                    signaturViewModel.Pdfs.Add(signedPdf);
                    var signaturView = new SignaturView(signaturViewModel);
                    // ShowDialog returns bool?, and only an explicit false falls back to the
                    // unsigned file. True or null uses signedPdf.Signed as set by the dialog.
                    if (signaturView.ShowDialog() == false)
                    {
                        mimeAnhangBrief = Anhang.GetAnhangFromFileUnsigned(pdfFileName);
                    }
                    else
                    {
                        mimeAnhangBrief = Anhang.GetEarztbriefSigned(signedPdf.Signed);
                    }
                }
                else
                {
                    mimeAnhangBrief = Anhang.GetAnhangFromFileUnsigned(pdfFileName);
                }
                mimeAnhaenge.Add(mimeAnhangBrief);
                var mandantinfo = dbService.SelectMandantInfo();
                var aerzte = mandantinfo.Aerzte;
                Arzt arzt = null;
                // Doctor resolution has three stages. First it looks for a doctor whose LANR
                // equals SenderLanr. If none matches, it uses the LANR of the letter's profile
                // when profiles are active, or else the first doctor in the list. Example: with no
                // match and ProfileAktiv false, an empty Aerzte list leaves arzt null and yields
                // the error below.
                foreach (var arztEl in aerzte)
                {
                    if (arztEl.Lanr == arztbrief.SenderLanr)
                    {
                        arzt = arztEl;
                        break;
                    }
                }
                if (arzt == null)
                {
                    if (mandantinfo.ProfileAktiv)
                    {
                        var profil = mandantinfo.Profile.Where(p => p.Id == arztbrief.Profil).FirstOrDefault();
                        if (profil != null)
                        {
                            foreach (var arztEl in aerzte)
                            {
                                if (arztEl.Lanr == profil.Lanr)
                                {
                                    arzt = arztEl;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        arzt = aerzte.FirstOrDefault();
                    }
                }
                if (arzt == null)
                {
                    return $"Erfolgreich=N{Environment.NewLine}Fehler=Konnte keine Arztdaten anhand der LANR oder des Profils identifizieren.";
                }
                // A missing patient skips the whole send, because the CDA and the stored
                // PatientenInfo both need it.
                if (arzt != null && patient != null)
                {
                    var mimeAnhangXml = ErstelleArztBriefXml(arzt, patient, mandantinfo);
                    mimeAnhaenge.Add(mimeAnhangXml);
                    if (arztbrief.Anhaenge != null)
                    {
                        // Extra attachments are numbered from 1 in list order, and their names are
                        // resolved relative to ElPfad.
                        int num = 1;
                        foreach (var anhang in arztbrief.Anhaenge)
                        {
                            var anhangPath = Path.Combine(_kontext.ElPfad, anhang);
                            mimeAnhaenge.Add(Anhang.GetAnhangFromFileNumbered(anhangPath, num));
                            num++;
                        }
                    }
                    // The first account whose address equals From, ignoring case, is used.
                    var account = dbService.SelectAccounts().Where(a => a.Mail.ToLowerInvariant() == arztbrief.From.ToLowerInvariant()).FirstOrDefault();
                    if (account != null)
                    {
                        var mimeMessage = KomUtils.GetCommonMimeMessage(account, true);
                        mimeMessage.To.Add(MailboxAddress.Parse(arztbrief.Email));
                        mimeMessage.Subject = "Arztbrief";
                        // The KIM service identifier marks the message as an eArztbrief for the
                        // receiving side.
                        mimeMessage.Headers.Add("X-KIM-Dienstkennung", "Arztbrief;VHitG-Versand;V1.2");
                        var multipart = new Multipart("mixed");
                        if (arztbrief.Text != null)
                        {
                            var body = new TextPart
                            {
                                Text = arztbrief.Text,
                                ContentTransferEncoding = MimeKit.ContentEncoding.EightBit
                            };
                            multipart.Add(body);
                        }
                        // The collected list holds the letter, the XML and the numbered extras,
                        // and is only attached when the letter attachment exists.
                        if (mimeAnhangBrief != null)
                        {
                            foreach (var anhang in mimeAnhaenge)
                            {
                                multipart.Add(anhang.Attachment);
                            }
                        }
                        mimeMessage.Body = multipart;
                        // The same Guid names the temporary .eml and becomes the database message
                        // Id, so the file moved later is named after the stored record.
                        var uuid = System.Guid.NewGuid();
                        var emlpfad = Path.Combine(_kontext.GetConnectTempPath(), uuid.ToString() + ".eml");
                        // Quoting is applied before WriteTo and before sending, so the saved .eml
                        // and the sent mail have the same format.
                        FormatiereFuerKvDigital(mimeMessage);
                        mimeMessage.WriteTo(emlpfad);
                        var client = new MailClient(_kontext, _logger);
                        // Only one message is sent, so the first result is the only one. A null
                        // result is reported as a failure with an empty error text.
                        var sendMailResult = (await client.SendMessages(account, new List<MimeMessage>(1) { mimeMessage }, false).ConfigureAwait(false)).FirstOrDefault();
                        if (sendMailResult != null && sendMailResult.Success)
                        {
                            var dbArztbrief = new Prilaria.Connect.Common.Models.Message
                            {
                                Account = account.Id,
                                Betreff = mimeMessage.Subject,
                                CarbonCopy = mimeMessage.Cc.ToString(),
                                Datum = mimeMessage.Date.DateTime,
                                EmpfaengerLang = mimeMessage.To.ToString(),
                                Id = uuid,
                                Folder = "sent",
                                MessageId = mimeMessage.MessageId,
                                Sender = mimeMessage.From.ToString(),
                                SenderLang = mimeMessage.From.ToString(),
                                Typ = MessageType.EArztbrief,
                                PatientenInfo = $"{patient.Nachname}, {patient.Vorname} ({patient.GebDatum.ToString("dd.MM.yyyy")})",
                                QuittungAngefordert = true
                            };
                            // The message record is inserted before the letter is flagged as sent,
                            // and the .eml is moved only after both database writes. On a failed
                            // send, the temporary .eml stays in the temp folder.
                            dbService.InsertMessages(account.Id, dbArztbrief);
                            arztbrief.Versendet = true;
                            arztbrief.VersandZeitpunkt = DateTime.Now;
                            dbService.UpdateArztbrief(arztbrief);
                            var akPath = _kontext.GetConnectAccountPath(account.Id);
                            var arztbriefPath = Path.Combine(akPath, "sent", KomUtils.GetMessageFilePath(dbArztbrief.Id.ToString()), dbArztbrief.Id.ToString() + ".eml");
                            // CreateDirectory creates the sent sub-folders from GetMessageFilePath
                            // when they are missing, so the Move does not fail on a new path.
                            Directory.CreateDirectory(Path.GetDirectoryName(arztbriefPath));
                            System.IO.File.Move(emlpfad, arztbriefPath);
                            // "Signiert" reports the requested arztbrief.Signatur flag, not
                            // whether the dialog was confirmed.
                            return $"Erfolgreich=J{Environment.NewLine}Meldung=Nachricht erfolgreich versendet.{Environment.NewLine}Signiert=" + (sign ? "J" : "N");
                        }
                        else
                        {
                            return $"Erfolgreich=N{Environment.NewLine}Fehler={SlUtils.InsertElLinebreak(sendMailResult?.Error)}";
                        }
                    }
                }
            }
            else
            {
                return $"Erfolgreich=N{Environment.NewLine}Fehler=Datei {pdfFileName} nicht gefunden.";
            }
            return $"Erfolgreich=N{Environment.NewLine}Fehler=Keine Arztbriefe zum versenden gefunden.";
        }

        /// <summary>
        /// Generates the CDA document for doctor, patient and mandant through CdaHelper. It writes
        /// a copy to eArztbrief.xml in the temp folder, overwriting any earlier copy, and then
        /// passes the same stream to Anhang.GetAnhangFromStream. A null doctor shows a message box
        /// and returns null.
        /// </summary>
        private Anhang ErstelleArztBriefXml(Arzt arzt, Patient patient, MandantInfo mandantinfo)
        {
            if (arzt == null)
            {
                new MessageBoxErzeuger()
                    .Erstellen()
                    .Show($"Konnte Arzt nicht bestimmen.");
                return null;
            }
            var xStreamCda = CdaHelper.GetCda(_kontext, patient, arzt, mandantinfo, null);
            var fileName = @"eArztbrief.xml";
            var attachment = Path.Combine(KomExtensions.GetConnectTempPath(_kontext), fileName);
            using (var fileStream = new FileStream(attachment, FileMode.Create))
            {
                xStreamCda.CopyTo(fileStream);
            }
            return Anhang.GetAnhangFromStream(xStreamCda, fileName);
        }

        /// <summary>
        /// Sends the order file and the payload file as two attachments of one DALE-UV submission.
        /// The .eml is written only after a successful send and is named after the MessageId. Its
        /// path is returned through SlProperties as "EmlPfad" together with "Erfolgreich=J".
        /// </summary>
        public async Task<string> SendDaleUvAbrechnung(string absender, string empfaenger, string betreff, string auftragsDatei, string nutzdatenDatei)
        {
            var dbService = new DataService(_kontext, _logger);
            var account = dbService.SelectAccounts().Where(a => a.Mail.ToLowerInvariant() == absender.ToLowerInvariant()).FirstOrDefault();
            if (account != null)
            {
                var mimeMessage = KomUtils.GetCommonMimeMessage(account, false);
                mimeMessage.Headers.Add("X-KIM-Dienstkennung", "DALE-UV;Einsendung;V1.0");
                mimeMessage.To.Add(MailboxAddress.Parse(empfaenger));
                mimeMessage.Subject = betreff;
                var multipart = new Multipart("mixed");
                var mimeAuftrag = Anhang.GetAnhangFromDaleUvAuftrag(auftragsDatei);
                var mimeNutzdaten = Anhang.GetAnhangFromDaleUvNutzdaten(nutzdatenDatei);
                multipart.Add(mimeAuftrag.Attachment);
                multipart.Add(mimeNutzdaten.Attachment);
                mimeMessage.Body = multipart;
                var client = new MailClient(_kontext, _logger);
                var sendMailResult = (await client.SendMessages(account, new List<MimeMessage>() { mimeMessage }, false)).FirstOrDefault();
                if (sendMailResult != null && sendMailResult.Success)
                {
                    var emlPfad = Path.Combine(_kontext.GetConnectTempPath(), mimeMessage.MessageId + ".eml");
                    mimeMessage.WriteTo(emlPfad);
                    var resultProperties = new SlProperties();
                    resultProperties.SetProperty("Erfolgreich", "J");
                    resultProperties.SetProperty("EmlPfad", emlPfad);
                    return resultProperties.Store();
                }
                else
                {
                    return $"Erfolgreich=N{Environment.NewLine}Fehler={SlUtils.InsertElLinebreak(sendMailResult?.Error)}";
                }
            }
            return $"Erfolgreich=N{Environment.NewLine}Fehler=Keinen passenden Account für den Versand gefunden";
        }


        /// <summary>
        /// Reads the headers of the receiving account and keeps only those with the DALE-UV receipt
        /// service identifier. It downloads those messages and saves each one as an .eml under a
        /// new Guid name. It then extracts its receipt attachment and finally passes the same
        /// header list to DeleteMessage.
        /// </summary>
        public async Task<string> GetDaleUvQuittung(string empfaenger)
        {
            var result = new List<Tuple<string, string>>();
            var dbService = new DataService(_kontext, _logger);
            var accounts = dbService.SelectAccounts();
            var account = accounts.Where(a => a.Mail.ToLowerInvariant() == empfaenger.ToLowerInvariant()).FirstOrDefault();
            if (account != null)
            {
                var mailClient = new MailClient(_kontext, _logger);
                var messageHeaders = await mailClient.GetMessageHeaders(account);
                var quittungen = messageHeaders.Where(h => h.Dienstkennung == "DALE-UV;Quittung;V1.0").ToList();
                var messages = await mailClient.GetMessages(account, quittungen);
                foreach (var message in messages)
                {
                    var emlPfad = Path.Combine(_kontext.GetConnectTempPath(), Guid.NewGuid().ToString() + ".eml");
                    message.WriteTo(emlPfad);
                    var quittungFilePath = string.Empty;
                    // Attachments named smime.p7s are skipped. An attachment is saved only when
                    // its first Content-Description maps to AnhangTyp.DaleUvQuittung. If several
                    // match, quittungFilePath keeps the last one written.
                    var attachments = message.Attachments.OfType<MimePart>();
                    foreach (var attachment in attachments)
                    {
                        if (attachment.FileName?.ToLowerInvariant() == "smime.p7s")
                        {
                            continue;
                        }
                        var headers = attachment.Headers.Where(header => header.Id == HeaderId.ContentDescription).Select(header => header.Value);
                        if (headers.Count() > 0 && headers.First().GetAnhangTypFromContentDesc() == AnhangTyp.DaleUvQuittung)
                        {
                            // A file name that GetDateiPfadImOrdner rejects leaves the attachment
                            // unsaved; the message is still reported, just without a receipt file.
                            var zielPfad = GetDateiPfadImOrdner(_kontext.GetConnectTempPath(), attachment.FileName);
                            if (zielPfad == null)
                            {
                                continue;
                            }
                            quittungFilePath = zielPfad;
                            using (var fileStream = new FileStream(quittungFilePath, FileMode.Create))
                            {
                                attachment.Content.DecodeTo(fileStream);
                            }
                        }
                    }
                    result.Add(Tuple.Create(emlPfad, quittungFilePath));
                }
                await mailClient.DeleteMessage(account, quittungen);
                var resultProperties = new SlProperties();
                resultProperties.SetProperty("Erfolgreich", "J");
                var anzahlQuittungen = result.Count();
                resultProperties.SetProperty("Quittungen", anzahlQuittungen.ToString());
                // Keys are numbered from 01 in download order. Example: three messages give
                // EmlPfad01 to EmlPfad03, and Quittungsdatei02 appears only when message two had a
                // receipt attachment. From 100 on, the "00" format simply prints three digits.
                if (anzahlQuittungen > 0)
                {
                    var i = 1;
                    foreach (var item in result)
                    {
                        resultProperties.SetProperty($"EmlPfad{i:00}", item.Item1);
                        if (!string.IsNullOrEmpty(item.Item2))
                        {
                            resultProperties.SetProperty($"Quittungsdatei{i:00}", item.Item2);
                        }
                        i++;
                    }
                }
                return resultProperties.Store();
            }
            return $"Erfolgreich=N{Environment.NewLine}Fehler=Keinen passenden Account für den Versand gefunden";
        }

        /// <summary>
        /// Keeps only the part of dateiName after the last '/', '\\' or ':' and rejects empty, ".",
        /// ".." or names with invalid file-name characters. The result therefore always lies
        /// directly inside ordner. Example: "..\\x\\q.xml" gives ordner\\q.xml, while "a/.." gives
        /// null.
        /// </summary>
        private static string GetDateiPfadImOrdner(string ordner, string dateiName)
        {
            if (string.IsNullOrEmpty(dateiName))
            {
                return null;
            }
            var name = dateiName.Substring(dateiName.LastIndexOfAny(new[] { '/', '\\', ':' }) + 1);
            if (name.Length == 0 || name == "." || name == ".." || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return null;
            }
            return Path.Combine(ordner, name);
        }
    }
}
