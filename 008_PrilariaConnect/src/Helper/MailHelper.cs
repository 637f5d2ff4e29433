using MimeKit;
using Prilaria.Connect.Common.Models;
using System;
using System.Linq;

namespace Prilaria.Connect.Helper
{
    /// <summary>
    /// Macht aus einer MIME-Nachricht den Datensatz der Nachrichtentabelle und wertet Zustellberichte (DSN) aus.
    /// </summary>
    public static class MailHelper
    {
        /// <summary>
        /// Datensatz mit neuer Id im Ordner <paramref name="folder"/>; der Typ kommt aus der KIM-Dienstkennung,
        /// ein Zustellbericht (multipart/report delivery-status) ist Ndr, eine Eingangsbestätigung (disposition-notification)
        /// Quittung, mit weiteren Teilen als Text und Bestätigung Quittung_und_Inhaltsdaten: so verknüpft der Abruf sie mit der gesendeten Nachricht.
        /// </summary>
        public static Message GetMessageFromMimeMessage(this MimeMessage mimeMessage, KomAccount account, string folder)
        {
            var typ = KomUtils.GetMessageTypeFromDienstkennung(KomUtils.GetKimDienstkennung(mimeMessage));
            if (mimeMessage.Body is MultipartReport report)
            {
                if (report.ReportType == "delivery-status")
                {
                    typ = MessageType.Ndr;
                }
                else if (report.ReportType == "disposition-notification")
                {
                    typ = report.Count > 2 ? MessageType.Quittung_und_Inhaltsdaten : MessageType.Quittung;
                }
            }

            return new Message
            {
                Id = Guid.NewGuid(),
                Account = account.Id,
                Folder = folder,
                Betreff = mimeMessage.Subject,
                Datum = mimeMessage.Date.DateTime,
                Sender = mimeMessage.From.Mailboxes.FirstOrDefault()?.Address,
                SenderLang = mimeMessage.From.ToString(),
                EmpfaengerLang = mimeMessage.To.ToString(),
                CarbonCopy = mimeMessage.Cc.ToString(),
                MessageId = mimeMessage.MessageId,
                Typ = typ,
                Verschluesselt = mimeMessage.Body is MimeKit.Cryptography.ApplicationPkcs7Mime,
                QuittungAngefordert = !string.IsNullOrEmpty(mimeMessage.Headers[HeaderId.DispositionNotificationTo]),
                HatAnhaenge = mimeMessage.Attachments.Any(),
                Gelesen = folder != "inbox"
            };
        }

        /// <summary>
        /// Action des ersten Empfängers im Zustellbericht: "delivered", "relayed", "expanded", "delayed" oder "failed";
        /// null, wenn die Nachricht keinen Zustellbericht enthält.
        /// </summary>
        public static string ProcessDeliveryStatusNotification(MimeMessage mimeMessage)
        {
            var dsn = mimeMessage.BodyParts.OfType<MessageDeliveryStatus>().FirstOrDefault();
            var empfaenger = dsn?.StatusGroups.Skip(1).FirstOrDefault();
            return empfaenger?["Action"]?.Trim().ToLowerInvariant();
        }
    }
}
