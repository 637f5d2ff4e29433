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

namespace Backend.Tests
{
    public class AccountManagerTests
    {
        static string NeuerOrdner()
        {
            var pfad = Path.Combine(Path.GetTempPath(), "am_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pfad);
            return pfad;
        }

        static Aktionen NeueAktionen(string ordner) =>
            new Aktionen(new TiAdapterClient(ordner, "1"), ordner, "1", ordner, new AccountLogger(ordner, "1"));

        [Fact]
        public void OhneTiDaten_VerweigernDieJobsDenStart()
        {
            var ordner = NeuerOrdner();
            var client = new AccountManagerClient();
            Assert.NotEqual("OK", client.Initialisierung("A", ordner, "1", false, ordner));
            Assert.Contains("Der Mandant A befindet sich nicht in der TI", client.IstClientmodulAktiv());
            Assert.Contains("nicht in der TI", client.StartenClientModul());
            Assert.Contains("nicht in der TI", client.SetztenRouten());
            Assert.Equal("NEIN", client.SindRoutenGesetzt());
            // ohne EL-Daten kann ti_cm nicht angelegt werden; das Protokoll liegt im Update-Ordner
            Assert.StartsWith("Die neue Tabelle ti_cm konnte nicht erstellt werden weil", client.ErstellenClientmodulDaten(ordner));
            Assert.True(File.Exists(Path.Combine(ordner, "konvertierung_clientmodul.txt")));
        }

        [Fact]
        public void IstClientmodulAktiv_PrueftProzessDerPidDatei()
        {
            var ordner = NeuerOrdner();
            var aktionen = NeueAktionen(ordner);
            Assert.False(aktionen.IstClientmodulAktiv);
            Assert.Equal("Das Clientmodul ist nicht aktiv.", aktionen.StoppenClientModul());
            var pidDatei = Path.Combine(ordner, "KIM", "clientmodul.pid");
            Directory.CreateDirectory(Path.GetDirectoryName(pidDatei));
            File.WriteAllText(pidDatei, Process.GetCurrentProcess().Id + "\r\n");
            Assert.True(aktionen.IstClientmodulAktiv);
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
            geschrieben.SchreibenDatei(pfad);
            Assert.DoesNotContain("geheim", File.ReadAllText(pfad));

            var gelesen = new VergleichBinaer();
            gelesen.LesenDatei(pfad);
            var konnektoren = new List<KonnektorDaten> { konnektor };
            Assert.Equal(VergleichBinaerErgebnis.IstGleich, gelesen.VergleichenDateien(konnektoren, cm, false));
            cm.MasterPasswort = new Passwort("neu");
            konnektor.ClientZertifikatPasswort = new Passwort("anders");
            Assert.Equal(VergleichBinaerErgebnis.KonnektorUngleich | VergleichBinaerErgebnis.ClientmodulUngleich | VergleichBinaerErgebnis.TiZertifikatUngleich,
                gelesen.VergleichenDateien(konnektoren, cm, true));
        }

        [Fact]
        public void Passwort_RegelnDerGematik()
        {
            var text = new Passwort("abc").TestenKontoPasswort();
            Assert.Contains("mindestens 8 Zeichen", text);
            Assert.Contains("Großbuchstaben", text);
            Assert.Contains("Ziffern", text);
            Assert.Contains("unzulässigen Sonderzeichen ' \\'", new Passwort("Abcdefg1 \\").TestenKontoPasswort());
            Assert.Equal("", new Passwort("Abcdefg1$").TestenKontoPasswort());
            var erzeugt = new Passwort();
            erzeugt.ErstellenPasswort(16);
            Assert.Equal(16, erzeugt.Wert.Length);
            Assert.Equal("", erzeugt.TestenKontoPasswort());
            Assert.True(erzeugt.WurdeGeaendert);
        }
    }
}
