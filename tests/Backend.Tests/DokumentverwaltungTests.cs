/*
 * Tests the document-management logic with plain objects and Moq fakes. It covers location, text
 * and date filters, the filter lists built from documents, relationship ordering, file naming, and
 * PDF extraction from a stored mail. It also covers mapping database rows into documents and the
 * command centre's upload, bundling and download paths, including their failures. Dok builds a
 * minimal document whose ID is also its title. VerbindungMit fakes a connection that answers
 * queries from one prepared table. Zentrale wraps a given ePA query with empty mocks for the other
 * services. The static code lists (Alle) assigned here stay set for later tests in the same
 * process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DateiTypChecker.Interface;
using MimeKit;
using Moq;
using Org.BouncyCastle.Cms;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.Logic;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Epa;
using Prilaria.Logger;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Xunit;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;

namespace Backend.Tests
{
    public class DokumentverwaltungTests
    {
        private static Dokument Dok(string id, params SpeicherortTyp[] orte)
        {
            // The ID is reused as the title so each document can be told apart in filters and
            // assertion output.
            return new Dokument { Speicherort = orte.ToList(), ContainerEpaDokument = new ContainerEpaDokument { DocumentEntryUniqueId = id, Titel = id } };
        }

        private static Filter<SpeicherortTyp> Ort(SpeicherortTyp ort, bool gesetzt)
        {
            return new Filter<SpeicherortTyp> { Inhalt = ort, Gesetzt = gesetzt };
        }

        [Fact]
        public void FilterChecker_OrtTextUndDatum()
        {
            var checker = new FilterChecker();
            var epa = Dok("1", SpeicherortTyp.Epa);
            var orte = new[] { Ort(SpeicherortTyp.Lokal, true), Ort(SpeicherortTyp.Epa, false) };
            // Traced: with Lokal checked and Epa unchecked, a document only in the ePA is filtered
            // out, but one also stored locally passes. Once Lokal is unchecked too, nothing is
            // checked and the ePA-only document passes.
            Assert.False(checker.OrtFilterCheck(epa, orte));
            Assert.True(checker.OrtFilterCheck(Dok("2", SpeicherortTyp.Epa, SpeicherortTyp.Lokal), orte));
            orte[0].Gesetzt = false;
            Assert.True(checker.OrtFilterCheck(epa, orte));

            epa.ContainerEpaDokument.Autor.Add(new IheAutor { Nachname = "Müller" });
            // A leading space and capitals still match the author's surname, so the search is a
            // case-insensitive substring match.
            Assert.True(checker.TextFilterCheck(epa, " MÜLL"));
            Assert.False(checker.TextFilterCheck(epa, "Meier"));

            // The date is given as yyyyMMdd. The range starting on that same day includes it, so
            // the start bound is inclusive; the April range excludes it.
            epa.ContainerEpaDokument.CreationTime = new VarDateTime("20230315");
            Assert.True(checker.DatumFilterCheck(epa, Tuple.Create(new DateTime(2023, 3, 15), new DateTime(2023, 3, 31))));
            Assert.False(checker.DatumFilterCheck(epa, Tuple.Create(new DateTime(2023, 4, 1), new DateTime(2023, 4, 30))));
        }

        [Fact]
        public void FilterListen_SortierenAusUndBehaltenGesetzte()
        {
            Dokument a = Dok("a", SpeicherortTyp.Epa), b = Dok("b", SpeicherortTyp.Lokal);
            var liste = new List<Dokument> { a, b };
            // Removes, in place from liste, each document that has no checked location; with only
            // Lokal checked, the ePA-only document a drops out.
            new FilterListenSortierer().NachOrtAussortieren(liste, new List<Dokument> { a, b }, new[] { Ort(SpeicherortTyp.Lokal, true) });
            Assert.Equal(new[] { b }, liste);

            int geaendert = 0;
            var alt = new[] { Ort(SpeicherortTyp.Epa, true), Ort(SpeicherortTyp.Elga, true), Ort(SpeicherortTyp.Lokal, false) };
            // Traced: the old list has Epa and Elga checked and Lokal unchecked, and both
            // documents are in the ePA. The result keeps Epa and Elga, still checked, and drops
            // Lokal. Elga stays although no document has it, because checked entries are kept.
            var neu = new FilterListenAktualisierer().AktualisiereOrtListe((s, e) => geaendert++, alt, new List<Dokument> { a, Dok("c", SpeicherortTyp.Epa) }).ToList();
            Assert.Equal(new[] { SpeicherortTyp.Epa, SpeicherortTyp.Elga }, neu.Select(f => f.Inhalt).ToArray());
            Assert.All(neu, f => Assert.True(f.Gesetzt));
            neu[0].Gesetzt = false;
            // The callback count is read only after one entry of the new list is unchecked, and it
            // must be exactly 1.
            Assert.Equal(1, geaendert);
        }

        [Fact]
        public void RelationshipManager_OrdnetTeNachZeitUndHaengtAn()
        {
            // Builds an ELGA entry whose DokDtim holds GUID, date and time as line-separated
            // key=value pairs. Both entries share GUID g1 and differ only in time.
            Dokument Te(string id, string zeit)
            {
                var d = Dok(id, SpeicherortTyp.Elga);
                d.DokDtim = "GUID=g1\r\nDate=01.03.2023\r\nTime=" + zeit;
                return d;
            }
            Dokument spaet = Te("t2", "12:00"), frueh = Te("t1", "08:00"), anhang = Dok("d1", SpeicherortTyp.Lokal);
            // The local document appends (APND) to t2, so it is expected after its target in the
            // result.
            anhang.ContainerEpaDokument.Relation = new Relationship { RelationTyp = RelationshipTyp.APND, RelationTarget = "t2" };

            var ergebnis = new RelationshipManager().SetRelationships(new List<Dokument> { anhang }, new List<Dokument>(), new List<Dokument> { spaet, frueh }, new List<Dokument>());

            // The result runs from the earlier to the later ELGA entry, then the appended
            // document. The later entry is pointed at the earlier one.
            Assert.Equal(new[] { frueh, spaet, anhang }, ergebnis);
            Assert.Equal("t1", spaet.ContainerEpaDokument.Relation.RelationTarget);
            // Status ends false for both ELGA entries and true for the appended document.
            Assert.Equal(new[] { false, false, true }, ergebnis.Select(d => d.ContainerEpaDokument.Status));
        }

        [Fact]
        public void RelationshipManager_BehaeltBefundOhneGuid()
        {
            // A finding whose be_dtim is blank carries no GUID property.
            var befund = Dok("b1", SpeicherortTyp.Lokal);

            // The document must come back even though it cannot be grouped with anything.
            var ergebnis = new RelationshipManager().SetRelationships(new List<Dokument>(), new List<Dokument> { befund }, new List<Dokument>(), new List<Dokument>());

            Assert.Equal(new[] { befund }, ergebnis);
        }

        [Fact]
        public void DateiSpeicherung_NaechsterDateinameUndPdfAusEml()
        {
            // A fresh GUID-named ElPfad gives each test an empty quarter folder, so numbering
            // starts from nothing.
            var kontext = new Kontext { ElPfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), ElNr = "123456", Mandant = "A" };
            var pfadHelfer = new PfadHelfer(kontext);
            var speicherung = new DateiSpeicherung(kontext, new Mock<IDokumentDataService>().Object, new Mock<ILogger>().Object, pfadHelfer);
            var ordner = pfadHelfer.GibFilesQuartalsOrdner(DateTime.Now);
            // Names are d, the ElNr and a three-digit counter inside the quarter folder. An empty
            // folder gives 001, and the extension follows the MIME type.
            Assert.Equal(Path.Combine(ordner, "d123456_001.pdf"), speicherung.ErstelleDateiPfad("application/pdf"));
            File.WriteAllText(Path.Combine(ordner, "d123456_004.tif"), "");
            // An existing _004 file leads to _005, even though the extensions differ. So numbering
            // continues after the number already in use, and with a null MIME type the given
            // extension is used.
            Assert.Equal(Path.Combine(ordner, "d123456_005.txt"), speicherung.ErstelleDateiPfad(null, ".txt"));

            var pdf = new MimePart("application", "pdf") { Content = new MimeContent(new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4"))), FileName = "brief.pdf" };
            // Marks the PDF part as a signed eAB document. GibPdfPfad has to pick this part out of
            // the mail and return a file path holding its decoded bytes.
            pdf.Headers[HeaderId.ContentDescription] = "eAB-PDF-signed";
            var mail = new MimeMessage { Body = new Multipart("mixed") { new TextPart("plain") { Text = "Brief" }, pdf } };
            var eml = Path.Combine(ordner, "brief.eml");
            mail.WriteTo(eml);
            var dok = Dok(Guid.NewGuid().ToString(), SpeicherortTyp.Lokal);
            dok.ContainerEpaDokument.Dateipfad = eml;
            Assert.Equal("%PDF-1.4", File.ReadAllText(speicherung.GibPdfPfad(dok)));
        }

        // A connection whose command answers every query with the rows of the table.
        private static Mock<IDbConnection> VerbindungMit(DataTable tabelle)
        {
            var befehl = new Mock<IDbCommand>();
            // Parameters comes from a real SqlCommand, so the service can add and read parameters
            // as it would on a real command.
            befehl.Setup(x => x.Parameters).Returns(new SqlCommand().Parameters);
            befehl.Setup(x => x.CreateParameter()).Returns(() => new SqlParameter());
            // The reader is created once here, and each ExecuteReader call returns that same
            // instance.
            befehl.Setup(x => x.ExecuteReader()).Returns(tabelle.CreateDataReader());
            var verbindung = new Mock<IDbConnection>();
            verbindung.Setup(x => x.CreateCommand()).Returns(befehl.Object);
            return verbindung;
        }

        [Fact]
        public void DokDokService_MapptZeileAufDokument()
        {
            // The code lists come from the value sets at start; here only what the row needs.
            IHEXDSclassCode.Alle = (IHEXDSclassCode.Alle ?? new IHEXDSclassCode[0]).Append(new IHEXDSclassCode("BRI", "Brief", "", "1.3.6.1.4.1.19376.3.276.1.5.8", "", "")).ToList();
            // Code lookups run against these static lists. The ??= fills an empty list only where
            // no earlier test set one, since Alle is shared across the process.
            IHEXDStypeCode.Alle ??= new IHEXDStypeCode[0];
            IHEXDSpracticeSettingCode.Alle ??= new IHEXDSpracticeSettingCode[0];
            IHEXDShealthcareFacilityTypeCode.Alle ??= new IHEXDShealthcareFacilityTypeCode[0];
            IHEXDSformatCodeDE.Alle ??= new IHEXDSformatCodeDE[0];
            IHEXDScontentTypeCode.Alle ??= new IHEXDScontentTypeCode[0];
            var tabelle = new DataTable();
            // Every text column defaults to an empty string, so columns the row leaves unset read
            // as blank, not DBNull.
            foreach (var spalte in ("dok_uuid dok__art dok_arto dok__typ dok_typo dok_form dok_foro dok__ort dok_cont dok_cono dok__bed dok_spec dok__gyr dok__pro " +
                                    "dok_dtim dok_save dok_text dok_mios dok_crdt dok_tite dok_fach dok_faco dok_einr dok_eino dok_mime dok_komm dok_spra dok_star dok_stop dok_stat dok_bezi dok_ziel").Split(' '))
                tabelle.Columns.Add(spalte).DefaultValue = "";
            tabelle.Columns.Add("dok__dat", typeof(DateTime));
            tabelle.Columns.Add("dok__del", typeof(DateTime));
            var zeile = tabelle.NewRow();
            // Traced by the assertions: dok__ort b becomes Epa then Lokal, and dok__typ BRI
            // resolves through the class code added above. dok_stat D gives Status false, dok_bezi
            // R gives RevisionOf towards dok_ziel, and a dok__del date marks the document deleted.
            zeile["dok_uuid"] = "2.25.1"; zeile["dok__ort"] = "b"; zeile["dok__typ"] = "BRI"; zeile["dok_typo"] = "1.3.6.1.4.1.19376.3.276.1.5.8";
            zeile["dok_stat"] = "D"; zeile["dok_bezi"] = "R"; zeile["dok_ziel"] = "2.25.0"; zeile["dok__del"] = new DateTime(2023, 2, 1);
            tabelle.Rows.Add(zeile);
            var verbindung = VerbindungMit(tabelle);

            var dokumente = new List<Dokument>();
            // GibAlleDokumente fills the list it is given instead of returning one.
            new DokDokService(new Mock<ILogger>().Object, new QryHelper(), new Kontext { ElNr = "1" }).GibAlleDokumente(verbindung.Object, dokumente);

            var dok = Assert.Single(dokumente);
            Assert.Equal(new[] { SpeicherortTyp.Epa, SpeicherortTyp.Lokal }, dok.Speicherort.ToArray());
            Assert.Equal("BRI", dok.ContainerEpaDokument.Typ.Code);
            Assert.False(dok.ContainerEpaDokument.Status);
            Assert.Equal(RelationshipTyp.RevisionOf, dok.ContainerEpaDokument.Relation.RelationTyp);
            Assert.True(dok.Deleted);
        }

        [Fact]
        public void EabService_LiestArztbriefZeile()
        {
            IHEXDSclassCode.Alle ??= new IHEXDSclassCode[0];
            var jahr = DateTime.Now.Year;
            var kontext = new Kontext { ElPfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), ElNr = "123456", Mandant = "A" };
            // Creates an empty yearly eab file under Data; the rows themselves come from the fake
            // connection.
            Directory.CreateDirectory(Path.Combine(kontext.ElPfad, "Data"));
            File.WriteAllText(Path.Combine(kontext.ElPfad, "Data", $"eab_{jahr}.dbf"), "");
            var tabelle = new DataTable();
            foreach (var spalte in "eab__pat eab__pro eab__typ eab_file eab_info eab__gyr eab___id".Split(' '))
                tabelle.Columns.Add(spalte).DefaultValue = "";
            tabelle.Columns.Add("eab__dat", typeof(DateTime));
            var zeile = tabelle.NewRow();
            // eab__pro becomes DokPro, eab__typ a becomes EArztA, and Titel=Brief in eab_info
            // becomes the title. The date falls in the current year.
            zeile["eab__pat"] = "123456"; zeile["eab__pro"] = "P1"; zeile["eab__typ"] = "a"; zeile["eab_info"] = "Titel=Brief"; zeile["eab___id"] = "2.25.7";
            zeile["eab__dat"] = new DateTime(jahr, 1, 2);
            tabelle.Rows.Add(zeile);
            var verbindung = VerbindungMit(tabelle);
            var pkb = new Mock<IPkbService>();
            // The treatment period comes back as start and end year strings, both set to the
            // current year.
            pkb.Setup(x => x.GibBehandlungszeitraum(It.IsAny<IDbConnection>())).Returns(Tuple.Create(jahr.ToString(), jahr.ToString()));

            var dok = Assert.Single(new EabService(new Mock<ILogger>().Object, kontext, pkb.Object).GibEabs(verbindung.Object));

            Assert.Equal("P1", dok.DokPro);
            Assert.Equal(EintragTyp.EArztA, dok.DokBed);
            Assert.Equal("Brief", dok.ContainerEpaDokument.Titel);
        }

        // A command centre over the given ePA query, with a blank mock for every other service.
        private static KommandoZentrale Zentrale(IEpaAbfrage epa, Action<bool, Dokument> aenderung = null)
        {
            var kontext = new Kontext { ElPfad = Path.GetTempPath(), ElNr = "1", Mandant = "A" };
            // The ePA query is supplied through a factory returning a completed task. The change
            // callback defaults to a no-op, so tests that do not watch changes can omit it.
            return new KommandoZentrale(() => Task.FromResult(epa), new Mock<IDateiSpeicherung>().Object, new Mock<IDokumentDataService>().Object, new Mock<IDateiTypCheck>().Object,
                                        new Mock<ILogger>().Object, aenderung ?? ((neu, dok) => { }), kontext, null, new PfadHelfer(kontext), null, null);
        }

        [Fact]
        public async Task KommandoZentrale_MultiUploadBehaeltLokal()
        {
            var dok = Dok("2.25.3", SpeicherortTyp.Lokal);
            dok.ContainerEpaDokument.Dateipfad = "d1_001.pdf";
            var epa = new Mock<IEpaAbfrage>();
            // The result has no error set, which the command centre treats as success.
            epa.Setup(x => x.UploadEpaDokumente(It.IsAny<List<Dokument>>())).ReturnsAsync(new ErfolgsFehlermeldung());

            Assert.True(await Zentrale(epa.Object).MultiUploadEpa(new List<Dokument> { dok }));

            // Epa is added after the existing Lokal instead of replacing it.
            Assert.Equal(new[] { SpeicherortTyp.Lokal, SpeicherortTyp.Epa }, dok.Speicherort.ToArray());
        }

        [Fact]
        public async Task KommandoZentrale_BundeltMioOhneFehlgeschlagenenTeil()
        {
            var mio = Dok("2.25.4", SpeicherortTyp.Epa);
            mio.MioID = "IMM";
            mio.MioParts = new List<Dokument> { Dok("2.25.5", SpeicherortTyp.Epa) };
            var epa = new Mock<IEpaAbfrage>();
            // Every download fails with an error message and no payload.
            epa.Setup(x => x.DownloadDokument(It.IsAny<ContainerEpaDokument>())).Returns(Tuple.Create(new ErfolgsFehlermeldung { Fehler = "Nicht gefunden" }, (ePADownload)null));

            await Zentrale(epa.Object).CreateBundleDokument(mio);

            // A failed part leaves MioContent unset instead of producing a bundle without that
            // part.
            Assert.Null(mio.MioContent);
        }

        [Fact]
        public async Task KommandoZentrale_MeldetFehlgeschlagenenDownloadNichtAlsAenderung()
        {
            var gemeldet = new List<Dokument>();
            var epa = new Mock<IEpaAbfrage>();
            epa.Setup(x => x.DownloadDokument(It.IsAny<ContainerEpaDokument>())).Returns(Tuple.Create(new ErfolgsFehlermeldung { Fehler = "Nicht gefunden" }, (ePADownload)null));

            // A failed download returns no document and reports nothing through the change
            // callback.
            var (dok, _) = await Zentrale(epa.Object, (neu, d) => gemeldet.Add(d)).DownloadDokumentInKrankenblatt(Dok("2.25.6", SpeicherortTyp.Epa));

            Assert.Null(dok);
            Assert.Empty(gemeldet);
        }

        [Fact]
        public async Task KommandoZentrale_BuendelnUeberschreibtSigniertesTeilNicht()
        {
            // Builds CMS signed data with no signers and the content encapsulated (the true flag),
            // so the XML can be unpacked without any certificate.
            var signiert = new CmsSignedDataGenerator().Generate(new CmsProcessableByteArray(Encoding.UTF8.GetBytes("<Bundle/>")), true).GetEncoded();
            // The upper-case extension must still be recognised as a signed file, because its
            // content is expected unpacked below.
            var mio = MioMitSigniertemTeil("2.25.13", "2.25.14", ".P7m", signiert);
            var teil = mio.MioParts[0];

            // The ePA mock has no setups, so bundling can rely only on the local part file.
            await Zentrale(new Mock<IEpaAbfrage>().Object).CreateBundleDokument(mio);

            // The signed file stays byte for byte as it was; its unpacked content goes to a
            // sibling file with the .xml extension.
            Assert.Equal(signiert, File.ReadAllBytes(teil.ContainerEpaDokument.Dateipfad));
            Assert.Equal("<Bundle/>", File.ReadAllText(Path.ChangeExtension(teil.ContainerEpaDokument.Dateipfad, ".xml")));
        }

        // A MIO entry whose one part is a local signed file with the given extension and bytes.
        private static Dokument MioMitSigniertemTeil(string id, string teilId, string endung, byte[] inhalt)
        {
            var teil = Dok(teilId, SpeicherortTyp.Lokal);
            // A GUID name keeps tests apart; the extension decides whether the part is treated as
            // signed.
            teil.ContainerEpaDokument.Dateipfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + endung);
            File.WriteAllBytes(teil.ContainerEpaDokument.Dateipfad, inhalt);
            var mio = Dok(id, SpeicherortTyp.Epa);
            mio.MioID = "IMM";
            mio.MioParts = new List<Dokument> { teil };
            return mio;
        }

        // Runs what an async void method posts to it, and keeps what that throws.
        private class FehlerKontext : SynchronizationContext
        {
            /// <summary>
            /// Set on the thread that runs the callback and read by the test thread while it polls.
            /// </summary>
            public Exception Fehler;
            /// <summary>
            /// Runs each posted callback at once on the calling thread. An exception from an async
            /// void method reaches Post this way, and it is stored instead of being rethrown.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { try { d(state); } catch (Exception e) { Fehler = e; } }
        }

        [Fact]
        public void KommandoZentrale_ZeigtFehlerBeimBuendelnDefektenMios()
        {
            var mio = MioMitSigniertemTeil("2.25.7", "2.25.8", ".p7m", Encoding.UTF8.GetBytes("kein CMS"));
            var zentrale = Zentrale(new Mock<IEpaAbfrage>().Object);
            var toasts = new List<ToastEventArgs>();
            zentrale.ToastEvent += (s, e) => toasts.Add(e);
            var kontext = new FehlerKontext();
            var vorher = SynchronizationContext.Current;
            // Installed only around OpenDokument so that work it posts runs through FehlerKontext.
            // The previous context is restored in finally so other tests are unaffected.
            SynchronizationContext.SetSynchronizationContext(kontext);
            try { zentrale.OpenDokument(mio); } finally { SynchronizationContext.SetSynchronizationContext(vorher); }

            // Waits up to 10 seconds for a toast or a stored exception. The failure must show as
            // exactly one error toast, with nothing thrown.
            Assert.True(SpinWait.SpinUntil(() => toasts.Count > 0 || kontext.Fehler != null, 10000));
            Assert.Null(kontext.Fehler);
            Assert.Equal(ToastType.Error, Assert.Single(toasts).Typ);
        }

        [Fact]
        public async Task EpaAbfrage_GibtDokumentZurueckWennSucheNachAltenVersionenScheitert()
        {
            var kontext = new Kontext { ElPfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), ElNr = "1", Mandant = "A" };
            var dok = Dok("2.25.10", SpeicherortTyp.Lokal);
            dok.ContainerEpaDokument.Dateipfad = "d1_001.pdf";
            // An older version is attached, so the upload also searches for old versions, which is
            // the step that fails here.
            dok.AlteVersionen.Add(Dok("2.25.9", SpeicherortTyp.Lokal));
            // The client was never connected, so the record search fails.
            var abfrage = new EpaAbfrage(new EpaClient(new EpaKontext { ElPfad = kontext.ElPfad, ElMandant = "A" }), new ElPv(), new PfadHelfer(kontext));

            // Any exception type is accepted; the check that matters is the document's state
            // afterwards.
            await Assert.ThrowsAnyAsync<Exception>(() => abfrage.UploadEpaDokumente(new List<Dokument> { dok }));

            // The document keeps its original file path after the failed upload.
            Assert.Equal("d1_001.pdf", dok.ContainerEpaDokument.Dateipfad);
        }

        [Fact]
        public async Task KommandoZentrale_MeldetFehlerBeimBuendelnAlsDownloadFehler()
        {
            var mio = MioMitSigniertemTeil("2.25.11", "2.25.12", ".p7m", Encoding.UTF8.GetBytes("kein CMS"));

            // Bundling fails on the non-CMS .p7m content. The download reports this through the
            // returned message instead of throwing.
            var (dok, meldung) = await Zentrale(new Mock<IEpaAbfrage>().Object).DownloadDokumentInKrankenblatt(mio);

            Assert.Null(dok);
            Assert.False(string.IsNullOrWhiteSpace(meldung.Fehler));
        }
    }
}
