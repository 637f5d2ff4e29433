/*
 * Builds and reads KIM mail messages with MimeKit, and translates between a message's
 * X-KIM-Dienstkennung header, the MessageType enum, short codes and attachment types. Outgoing
 * messages start from GetCommonMimeMessage. For an incoming message, IstMdnErforderlich combines
 * GetMdnEmpfaenger and GetMdnDienstkennung to decide whether a receipt is owed. GetMdnMimeMessage
 * then builds that receipt from the same helpers plus GetMdnSubject and GetMdnText.
 * GetMessageTypeDbKuerzel and GetMessageTypeFromDbKuerzel are inverse lookups over the same 25
 * pairs. All members are static, and the only state they share is the two header fields and the
 * base36 alphabet.
 */
using MimeKit;
using MimeKit.Utils;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using System;
using System.Security.Cryptography;
using System.Text;

namespace Prilaria.Connect
{
    public static class KomUtils
    {
        /// <summary>
        /// Public and not readonly, so any change at runtime alters the User-Agent header of every
        /// message built afterwards by GetCommonMimeMessage and GetMdnMimeMessage.
        /// </summary>
        public static string UserAgent = "EL v24.1.4";
        /// <summary>
        /// Written as the X-KIM-Sendersystem header by both message builders; like UserAgent it is
        /// a mutable static field.
        /// </summary>
        public static string SenderSystem = "EL;V24.1.4";
        /// <summary>
        /// Digit alphabet for GenerateAccountId: each character's index equals its digit value, so
        /// time % 36 selects the digit directly.
        /// </summary>
        private const string base36 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Derives a two-level relative folder from the first two characters of a message id, e.g.
        /// "ab12" gives Path.Combine("a", "b"), which is "a\b" on Windows. Ids that are null, blank
        /// or shorter than two characters yield an empty string.
        /// </summary>
        public static string GetMessageFilePath(string messageId)
        {
            if (!string.IsNullOrWhiteSpace(messageId) && messageId.Length >= 2)
            {
                return System.IO.Path.Combine(messageId.Substring(0, 1), messageId.Substring(1, 1));
            }

            return "";
        }

        /// <summary>
        /// Extension on IKomAccount that creates the base of an outgoing message: the sender parsed
        /// from from.Mail, User-Agent, X-KIM-Sendersystem and a newly generated Message-ID under
        /// the el.local domain. Recipients, subject, body and X-KIM-Dienstkennung are not set here.
        /// </summary>
        public static MimeMessage GetCommonMimeMessage(this IKomAccount from, bool empfangsBestaetigung)
        {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(from.Mail));

            message.Headers.Add(HeaderId.UserAgent, UserAgent);
            // Requesting a receipt puts the sender's own address into Disposition-Notification-To,
            // the header that GetMdnEmpfaenger reads to find where a receipt should go.
            if (empfangsBestaetigung)
            {
                message.Headers.Add(HeaderId.DispositionNotificationTo, from.Mail);
            }

            message.Headers.Add("X-KIM-Sendersystem", SenderSystem); //Neuer Bestandteil mit KIM-V1.4
            message.MessageId = MimeUtils.GenerateMessageId("el.local");

            return message;
        }

        /// <summary>
        /// A receipt is owed only when both checks succeed: GetMdnEmpfaenger returns a usable
        /// recipient, and the Dienstkennung is one of the five Arztbrief, Nachricht and eNachricht
        /// delivery codes that GetMdnDienstkennung maps. The &amp;&amp; short-circuits, so the
        /// Dienstkennung is not read when there is no recipient. Incoming receipts map to empty, so
        /// a receipt never triggers another receipt.
        /// </summary>
        public static bool IstMdnErforderlich(MimeMessage mimeMessage)
        {
            return !string.IsNullOrEmpty(GetMdnEmpfaenger(mimeMessage))
                && !string.IsNullOrEmpty(GetMdnDienstkennung(GetKimDienstkennung(mimeMessage)));
        }

