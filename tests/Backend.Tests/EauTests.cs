/*
 * Covers the eAU send and receive paths. A host-style eau_send row is turned into a FHIR bundle by
 * EauHelper. That bundle is then checked field by field, validated against an empty local profile
 * tree, rendered through the view's XSLT stylesheets, wrapped into KIM mails and posted to a small
 * local SOAP responder that acts as the HPM. On the receive side, insurer error OperationOutcomes
 * are parsed into an error code, a text and the origin ids, and turned into a user message. The
 * validator test assigns EauClient.Kontext.ElPfad before validating; no other state is set up
 * between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using Task = System.Threading.Tasks.Task;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using MimeKit;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Helper;
using Prilaria.Eau;
using Prilaria.Eau.Dto;
using Prilaria.Eau.StyleSheets;
using Xunit;

namespace Backend.Tests
{
    public class EauTests
    {
        // eau_send-Zeile, wie der Host sie schreibt (key=value-Blöcke)
        static EauSendDto Zeile(bool storno = false) => new EauSendDto
        {
            Id = Guid.NewGuid(), PatNr = "17", Datum = new DateTime(2024, 3, 1), Storniert = storno, Back = "EauID=9b2f3c4d-0000-4000-8000-000000000001",
            Kopf = "Kopf_Name=Muster\nKopf_Geboren=01.05.1970\nKopf_VersNr=A123456789\nKopf_Kasse=AOK Test\nKopf_IK=109999999\nKopf_KTIK=109999999\nKopf_Status=1 2 3 5",
            More = "Pat_Vorn=Erika\nPat_Str=Weg\nPat_HNr=1\nPat_PLZ=12345\nPat_Ort=Stadt\nPat_HzV=HBW",
            Arzt = "LANR_A=123456601\nLANR_A_Name=Arzt\nLANR_A_Vorname=Hans\nBSNR=123456700\nBSNR_Praxis=Praxis Arzt",
            Inhalt = "First=01.03.2024\nSeit=01.03.2024\nBis=08.03.2024\nEF=E\nICD1=J06.9 G\nICD2=M54.5 V R\nUnf=J\nDiagText=Infekt",
        };

        /// <summary>
        /// Compiles the given stylesheet, loads the bundle XML into an XPathDocument and writes the
        /// transform output into a StringBuilder, which it returns as the HTML string.
        /// </summary>
        static string Html(string xml, XmlReader xslt)
        {
            // wie StylesheetView.Window_Loaded
            var sb = new StringBuilder();
            var t = new XslCompiledTransform();
            t.Load(xslt);
            // Disposing the writer flushes its buffered output into sb, so ToString is only called
            // after the using block; reading earlier could return truncated HTML.
            using (var w = XmlWriter.Create(sb)) t.Transform(new XPathDocument(new StringReader(xml)), w);
            return sb.ToString();
        }

        // SendEaus: Bundle aus der eau_send-Zeile, Empfänger-IK und HzV-Kennzeichen
        [Fact]
        public void SendEau_BundleAusZeile()
        {
            var helper = new EauHelper(new Kontext());
            var dto = Zeile();
            // GetEauXml returns the bundle XML together with the id it generated, and that id must
            // reappear as the bundle identifier with the urn:uuid: prefix.
            var (xml, id) = helper.GetEauXml(dto);
            var bundle = new FhirXmlParser().Parse<Bundle>(xml);
            Assert.Equal("urn:uuid:" + id, bundle.Identifier.Value);
            var comp = (Composition)bundle.Entry[0].Resource;
            Assert.Equal("ERST", comp.Type.Coding[0].Code);
            Assert.Equal("5", ((Coding)comp.Extension[0].Value).Code);
            // The conditions are read in bundle order: the first carries the AU period
            // 01.03.–08.03.2024 and the dueTo extension, the third ICD2 and the fourth the free
            // DiagText, so changing the order in which the helper adds them breaks these indices.
            var conditions = bundle.Entry.Select(e => e.Resource).OfType<Condition>().ToList();
            var au = (Period)conditions[0].Onset;
            Assert.Equal(("2024-03-01", "2024-03-08"), (au.Start, au.End));
            Assert.Equal("1", ((CodeableConcept)conditions[0].Extension.Single(e => e.Url.EndsWith("dueTo")).Value).Coding[0].Code);
            // The row value "M54.5 V R" is split into code M54.5 with version 2024 and one coding
            // extension per suffix, V and then R, in that order.
            var icd2 = conditions[2].Code.Coding[0];
            Assert.Equal(("M54.5", "2024"), (icd2.Code, icd2.Version));
            Assert.Equal(new[] { "V", "R" }, icd2.Extension.Select(e => ((Coding)e.Value).Code));
            Assert.Equal("Infekt", conditions[3].Code.Text);
            // Recipient IK 109999999 comes from the Kopf block, HzV is true for a row with Pat_HzV
            // set, and the patient name joins Pat_Vorn and Kopf_Name as "Erika Muster".
            Assert.Equal(("109999999", true, "Erika Muster"), (helper.GetDomainId(dto), helper.GetHzV(dto), helper.GetPatient(dto)));

            // A row with Storniert = true yields a bundle whose single List identifies the
            // cancelled eAU by the EauID taken from the Back field, prefixed with urn:uuid:.
            var storno = new FhirXmlParser().Parse<Bundle>(helper.GetEauXml(Zeile(true)).Item1);
            Assert.Equal("urn:uuid:9b2f3c4d-0000-4000-8000-000000000001", storno.Entry.Select(e => e.Resource).OfType<List>().Single().Entry[0].Item.Identifier.Value);
        }

        // SendEaus: lokale Prüfung mit dem Legacy-Validator gegen die Profile unter ElPfad\Fhir\Profile (hier leer)
        [Fact]
        public void SendEau_ValidatorPrueftGegenProfile()
        {
            // A fresh folder per run, holding empty profile folders named after each package, so
            // the validator finds nothing to validate against.
            var elPfad = Path.Combine(Path.GetTempPath(), "eau" + Guid.NewGuid().ToString("N"));
            foreach (var p in new[] { "codesystem", "kbv.ita.for-1.1.0", "kbv.ita.eau-1.1.1", "kbv.basis-1.3.0", "de.basisprofil.r4-1.3.2", "hl7.fhir.r4.core-4.0.1" })
                Directory.CreateDirectory(Path.Combine(elPfad, "Fhir", "Profile", p));
            EauClient.Kontext.ElPfad = elPfad;
            // ValidateEau reports failure through its return value and puts its messages in the
            // out text, which must name the bundle profile with version 1.1.0.
            Assert.False(FhirValidator.ValidateEau(new EauHelper(new Kontext()).GetEauXml(Zeile()).Item1, out var ergebnis));
            Assert.Contains("KBV_PR_EAU_Bundle|1.1.0", ergebnis);
        }

        // ShowEau/ShowEauStorno: HTML aus dem Bundle über die Stylesheets der Ansicht
        [Fact]
        public void ShowEau_HtmlAusStylesheet()
        {
            var helper = new EauHelper(new Kontext());
            // Each expected fragment is a row value as the KrankenkasseV110 stylesheet renders it,
            // e.g. the insurer as "AOK Test (IK 109999999)" and each ICD code with its suffixes.
            var html = Html(helper.GetEauXml(Zeile()).Item1, KrankenkasseV110.Xslt());
            foreach (var teil in new[] { "AOK Test (IK 109999999)", "Erika Muster", "01.05.1970", "A123456789", "08.03.2024", "J06.9 G", "M54.5 V R", "Infekt", "LANR 123456601", "BSNR 123456700" })
                Assert.Contains(teil, html);
            var storno = Html(helper.GetEauXml(Zeile(true)).Item1, StornoV110.Xslt());
            Assert.Contains("urn:uuid:9b2f3c4d-0000-4000-8000-000000000001", storno);
            // The cancellation view shows today's date as dd.MM.yyyy, so this check reads the
            // clock at assertion time.
            Assert.Contains(DateTime.Today.ToString("dd.MM.yyyy"), storno);
        }

        // Receive: Fehlernachricht der Kasse (1.0.2) wird zu Code, Ursprungs-IDs und Meldungstext
        [Fact]
        public void Receive_KassenfehlerZuMeldung()
        {
            // The origin ids travel as two sub-extensions, Bundle-Identifier and Message-ID,
            // nested inside one extension on the issue.
            var id = new Extension("https://fhir.kbv.de/StructureDefinition/KBV_EX_EAU_health_insurance_Practitioner_Identifier", null);
            id.AddExtension("Bundle-Identifier", new Identifier("urn:ietf:rfc:3986", "urn:uuid:abc"));
            id.AddExtension("Message-ID", new Identifier("https://fhir.kbv.de/NamingSystem/KBV_NS_EAU_Message_ID_KIM", "<m1@el.local>"));
            // With both codings present, the parser must pick 103 "Zeichensatz" from the
            // KBV_CS_EAU_AU_Error_Kasse system over 101 from the SFHIR system.
            var issue = new OperationOutcome.IssueComponent { Details = new CodeableConcept { Coding = { new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_EAU_AU_ERROR_KASSE", "101", "falsch"), new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_EAU_AU_Error_Kasse", "103", "Zeichensatz") } } };
            issue.Extension.Add(id);
            var oo = new OperationOutcome { Meta = new Meta { Profile = new[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.0.2" } }, Issue = { issue } };

            var (code, text, bundleId, messageId) = FhirHelper.ParseFehlernachricht(new FhirXmlSerializer().SerializeToString(oo));
            // The bundle id comes back as "abc" without its urn:uuid: prefix, while the message id
            // keeps its angle brackets.
            Assert.Equal(("103", "Zeichensatz", "abc", "<m1@el.local>"), (code, text, bundleId, messageId));
            var meldung = Fehlermeldungen.GetMeldung(code, "01.03.2024", "Erika Muster", "AOK");
            Assert.Contains("am 01.03.2024", meldung);
            Assert.Contains("Erika Muster", meldung);
            // The message carries the date and the patient, and no '<' may remain in it.
            Assert.DoesNotContain("<", meldung);

            // The same message under profile version 1.0.1 yields a null code, so the profile
            // version decides whether the outcome is read at all.
            oo.Meta.Profile = new[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.0.1" };
            Assert.Null(FhirHelper.ParseFehlernachricht(new FhirXmlSerializer().SerializeToString(oo)).Item1);
        }

        // Receive: Fehlernachricht der Kasse (1.1.0), deren Issue keine Ursprungs-IDs trägt, gibt Code und Text
        [Fact]
        public void Receive_KassenfehlerOhneIdentifier()
        {
            var issue = new OperationOutcome.IssueComponent { Details = new CodeableConcept { Coding = { new Coding("https://fhir.kbv.de/CodeSystem/KBV_CS_SFHIR_EAU_AU_ERROR_KASSE", "101", "falsch") } } };
            var oo = new OperationOutcome { Meta = new Meta { Profile = new[] { "https://fhir.kbv.de/StructureDefinition/KBV_PR_EAU_health_insurance_Practitioner|1.1.0" } }, Issue = { issue } };

            // Under 1.1.0 the single SFHIR coding is used, and without the identifier extension
            // both origin ids are null.
            Assert.Equal(("101", "falsch", (string)null, (string)null), FhirHelper.ParseFehlernachricht(new FhirXmlSerializer().SerializeToString(oo)));
        }

        // SendEaus: KIM-Mail der eAU und des Stornos, wie EauViewModel sie baut, gelesen wie ReceiveViewModel (Typ, Anhang am Content-Description)
        [Fact]
        public void SendEau_KimMailGelesen()
        {
            var vm = new EauViewModel(new Kontext());
            // Each tuple names a non-public factory method, the Content-Description its attachment
            // must carry and the message type the reader must detect.
            foreach (var (methode, art, typ) in new[] { ("CreateEauMail", "eAU", MessageType.eAuV11), ("CreateEauStornoMail", "eAUStorno", MessageType.eAuStornoV11) })
            {
                // The payload is compared byte for byte after the mail has been written and
                // reloaded.
                var p7s = new byte[] { 0x30, 0x82, 0x01, 0x0a };
                // The factory methods are private instance methods, so they are reached by
                // reflection and get an id, two KIM addresses and the signature stream.
                var mail = (MimeMessage)typeof(EauViewModel).GetMethod(methode, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(vm, new object[] { "abc", "praxis@kim.example", "kasse@kim.example", new MemoryStream(p7s) });
                var s = new MemoryStream();
                mail.WriteTo(s);
                // Rewinding is needed before Load, and the write-and-reload means the assertions
                // see what a receiver parses, not the in-memory message.
                s.Position = 0;
                var gelesen = MimeMessage.Load(s);

                Assert.Equal(typ, gelesen.GetMessageFromMimeMessage(new KomAccount { Id = "e1" }, "sent").Typ);
                // Single fails if no attachment, or more than one, has this Content-Description.
                var anhang = (MimePart)gelesen.Attachments.Single(a => a.Headers[HeaderId.ContentDescription] == art);
                Assert.Equal(("application/octet-stream", ".p7s"), (anhang.ContentType.MimeType, Path.GetExtension(anhang.FileName)));
                var inhalt = new MemoryStream();
                // DecodeTo removes the transfer encoding, so the bytes compared are the original
                // payload.
                anhang.Content.DecodeTo(inhalt);
                Assert.Equal(p7s, inhalt.ToArray());
            }
        }

        // SendEaus, HzV: Prüfung über das HPM (SOAP) gegen einen kleinen Antworter auf 127.0.0.1
        [Fact]
        public void SendEau_HpmPruefung()
        {
            var port = FreierPort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/Service/");
            listener.Start();
            // The responder answers the calls in this order: first a Fehler status with two
            // messages, then an OK status.
            var antworten = new[] { "<Status>Fehler</Status><Meldungen><Meldung><Nachricht>LANR falsch</Nachricht></Meldung><Meldung><Nachricht>ICD fehlt</Nachricht></Meldung></Meldungen>", "<Status>OK</Status>" };
            string anfrage = null;
            // The server handles exactly two requests and then ends; anfrage keeps the body of the
            // last request received.
            var server = Task.Run(() =>
            {
                foreach (var a in antworten)
                {
                    var c = listener.GetContext();
                    anfrage = new StreamReader(c.Request.InputStream).ReadToEnd();
                    // Each canned result is wrapped as ValidiereAuResult inside a SOAP 1.1
                    // envelope in the urn:hpm namespace.
                    var b = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><ValidiereAuResponse xmlns=\"urn:hpm\"><ValidiereAuResult>" + a + "</ValidiereAuResult></ValidiereAuResponse></soap:Body></soap:Envelope>");
                    c.Response.ContentType = "text/xml; charset=utf-8";
                    c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            });
            var xml = new EauHelper(new Kontext()).GetEauXml(Zeile()).Item1;
            var arzt = new Prilaria.HzV.Database.Arzt { Lanr = "123456601", HaevgId = "777" };
            var url = $"http://127.0.0.1:{port}/Service/";
            try
            {
                // With a Fehler status, the message texts are joined with Environment.NewLine in
                // document order.
                Assert.Equal("LANR falsch" + Environment.NewLine + "ICD fehlt", FhirValidator.ValidateHpm(xml, url, arzt));
                Assert.Contains("<HaevgMitgliedsNummer>777</HaevgMitgliedsNummer>", anfrage);
                Assert.Contains("<Bundle xmlns=\"http://hl7.org/fhir\">", anfrage);
                // An OK status yields an empty string, which sets it apart from the null returned
                // when the service cannot be reached.
                Assert.Equal("", FhirValidator.ValidateHpm(xml, url, arzt));
                // Confirms that the server loop has served both answers within five seconds.
                Assert.True(server.Wait(5000));
            }
            finally { listener.Close(); }
            // With the listener closed, a new free port has nothing listening, and ValidateHpm
            // must return null rather than throw.
            Assert.Null(FhirValidator.ValidateHpm(xml, $"http://127.0.0.1:{FreierPort()}/Service/", arzt));
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the port number is read and the socket
        /// released before it is returned.
        /// </summary>
        static int FreierPort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
