/*
 * Tests KonnektorClient against small local HTTP and TCP endpoints. KonnektorAttrappe serves one
 * prepared body and records the request body, so each test checks both the SOAP the client wrote
 * and how the reply becomes an Ergebnis. Failures are expected in StatusResult and StatusError
 * rather than as exceptions. The CETP tests open a listener with StartEventService, push frames
 * with SendeCetp and wait for the KonnektorEreignis event. The ePA tests use KonnektorServer,
 * which keeps what earlier calls stored.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prilaria.TI.Konnektor;
using Xunit;

namespace Backend.Tests
{
    // A Konnektor on 127.0.0.1 that answers every request with one prepared body.
    sealed class KonnektorAttrappe : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly string Url;
        public string Anfrage;
        /// <summary>
        /// Listening starts before the constructor returns, so the client's request cannot arrive
        /// before the prefix is registered. A background task then serves exactly one request.
        /// </summary>
        public KonnektorAttrappe(string antwort, string contentType)
        {
            Url = "http://127.0.0.1:" + FreierPort() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(() =>
            {
                var ctx = _listener.GetContext();
                // The body is stored before the response is written, so Anfrage is set by the time
                // the client has its reply. If no request ever arrives, Anfrage stays null.
                Anfrage = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(antwort);
                ctx.Response.ContentType = contentType;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            });
        }
        public static int FreierPort()
        {
            // Port 0 lets the operating system choose a free loopback port. The listener is
            // stopped at once, so the number is only known to be free at that moment before
            // another listener takes it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
        /// <summary>
        /// Closing the listener releases its port for the next test.
        /// </summary>
        public void Dispose() { _listener.Close(); }
    }

    public class KonnektorTests
    {
        /// <summary>
        /// Mandant, client system, workplace and user ids are fixed; the tests vary only the
        /// address and ServiceVersion.
        /// </summary>
        static KonnektorKontext Kontext(string adresse) => new KonnektorKontext
        {
            Konnektoradresse = adresse, MandantId = "M1", ClientSystemId = "CS1", WorkplaceId = "WP1", UserId = "U1"
        };

        [Fact]
        public void GetDienstVerzeichnis_LiestConnectorSds()
        {
            const string sds = @"<ConnectorServices xmlns='http://ws.gematik.de/conn/ServiceDirectory/v3.1'
 xmlns:pi='http://ws.gematik.de/int/version/ProductInformation/v1.1' xmlns:si='http://ws.gematik.de/conn/ServiceInformation/v2.0'>
 <pi:ProductInformation><pi:InformationDate>2024-01-02T03:04:05Z</pi:InformationDate>
  <pi:ProductTypeInformation><pi:ProductType>Konnektor</pi:ProductType><pi:ProductTypeVersion>4.8.0</pi:ProductTypeVersion></pi:ProductTypeInformation>
  <pi:ProductIdentification><pi:ProductVendorID>VEND</pi:ProductVendorID><pi:ProductCode>KON</pi:ProductCode>
   <pi:ProductVersion><pi:Local><pi:HWVersion>1.0.0</pi:HWVersion><pi:FWVersion>5.1.2</pi:FWVersion></pi:Local></pi:ProductVersion></pi:ProductIdentification>
  <pi:ProductMiscellaneous><pi:ProductVendorName>Hersteller</pi:ProductVendorName><pi:ProductName>Box</pi:ProductName></pi:ProductMiscellaneous>
 </pi:ProductInformation>
 <TLSMandatory>true</TLSMandatory><ClientAutMandatory>false</ClientAutMandatory>
 <si:ServiceInformation><si:Service Name='EventService'><si:Versions>
  <si:Version TargetNamespace='http://ws.gematik.de/conn/EventService/v7.2' Version='7.2.0'>
   <si:EndpointTLS Location='https://kon/events'/></si:Version></si:Versions></si:Service></si:ServiceInformation>
</ConnectorServices>";
            using (var kon = new KonnektorAttrappe(sds, "text/xml"))
            {
                // The directory is fetched from the full URL in Konnektoradresse, here the
                // listener root plus connector.sds.
                Ergebnis e = new KonnektorClient().GetDienstVerzeichnis(Kontext(kon.Url + "connector.sds"));
                Assert.Equal("OK", e.StatusResult);
                var dv = (DienstVerzeichnis)e.Objekt;
                Assert.True(dv.IsTlsMandatory);
                // Product data come from the Local version block and the vendor id inside
                // ProductInformation.
                Assert.Equal("5.1.2", dv.ProduktInformation.LocalFwVersion);
                Assert.Equal("VEND", dv.ProduktInformation.VendorId);
                var version = dv.arrDienste.Single(d => d.Name == "EventService").arrVersionen.Single();
                Assert.Equal("7.2.0", version.Version);
                Assert.Equal("https://kon/events", version.EndpunktTls);
                // Only EndpointTLS is given, so the plain endpoint must stay null rather than copy
                // the TLS one.
                Assert.Null(version.Endpunkt);
            }
            // Without a Konnektor the call does not throw: the Ergebnis carries the error.
            Ergebnis fehler = new KonnektorClient().GetDienstVerzeichnis(Kontext("http://127.0.0.1:" + KonnektorAttrappe.FreierPort() + "/connector.sds"));
            Assert.Equal("Warning", fehler.StatusResult);
            Assert.NotNull(fehler.StatusError);
        }

        [Fact]
        public void GetKarten_KonvertiertAntwortUndFehler()
        {
            const string antwort = @"<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>
<GetCardsResponse xmlns='http://ws.gematik.de/conn/EventService/v7.2' xmlns:c='http://ws.gematik.de/conn/ConnectorCommon/v5.0'
 xmlns:e='http://ws.gematik.de/tel/error/v2.0' xmlns:cs='http://ws.gematik.de/conn/CardService/v8.1' xmlns:cc='http://ws.gematik.de/conn/CardServiceCommon/v2.0'>
 <c:Status><c:Result>Warning</c:Result><e:Error><e:MessageID>m1</e:MessageID><e:Timestamp>2024-01-02T03:04:05Z</e:Timestamp>
  <e:Trace><e:EventID>e1</e:EventID><e:Instance>i1</e:Instance><e:LogReference>l1</e:LogReference><e:CompType>Konnektor</e:CompType>
  <e:Code>4001</e:Code><e:Severity>Warning</e:Severity><e:ErrorType>Technical</e:ErrorType><e:ErrorText>Karte fehlt</e:ErrorText></e:Trace></e:Error></c:Status>
 <cs:Cards><cs:Card><c:CardHandle>H-1</c:CardHandle><cc:CardType>SMC-B</cc:CardType><cc:Iccsn>8027</cc:Iccsn><cc:CtId>CT1</cc:CtId><cc:SlotId>2</cc:SlotId>
  <cs:InsertTime>2024-01-02T03:04:05Z</cs:InsertTime><cs:CardHolderName>Praxis</cs:CardHolderName></cs:Card></cs:Cards>
</GetCardsResponse></s:Body></s:Envelope>";
            using (var kon = new KonnektorAttrappe(antwort, "text/xml; charset=utf-8"))
            {
                Ergebnis e = new KonnektorClient().GetKarten(Kontext(kon.Url), "CT1");
                // The request must carry the terminal id and the context's mandant id, each in its
                // own namespace.
                Assert.Contains("<CtId xmlns=\"http://ws.gematik.de/conn/CardServiceCommon/v2.0\">CT1</CtId>", kon.Anfrage);
                Assert.Contains("<MandantId xmlns=\"http://ws.gematik.de/conn/ConnectorCommon/v5.0\">M1</MandantId>", kon.Anfrage);
                Assert.Equal("Warning", e.StatusResult);
                Assert.Equal("m1", e.StatusError.MessageID);
                Assert.Equal("4001", e.StatusError.Trace.Single().Code);
                Assert.Equal("Karte fehlt", e.StatusError.Trace.Single().ErrorText);
                var karte = ((KartenInfo[])e.Objekt).Single();
                Assert.Equal("H-1", karte.CardHandle);
                // The card type text SMC-B must come back as SMCB.
                Assert.Equal("SMCB", karte.CardType);
                Assert.Equal("2", karte.SlotId);
                Assert.Equal("Praxis", karte.CardHolderName);
            }
        }

        [Fact]
        public void SignDocument_JeServiceversionEigeneTypen()
        {
            // Each version gets its own listener. The namespace uses the first three characters,
            // so "7.4.2" gives .../SignatureService/v7.4, and the client must choose request and
            // response types to match.
            foreach (var version in new[] { "7.5.0", "7.4.2" })
            {
                string ns = "http://ws.gematik.de/conn/SignatureService/v" + version.Substring(0, 3);
                string antwort = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body><SignDocumentResponse xmlns='" + ns + "'>" +
                    "<SignResponse RequestID='R1'><Status xmlns='http://ws.gematik.de/conn/ConnectorCommon/v5.0'><Result>OK</Result></Status>" +
                    "<SignatureObject xmlns='urn:oasis:names:tc:dss:1.0:core:schema'><Base64Signature Type='urn:ietf:rfc:3275'>AQID</Base64Signature></SignatureObject>" +
                    "</SignResponse></SignDocumentResponse></s:Body></s:Envelope>";
                using (var kon = new KonnektorAttrappe(antwort, "text/xml; charset=utf-8"))
                {
                    var kontext = Kontext(kon.Url);
                    kontext.ServiceVersion = version;
                    var auftrag = new ContainerSignRequest { arrRequests = new[] { new SignaturRequest { RequestID = "R1" } } };
                    Ergebnis e = new KonnektorClient().SignDocument(kontext, "HBA-1", auftrag, "J-1", "ECC");
                    // The request must use the version's namespace, send ECC as the crypt mode and
                    // set TvMode to NONE.
                    Assert.Contains("<SignDocument xmlns=\"" + ns + "\">", kon.Anfrage);
                    Assert.Contains("<Crypt>ECC</Crypt>", kon.Anfrage);
                    Assert.Contains("<TvMode>NONE</TvMode>", kon.Anfrage);
                    Assert.Contains("RequestID=\"R1\"", kon.Anfrage);
                    Assert.Equal("OK", e.StatusResult);
                    var resultat = ((ContainerSignResultat)e.Objekt).SignResultate.Single();
                    Assert.Equal("R1", resultat.RequestID);
                    // The Base64 text AQID must arrive as the bytes 1, 2, 3 in the
                    // version-specific signature object.
                    Assert.Equal(new byte[] { 1, 2, 3 }, ((Prilaria.TI.OPB4.Base64Signature)resultat.Signaturobjekt).Value);
                }
            }
        }

        // A signing that reports an error writes nothing to the eGK, and its error stays in the result.
        [Fact]
        public void SignAndWriteNFD_SignaturfehlerSchreibtNichtsAufKarte()
        {
            const string ns = "http://ws.gematik.de/conn/SignatureService/v7.5";
            string antwort = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body><SignDocumentResponse xmlns='" + ns + "'>" +
                "<SignResponse RequestID='NFD1'><Status xmlns='http://ws.gematik.de/conn/ConnectorCommon/v5.0'><Result>Warning</Result>" +
                "<e:Error xmlns:e='http://ws.gematik.de/tel/error/v2.0'><e:MessageID>m1</e:MessageID><e:Timestamp>2024-01-02T03:04:05Z</e:Timestamp>" +
                "<e:Trace><e:EventID>e1</e:EventID><e:Instance>i1</e:Instance><e:LogReference>l1</e:LogReference><e:CompType>Konnektor</e:CompType>" +
                "<e:Code>4085</e:Code><e:Severity>Error</e:Severity><e:ErrorType>Technical</e:ErrorType><e:ErrorText>PIN nicht verifiziert</e:ErrorText></e:Trace></e:Error>" +
                "</Status></SignResponse></SignDocumentResponse></s:Body></s:Envelope>";
            const string geschrieben = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body>" +
                "<WriteNFDResponse xmlns='http://ws.gematik.de/conn/nfds/NFDService/v1.0'><Status><Result>OK</Result></Status></WriteNFDResponse></s:Body></s:Envelope>";
            // There are two listeners: one answers the signing, and the other stands for the NFD
            // write, whose URL is passed in directly.
            using (var sig = new KonnektorAttrappe(antwort, "text/xml; charset=utf-8"))
            using (var nfd = new KonnektorAttrappe(geschrieben, "text/xml; charset=utf-8"))
            {
                var kontext = Kontext(sig.Url);
                kontext.ServiceVersion = "7.5.0";
                var auftrag = new ContainerSignRequest { arrRequests = new[] { new SignaturRequest { RequestID = "NFD1" } } };
                Ergebnis e = new KonnektorClient().SignAndWriteNFD(kontext, "EGK-1", "HBA-1", auftrag, nfd.Url);
                // Null means the write listener never received a request.
                Assert.Null(nfd.Anfrage);
                Assert.Equal("Warning", e.StatusResult);
                // The trace of the signing error must reach the result unchanged.
                Assert.Equal("4085", e.StatusError.Trace.Single().Code);
            }
        }

        [Fact]
        public void StartEventService_LiestCetpRahmen()
        {
            var client = new KonnektorClient();
            int port = KonnektorAttrappe.FreierPort();
            var empfangen = new TaskCompletionSource<KonEreignis>();
            // TrySetResult keeps only the first event and ignores any later ones.
            client.KonnektorEreignis += k => empfangen.TrySetResult(k);
            Assert.Equal("OK", client.StartEventService(Kontext("http://127.0.0.1:1/"), "127.0.0.1", port).StatusResult);
            try
            {
                byte[] xml = Encoding.UTF8.GetBytes("<Event xmlns='http://ws.gematik.de/conn/EventService/v7.2'><Topic>CARD/INSERTED</Topic>" +
                    "<Type>Operation</Type><Severity>Info</Severity><SubscriptionID>S-7</SubscriptionID>" +
                    "<Message><Parameter><Key>CardHandle</Key><Value>H-1</Value></Parameter></Message></Event>");
                SendeCetp(port, xml);
                // Waits up to ten seconds, so a lost frame fails the test instead of hanging it.
                Assert.True(empfangen.Task.Wait(10000));
                KonEreignis ev = empfangen.Task.Result;
                Assert.Equal("CARD/INSERTED", ev.Topic);
                Assert.Equal("S-7", ev.SubscriptionID);
                Assert.Equal(KonEreignis.EventType.Operation, ev.Type);
                Assert.Equal(KonEreignis.SeverityType.Info, ev.Severity);
                // Each Key/Value pair of the message is expected in Parameter as Key=Value text.
                Assert.Contains("CardHandle=H-1", ev.Parameter);
            }
            finally { client.StopEventService(Kontext("http://127.0.0.1:1/"), port); }
        }

        // Sends one CETP frame ("CETP", the length big-endian, the event XML) as the Konnektor does.
        private static void SendeCetp(int port, byte[] xml)
        {
            // BitConverter gives the host's byte order, and reversing it gives big-endian on a
            // little-endian host; 300 bytes, for example, becomes 00 00 01 2C.
            byte[] laenge = BitConverter.GetBytes((uint)xml.Length).Reverse().ToArray();
            using (var tcp = new TcpClient("127.0.0.1", port))
            {
                var s = tcp.GetStream();
                // Disposing the client after the three writes closes the connection once the frame
                // has been sent.
                s.Write(Encoding.ASCII.GetBytes("CETP"), 0, 4);
                s.Write(laenge, 0, 4);
                s.Write(xml, 0, xml.Length);
            }
        }

        // A connection that sends nothing holds up neither the next one's event nor the stop of the listener.
        [Fact]
        public void StartEventService_StummeVerbindungHaeltNichtsAuf()
        {
            var client = new KonnektorClient();
            int port = KonnektorAttrappe.FreierPort();
            var empfangen = new TaskCompletionSource<KonEreignis>();
            client.KonnektorEreignis += k => empfangen.TrySetResult(k);
            Assert.Equal("OK", client.StartEventService(Kontext("http://127.0.0.1:1/"), "127.0.0.1", port).StatusResult);
            // This connection stays open and silent for the rest of the test.
            using (var stumm = new TcpClient("127.0.0.1", port))
            {
                byte[] xml = Encoding.UTF8.GetBytes("<Event xmlns='http://ws.gematik.de/conn/EventService/v7.2'><Topic>CARD/REMOVED</Topic>" +
                    "<Type>Operation</Type><Severity>Info</Severity><SubscriptionID>S-8</SubscriptionID><Message/></Event>");
                SendeCetp(port, xml);
                // The event must arrive even though the silent connection was opened first.
                Assert.True(empfangen.Task.Wait(10000));
                Assert.Equal("CARD/REMOVED", empfangen.Task.Result.Topic);
                // The stop runs on its own task, so a blocked shutdown fails the ten-second wait
                // instead of stalling the test run.
                var stop = Task.Run(() => client.StopEventService(Kontext("http://127.0.0.1:1/"), port));
                Assert.True(stop.Wait(10000));
            }
        }

        // Without a ServiceVersion the record is activated over v1.3, and the Konnektor's answer is read with the same version.
        [Fact]
        public void AktiviereAktenkonto_OhneServiceversion_LiestAntwort()
        {
            int port = KonnektorAttrappe.FreierPort();
            var server = new KonnektorServer.KonnektorServer();
            server.Starten(port);
            try
            {
                var kontext = Kontext("http://127.0.0.1:" + port + "/PHRManagementService");
                // No ServiceVersion is set, and the home community id is the server's own
                // constant.
                Ergebnis e = new KonnektorClient().AktiviereAktenkonto(kontext, "EGK-1", KonnektorServer.KonnektorServer.EpaHomeCommunityId, "X110411675");
                Assert.Equal("OK", e.StatusResult);
            }
            finally { server.Beenden(); }
        }

        // An ePA request goes to the Konnektor and leaves no copy of its SOAP part in the working directory.
        [Fact]
        public void EpaDokumentHerunterladen_SchreibtKeineDatei()
        {
            // Removes any leftover file first, so the final check only sees what this call writes;
            // File.Delete does not throw when the file is absent.
            File.Delete("xopPart.dat");
            using (var kon = new KonnektorAttrappe("<x/>", "text/xml"))
            {
                var kontext = Kontext(kon.Url);
                kontext.ServiceVersion = "2.0.1";
                // The reply <x/> is not checked; the test only needs the request to go out and
                // carry the document id.
                new KonnektorClient().EpaDokumentHerunterladen(kontext, new ContainerEpaDokumentHerunterladen
                    { KVNR = "X110411675", HomeCommunityId = "urn:oid:1.2.3", DocumentUniqueId = "1.2.3.4" });
                Assert.Contains("1.2.3.4", kon.Anfrage);
            }
            Assert.False(File.Exists("xopPart.dat"));
        }

        // Each author of a document is an author classification of its own, with its own slots.
        [Fact]
        public void FillExtrinsicObject1_JeAutorEigeneKlassifikation()
        {
            var dok = new ContainerEpaDokument { KVNR = "X110411675" };
            dok.Autor.Add(new Prilaria.TI.Ihe.IheAutor { Nachname = "Arzt" });
            dok.Autor.Add(new Prilaria.TI.Ihe.IheAutor { Nachname = "Helfer" });
            // The author classifications are picked out by their classificationScheme attribute.
            var autoren = dok.FillExtrinsicObject1(1).Elements()
                .Where(k => (string)k.Attribute("classificationScheme") == "urn:uuid:93606bcf-9494-43ec-9b4e-a7748d1a838d").ToList();
            // Ids are numbered from 0 in the order the authors were added.
            Assert.Equal(new[] { "author_0", "author_1" }, autoren.Select(k => (string)k.Attribute("id")));
            Assert.All(autoren, k => Assert.Single(k.Elements().Where(s => (string)s.Attribute("name") == "authorPerson")));
        }

        // ePA 2.0: the authorisation list goes out with the v2.0 action that its v2.0 body needs (the stand-in checks it).
        [Fact]
        public void GetEpaAutorisierungsliste_Version2_ListetErteilteBerechtigung()
        {
            int port = KonnektorAttrappe.FreierPort();
            var server = new KonnektorServer.KonnektorServer();
            server.Starten(port);
            try
            {
                var kontext = Kontext("http://127.0.0.1:" + port + "/PHRManagementService");
                kontext.ServiceVersion = "2.0.1";
                var client = new KonnektorClient();
                // The calls build on each other in the server. The home community id found for the
                // KVNR is used to activate the account and to grant a permission for 30 days,
                // which the list must then report.
                var hcid = (string)client.ErmittleAktenanbieter(kontext, "X110411675").Objekt;
                Assert.Equal("OK", client.AktiviereAktenkonto(kontext, "EGK-1", hcid, "X110411675").StatusResult);
                Assert.Equal("OK", client.ErfrageBerechtigung(kontext, new ContainerErfrageBerechtigung
                    { KVNR = "X110411675", HomeCommunityId = hcid, EhcHandle = "EGK-1", ExpirationDate = DateTime.Today.AddDays(30) }).StatusResult);

                var liste = client.GetEpaAutorisierungsliste(kontext);

                Assert.Equal("OK", liste.StatusResult);
                // Assert.Single fails unless exactly the one granted permission is listed.
                var eintrag = Assert.Single((System.Collections.Generic.List<ePaAutorisierung>)liste.Objekt);
                Assert.Equal("X110411675", eintrag.KVNR);
                Assert.Equal(DateTime.Today.AddDays(30), eintrag.GueltigBis);
            }
            finally { server.Beenden(); }
        }
    }
}
