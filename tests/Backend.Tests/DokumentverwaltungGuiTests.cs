using System;
using System.IO;
using System.Text;
using DateiTypChecker;
using Xunit;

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
                string Datei(string name, byte[] inhalt) { var p = Path.Combine(ordner, name); File.WriteAllBytes(p, inhalt); return p; }
                var pdf = Encoding.ASCII.GetBytes("%PDF-1.7\n");
                var png = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
                var checker = new DateiTypCheck();

                Assert.True(checker.DateiEndungEntsprichtDateiTyp(Datei("a.pdf", pdf)));
                Assert.True(checker.DateiEndungEntsprichtDateiTyp(Datei("b.PNG", png)));
                Assert.False(checker.DateiEndungEntsprichtDateiTyp(Datei("c.pdf", png)));
                Assert.False(checker.DateiEndungEntsprichtDateiTyp(Datei("d.jpg", new byte[] { 0xFF })));
                Assert.Null(checker.DateiEndungEntsprichtDateiTyp(Datei("e.txt", pdf)));
                Assert.Null(checker.DateiEndungEntsprichtDateiTyp(Path.Combine(ordner, "fehlt.pdf")));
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
    }
}
