using System;
using System.IO;
using System.Linq;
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
    }
}
