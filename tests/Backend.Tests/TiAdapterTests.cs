/*
 * Tests for the TI adapter layer. They cover the TI-Lage status query, password encryption and
 * certificate paths relative to the Elwin folder. They also cover how Konnektor SOAP answers map
 * onto adapter types. The status query runs through an HttpClientHandler subclass that is injected
 * into RestDaten by reflection. The SOAP tests point TiDienstVerwaltung at local HTTP servers,
 * either KonnektorAttrappe instances with fixed response bodies or a started KonnektorServer, and
 * then call TiDaten as the application would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter;
using Prilaria.TiAdapter.Daten;
using Xunit;

namespace Backend.Tests
{
    public class TiAdapterTests
    {
        // Antwortet anstelle der TI-Lage-API und merkt sich die angefragte Adresse.
        class TiLageHandler : HttpClientHandler
        {
            /// <summary>
            /// The status code and body are returned for every request, whatever was asked.
            /// </summary>
            readonly HttpStatusCode _code;
            readonly string _json;
            /// <summary>
            /// Holds the URI of the last request, so tests can check which address the adapter
            /// built.
            /// </summary>
            public Uri Adresse;
            public TiLageHandler(HttpStatusCode code, string json) { _code = code; _json = json; }
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage r, CancellationToken t)
            {
                Adresse = r.RequestUri;
                return Task.FromResult(new HttpResponseMessage(_code) { Content = new StringContent(_json) });
            }
        }

        /// <summary>
        /// RestDaten is given the handler by writing its private _clientHandler field. If that
        /// field is renamed, GetField returns null and SetValue throws a NullReferenceException
        /// before any request is made.
        /// </summary>
        static List<FachdienstStatus> Abfragen(TiLageHandler handler, TiUmgebungTyp umgebung)
        {
            var rest = new RestDaten();
            typeof(RestDaten).GetField("_clientHandler", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rest, handler);
            return rest.AbfragenTiFachdienstStatus(umgebung);
        }

        [Fact]
        public void FachdienstStatusAusTiLage()
        {
            // The second entry leaves out organization, product and comment, which tests the
            // defaults for missing JSON properties.
            var handler = new TiLageHandler(HttpStatusCode.OK,
                "[{\"time\":\"2024-05-02T10:00:00\",\"ci\":\"CI-0000471\",\"bu\":\"RU\",\"organization\":\"gematik\",\"product\":\"E-Rezept\",\"pdt\":\"erp\",\"availability\":1,\"comment\":\"ok\"}," +
                "{\"time\":\"2024-05-02T10:00:00\",\"ci\":\"CI-0000472\",\"bu\":\"INT\",\"availability\":0}]");
            var status = Abfragen(handler, TiUmgebungTyp.RU);

            // The environment passed in shows up as the last path segment,
            // /tilage/bu/<environment>.
            Assert.EndsWith("/tilage/bu/RU", handler.Adresse.AbsoluteUri);
            Assert.Equal(2, status.Count);
            Assert.Equal("CI-0000471", status[0].FachdienstId);
            Assert.True(status[0].IstVerfuegbar);
            Assert.Equal(TiUmgebungTyp.RU, status[0].Umgebung);
            Assert.Equal("ok", status[0].Kommentar);
            Assert.False(status[1].IstVerfuegbar);
            // The entry's own "bu" value decides Umgebung: "INT" maps to TiUmgebungTyp.Intern,
            // even though RU was queried.
            Assert.Equal(TiUmgebungTyp.Intern, status[1].Umgebung);
            // A missing comment comes back as "", not null.
            Assert.Equal("", status[1].Kommentar);
        }

        [Fact]
        public void FachdienstStatusUnbekannteAdresse()
        {
            // A 404 answer is turned into a TiAdapterException whose message contains "nicht
            // bekannt".
            var ex = Assert.Throws<TiAdapterException>(() => Abfragen(new TiLageHandler(HttpStatusCode.NotFound, ""), TiUmgebungTyp.PU));
            Assert.Contains("nicht bekannt", ex.Message);
        }

        [Fact]
        public void PasswortVerschluesselnUndEntschluesseln()
        {
            string gespeichert = Hilfsfunktionen.VerschluesselnPasswort("Konnektor-Pw1");
            Assert.NotEqual("Konnektor-Pw1", gespeichert);
            Assert.Equal("Konnektor-Pw1", Hilfsfunktionen.EntschluesselnPasswort(gespeichert));
            // Decrypting an empty string gives "" instead of throwing.
            Assert.Equal("", Hilfsfunktionen.EntschluesselnPasswort(""));
        }

        [Fact]
        public void ZertifikatPfad_BleibtBeimZurueckschreibenRelativZumElPfad()
        {
            // As ElDaten reads a stored certificate path (PfadMitElPfad) and writes it back (PfadOhneElPfad),
            // with the Elwin folder given with its closing separator.
            string elPfad = Path.Combine(Path.GetTempPath(), "Elwin") + Path.DirectorySeparatorChar;
            string gespeichert = Path.Combine("TI", "konnektor.pem");
            string voll = Hilfsfunktionen.PfadMitElPfad(gespeichert, elPfad);
            Assert.Equal(gespeichert, Hilfsfunktionen.PfadOhneElPfad(voll, elPfad));
            // Removing the Elwin folder works with or without its closing separator, so the stored
            // path stays relative either way.
            Assert.Equal(gespeichert, Hilfsfunktionen.PfadOhneElPfad(voll, elPfad.TrimEnd(Path.DirectorySeparatorChar)));
        }

        /// <summary>
        /// {0} takes the response body. The prefixes c, cs and cc are declared here because
        /// KarteXml and the response fragments use them.
        /// </summary>
        const string Soap = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/' xmlns:c='http://ws.gematik.de/conn/ConnectorCommon/v5.0'" +
            " xmlns:cs='http://ws.gematik.de/conn/CardService/v8.1' xmlns:cc='http://ws.gematik.de/conn/CardServiceCommon/v2.0'><s:Body>{0}</s:Body></s:Envelope>";

        /// <summary>
        /// The card handle is "H-" plus the card type, which is the handle later passed to
        /// VerifizierenPin. kvnr is inserted as raw XML and is left empty for cards without an
        /// insurance number.
        /// </summary>
        static string KarteXml(string typ, string slot, string kvnr) =>
            "<cs:Card><c:CardHandle>H-" + typ + "</c:CardHandle><cc:CardType>" + typ + "</cc:CardType><cc:Iccsn>80276</cc:Iccsn><cc:CtId>CT1</cc:CtId>" +
            "<cc:SlotId>" + slot + "</cc:SlotId><cs:InsertTime>2024-01-02T03:04:05Z</cs:InsertTime><cs:CardHolderName>Praxis</cs:CardHolderName>" + kvnr + "</cs:Card>";

        [Fact]
        public void KonnektorErgebnisseAufAdapterTypen()
        {
            // The events server lists four cards in slot order, of types EGK, HBAx, SMC-B and
            // SMC-KT. The cards server answers every call with a REJECTED PIN result and two tries
            // left.
            using (var events = new KonnektorAttrappe(string.Format(Soap, "<GetCardsResponse xmlns='http://ws.gematik.de/conn/EventService/v7.2'>" +
                "<c:Status><c:Result>OK</c:Result></c:Status><cs:Cards>" + KarteXml("EGK", "1", "<cs:Kvnr>A123456789</cs:Kvnr>") + KarteXml("HBAx", "2", "") +
                KarteXml("SMC-B", "3", "") + KarteXml("SMC-KT", "4", "") + "</cs:Cards></GetCardsResponse>"), "text/xml"))
            using (var cards = new KonnektorAttrappe(string.Format(Soap, "<cs:VerifyPinResponse><c:Status><c:Result>OK</c:Result></c:Status>" +
                "<cc:PinResult>REJECTED</cc:PinResult><cc:LeftTries>2</cc:LeftTries></cs:VerifyPinResponse>"), "text/xml"))
            {
                // SetzenDienste fills the service list directly with the two server URLs, so no
                // service directory is read in this test.
                var dienste = new TiDienstVerwaltung(new Konnektor(), "WP1", "M1");
                dienste.SetzenDienste(new List<TiDienst> {
                    new TiDienst { Name = "EventService", DienstVersion = new Version(7, 2, 0), Url = events.Url },
                    new TiDienst { Name = "CardService", DienstVersion = new Version(8, 1, 2), Url = cards.Url } });
                var tiDaten = new TiDaten(dienste, null, new KonnektorClient());

                List<Karte> karten = tiDaten.GibAlleKarten();
                // The list keeps the response order. "HBAx" maps to Hba and "SMC-KT" maps to
                // Terminal.
                Assert.Equal(new[] { KarteTyp.Egk, KarteTyp.Hba, KarteTyp.Smcb, KarteTyp.Terminal }, karten.Select(k => k.Typ).ToArray());
                Assert.Equal("A123456789", karten[0].Kvnr);
                // The SlotId text "3" of the SMC-B card is parsed into the int Slot.
                Assert.Equal(3, karten[2].Slot);

                // Cards.Anfrage holds the request body that was sent. It must name the PIN
                // "PIN.SMC" for an SMC-B, and REJECTED with LeftTries 2 must map to PinFalsch with
                // 2 tries left.
                PinAenderung pin = tiDaten.VerifizierenPin("H-SMC-B", KarteTyp.Smcb);
                Assert.Contains("PIN.SMC", cards.Anfrage);
                Assert.Equal(PinErgebnisTyp.PinFalsch, pin.Ergebnis);
                Assert.Equal(2, pin.VerbleibendeVersuche);
            }
        }

        [Fact]
        public void KonnektorDienste_UnterDerMindestversionWerdenNichtUebernommen()
        {
            // The service directory of the Konnektor stand-in names its services as "EventService", "PHRService" (1.3.0
            // and 2.0.1); a minimum of 3.0.0 for the PHRService leaves it out, the other services are taken.
            using (var konnektor = new KonnektorServer.KonnektorServer())
            {
                // The Konnektor gets the host and ServiceDienstPort of the started server, so
                // GibKonnektorDienste reads that server's service directory.
                int port = KonnektorAttrappe.FreierPort();
                konnektor.Starten(port);
                var dienste = new TiDienstVerwaltung(new Konnektor { Url = "127.0.0.1", ServiceDienstPort = port }, "WP1", "M1");
                dienste.HinzufuegenErforderlicherDienst("PHRService", "3.0.0");
                new TiDaten(dienste, null, new KonnektorClient()).GibKonnektorDienste();

                // A service left out because of its minimum version reports version 0.0.0.
                Assert.Equal(new Version(0, 0, 0), dienste.GibDienstVersion("PHRService"));
                Assert.Equal(new Version(7, 2, 0), dienste.GibDienstVersion("EventService"));
            }
        }

        [Fact]
        public void VerifizierenDokument_CmsSignaturMitUnterzeichner()
        {
            // As 008's "Signatur prüfen" on a received eArztbrief, against the Konnektor stand-in: the HBA signs the letter
            // as CMS with its content; the check gives the result and the signer's certificate, and a changed letter is invalid.
            using (var konnektor = new KonnektorServer.KonnektorServer())
            {
                int port = KonnektorAttrappe.FreierPort();
                konnektor.Starten(port);
                var dienste = new TiDienstVerwaltung(new Konnektor(), "WP1", "M1");
                dienste.SetzenDienste(new List<TiDienst> {
                    new TiDienst { Name = "SignatureService", DienstVersion = new Version(7, 5, 5), Url = "http://127.0.0.1:" + port + "/SignatureService" } });
                var tiDaten = new TiDaten(dienste, null, new KonnektorClient());
                // The PIN for terminal CT1 is entered before signing; the signing call depends on
                // it.
                konnektor.PinEingeben("CT1", "222222");
                // The content is embedded in the CMS (EinfuegenDokumentInSignatur), and only the
                // first result of the single-document batch is used.
                byte[] cms = tiDaten.SignierenDokument(new List<SignierenParameter> { new SignierenParameter { DokumentId = "B1", DokumentMimeTyp = "text/plain",
                    EingabeDaten = Encoding.UTF8.GetBytes("Arztbrief: RR 130/85"), SignaturTyp = SignaturTypTyp.Cms, EinfuegenDokumentInSignatur = true } },
                    "hba-2", SignaturCryptTyp.Ecc).Single().SignierteDaten;

                // The empty last argument is passed with every verify call in this test.
                VerifizierungErgebnis gueltig = tiDaten.VerifizierenDokument(SignaturTypTyp.Cms, "Verifikation eArztbrief", cms, "");
                Assert.Equal(ZertifikatErgebnisTyp.Gueltig, gueltig.Ergebnis);
                Assert.Equal("Dr. med. Hans Muster", gueltig.Pruefzertifikate[0].GetNameInfo(X509NameType.SimpleName, false));

                // The clone leaves the valid signature unchanged for the assertion above.
                byte[] geaendert = (byte[])cms.Clone();
                // The embedded text is found by its ASCII position. Index + 1 is the '3' of
                // "130/85", so the signed content becomes "180/85" and verification must report
                // Ungueltig.
                geaendert[Encoding.ASCII.GetString(cms).IndexOf("130/85") + 1] = (byte)'8';
                Assert.Equal(ZertifikatErgebnisTyp.Ungueltig, tiDaten.VerifizierenDokument(SignaturTypTyp.Cms, "Verifikation eArztbrief", geaendert, "").Ergebnis);
            }
        }
    }
}