        /// <summary>
        /// Turns a delivery Dienstkennung into the receipt Dienstkennung of the same version, e.g.
        /// "eNachricht;Lieferung;V2.1" becomes "eNachricht;Eingangsbestaetigung;V2.1". Matching is
        /// exact and case-sensitive, and every other value, including empty, yields an empty
        /// string.
        /// </summary>
        public static string GetMdnDienstkennung(string dienstkennung)
        {
            switch (dienstkennung)
            {
                case "Arztbrief;VHitG-Versand;V1.0":
                    return "Arztbrief;Eingangsbestaetigung;V1.0";
                case "Arztbrief;VHitG-Versand;V1.2":
                    return "Arztbrief;Eingangsbestaetigung;V1.2";
                case "Nachricht;;V1.0":
                    return "Nachricht;Eingangsbestaetigung;V1.0";
                case "eNachricht;Lieferung;V2.0":
                    return "eNachricht;Eingangsbestaetigung;V2.0";
                case "eNachricht;Lieferung;V2.1":
                    return "eNachricht;Eingangsbestaetigung;V2.1";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Keyed on the same five codes as GetMdnDienstkennung and GetMdnText. A code added to one
        /// switch but not the others produces a receipt with an empty subject, text or
        /// Dienstkennung header. Both Arztbrief versions share one subject, and all three Nachricht
        /// variants share the eNachricht subject.
        /// </summary>
        public static string GetMdnSubject(string dienstkennung)
        {
            switch (dienstkennung)
            {
                case "Arztbrief;VHitG-Versand;V1.0":
                case "Arztbrief;VHitG-Versand;V1.2":
                    return "Arztbrief-Eingangsbestaetigung";
                case "Nachricht;;V1.0":
                case "eNachricht;Lieferung;V2.0":
                case "eNachricht;Lieferung;V2.1":
                    return "eNachricht-Eingangsbestaetigung";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the human-readable body of the receipt, with absender inserted after the colon
        /// and CRLF line breaks. GetMdnMimeMessage passes the receiving account's address here.
        /// </summary>
        public static string GetMdnText(string dienstkennung, string absender)
        {
            switch (dienstkennung)
            {
                case "Arztbrief;VHitG-Versand;V1.0":
                case "Arztbrief;VHitG-Versand;V1.2":
                    return "Dies ist eine Eingangsbestaetigung fuer einen eArztbrief, den Sie an folgenden Empfaenger gesendet haben: " + absender +
                        "\r\nBeachten Sie: Diese Eingangsbestaetigung sagt nur aus, dass der eArztbrief vom" +
                        "\r\nSystem des Empfaengers abgeholt wurde. Es gibt keine Garantie, dass der" +
                        "\r\nEmpfaenger die Nachrichteninhalte gelesen hat.";
                case "Nachricht;;V1.0":
                case "eNachricht;Lieferung;V2.0":
                case "eNachricht;Lieferung;V2.1":
                    return "Dies ist eine Eingangsbestaetigung fuer eine eNachricht, den Sie an folgenden Empfaenger gesendet haben: " + absender +
                        "\r\nBeachten Sie: Diese Eingangsbestaetigung sagt nur aus, dass die eNachricht vom" +
                        "\r\nSystem des Empfaengers abgeholt wurde. Es gibt keine Garantie, dass der" +
                        "\r\nEmpfaenger die Nachrichteninhalte gelesen hat.";
                default:
                    return string.Empty;
            }
        }

        //X-KIM-Dienstkennung: KIM-Mail;Abwesend;V1.0
        //X-KIM-Dienstkennung: KIM-Mail;Default;V1.0
        //X-KIM-Dienstkennung: Arztbrief;VHitG-Versand;V1.0
        //X-KIM-Dienstkennung: Arztbrief;VHitG-Versand;V1.2
        //X-KIM-Dienstkennung: Arztbrief;Eingangsbestaetigung;V1.0
        //X-KIM-Dienstkennung: Arztbrief;Eingangsbestaetigung;V1.2
        //X-KIM-Dienstkennung: Arztbrief;Pruefprotokoll;V1.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Lieferung;V1.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Lieferung;V2.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Eingangsbestaetigung;V1.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Eingangsbestaetigung;V2.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Rueckmeldung;V1.0
        //X-KIM-Dienstkennung: 1ClickAbrechnung;Rueckmeldung;V2.0
        //X-KIM-Dienstkennung: DALE-UV;Einsendung;V1.0
        //X-KIM-Dienstkennung: DALE-UV;Quittung;V1.0
        //X-KIM-Dienstkennung: Nachricht;;V1.0
        //X-KIM-Dienstkennung: Nachricht;Eingangsbestaetigung;V1.0
        //X-KIM-Dienstkennung: eNachricht;Lieferung;V2.0
        //X-KIM-Dienstkennung: eNachricht;Lieferung;V2.1
        //X-KIM-Dienstkennung: eNachricht;Eingangsbestaetigung;V2.0
        //X-KIM-Dienstkennung: eNachricht;Eingangsbestaetigung;V2.1
        //X-KIM-Dienstkennung: eNachricht;Pruefprotokoll;V2.0
        //X-KIM-Dienstkennung: eNachricht;Pruefprotokoll;V2.1
        //X-KIM-Dienstkennung: eDMP;Einsendung;V1.0
        //X-KIM-Dienstkennung: eDMP;Quittung;V1.0
        //X-KIM-Dienstkennung: LDT-Befund;Lieferung;V1.0
        //X-KIM-Dienstkennung: LDT-Befund;Eingangsbestaetigung;V1.0
        //X-KIM-Dienstkennung: LDT-Befund;Status;V1.0
        //X-KIM-Dienstkennung: LDT-Befund;Trigger;V1.0
        //X-KIM-Dienstkennung: eTS;Vermittlungscode-Anforderung-Muster06;V2.0
        //X-KIM-Dienstkennung: eTS;Vermittlungscode-Lieferung-Muster06;V2.0
        //X-KIM-Dienstkennung: eTS;Vermittlungscode-Anforderung-PTV11;V2.0
        //X-KIM-Dienstkennung: eTS;Vermittlungscode-Lieferung-PTV11;V2.0
        //X-KIM-Dienstkennung: eTS;Fehlernachricht;V1.0
        //X-KIM-Dienstkennung: eTS;TSS-Abrechnungsinformation-Anforderung;V2.0
        //X-KIM-Dienstkennung: eTS;TSS-Abrechnungsinformation-Lieferung;V2.0
        //X-KIM-Dienstkennung: KVCFN;Fehlernachricht;V1.0
        //X-KIM-Dienstkennung: eAU;Lieferung;V1.0
        //X-KIM-Dienstkennung: eAU;Storno-Arzt;V1.0
        //X-KIM-Dienstkennung: eAU;Fehler-Kasse;V1.0
        //X-KIM-Dienstkennung: eAU;Lieferung;V1.1
        //X-KIM-Dienstkennung: eAU;Storno-Arzt;V1.1
        //X-KIM-Dienstkennung: eAU;Fehler-Kasse;V1.1

        public static string GetKimDienstkennung(MimeMessage mimeMessage)
        {
            // An absent or empty header becomes an empty string, so callers always get a non-null
            // value, and that value matches no case in the lookup switches.
            string dienstkennung = mimeMessage.Headers["X-KIM-Dienstkennung"];
            if (string.IsNullOrEmpty(dienstkennung))
            {
                return string.Empty;
            }
            return dienstkennung;
        }

        public static string GetMdnEmpfaenger(MimeMessage inbox)
        {
            string dispositionNotificationToHeader = inbox.Headers[HeaderId.DispositionNotificationTo];
            if(!string.IsNullOrEmpty(dispositionNotificationToHeader) &&  MimeKit.MailboxAddress.TryParse(dispositionNotificationToHeader, out MailboxAddress dispositionNotificationToEmail))
            {
                string empfänger = inbox.Headers[HeaderId.ReplyTo];
                if(!string.IsNullOrEmpty(empfänger))
                {
                    if(MimeKit.MailboxAddress.TryParse(empfänger, out MailboxAddress emailReplyTo))
                    {
                        if(dispositionNotificationToEmail.Address == emailReplyTo.Address)
                        {
                            return dispositionNotificationToEmail.Address;
                        }
                    }
                }
                else
                {
                    return dispositionNotificationToEmail.Address;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the complete receipt for an incoming message. The recipient comes from
        /// GetMdnEmpfaenger, and the Dienstkennung, subject and text come from the mappings above.
        /// IstMdnErforderlich should therefore be true before this is called, since otherwise the
        /// recipient or the Dienstkennung header would be empty. automatisch only chooses between
        /// the automatic and the manual disposition value.
        /// </summary>
        public static MimeMessage GetMdnMimeMessage(MimeMessage mimeMessage, IKomAccount absender, bool automatisch)
        {
            MimeMessage mdnMessage = new MimeMessage()
            {
                From = { MailboxAddress.Parse(absender.Mail) },
                To = { MailboxAddress.Parse(GetMdnEmpfaenger(mimeMessage)) },
                Headers =
                {
                    { HeaderId.UserAgent, UserAgent },
                    { "X-KIM-Sendersystem", SenderSystem } //Neuer Bestandteil mit KIM-V1.4
                }
            };

            string dienstkennung = GetKimDienstkennung(mimeMessage);

            mdnMessage.Headers.Add("X-KIM-Dienstkennung", GetMdnDienstkennung(dienstkennung));
            mdnMessage.Subject = GetMdnSubject(dienstkennung);
            mdnMessage.MessageId = MimeUtils.GenerateMessageId("el.local");
            // Links the receipt to the original through In-Reply-To, in addition to the
            // Original-Message-ID field inside the report.
            mdnMessage.InReplyTo = mimeMessage.MessageId;

            //mdn     =       "multipart/report"
            // report - type = "disposition-notification"

            var mrm = new MultipartReport("disposition-notification");

            //First part is human readable
            var human = new TextPart()
            {
                ContentTransferEncoding = ContentEncoding.EightBit,
                Text = GetMdnText(dienstkennung, absender.Mail)
            };

            //Second part is machine readable
            var mdn = new MessageDispositionNotification();
            // MimeKit's MessageId property holds the id without angle brackets, so they are added
            // back for this field. A message without a Message-ID yields "<>".
            mdn.Fields["Original-Message-ID"] = "<" + mimeMessage.MessageId + ">";
            //z.B. "automatic-action/MDN-sent-automatically;displayed"
            mdn.Fields["Disposition"] = automatisch ? "automatic-action/MDN-sent-automatically;displayed" : "manual-action/MDN-sent-manually;displayed";
            // The disposition part is sent as 7-bit, while the human-readable part above uses
            // 8-bit encoding.
            mdn.ContentTransferEncoding = ContentEncoding.SevenBit;

            // The order of these two Add calls sets the part order inside the multipart/report, so
            // the text part must be added before the disposition notification.
            mrm.Add(human);
            mrm.Add(mdn);

            // Set the multipart/report as the message body, so the it is the only
            // MIME part of the MimeMessage.
            mdnMessage.Body = mrm;
            return mdnMessage;
        }

        public static string GetMd5HashFromMail(string input)
        {
            byte[] bs = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(input.ToLowerInvariant()));
            return BitConverter.ToString(bs).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// Writes the current local tick count in base 36 and cuts the result to at most 12
        /// characters. The id depends only on the clock reading, so two calls within the same tick
        /// return the same id.
        /// </summary>
        public static string GenerateAccountId()
        {
            var time = (ulong)DateTime.Now.Ticks;
            StringBuilder builder = new StringBuilder();
            do
            {
                // Digits are appended least significant first, so the string is the base-36 number
                // reversed: 36 ticks give "01" and 37 ticks give "11". The do-while emits at least
                // one digit, even for zero.
                builder.Append(base36[(int)(time % 36)]);
                time /= 36;
            } while (time != 0);

            string id = builder.ToString();
            // Because the digits are reversed, truncation keeps the 12 least significant digits.
            if (id.Length > 12)
            {
                id = id.Substring(0, 12);
            }

            return id;
        }

        /// <summary>
        /// Maps a Dienstkennung to a MessageType by exact, case-sensitive match. Most versions of
        /// one service share a type, while eAU V1.1 gets types separate from V1.0. Any unlisted
        /// value, including empty, yields Unbekannt.
        /// </summary>
        public static MessageType GetMessageTypeFromDienstkennung(string kennung)
        {
            switch (kennung)
            {
                case "Arztbrief;VHitG-Versand;V1.0":
                case "Arztbrief;VHitG-Versand;V1.2":
                    return MessageType.eArztbrief;
                case "Arztbrief;Eingangsbestaetigung;V1.0":
                case "Arztbrief;Eingangsbestaetigung;V1.2":
                    return MessageType.eArztbriefQuittung;
                case "Arztbrief;Pruefprotokoll;V1.0":
                    return MessageType.eArztbriefPruefprotokoll;

                //1ClickAbrechnung;Fehlerdatei kennung gibt es nicht -> immer als Anhang

                case "1ClickAbrechnung;Lieferung;V1.0":
                case "1ClickAbrechnung;Lieferung;V2.0":
                    return MessageType.eAbrechnung;
                case "1ClickAbrechnung;Eingangsbestaetigung;V1.0":
                case "1ClickAbrechnung;Eingangsbestaetigung;V2.0":
                    return MessageType.eAbrechnungQuittung;
                case "1ClickAbrechnung;Rueckmeldung;V1.0":
                case "1ClickAbrechnung;Rueckmeldung;V2.0":
                    return MessageType.eAbrechnungRueckmeldung;

                case "DALE-UV;Einsendung;V1.0":
                    return MessageType.DaleUvAuftrag;
                case "DALE-UV;Quittung;V1.0":
                    return MessageType.DaleUvQuittung;

                case "Nachricht;;V1.0":
                case "eNachricht;Lieferung;V2.0":
                case "eNachricht;Lieferung;V2.1":
                    return MessageType.eNachricht;
                case "Nachricht;Eingangsbestaetigung;V1.0":
                case "eNachricht;Eingangsbestaetigung;V2.0":
                case "eNachricht;Eingangsbestaetigung;V2.1":
                    return MessageType.eNachrichtQuittung;
                case "eNachricht;Pruefprotokoll;V2.0":
                case "eNachricht;Pruefprotokoll;V2.1":
                    return MessageType.eNachrichtPruefprotokoll;

                case "eDMP;Einsendung;V1.0":
                    return MessageType.eDmpEinsendung;
                case "eDMP;Quittung;V1.0":
                    return MessageType.eDmpQuittung;

                case "LDT-Befund;Lieferung;V1.0":
                    return MessageType.LdtLaborbefund;
                case "LDT-Befund;Eingangsbestaetigung;V1.0":
                    return MessageType.LdtLaborbefundQuittung;
                case "LDT-Befund;Status;V1.0":
                    return MessageType.LdtLaborbefundStatus;
                case "LDT-Befund;Trigger;V1.0":
                    return MessageType.LdtLaborbefundAnforderung;

                case "eTS;Vermittlungscode-Anforderung-Muster06;V2.0":
                    return MessageType.VermittlungscodeAnforderung;
                case "eTS;Vermittlungscode-Lieferung-Muster06;V2.0":
                    return MessageType.VermittlungscodeLieferung;
                case "eTS;Vermittlungscode-Anforderung-PTV11;V2.0":
                    return MessageType.VermittlungscodePtv11Anforderung;
                case "eTS;Vermittlungscode-Lieferung-PTV11;V2.0":
                    return MessageType.VermittlungscodePtv11Lieferung;
                case "eTS;Fehlernachricht;V1.0":
                    return MessageType.eTsFehler;
                case "eTS;TSS-Abrechnungsinformation-Anforderung;V2.0":
                    return MessageType.TssZusatzhonorarAnforderung;
                case "eTS;TSS-Abrechnungsinformation-Lieferung;V2.0":
                    return MessageType.TssZusatzhonorarLieferung;

                case "KVCFN;Fehlernachricht;V1.0":
                    return MessageType.KvCfnFehler;

                case "eAU;Lieferung;V1.0":
                    return MessageType.eAu;
                case "eAU;Storno-Arzt;V1.0":
                    return MessageType.eAuStorno;
                case "eAU;Fehler-Kasse;V1.0":
                    return MessageType.eAuFehler;

                case "eAU;Lieferung;V1.1":
                    return MessageType.eAuV11;
                case "eAU;Storno-Arzt;V1.1":
                    return MessageType.eAuStornoV11;
                case "eAU;Fehler-Kasse;V1.1":
                    return MessageType.eAuFehlerV11;

                // KIM-Mail codes get a type here, but GetMdnDienstkennung maps none of them, so
                // such mails never require a receipt.
                case "KIM-Mail;Default;V1.0":
                    return MessageType.KimMailDefault;
                case "KIM-Mail;Abwesend;V1.0":
                    return MessageType.KimMailAbwesenheitsnotiz;
                default:
                    return MessageType.Unbekannt;
            }
        }

        /// <summary>
        /// Short code for each MessageType, the inverse of GetMessageTypeFromDbKuerzel over the
        /// same 25 pairs, so any code produced here converts back to the same type. Types without a
        /// case, such as the DALE-UV and eTS types and Unbekannt, yield an empty string, which
        /// converts back to Unbekannt.
        /// </summary>
        public static string GetMessageTypeDbKuerzel(MessageType typ)
        {
            switch (typ)
            {
                case MessageType.eArztbrief:
                    return "eAB";
                case MessageType.eArztbriefQuittung:
                    return "eABQ";
                case MessageType.eArztbriefPruefprotokoll:
                    return "eABP";
                case MessageType.eAbrechnung:
                    return "1Click";
                case MessageType.eAbrechnungQuittung:
                    return "1ClickQ";
                case MessageType.eAbrechnungRueckmeldung:
                    return "1ClickR";
                case MessageType.eNachricht:
                    return "eNach";
                case MessageType.eNachrichtQuittung:
                    return "eNachQ";
                case MessageType.eNachrichtPruefprotokoll:
                    return "eNachP";
                case MessageType.LdtLaborbefund:
                    return "LdtB";
                case MessageType.LdtLaborbefundQuittung:
                    return "LdtBQ";
                case MessageType.LdtLaborbefundStatus:
                    return "LdtBS";
                case MessageType.LdtLaborbefundAnforderung:
                    return "LdtBT";
                case MessageType.eDmpEinsendung:
                    return "eDMP";
                case MessageType.eDmpQuittung:
                    return "eDMPQ";
                case MessageType.KvCfnFehler:
                    return "Fehler";
                // Ndr has a short code but no Dienstkennung in GetMessageTypeFromDienstkennung, so
                // this type is never derived from the X-KIM-Dienstkennung header.
                case MessageType.Ndr:
                    return "DSN";
                case MessageType.eAu:
                    return "Eau";
                case MessageType.eAuStorno:
                    return "EauStorno";
                case MessageType.eAuFehler:
                    return "EauFehler";
                // The eAU V1.1 codes differ from the V1.0 codes, so both versions keep distinct
                // types after a round trip.
                case MessageType.eAuV11:
                    return "EauLV11";
                case MessageType.eAuStornoV11:
                    return "EauSV11";
                case MessageType.eAuFehlerV11:
                    return "EauFV11";
                case MessageType.KimMailDefault:
                    return "KimDefault";
                case MessageType.KimMailAbwesenheitsnotiz:
                    return "KimAbwesen";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Exact, case-sensitive reverse lookup; unknown, empty or null codes return Unbekannt.
        /// </summary>
        public static MessageType GetMessageTypeFromDbKuerzel(string kuerzel)
        {
            switch (kuerzel)
            {
                case "eAB":
                    return MessageType.eArztbrief;
                case "eABQ":
                    return MessageType.eArztbriefQuittung;
                case "eABP":
                    return MessageType.eArztbriefPruefprotokoll;
                case "1Click":
                    return MessageType.eAbrechnung;
                case "1ClickQ":
                    return MessageType.eAbrechnungQuittung;
                case "1ClickR":
                    return MessageType.eAbrechnungRueckmeldung;
                case "eNach":
                    return MessageType.eNachricht;
                case "eNachQ":
                    return MessageType.eNachrichtQuittung;
                case "eNachP":
                    return MessageType.eNachrichtPruefprotokoll;
                case "LdtB":
                    return MessageType.LdtLaborbefund;
                case "LdtBQ":
                    return MessageType.LdtLaborbefundQuittung;
                case "LdtBS":
                    return MessageType.LdtLaborbefundStatus;
                case "LdtBT":
                    return MessageType.LdtLaborbefundAnforderung;
                case "eDMP":
                    return MessageType.eDmpEinsendung;
                case "eDMPQ":
                    return MessageType.eDmpQuittung;
                case "Fehler":
                    return MessageType.KvCfnFehler;
                case "DSN":
                    return MessageType.Ndr;

                case "Eau":
                    return MessageType.eAu;
                case "EauStorno":
                    return MessageType.eAuStorno;
                case "EauFehler":
                    return MessageType.eAuFehler;
                case "EauLV11":
                    return MessageType.eAuV11;
                case "EauSV11":
                    return MessageType.eAuStornoV11;
                case "EauFV11":
                    return MessageType.eAuFehlerV11;
                case "KimDefault":
                    return MessageType.KimMailDefault;
                case "KimAbwesen":
                    return MessageType.KimMailAbwesenheitsnotiz;

                default:
                    return MessageType.Unbekannt;
            }
        }

        /// <summary>
        /// Extension on string that classifies an attachment by exact match on its
        /// Content-Description; the two DALE-UV receipt spellings share one type.
        /// </summary>
        public static AnhangTyp GetAnhangTypFromContentDesc(this string contentDescription) //Laut Standard
        {
            switch (contentDescription)
            {
                case "eAB-PDF-signed":
                    return AnhangTyp.eArztbriefPdfSigned;
                case "eAB-PDF-unsigned":
                    return AnhangTyp.eArztbriefPdfUnsigned;
                case "eAB-XML":
                    return AnhangTyp.eArztbriefXml;

                case "DALE-UV-Auftragsdatei":
                    return AnhangTyp.DaleUvAuftragsdatei;
                case "DALE-UV-Nutzdaten":
                    return AnhangTyp.DaleUvNutzdaten;
                case "DALE-UV-Quittung":
                case "DALE-UV-Quittungsdatei":
                    return AnhangTyp.DaleUvQuittung;

                case "LDT-Labor-Befund":
                    return AnhangTyp.LdtBefund;
                case "PDF-Labor-Befund":
                    return AnhangTyp.LdtPdfBefund;

                case "eDMP-Quittungsdatei":
                    return AnhangTyp.eDmpQuittung;
                case "eDMP-Begleitdatei":
                    return AnhangTyp.eDmpBegleitdatei;
                case "eDMP-Archiv":
                    return AnhangTyp.eDmpArchiv;
                default:
                    // Attachments whose description starts with "eAB-Anhang", e.g. "eAB-Anhang-2",
                    // become eArztbriefAnhang. A null description reaches this default branch, and
                    // the null check keeps StartsWith from being called on it, so the result is
                    // Unbekannt.
                    if (!string.IsNullOrEmpty(contentDescription) && contentDescription.StartsWith("eAB-Anhang"))
                    {
                        return AnhangTyp.eArztbriefAnhang;
                    }
                    return AnhangTyp.Unbekannt;
            }
        }
    }
}
