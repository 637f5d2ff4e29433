/*
 * Integration tests that run the xArchiv client and the Schnittstelle wrapper against an
 * in-process XArchivServer. Each test seeds the server with one examination for patient 4711 and
 * writes a ServiceProvider ini under a fresh temp directory to point clients at it. Each
 * server-backed test runs its async body in a separate AppDomain through InEigenerDomain, and Sync
 * blocks on the body's task. Other tests check patient counting and thumbnail settings stored
 * under a redirected XDG_DATA_HOME.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Prilaria.xArchiv;
using x.archiv.Body;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Dtos.xArchiv;
using Xunit;

namespace Backend.Tests
{
    public class XArchivTests
    {
        /// <summary>
        /// Builds the server with examination U1 for patient 4711 holding document "17", and writes
        /// its ini into the SeP subfolder that both XArchivClient and Schnittstelle are given.
        /// </summary>
        static XArchivServer.XArchivServer Server(string elPfad)
        {
            // Format "N" gives 32 hex digits without dashes; the first six make a short per-test
            // name after the "XA" prefix.
            var server = new XArchivServer.XArchivServer("XA" + Guid.NewGuid().ToString("N").Substring(0, 6));
            var u = new XArchivServer.Untersuchung { PatientId = "4711", Id = "U1", Beschreibung = "Thorax", Kategorie = "Röntgen", Datum = new DateTime(2024, 3, 1), Speicherdatum = new DateTime(2024, 3, 2) };
            u.Dokumente.Add("17");
            server.Untersuchungen.Add(u);
            server.SchreibeServiceProviderIni(Path.Combine(elPfad, "SeP"));
            return server;
        }

        // Schnittstelle fixes 006's process-wide ServiceProvider client (ConnectionAdapter) on first use:
        // a domain of its own keeps that from the other tests.
        static void InEigenerDomain(CrossAppDomainDelegate test)
        {
            var domain = AppDomain.CreateDomain("xArchiv", null, AppDomain.CurrentDomain.SetupInformation);
            try { domain.DoCallBack(test); }
            finally { AppDomain.Unload(domain); }
        }

        // xunit's exceptions do not cross domains; their text does.
        static void Sync(Func<Task> test)
        {
            try { test().GetAwaiter().GetResult(); }
            catch (Exception e) { throw new Exception(e.ToString()); }
        }

        /// <summary>
        /// Each call creates a new directory under the system temp path; nothing here deletes it
        /// afterwards.
        /// </summary>
        static string TempDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xa" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void XArchivClient_OpenDocument_ReachesServerWithContext() => InEigenerDomain(() => Sync(OpenDocument));

        static async Task OpenDocument()
        {
            var elPfad = TempDir();
            using var server = Server(elPfad);
            using var client = new XArchivClient { ElPfad = elPfad, Mandant = "A", PatNr = "4711", Station = "1", Login = "dr" };

            // The document number goes in as the int 17 and must reach the server as the string
            // "17" in a single Auftrag.
            await client.OpenDocumentAsync(17);

            var auftrag = Assert.Single(server.Auftraege);
            Assert.Equal(("4711", "17"), (auftrag.PatientId, auftrag.Wert));
            // The context must end with the client's Login and then its Mandant, here ":dr:A".
            Assert.EndsWith(":dr:A", auftrag.Kontext);
            // A document the server does not know: the failed request is logged, not thrown to the caller.
            await client.OpenDocumentAsync(18);
            // Single requires exactly one log file in Logs/Dokumentenverwaltung and throws if
            // there is none or more than one.
            Assert.Contains("xArchiv-Dokuments 18", File.ReadAllText(Directory.GetFiles(Path.Combine(elPfad, "Logs", "Dokumentenverwaltung")).Single()));
            // The SignalR session reports the patient open in this client.
            for (var i = 0; i < 100 && server.Sitzungen.Count == 0; i++) await Task.Delay(100);
            Assert.Equal("4711", (string)server.Sitzungen.First()["patientId"]);
        }

        [Fact]
        public void Schnittstelle_PingEchoExaminationsSettings() => InEigenerDomain(() => Sync(PingEchoExaminationsSettings));

        static async Task PingEchoExaminationsSettings()
        {
            var elPfad = TempDir();
            using var server = Server(elPfad);
            using var s = new Schnittstelle(Path.Combine(elPfad, "SeP"), () => new CurrentContextDto { PatientId = "4711" });

            Assert.Equal(HttpStatusCode.OK, await s.PingAsync());
            // An unreachable address must come back as ServiceUnavailable rather than as an
            // exception.
            Assert.Equal(HttpStatusCode.ServiceUnavailable, await s.PingAsync("127.0.0.1", 1, default));
            Assert.Equal((HttpStatusCode.OK, "hallo"), await s.EchoAsync("hallo"));
            Assert.False(await s.HasApiKeyAsync());
            var (status, untersuchungen) = await s.GetExaminationInformationAsync("4711", new MediDokExaminationQueryDto());
            // U1 holds the one document "17", so its NumberOfDocuments is 1.
            Assert.Equal(1, Assert.Single(untersuchungen).NumberOfDocuments);
            Assert.Equal(new[] { "Röntgen" }, (await s.GetCategoryListAsync()).categoryList);
            // An empty document value must be rejected with ArgumentNullException.
            await Assert.ThrowsAsync<ArgumentNullException>(() => s.OpenDocument(ContextCreator.GetContext("u", "p"), "4711", ""));

            // Saving and then loading the Kartei settings checks that both values make the round
            // trip.
            await s.SaveKarteiSettingsAsync(new KarteikarteDto { Kat0 = "Röntgen", CreateRueckschriebForSaveDate = true });
            var kartei = await s.LoadKarteiSettingsAsync();
            Assert.Equal(("Röntgen", true), (kartei.Kat0, kartei.CreateRueckschriebForSaveDate));
        }

        [Fact]
        public void Schnittstelle_GetExaminationInformation_SendsQuery() => InEigenerDomain(() => Sync(ExaminationQuery));

        static async Task ExaminationQuery()
        {
            var elPfad = TempDir();
            using var server = Server(elPfad);
            server.Untersuchungen.Add(new XArchivServer.Untersuchung { PatientId = "4711", Id = "U2" });
            using var s = new Schnittstelle(Path.Combine(elPfad, "SeP"), () => new CurrentContextDto { PatientId = "4711" });

            // With U1 and U2 stored, offset 1 skips U1 and limit 1 stops after U2, which shows the
            // paging fields reach the server.
            var (_, untersuchungen) = await s.GetExaminationInformationAsync("4711", new MediDokExaminationQueryDto { offset = 1, limit = 1 });
            Assert.Equal("U2", Assert.Single(untersuchungen).Id);
        }

        [Fact]
        public void PatientsWithCount_CountsEachPatientOnce()
        {
            // Enumerable.Repeat yields the same PatientDto instance four times, and count must
            // still be 4.
            Assert.Equal(4, new PatientsWithCount(Enumerable.Repeat(new PatientDto(), 4)).count);
        }

        [Fact]
        public async Task LocalSettingsProvider_WritesAndReadsThumbnailSettings()
        {
            // The previous value is kept so the finally block can restore it for the rest of the
            // process.
            var alt = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", TempDir());
            try
            {
                var provider = new LocalSettingsProvider();
                // With nothing saved yet in the new directory, Topmost must load as false.
                Assert.False((await provider.LoadThumbnailSettings()).Topmost);
                await provider.SaveThumbnailSettings(new ThumbnailSettings { Topmost = true, SortProperty = "Datum" });
                // A second provider instance is used so the values must come from what the first
                // one saved.
                var gelesen = await new LocalSettingsProvider().LoadThumbnailSettings();
                Assert.Equal((true, "Datum"), (gelesen.Topmost, gelesen.SortProperty));
            }
            finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", alt); }
        }
    }
}
