/*
 * Checks the RTF that RtfSchreiber writes for a built error report, a table and a bullet list, and
 * how FehlerReport numbers its report files. Documents come from LeeresDokument, which bypasses
 * the constructor, fills the private collections and registers a global format. That format's
 * first colour becomes \cf1, its second \cb2, and its 10 pt Courier New becomes \f0\fs20. These
 * codes show up in nearly every assertion.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using RtfModul;
using Xunit;

namespace Backend.Tests
{
    public class RtfModulTests
    {
        // Dokument's constructor reads WPF Brushes, which Mono lacks: the document is made without it.
        private static Dokument LeeresDokument()
        {
            // GetUninitializedObject runs neither the constructor nor field initializers, so
            // _formate and _abschnitte stay null until set here and every other field keeps its
            // default.
            var dokument = (Dokument)FormatterServices.GetUninitializedObject(typeof(Dokument));
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(Dokument).GetField("_formate", flags).SetValue(dokument, new Dictionary<string, ITextFormatierung>());
            typeof(Dokument).GetField("_abschnitte", flags).SetValue(dokument, new List<IDokumentAbschnitt>());
            // Sections created without a format id use this document format, as the list entries'
            // \f0\fs20\cf1\cb2 codes show.
            dokument.HinzufuegenFormatierung("Globales Format", new Farbe(0, 0, 0, 255), new Farbe(255, 0, 0, 255), "Courier New", 10.0);
            dokument.FormatId = "Globales Format";
            return dokument;
        }

        [Fact]
        public void FehlerReport_WirdMitKopfMeldungenUndFormatAlsRtfGeschrieben()
        {
            // The braces and backslashes in Meldungen check RTF escaping, which turns "{x}" into
            // "\{x\}" and "\" into "\\".
            var daten = new FehlerReportDaten
            {
                Mandant = "1", Lanr = "123456789", Arbeistplatz = "AP1", ElNummer = "", ElPfad = "", ElLokalPfad = "lokal",
                FormularName = "", Zusatzbemerkung = "", FehlermeldungKopf = "Speichern fehlgeschlagen",
                Meldungen = new[] { "Datei {x} fehlt", @"bei C:\el\el.cs" }
            };
            // The private ErstellenDaten is given the practice data, the support contact and a
            // further string; a KvBereich of "5" is written as "05".
            var dokument = LeeresDokument();
            // ErstellenFehlerDokument reads the EL data over VFPOLEDB (Windows only); the report body is built from test data.
            typeof(FehlerReport).GetMethod("ErstellenDaten", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(
                new FehlerReport(daten, false),
                new object[] { dokument, new ArztDaten { Praxisname = "Praxis Muster", KvBereich = "5" }, new Betreuer { Name = "SB", IstHaendler = true }, "1.2" });

            var rtf = new RtfSchreiber().Erstellen(dokument);

            // The header declares ANSI code page 1252, Courier New as f0 and a colour table that
            // starts with the empty default entry, so the colours are 1 and 2.
            Assert.StartsWith(@"{\rtf1\ansi\ansicpg1252\deff0\uc1{\fonttbl{\f0\fnil\fcharset0 Courier New;}}{\colortbl;\red0\green0\blue0;\red255\green0\blue0;}", rtf);
            Assert.Contains(@"\pard\plain\qc\li0\ri0\sb0\sa0{\f0\fs20\cf1\cb2\b EL-Fehlermeldung vom", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2 Ihr Softwarebetreuer: SB}\par", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2\ul KV-Bereich:}{\f0\fs20\cf1\cb2  05}\line \par", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2\b\ul Fehlermeldung: }\line \par", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2 Speichern fehlgeschlagen}\line \par", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2 Datei \{x\} fehlt}\par", rtf);
            Assert.Contains(@"bei C:\\el\\el.cs}\par", rtf);
            Assert.Contains(@"- Zus\u228?tzliche Bemerkungen:", rtf);
            // With ElNummer empty, no EL-Nr. line is written.
            Assert.DoesNotContain("EL-Nr.", rtf);
            Assert.EndsWith("}", rtf);
        }

        [Fact]
        public void FehlerdateiPfad_ZaehltVorhandeneReportsWeiter()
        {
            var lokal = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var report = new FehlerReport(new FehlerReportDaten { ElLokalPfad = lokal }, false);

            // The first read creates the Fehler folder, which the WriteAllText below relies on
            // because lokal is a new random path.
            Assert.Equal(Path.Combine(lokal, "Fehler", "ELFehler01.rtf"), report.FehlerdateiPfad);
            File.WriteAllText(Path.Combine(lokal, "Fehler", "ELFehler09.rtf"), "");
            // With only ELFehler09.rtf present the next name is ELFehler10.rtf, not 02, so
            // numbering follows the highest existing number rather than the file count.
            Assert.Equal(Path.Combine(lokal, "Fehler", "ELFehler10.rtf"), report.FehlerdateiPfad);
            // Without an ElLokalPfad the property throws RtfModulException.
            Assert.Throws<RtfModulException>(() => new FehlerReport(new FehlerReportDaten(), false).FehlerdateiPfad);
            Directory.Delete(lokal, true);
        }

        [Fact]
        public void Schreiber_SetztTabelleUndListe()
        {
            var dokument = LeeresDokument();
            // A second format without colours becomes font f1 at \fs16 for 8 pt and carries no \cf
            // or \cb codes.
            dokument.HinzufuegenFormatierung("Klein", fontName: "Arial", schriftGroesse: 8.0);
            // Two columns split 9638 twips evenly, giving cell borders at 4819 and 9638.
            var tabelle = dokument.ErstellenTabelle(2, "Klein");
            // HinzufuegenZeile returns the row's cells, and the bold "!" is appended to the second
            // cell after "b" in the same \cell group.
            tabelle.HinzufuegenZeile("a", "b")[1].Text("!", TextFormatTyp.Fett);
            dokument.HinzufuegenAbschnitt(tabelle);
            var liste = dokument.ErstellenListe();
            liste.HinzufuegenEintrag("Punkt 1");
            liste.HinzufuegenEintrag("Punkt 2", TextFormatTyp.Unterstrichen);
            dokument.HinzufuegenAbschnitt(liste);

            var rtf = new RtfSchreiber().Erstellen(dokument);

            Assert.Contains(@"{\f1\fnil\fcharset0 Arial;}", rtf);
            Assert.Contains(@"\trowd\trgaph108\trleft0\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx4819\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx9638", rtf);
            Assert.Contains(@"\pard\plain\intbl\ql\li0\ri0\sb0\sa0{\f1\fs16 a}\cell", rtf);
            Assert.Contains(@"{\f1\fs16 b}{\f1\fs16\b !}\cell" + "\r\n" + @"\row", rtf);
            // List entries use a 284-twip hanging indent, with the bullet and tab written in the
            // global format.
            Assert.Contains(@"\li284\ri0\sb0\sa0\fi-284{\f0\fs20\cf1\cb2 \bullet\tab}{\f0\fs20\cf1\cb2 Punkt 1}\par", rtf);
            Assert.Contains(@"{\f0\fs20\cf1\cb2\ul Punkt 2}\par", rtf);

            // A paragraph that names the unregistered format "Fehlt" makes Erstellen throw
            // RtfModulException.
            var fremd = dokument.ErstellenParagraf("x", formatId: "Fehlt");
            dokument.HinzufuegenAbschnitt(fremd);
            Assert.Throws<RtfModulException>(() => new RtfSchreiber().Erstellen(dokument));
        }
    }
}
