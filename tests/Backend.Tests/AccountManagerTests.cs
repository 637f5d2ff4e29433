/*
 * Tests for the account manager backend. Most facts create a fresh temp folder and wire
 * `Aktionen`, `TiAdapterClient` and `AccountLogger` to it, then assert the messages and files that
 * come back. The registration fact starts two `Antworter` loopback servers. One speaks plain HTTP
 * and answers the connector's card query with fixed SOAP. The other speaks TLS and serves the
 * client module's admin REST paths from a shared `HashSet`. The fact injects the connector
 * services and certificate trust through reflection and process-wide settings before it drives
 * `VmZustandAngelegt`. The remaining facts cover missing TI data or initialisation, the pid file
 * check, YAML output, the certificate comparison file, LDAP server certificate pinning and the
 * password rules.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Org.BouncyCastle.Crypto.Parameters;
using Prilaria.AccountManager;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;
using Prilaria.AccountManager.Helper;
using Prilaria.TiAdapter;
using Xunit;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Prilaria.AccountManager.Gui;
using Prilaria.TiAdapter.Daten;

namespace Backend.Tests
{
    public class AccountManagerTests
    {
        /// <summary>
        /// Each call returns a new empty directory under the temp path, named "am_" plus the 32 hex
        /// digits of a GUID in "N" format, so no test sees another test's files; nothing deletes it
        /// afterwards.
        /// </summary>
        static string NeuerOrdner()
        {
            var pfad = Path.Combine(Path.GetTempPath(), "am_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pfad);
            return pfad;
        }

        /// <summary>
        /// The one folder is passed for both path arguments and "1" for both string ids, so files
        /// such as KIM\clientmodul.pid end up under that folder.
        /// </summary>
        static Aktionen NeueAktionen(string ordner) =>
            new Aktionen(new TiAdapterClient(ordner, "1"), ordner, "1", ordner, new AccountLogger(ordner, "1"));

        /// <summary>
        /// Beantwortet auf 127.0.0.1 jede HTTP-Anfrage (mit Zertifikat über TLS 1.2) mit antwort(Pfad, Inhalt),
        /// anstelle des Konnektors und des KIM-Clientmoduls
        /// </summary>
        sealed class Antworter : IDisposable
        {
            /// <summary>
            /// Port 0 lets the operating system pick a free loopback port; `Port` reads the chosen
            /// one back after `Start`.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            readonly X509Certificate2 _zertifikat;
            readonly Func<string, string, string> _antwort;

            public Antworter(X509Certificate2 zertifikat, Func<string, string, string> antwort)
            {
                _zertifikat = zertifikat;
                _antwort = antwort;
                _listener.Start();
                // The accept loop runs until `Stop` makes `AcceptTcpClientAsync` throw, which ends
                // this task without being observed. Each connection is handled on its own task, so
                // one open connection does not hold up the next.
                Task.Run(async () =>
                {
                    while (true)
                    {
                        var client = await _listener.AcceptTcpClientAsync();
                        _ = Task.Run(() => Beantworten(client));
                    }
                });
            }

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            /// <summary>
            /// Serves exactly one request per connection: header up to the blank line, optional 100
            /// Continue, Content-Length bytes of body, then one 200 reply with Connection: close
            /// before the client is disposed.
            /// </summary>
            void Beantworten(TcpClient client)
            {
                using (client)
                {
                    Stream strom = client.GetStream();
                    // A null certificate means plain HTTP, as used for the connector responder.
                    // Otherwise the server allows TLS 1.2 only, asks for no client certificate and
                    // does no revocation check.
                    if (_zertifikat != null)
                    {
                        var tls = new SslStream(strom);
                        tls.AuthenticateAsServer(_zertifikat, false, SslProtocols.Tls12, false);
                        strom = tls;
                    }
                    var kopf = "";
                    // Reading single bytes stops exactly after the header, so the body is still in
                    // the stream for the loop below. If the stream ends before the blank line, the
                    // handler returns without replying.
                    while (!kopf.EndsWith("\r\n\r\n"))
                    {
                        var zeichen = strom.ReadByte();
                        if (zeichen < 0)
                            return;
                        kopf += (char)zeichen;
                    }
                    var zeilen = kopf.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    // Clients that send Expect: 100-continue wait for this interim reply before
                    // sending the body; without it, the body read below would block until the
                    // client gives up waiting.
                    if (zeilen.Any(z => z.Equals("Expect: 100-continue", StringComparison.OrdinalIgnoreCase)))
                        Schreiben(strom, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    // Substring(15) drops the 15 characters of "Content-Length:" and int.Parse
                    // accepts the leading space, so " 42" gives 42. With no such header the result
                    // is 0 and the body string is empty.
                    var laenge = zeilen.Where(z => z.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)).Select(z => int.Parse(z.Substring(15))).FirstOrDefault();
                    var inhalt = new byte[laenge];
                    // Read may return fewer bytes than requested, so the offset advances until the
                    // whole body is in the buffer.
                    for (int n = 0; n < laenge;)
                        n += strom.Read(inhalt, n, laenge - n);
                    // zeilen[0] is the request line, for example "POST /am/register HTTP/1.1", so
                    // element 1 is the path "/am/register" handed to the answer function together
                    // with the UTF-8 body.
                    var antwort = Encoding.UTF8.GetBytes(_antwort(zeilen[0].Split(' ')[1], Encoding.UTF8.GetString(inhalt)));
                    // Content-Length is the UTF-8 byte count of the answer, not its character
                    // count; the two differ when the answer has umlauts.
                    Schreiben(strom, Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + antwort.Length +
                                                              "\r\nConnection: close\r\n\r\n"));
                    Schreiben(strom, antwort);
                }
            }

            static void Schreiben(Stream strom, byte[] daten)
            {
                strom.Write(daten, 0, daten.Length);
                strom.Flush();
            }

            /// <summary>
            /// Stopping the listener refuses further connections; the registration fact uses this
            /// to make the client module unreachable.
            /// </summary>
            public void Dispose() => _listener.Stop();
        }

        /// <summary>
        /// selbst signiertes Zertifikat als PKCS#12-Datei
        /// </summary>
        static X509Certificate2 ErzeugenZertifikat(string pfad, string passwort)
        {
            // BouncyCastle generates a 2048-bit RSA key pair for the certificate below.
            var erzeuger = new RsaKeyPairGenerator();
            erzeuger.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            var paar = erzeuger.GenerateKeyPair();
            // Issuer and subject are the same name, so the certificate signs itself; the CN is the
            // loopback address that the clients connect to.
            var name = new X509Name("CN=127.0.0.1");
            var generator = new X509V3CertificateGenerator();
            // The serial number comes from the current tick count, so certificates created at
            // different ticks get different serials.
            generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            // Validity runs from one day back to one day ahead, which absorbs clock and time zone
            // differences.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(paar.Public);
            var zertifikat = generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", paar.Private));
            var speicher = new Pkcs12StoreBuilder().Build();
            // The key and certificate go into one PKCS#12 entry under the alias "kim", protected
            // with the given password.
            speicher.SetKeyEntry("kim", new AsymmetricKeyEntry(paar.Private), new[] { new X509CertificateEntry(zertifikat) });
            using (var datei = File.Create(pfad))
                speicher.Save(datei, passwort.ToCharArray(), new SecureRandom());
            // The certificate is reloaded from the file so that the .NET object carries the
            // private key that `AuthenticateAsServer` needs.
            return new X509Certificate2(pfad, passwort, X509KeyStorageFlags.Exportable);
        }

        /// <summary>
        /// Registers an account through the view model against both responders, then queries its
        /// status twice: once while the client module answers and once after it is stopped.
        /// </summary>
        [Fact]
        public void RegistrierenKonto_UeberAdminRestDesClientmoduls_StatusRegistriert()
        {
            var ordner = NeuerOrdner();
            var pfx = Path.Combine(ordner, "arbeitsplatz.p12");
            var zertifikat = ErzeugenZertifikat(pfx, "geheim");
            // Die Karten liest der TiAdapter beim Konnektor (EventService GetCards)
            var karten = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/' xmlns:c='http://ws.gematik.de/conn/ConnectorCommon/v5.0'" +
                " xmlns:cs='http://ws.gematik.de/conn/CardService/v8.1' xmlns:cc='http://ws.gematik.de/conn/CardServiceCommon/v2.0'><s:Body>" +
                "<GetCardsResponse xmlns='http://ws.gematik.de/conn/EventService/v7.2'><c:Status><c:Result>OK</c:Result></c:Status><cs:Cards>" +
                "<cs:Card><c:CardHandle>H-SMCB</c:CardHandle><cc:CardType>SMC-B</cc:CardType><cc:Iccsn>80276001</cc:Iccsn><cc:CtId>CT1</cc:CtId>" +
                "<cc:SlotId>1</cc:SlotId><cs:InsertTime>2024-01-02T03:04:05Z</cs:InsertTime><cs:CardHolderName>Praxis</cs:CardHolderName></cs:Card>" +
                "</cs:Cards></GetCardsResponse></s:Body></s:Envelope>";
            // Das Clientmodul führt die registrierten Konten (am/register, am/state)
            var registriert = new HashSet<string>();
            // Answers every path. For /am/register it records "username|cardHandle" taken from the
            // JSON body. /am/cards gets an empty card list. Any other path gets the state
            // "registered" or "unknown" for that pair. Every request is expected to carry a JSON
            // body.
            Func<string, string, string> clientmodul = (pfad, anfrage) =>
            {
                var konto = (string)JObject.Parse(anfrage)["username"] + "|" + (string)JObject.Parse(anfrage)["cardHandle"];
                if (pfad == "/am/register")
                    registriert.Add(konto);
                return pfad == "/am/cards" ? "{\"code\":0,\"cards\":[]}"
                     : "{\"code\":0,\"state\":\"" + (registriert.Contains(konto) ? "registered" : "unknown") + "\"}";
            };
            // The connector responder ignores path and body and always returns the GetCards
            // envelope, whose only card has handle H-SMCB and ICCSN 80276001.
            using (var konnektor = new Antworter(null, (pfad, anfrage) => karten))
            using (var cm = new Antworter(zertifikat, clientmodul))
            {
                var logger = new AccountLogger(ordner, "1");
                var tiAdapter = new TiAdapterClient(ordner, "1");
                var dienste = new TiDienstVerwaltung(new Konnektor(), "1", "M1");
                // Only the EventService is registered. Version 7.2 matches the namespace of the
                // GetCardsResponse, and the URL points at the connector responder's port.
                dienste.SetzenDienste(new List<TiDienst> { new TiDienst { Name = "EventService", DienstVersion = new Version(7, 2, 0), Url = "http://127.0.0.1:" + konnektor.Port + "/" } });
                // ohne die Tabellen über VFPOLEDB: die Konnektordienste, die Init liest, werden gesetzt
                typeof(TiAdapterClient).GetField("_tiDaten", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tiAdapter, new TiDaten(dienste, null, new Prilaria.TI.Konnektor.KonnektorClient()));
                // Das Zertifikat des Clientmoduls gilt in der Prüfung, die der KonnektorClient im Prozess setzt (ServicePointManager);
                // unter Mono prüft HttpClient (SocketsHttpHandler) nur gegen die Vertrauensanker seiner TLS-Einstellungen
                Prilaria.TI.Konnektor.Krypto.hinterlegeZertifikat(zertifikat);
                // `Type.GetType` returns null when Mono.Security is not loadable, and the
                // null-conditional then skips the trust-anchor step; otherwise the test
                // certificate becomes the trust anchor of the default TLS settings.
                var monoTls = Type.GetType("Mono.Security.Interface.MonoTlsSettings, Mono.Security");
                monoTls?.GetProperty("TrustAnchors").SetValue(monoTls.GetProperty("DefaultSettings").GetValue(null), new X509CertificateCollection { zertifikat });
                var aktionen = new Aktionen(tiAdapter, ordner, "1", ordner, logger);
                aktionen.Konnektor = new Konnektor { KonnektorId = 1, ClientId = "CS1" };
                // The CETP entry for workplace "1" supplies the PKCS#12 file and the password that
                // the certificate was saved with.
                aktionen.Konnektor.CetpDaten.Add(new CetpKonfiguration { Arbeitsplatz = "1", ZertifikatPfad = pfx, ZertifikatPasswort = "geheim" });
                aktionen.Mandant = new Mandant { TiMandant = "M1" };
                // Id 1 matches the account's ClientmodulId below, and HttpPort points at the TLS
                // responder.
                aktionen.ClientModule = new List<ClientModulDaten> { new ClientModulDaten { Id = 1, IstIbmModul = true, IpAdresse = "127.0.0.1", HttpPort = cm.Port } };

                // das gewählte angelegte Konto, wie VmAccountManager.AnzeigenZustand seine Ansicht anlegt
                var konto = new KimAccount { Email = "praxis@kim.test", Passwort = new Passwort("Abcdefg1$"), ClientmodulId = 1, Iccsn = "80276001", Status = ErstellungStatusTyp.Angelegt };
                // The callback appends each reported result in order, so indexes 0, 1 and 2 are
                // registration, the first status query and the status query after shutdown.
                var ergebnisse = new List<AktionErgebnisArgs>();
                var vm = new VmZustandAngelegt(new ViewZustandParameter(konto, aktionen, null, ergebnisse.Add, new AccountManagerStatus(), null), logger);

                // The expected entry pairs the account e-mail with H-SMCB, the handle of the card
                // whose ICCSN equals the account's 80276001.
                vm.RegistrierenKonto();
                Assert.Contains("praxis@kim.test|H-SMCB", registriert);
                Assert.Equal(ErstellungStatusTyp.Registriert, konto.Status);
                // das Speichern in EL (kom_acc über VFPOLEDB) ist hier nicht möglich und wird gemeldet
                Assert.True(ergebnisse[0].WarAusnahme);
                Assert.Contains("Ausnahme beim Speichern des Kontos praxis@kim.test", ergebnisse[0].Meldung);

                vm.AbfragenKontoStatus();
                Assert.True(ergebnisse[1].IstOk);
                Assert.Equal("Das Konto praxis@kim.test hat den Status registriert.", ergebnisse[1].Meldung);

                // ist das Clientmodul nicht erreichbar, meldet die Ansicht die Ausnahme des Administrationsmoduls
                cm.Dispose();
                // The listener is stopped, so this query cannot connect and must be reported as an
                // exception.
                vm.AbfragenKontoStatus();
                Assert.True(ergebnisse[2].WarAusnahme);
                Assert.Contains("Ausnahme beim Abfragen des Status des Kontos praxis@kim.test", ergebnisse[2].Meldung);
            }
        }

        [Fact]
        public void OhneTiDaten_VerweigernDieJobsDenStart()
        {
            // Mandant "A" with an empty folder does not initialise to "OK". The jobs below then
            // report that the mandant is not in the TI instead of reporting that initialisation is
            // missing.
            var ordner = NeuerOrdner();
            var client = new AccountManagerClient();
            Assert.NotEqual("OK", client.Initialisierung("A", ordner, "1", false, ordner));
            Assert.Contains("Der Mandant A befindet sich nicht in der TI", client.IstClientmodulAktiv());
            Assert.Contains("nicht in der TI", client.StartenClientModul());
            Assert.Contains("nicht in der TI", client.SetztenRouten());
            Assert.Equal("NEIN", client.SindRoutenGesetzt());
            // ohne EL-Daten kann ti_cm nicht angelegt werden; das Protokoll liegt im Update-Ordner
            Assert.StartsWith("Die neue Tabelle ti_cm konnte nicht erstellt werden weil", client.ErstellenClientmodulDaten(ordner));
            // The conversion log is written into the folder passed to `ErstellenClientmodulDaten`
            // even though the table creation failed.
            Assert.True(File.Exists(Path.Combine(ordner, "konvertierung_clientmodul.txt")));
        }

        [Fact]
        public void OhneInitialisierung_MeldenDieJobsDasFehlendeInitialisieren()
        {
            // ErstellenKimAccount öffnet das WPF-Fenster und läuft unter Mono nicht; die anderen Jobs prüfen ebenso zuerst den Start
            var client = new AccountManagerClient();
            // Without `Initialisierung` the job returns the not-initialised message, and the route
            // query answers "NEIN".
            Assert.Equal("Der AccountManager ist noch nicht initialisiert.", client.IstClientmodulAktiv());
            Assert.Equal("NEIN", client.SindRoutenGesetzt());
        }

        [Fact]
        public void ZustandRegistriert_OhneLesbareKarten_ZeigtDieIccsnDesKontos()
        {
            var ordner = NeuerOrdner();
            // ohne Konnektordaten scheitert das Lesen der Karten mit einer Ausnahme des AccountManagers
            var aktionen = NeueAktionen(ordner);
            // With an empty client module list and no connector data, reading the cards fails.
            aktionen.ClientModule = new List<ClientModulDaten>();
            var konto = new KimAccount { Email = "praxis@kim.test", Passwort = new Passwort("Abcdefg1$"), Iccsn = "80276001", Status = ErstellungStatusTyp.Registriert };
            var vm = new VmZustandRegistriert(new ViewZustandParameter(konto, aktionen, null, e => { }, new AccountManagerStatus(), null), new AccountLogger(ordner, "1"));
            // A failed card read leaves `AlleKarten` null, and the old-card text falls back to the
            // ICCSN stored on the account.
            Assert.Null(vm.AlleKarten);
            Assert.Contains("(ICCSN 80276001)", vm.TextAlteKarte);
        }

        [Fact]
        public void IstClientmodulAktiv_PrueftProzessDerPidDatei()
        {
            var ordner = NeuerOrdner();
            var aktionen = NeueAktionen(ordner);
            // No pid file exists yet, so the module counts as inactive and stopping it only
            // reports that.
            Assert.False(aktionen.IstClientmodulAktiv);
            Assert.Equal("Das Clientmodul ist nicht aktiv.", aktionen.StoppenClientModul());
            var pidDatei = Path.Combine(ordner, "KIM", "clientmodul.pid");
            Directory.CreateDirectory(Path.GetDirectoryName(pidDatei));
            // The current process id followed by CRLF still counts as a running process, so the
            // file content may carry a line break.
            File.WriteAllText(pidDatei, Process.GetCurrentProcess().Id + "\r\n");
            Assert.True(aktionen.IstClientmodulAktiv);
            // int.MaxValue is used as an id that matches no running process, so the check reports
            // inactive.
            File.WriteAllText(pidDatei, int.MaxValue.ToString());
            Assert.False(aktionen.IstClientmodulAktiv);
        }

        [Fact]
        public void StartenClientModul_SchreibtYamlDateienUndMeldetFehlendesProgramm()
        {
            var ordner = NeuerOrdner();
            var aktionen = NeueAktionen(ordner);
            aktionen.Konnektor = new Konnektor { KonnektorId = 3, Url = "konnektor.local", ClientId = "CS1", ServerZertifikatPfad = "konnektor.pem" };
            aktionen.Mandant = new Mandant { TiMandant = "M1" };
            aktionen.ClientModule = new List<ClientModulDaten>
            {
                new ClientModulDaten { Id = 1, IstIbmModul = true, VzdPort = 636, SmtpPort = 465, DienstUrl = "kim.local", KimVersion = "1.5" }
            };

            // Both YAML files exist after this call even though it returns a message instead of
            // starting the module.
            var antwort = aktionen.StartenClientModul(CmLoggingSufe.Warnung, true, false);

            Assert.Contains("Konnektorzertifikats", antwort);
            var yaml = File.ReadAllText(Path.Combine(ordner, "KIM", "konfiguration.yml"));
            Assert.Contains("loglevel: WARNING", yaml);
            Assert.Contains("- id: \"3\"", yaml);
            Assert.Contains("  url: http://konnektor.local/connector.sds", yaml);
            Assert.Contains("  ldapurl: ldaps://konnektor.local:636", yaml);
            Assert.Contains("version: \"1.5\"", yaml);
            var admin = File.ReadAllText(Path.Combine(ordner, "KIM", "admin.yml"));
            Assert.Contains("mandantid: \"M1\"", admin);
            Assert.Contains("workplaceid: \"1\"", admin);
            // No userId line is written to admin.yml for this configuration.
            Assert.DoesNotContain("userId", admin);
            // die Zertifikate wurden nicht gesetzt, also gibt es noch keine Vergleichsdatei
            Assert.False(File.Exists(Path.Combine(ordner, "KIM", "vergleich.dat")));
        }

        [Fact]
        public void VergleichBinaer_ErkenntGeaenderteZertifikateNachLesenDerDatei()
        {
            var pfad = Path.Combine(NeuerOrdner(), "vergleich.dat");
            var konnektor = new KonnektorDaten { KonnektorId = 2, KonnektorZertifikat = "k.pem", ClientZertifikat = "c.p12", ClientZertifikatPasswort = new Passwort("geheim") };
            var cm = new ClientModulDaten { ClientModulZertifikat = "m.p12", ClientModulZertifikatPasswort = new Passwort("mail"), MasterPasswort = new Passwort("master") };
            var geschrieben = new VergleichBinaer();
            geschrieben.SetzenKonnektorZertifikat(2, "k.pem", "c.p12", new Passwort("geheim"));
            geschrieben.SetzenMailZertifikat("m.p12", new Passwort("mail"));
            geschrieben.SetzenMasterPasswort(new Passwort("master"));
            // The file is written from the values set above; the check below shows that the
            // password "geheim" does not appear in its text.
            geschrieben.SchreibenDatei(pfad);
            Assert.DoesNotContain("geheim", File.ReadAllText(pfad));

            var gelesen = new VergleichBinaer();
            gelesen.LesenDatei(pfad);
            var konnektoren = new List<KonnektorDaten> { konnektor };
            // After reading the file back, data identical to what was written compares as
            // `IstGleich`.
            Assert.Equal(VergleichBinaerErgebnis.IstGleich, gelesen.VergleichenDateien(konnektoren, cm, false));
            // Changing the master password and the connector client password makes both sides
            // unequal. With the last argument true, the expected flags also include
            // `TiZertifikatUngleich`, combined with a bitwise or.
            cm.MasterPasswort = new Passwort("neu");
            konnektor.ClientZertifikatPasswort = new Passwort("anders");
            Assert.Equal(VergleichBinaerErgebnis.KonnektorUngleich | VergleichBinaerErgebnis.ClientmodulUngleich | VergleichBinaerErgebnis.TiZertifikatUngleich,
                gelesen.VergleichenDateien(konnektoren, cm, true));
        }

        [Fact]
        public void LdapManager_NimmtNurDasHinterlegteServerzertifikatDesKonnektors()
        {
            var ordner = NeuerOrdner();
            var konnektor = ErzeugenZertifikat(Path.Combine(ordner, "konnektor.p12"), "x");
            var anderer = ErzeugenZertifikat(Path.Combine(ordner, "anderer.p12"), "x");
            var cer = Path.Combine(ordner, "konnektor.cer");
            File.WriteAllBytes(cer, konnektor.RawData);
            // Only the konnektor certificate is written as DER to the .cer file that `LdapManager`
            // receives.
            var ldap = new LdapManager("konnektor.local", 636, "", "", cer);
            // The private callback is reached through reflection and invoked with a null first
            // argument and the presented certificate.
            var pruefen = typeof(LdapManager).GetMethod("VerifizierenServerZertifikat", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True((bool)pruefen.Invoke(ldap, new object[] { null, konnektor }));
            // A second self-signed certificate with the same subject is rejected, so the check
            // goes beyond the name.
            Assert.False((bool)pruefen.Invoke(ldap, new object[] { null, anderer }));
        }

        [Fact]
        public void Passwort_RegelnDerGematik()
        {
            // "abc" breaks the length, uppercase and digit rules at once, and all three messages
            // appear in one text.
            var text = new Passwort("abc").TestenKontoPasswort();
            Assert.Contains("mindestens 8 Zeichen", text);
            Assert.Contains("Großbuchstaben", text);
            Assert.Contains("Ziffern", text);
            // The space and the backslash are both named as forbidden special characters.
            Assert.Contains("unzulässigen Sonderzeichen ' \\'", new Passwort("Abcdefg1 \\").TestenKontoPasswort());
            // An empty string means the password meets every rule.
            Assert.Equal("", new Passwort("Abcdefg1$").TestenKontoPasswort());
            var erzeugt = new Passwort();
            // A generated password of length 16 passes the same rules and sets `WurdeGeaendert`.
            erzeugt.ErstellenPasswort(16);
            Assert.Equal(16, erzeugt.Wert.Length);
            Assert.Equal("", erzeugt.TestenKontoPasswort());
            Assert.True(erzeugt.WurdeGeaendert);
        }
    }
}
