using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prilaria.TI.Konnektor;
using Prilaria.TiAdapter;
using Prilaria.TiAdapter.Daten;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Exceptions;
using Prilaria.Konfigurationsdialog.Logging;
using Xunit;

namespace Backend.Tests
{
    // The validations derive from WPF's ValidationRule (PresentationFramework), which Mono lacks; the
    // DataManager runs here without the EL database (no VFP OLE DB provider) and without a Konnektor.
    public class KonfigurationsdialogTests
    {
        static DataManager Erstellen(out string elPfad)
        {
            elPfad = Path.Combine(Path.GetTempPath(), "konfig" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(elPfad);
            var info = new Verbindungsinformationen { ElPfad = elPfad, Elmandant = "A", Arbeitsplatz = "PLATZ1" };
            return new DataManager(info, new KonfigurationLogger(elPfad, "PLATZ1"));
        }

        [Fact]
        public void AdmindatenOhneKonnektorNichtKorrekt()
        {
            var dataManager = Erstellen(out _);
            Assert.False(dataManager.KorrekteAdmindatenEingetragen);
            Assert.True(string.IsNullOrEmpty(dataManager.GibKonnektorAdmin().Kontoname));
            // Without a Konnektor to log in to, the data are refused and not stored.
            Assert.False(dataManager.UeberpruefenAdminDaten("admin", "geheim"));
            Assert.False(dataManager.KorrekteAdmindatenEingetragen);
        }

        [Fact]
        public void FehlerOhneDatenbankGemeldetUndProtokolliert()
        {
            var dataManager = Erstellen(out string elPfad);
            Assert.Throws<KonfigurationsdialogException>(() => dataManager.GibVerbundenenKonnektor());
            Assert.False(dataManager.LoeschenCetpKonfiguration("PLATZ1"));
            var log = Directory.GetFiles(Path.Combine(elPfad, "Logs", "Konfigurationsdialog")).Single();
            Assert.Contains("CETP-Konfiguration für den Arbeitsplatz PLATZ1", File.ReadAllText(log));
        }

        // Against the Konnektor stand-in: an id already gone on the Konnektor (4102) does not stop the ids after it.
        [Fact]
        public void LoescheAbonniertesEreignis_NachSchonEntferntemWeiter()
        {
            Erstellen(out string elPfad);
            using (var server = new KonnektorServer.KonnektorServer())
            {
                int port = KonnektorAttrappe.FreierPort();
                server.Starten(port);
                var konnektor = new Konnektor { Url = "127.0.0.1" };
                konnektor.CetpDaten.Add(new CetpKonfiguration { Arbeitsplatz = "PLATZ1", ArbeitsplatzIpv4 = "127.0.0.1", Port = KonnektorAttrappe.FreierPort() });
                var dienste = new TiDienstVerwaltung(konnektor, "PLATZ1", "M1");
                dienste.SetzenDienste(new List<TiDienst> { new TiDienst { Name = "EventService", DienstVersion = new Version(7, 2, 0), Url = "http://127.0.0.1:" + port + "/EventService" } });
                var client = new KonnektorClient();
                // Without the EL tables (VFPOLEDB), what Init reads is set directly.
                var tiAdapter = new TiAdapterClient(elPfad, "PLATZ1");
                typeof(TiAdapterClient).GetField("_tiDaten", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tiAdapter, new TiDaten(dienste, new ElDaten(elPfad, "A"), client));
                typeof(TiAdapterClient).GetProperty("KonnektorDaten").SetValue(tiAdapter, konnektor);
                typeof(TiAdapterClient).GetProperty("DienstVerwaltung", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(tiAdapter, dienste);
                var manager = new EreignisManager();
                var info = new Verbindungsinformationen { ElPfad = elPfad, Elmandant = "A", Arbeitsplatz = "PLATZ1" };
                Assert.True(manager.Initialisieren(tiAdapter, new KonfigurationLogger(elPfad, "PLATZ1"), info, client));
                var ereignisClient = (EreignisClient)typeof(EreignisManager).GetField("_ereignisClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                try
                {
                    string aboId = tiAdapter.AbonnierenEreignis(ereignisClient, "CARD/INSERTED", "").AboId;

                    manager.LoescheAbonniertesEreignis(new List<string> { "schon-weg", aboId });

                    Assert.Empty(tiAdapter.GibAbonnierteEreignisse());
                }
                finally { tiAdapter.BeendenEreignisVerwaltung(ereignisClient); }
            }
        }
    }
}
