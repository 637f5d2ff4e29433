using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DateiTypChecker;
using Moq;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.GUI.VM;
using Prilaria.Dokumentverwaltung.Logic;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Logger;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Xunit;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;

namespace Backend.Tests
{
    public class DokumentverwaltungGuiTests
    {
        // DokumentVerwaltungClient's mappings (GibElDok, GibElDokument) are not tested here: Mono
        // cannot even list the client's methods, as its fields hold WPF windows.
        [Fact]
        public void DateiTypCheckPrueftDenKopfGegenDieEndung()
        {
            var ordner = Path.Combine(Path.GetTempPath(), "DateiTypCheck" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            try
            {
                // Writes the bytes under the given name and returns the path.
                string Datei(string name, byte[] inhalt) { var p = Path.Combine(ordner, name); File.WriteAllBytes(p, inhalt); return p; }
                var pdf = Encoding.ASCII.GetBytes("%PDF-1.7\n");
                var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
                var checker = new DateiTypCheck();

                Assert.True(checker.DateiEndungEntsprichtDateiTyp(Datei("a.pdf", pdf)));
                // The extension is matched regardless of case.
                Assert.True(checker.DateiEndungEntsprichtDateiTyp(Datei("b.PNG", png)));
                Assert.False(checker.DateiEndungEntsprichtDateiTyp(Datei("c.pdf", png)));
                // A single byte is too short to match the header.
                Assert.False(checker.DateiEndungEntsprichtDateiTyp(Datei("d.jpg", new byte[] { 0xFF })));
                // Null means no judgement: there is no header for .txt, and a missing file gives
                // null too.
                Assert.Null(checker.DateiEndungEntsprichtDateiTyp(Datei("e.txt", pdf)));
                Assert.Null(checker.DateiEndungEntsprichtDateiTyp(Path.Combine(ordner, "fehlt.pdf")));
                // Parameters after the media type are ignored.
                Assert.True(checker.DateiEntsprichtMimeType(pdf, "application/pdf; charset=binary"));
                // The client drops the XML header from its checker, so XML content is not judged.
                checker.MimeTypeHeaderDict.Remove("application/xml");
                Assert.Null(checker.DateiEntsprichtMimeType(Encoding.ASCII.GetBytes("<?xml"), "application/xml"));
            }
            finally
            {
                Directory.Delete(ordner, true);
            }
        }
    
        // DokumentListeVM holds no WPF type, so it loads under Mono; DokumentHinzuVM does not (its
        // ImageCapture list holds a BitmapImage).
        private static DokumentListeVM ListeVM(Func<List<Dokument>> dokumente, ProfilPermanentFilter permanentFilter = null, Func<List<Dokument>> te = null)
        {
            var daten = new Mock<IDokumentDataService>();
            // Passing a Func to Returns makes every call run it again. Each RefreshFromDatabase
            // thus gets new objects, as the tests below need.
            daten.Setup(x => x.GibAlleDokumente()).Returns(dokumente);
            daten.Setup(x => x.GibBeDokumente()).Returns(() => new List<Dokument>());
            daten.Setup(x => x.GibTeDokumente()).Returns(te ?? (() => new List<Dokument>()));
            daten.Setup(x => x.GibEabDokumente()).Returns(() => new List<Dokument>());
            daten.Setup(x => x.GetLinks()).Returns(new List<Tuple<string, string>>());
            daten.Setup(x => x.GetProfilPermanentFilter()).Returns(permanentFilter);
            // Profile A is the one the active permanent filter keeps.
            return new DokumentListeVM(daten.Object, new FilterChecker(), new FilterListenSortierer(), new FilterListenAktualisierer(),
                                       new Kontext { Profil = "A" }, null, null, new Mock<ILogger>().Object, new Mock<IKommandoZentrale>().Object,
                                       (hinzu, dok) => { }, new RelationshipManager(), null, DateTime.Today, true, null);
        }

        private static Dokument Dok(string id, string profil = null, string eintrag = null, string autor = null)
        {
            var dok = new Dokument { DokPro = profil, DokBed = eintrag, Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Lokal },
                                     ContainerEpaDokument = new ContainerEpaDokument { DocumentEntryUniqueId = id } };
            if (autor != null) dok.ContainerEpaDokument.Autor.Add(new IheAutor { Nachname = autor });
            return dok;
        }

        [Fact]
        public async Task DokumentListeFiltertNachProfilUndFilterleiste()
        {
            // With the filter active, only profile A shows, plus entries named in Ausnahmen. So 1
            // (profile A) and 2 (Befund, matching BEFUND) stay, and 3 is hidden.
            var vm = ListeVM(() => new List<Dokument> { Dok("1", "A", "Dokument", "Müller"), Dok("2", "B", "Befund", "Meier"), Dok("3", "B", "Dokument", "Meier") },
                             new ProfilPermanentFilter { FilterAktiv = true, Ausnahmen = { "BEFUND" } });
            string[] Ids() => vm.Dokumente.Select(d => d.ContainerEpaDokument.DocumentEntryUniqueId).OrderBy(x => x).ToArray();

            await vm.RefreshFromDatabase();
            Assert.Equal(new[] { "1", "2" }, Ids());

            // Setting the flag filters at once, without a new load.
            vm.AutorFilterListe.Single(f => f.Inhalt.Nachname == "Meier").Gesetzt = true;
            Assert.Equal(new[] { "2" }, Ids());
            // The author list still offers the other author; the entry list only what the choice leaves.
            Assert.Equal(2, vm.AutorFilterListe.Count);
            Assert.Equal(new[] { "Befund" }, vm.ElTypFilterListe.Select(f => f.Inhalt).ToArray());

            // Loading anew reads new author objects; the choice stays.
            await vm.RefreshFromDatabase();
            Assert.True(vm.AutorFilterListe.Single(f => f.Inhalt.Nachname == "Meier").Gesetzt);
            Assert.Equal(new[] { "2" }, Ids());
        }

        [Fact]
        public async Task DokumentListeZeigtAlteVersionenNurBeimRevidierendenEintrag()
        {
            // A TE entry, revised by a dok_dok row, revised in turn by another; each load reads new objects.
            var geloescht = false;
            Dokument Revision(string id, string ziel)
            {
                var dok = Dok(id);
                dok.ContainerEpaDokument.Relation = new Relationship { RelationTyp = RelationshipTyp.RevisionOf, RelationTarget = ziel };
                // geloescht is read at each load, so setting it before the second refresh affects
                // only that load.
                dok.Deleted = geloescht && id == "2.25.3";
                return dok;
            }
            var vm = ListeVM(() => new List<Dokument> { Revision("2.25.2", "2.25.1"), Revision("2.25.3", "2.25.2") },
                             te: () => new List<Dokument> { Dok("2.25.1", eintrag: "Brief") });
            string[] Ids(IEnumerable<Dokument> doks) => doks.Select(d => d.ContainerEpaDokument.DocumentEntryUniqueId).ToArray();

            await vm.RefreshFromDatabase();
            // The chain 2.25.3 → 2.25.2 → 2.25.1 shows as one entry, the TE entry included, with
            // its older versions newest first.
            Assert.Equal(new[] { "2.25.3" }, Ids(vm.Dokumente));
            Assert.Equal(new[] { "2.25.2", "2.25.1" }, Ids(vm.Dokumente[0].AlteVersionen));

            // The newest deleted (as 014's SetDeleted stores a deleted entry revising a TE entry): all are gone.
            geloescht = true;
            await vm.RefreshFromDatabase();
            // With the newest version deleted, the older ones are not shown in its place.
            Assert.Empty(vm.Dokumente);
        }
    }
}
