/*
 * Builds KIM mail messages with the Connect helpers, writes each one out and parses it again, then
 * checks how the receiving side reads the parsed copy. It checks attachment types taken from
 * Content-Description, message types, whether a disposition notification is requested,
 * delivery-report results and the CDA payload of an eArztbrief. The shared account Praxis acts as
 * sender and as receiving account. Neu does the write-and-parse step, so assertions see only what
 * survives serialization. Two tests reach private builders by reflection to check the
 * address-search LDAP filter, and one checks the CDA content directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MimeKit;
using Prilaria.Connect;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Helper;
using Prilaria.Connect.Messaging;
using Xunit;

namespace Backend.Tests
{
    public class ConnectTests
    {
        /// <summary>
        /// Static and shared by every test, so it is built once; no test here changes it.
        /// </summary>
        static readonly KomAccount Praxis = new KomAccount { Id = "p1", Mail = "praxis@kim.example" };

        /// <summary>
        /// Returns a new patient on each call, so one test cannot change another's data.
        /// CdaDokument expects exactly these field values back from the CDA XML.
        /// </summary>
        static Patient Erika() => new Patient { PatNr = "4711", Vorname = "Erika", Nachname = "Mustermann", GebDatum = new DateTime(1964, 8, 12), Geschlecht = PatientGeschlecht.W, VersNr = "A123456789" };

        /// <summary>
        /// Serializes the message with MimeKit and parses it again. Tests therefore check the
        /// headers and encodings a receiver would actually parse, not the objects they built in
        /// memory.
        /// </summary>
        static MimeMessage Neu(MimeMessage m)
        {
            var s = new MemoryStream();
            m.WriteTo(s);
            // Rewinds after writing; otherwise Load would start at the end of the stream and find
            // nothing.
            s.Position = 0;
            return MimeMessage.Load(s);
        }

        // SendArztbrief: Nachricht wie ConnectClient sie baut (PDF und CDA-XML als Anhang, Dienstkennung), beim Empfänger erkannt
        [Fact]
        public void ArztbriefMimeMitAnhaengenUndDienstkennung()
        {
            // GetTempFileName creates an empty file, and the next line overwrites it so the
            // attachment has content.
            var pdf = Path.GetTempFileName();
            File.WriteAllBytes(pdf, new byte[] { 0x25, 0x50, 0x44, 0x46, 1, 2 });
            var cda = CdaHelper.GetCda(new ConnectKontext(), Erika(), new Arzt { Lanr = "123456601", Nachname = "Arzt" }, new MandantInfo { Bsnr = "381234500" }, null);
            // This drains the CDA stream to its end. The later check that reads the patient's
            // surname back from the attachment passes only if GetAnhangFromStream does not depend
            // on the stream's current position.
            cda.CopyTo(Stream.Null);

            // Passing true asks for a disposition notification, which IstMdnErforderlich confirms
            // on the parsed copy. The DALE-UV test passes false and gets no
            // Disposition-Notification-To header.
            var m = Praxis.GetCommonMimeMessage(true);
            m.To.Add(MailboxAddress.Parse("empfang@kim.example"));
            // Carries the service identifier as a semicolon-separated triple;
            // KomUtils.GetMessageTypeFromDienstkennung maps strings of this form to message types.
            m.Headers.Add("X-KIM-Dienstkennung", "Arztbrief;VHitG-Versand;V1.2");
            // Order matters: the assertions expect the PDF first and the CDA XML as the last
            // attachment.
            m.Body = new Multipart("mixed") { Anhang.GetAnhangFromFileUnsigned(pdf).Attachment, Anhang.GetAnhangFromStream(cda, "eArztbrief.xml").Attachment };
            var gelesen = Neu(m);

            // Each attachment's type is recovered only from its Content-Description header, so the
            // helpers must write that header for the type to survive the round trip.
            var typen = gelesen.Attachments.Select(a => a.Headers[HeaderId.ContentDescription].GetAnhangTypFromContentDesc()).ToList();
            Assert.Equal("eArztbriefPdfUnsigned eArztbriefXml", string.Join(" ", typen));
            var xml = new MemoryStream();
            ((MimePart)gelesen.Attachments.Last()).Content.DecodeTo(xml);
            // TrimStart drops a leading byte order mark, so the parsed string begins with the XML
            // itself.
            Assert.Equal("Mustermann", CdaHelper.GetPatient(XDocument.Parse(System.Text.Encoding.UTF8.GetString(xml.ToArray()).TrimStart('\uFEFF'))).Nachname);
            Assert.True(KomUtils.IstMdnErforderlich(gelesen));
            Assert.Equal(MessageType.Arztbrief, gelesen.GetMessageFromMimeMessage(Praxis, "inbox").Typ);
        }

        // SendArztbrief ohne Signatur: der PDF-Anhang ist auch im Typ unsigniert, wie in seiner Content-Description
        [Fact]
        public void UnsignierterArztbriefTypUnsigniert()
        {
            var pdf = Path.GetTempFileName();

            // The file is empty; only the type assigned by GetAnhangFromFileUnsigned is checked,
            // and it must be the unsigned PDF type.
            Assert.Equal(AnhangTyp.eArztbriefPdfUnsigned, Anhang.GetAnhangFromFileUnsigned(pdf).Typ);
        }

        // ShowMessage: der Name eines empfangenen Anhangs behält seine Umlaute
        [Fact]
        public void AnhangNameMitUmlauten()
        {
            var m = Praxis.GetCommonMimeMessage(false);
            // The file name contains a non-ASCII character, which MimeKit must encode when it
            // writes the header.
            var teil = new MimePart("application", "pdf") { Content = new MimeContent(new MemoryStream(new byte[] { 1 })), FileName = "Befund Müller.pdf" };
            m.Body = new Multipart("mixed") { teil };

            // Only the parsed part is wrapped, so Name has to decode the name from the reparsed
            // headers.
            var anhang = new Anhang { Attachment = (MimePart)Neu(m).Attachments.Single() };

            Assert.Equal("Befund Müller.pdf", anhang.Name);
        }

        // ShowZentrale: die Eingangsbestätigung (MDN) wird als Quittung erkannt und nennt die Original-Message-ID; sie selbst verlangt keine
        [Fact]
        public void EingangsbestaetigungErkannt()
        {
            var brief = Praxis.GetCommonMimeMessage(true);
            brief.Headers.Add("X-KIM-Dienstkennung", "Arztbrief;VHitG-Versand;V1.2");
            brief.Body = new TextPart { Text = "x" };

            // The receipt is built for the letter from the recipient's account and then parsed
            // again, like any incoming message.
            var mdn = Neu(KomUtils.GetMdnMimeMessage(brief, new KomAccount { Mail = "empfang@kim.example" }, true));

            Assert.Equal(MessageType.Quittung, mdn.GetMessageFromMimeMessage(Praxis, "inbox").Typ);
            // The receipt's identifier keeps the first and last fields of the letter's identifier,
            // Arztbrief and V1.2, and puts Eingangsbestaetigung in the middle.
            Assert.Equal("Arztbrief;Eingangsbestaetigung;V1.2", KomUtils.GetKimDienstkennung(mdn));
            // MimeKit stores MessageId without angle brackets, while the Original-Message-ID field
            // carries them, hence the concatenation.
            Assert.Equal("<" + brief.MessageId + ">", mdn.BodyParts.OfType<MessageDispositionNotification>().Single().Fields["Original-Message-ID"]);
            Assert.False(KomUtils.IstMdnErforderlich(mdn));
        }

        // Zustellbericht (DSN): Typ Ndr (017 liest ihn als MailInDeliveryStatusNotification) und die Action des Empfängers
        [Fact]
        public void ZustellberichtAusgewertet()
        {
            // A hand-written multipart/report with one recipient block. A blank line separates the
            // per-message fields from the per-recipient fields, as the delivery-status format
            // requires.
            var dsn = MimeMessage.Load(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(
                "From: postmaster@kim.example\r\nMessage-Id: <d1@kim.example>\r\nContent-Type: multipart/report; report-type=delivery-status; boundary=b\r\n\r\n" +
                "--b\r\nContent-Type: text/plain\r\n\r\nfehlgeschlagen\r\n--b\r\nContent-Type: message/delivery-status\r\n\r\nReporting-MTA: dns; kim.example\r\n\r\n" +
                "Final-Recipient: rfc822; kasse@kim.example\r\nAction: failed\r\nStatus: 5.1.1\r\n\r\n--b--\r\n")));

            Assert.Equal(MessageType.MailInDeliveryStatusNotification, dsn.GetMessageFromMimeMessage(Praxis, "inbox").Typ);
            Assert.Equal("DSN", KomUtils.GetMessageTypeDbKuerzel(MessageType.Ndr));
            // Returns the recipient block's Action value, here failed. The next line shows that a
            // message without a delivery-status part gives null.
            Assert.Equal("failed", MailHelper.ProcessDeliveryStatusNotification(dsn));
            Assert.Null(MailHelper.ProcessDeliveryStatusNotification(new MimeMessage { Body = new TextPart { Text = "x" } }));
        }

        // SendDaleUvAbrechnung / ReceiveDaleUvQuittung: Auftrag und Nutzdaten als Anhänge, die Quittungsdatei am Content-Description erkannt
        [Fact]
        public void DaleUvNachrichtUndQuittung()
        {
            var auftrag = Path.GetTempFileName();
            File.WriteAllText(auftrag, "AUFTRAG");
            // A path to a missing file yields null, not an attachment.
            Assert.Null(Anhang.GetAnhangFromDaleUvNutzdaten(auftrag + ".fehlt"));

            var m = Praxis.GetCommonMimeMessage(false);
            // Both helpers read the same file; the two attachments are told apart only by their
            // Content-Description, as the next assertions check.
            m.Body = new Multipart("mixed") { Anhang.GetAnhangFromDaleUvAuftrag(auftrag).Attachment, Anhang.GetAnhangFromDaleUvNutzdaten(auftrag).Attachment };
            var gelesen = Neu(m);

            // Built with false, so the parsed message has no Disposition-Notification-To header.
            Assert.Null(gelesen.Headers[HeaderId.DispositionNotificationTo]);
            Assert.Equal("DaleUvAuftragsdatei DaleUvNutzdaten", string.Join(" ", gelesen.Attachments.Select(a => a.Headers[HeaderId.ContentDescription].GetAnhangTypFromContentDesc())));
            Assert.Equal(AnhangTyp.DaleUvQuittung, "DALE-UV-Quittungsdatei".GetAnhangTypFromContentDesc());
            // The DALE-UV quittance is recognised both from an attachment description and from a
            // service identifier string, without needing a message.
            Assert.Equal(MessageType.DaleUvQuittung, KomUtils.GetMessageTypeFromDienstkennung("DALE-UV;Quittung;V1.0"));
        }

        // ShowAdressVerzeichnis/Adresssuche: Parameter aus AdressSuche, Filter aus LdapClient; eine Eingabe wird Teilwort, ein eingegebener * bleibt Zeichen
        [Fact]
        public void AdressSucheFilter()
        {
            // CreateParameter and BuildFilter are private instance methods, reached by reflection.
            // If either name or signature changes, GetMethod returns null and the test fails on
            // Invoke.
            var parameter = typeof(AdressSuche).GetMethod("CreateParameter", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new AdressSuche(null, new ConnectKontext()), new object[] { new SuchParameter { Nachname = "Schmi", Ort = "Ber*", NurMail = true } });
            // The client is only constructed and never connected, so building the filter must not
            // need a server.
            var filter = typeof(LdapClient).GetMethod("BuildFilter", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new LdapClient("localhost", 0), new[] { parameter });

            // Traced: Schmi becomes the substring match sn=*Schmi*. In Ber* the typed star is
            // escaped as \2a inside the added wildcards, so it matches a literal star. NurMail
            // adds mail=*, requiring any mail value. All terms are joined with &.
            Assert.Equal(@"(&(sn=*Schmi*)(localityName=*Ber\2a*)(mail=*))", filter);
        }

        // CDA des eArztbriefs: Patient, Arzt (LANR) und Praxis (BSNR); ein anderes XML ist kein CDA
        [Fact]
        public void CdaDokument()
        {
            var cda = CdaHelper.GetCda(new ConnectKontext(), Erika(), new Arzt { Lanr = "123456601" }, new MandantInfo { Bsnr = "381234500" }, "Arztbrief");

            Assert.True(CdaHelper.IstCda(cda));
            // IstCda has read the stream, so it is rewound before XDocument.Load.
            cda.Position = 0;
            var doc = XDocument.Load(cda);
            var p = CdaHelper.GetPatient(doc);
            Assert.Equal(("Erika", new DateTime(1964, 8, 12), PatientGeschlecht.W, "A123456789"), (p.Vorname, p.GebDatum, p.Geschlecht, p.VersNr));
            // Expects the LANR as the extension attribute of some element whose root attribute is
            // this fixed value. All descendants are searched, so the element's position does not
            // matter.
            Assert.Contains(doc.Descendants(), e => (string)e.Attribute("root") == "1.2.276.0.76.4.16" && (string)e.Attribute("extension") == "123456601");
            // This input is well-formed XML with a different root, so IstCda checks more than XML
            // syntax.
            Assert.False(CdaHelper.IstCda(new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<eau/>"))));
        }
    }
}
