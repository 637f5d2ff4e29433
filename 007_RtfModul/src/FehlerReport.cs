/*
 * Assembles an error report for the EL: ErstellenFehlerDokument fetches the EL version, supporter
 * data and doctor data through ElDatenManager, then fills a Dokument with formatted paragraphs in
 * reading order. When requested in the constructor, it also writes a plain-text copy of the
 * message into the apperror table. FehlerdateiPfad separately picks the next numbered RTF file
 * name in the local EL folder's Fehler subfolder. All content comes from the FehlerReportDaten
 * passed in, which is read at the time of each call.
 */
using System;
using System.IO;
using System.Windows.Media;

namespace RtfModul
{
    internal class FehlerReport
    {
        private FehlerReportDaten _daten;
        /// <summary>
        /// When true, ErstellenFehlerDokument also inserts the report text into apperror.
        /// </summary>
        private bool _apperrorEintrag;

        public FehlerReport(FehlerReportDaten daten, bool apperrorEintrag)
        {
            _daten = daten;
            _apperrorEintrag = apperrorEintrag;
            
        }

        /// <summary>
        /// Liefert den Pfad + Dateinamen der in das lokale EL-Verzeichnis einzuschreibende
        /// Fehlerdatei. Hinweis: Stellt ab, dass eine Angabe für FehlerReportDaten.ElLokalPfad benutzt wurde.
        /// </summary>
        public string FehlerdateiPfad
        {
            get
            {
                // Throws instead of falling back to another folder.
                if (string.IsNullOrEmpty(_daten.ElLokalPfad))
                    throw new RtfModulException("Für den Fehlerreport wurde kein lokales EL-Verzeichnis angegeben.");

                // anzahl tracks the highest number seen; result stays "01" when no report file
                // exists yet.
                var anzahl = 0;
                var result = "01";

                var pfad = Path.Combine(_daten.ElLokalPfad, "Fehler");

                // Creates the Fehler folder on first use, so the returned path can be written
                // without a further check.
                if (!Directory.Exists(pfad))
                    Directory.CreateDirectory(pfad);

                // Suche nach vorhandenen Fehlermeldungen.
                string[] meldungen = Directory.GetFiles(pfad, "ELFehler*.rtf");

                foreach (var meldung in meldungen)
                {
                    var name = Path.GetFileNameWithoutExtension(meldung);

                    // The last two characters of the name are taken as the number, e.g.
                    // "ELFehler07" gives 7.
                    if (name.Length > 1)
                    {
                        string numStr = name.Substring(name.Length - 2);

                        int num;

                        if (int.TryParse(numStr, out num))
                            if (num > anzahl)
                                anzahl = num;
                    }
                    // Counts up after every file, including names whose ending is not a number:
                    // with ELFehler01 and ELFehler02 the loop gives 2 and then 3, so the result is
                    // "03".
                    anzahl++;
                    result = anzahl.ToString();
                    
                    // Numbers below 10 get a leading zero to keep the two-digit form; from 100 on
                    // the name has three digits.
                    if (anzahl < 10)
                        result = "0" + result;
                }

                
                return Path.Combine(pfad, "ELFehler" + result + ".rtf");
            }
        }


        /// <summary>
        /// Erstellt aus den definierten Daten ein Fehlerdokument, das in Form einer 
        /// RTF-Datei in das EL-Verzeichnis geschrieben werden kann.
        /// </summary>     
        public IDokument ErstellenFehlerDokument()
        {
            // The EL version is read first, so a missing elwin.exe throws before any database
            // access.
            var elManager = new ElDatenManager(_daten.ElPfad, _daten.Mandant);

            var elVersion = elManager.BestimmenElVersion(_daten.ElPfad);
            var betreuer  = elManager.GibBetreuerDaten();
            var arzt      = elManager.GibArztdaten(_daten.Lanr);

            var result = new Dokument();

            // Registers a named format of black text on red background in Courier New at size 10
            // and makes it the document default via FormatId.
            result.HinzufuegenFormatierung("Globales Format", GibFarbe(Brushes.Black), GibFarbe(Brushes.Red), "Courier New", 10.0);
            result.FormatId = "Globales Format";

            ErstellenDaten(result, arzt, betreuer, elVersion);

            if (_apperrorEintrag)
            {
                // Null is passed on to EintragenFehler as an empty string.
                string zusbem = _daten.Zusatzbemerkung ?? "";

                string meldung = "";

                meldung = _daten.FehlermeldungKopf ?? "";

                // Each message line is appended after a "\n\r" separator, then the context lines
                // follow, with optional ones skipped when empty.
                foreach (var mld in _daten.Meldungen)
                    meldung = meldung + "\n\r" + mld;

                meldung = meldung + "\n\r\n\rEL-Version: " + elVersion;

                if (!string.IsNullOrEmpty(_daten.FormularName))
                    meldung = meldung + "\n\rFormular: " + _daten.FormularName;

                meldung = meldung + "\n\rMandant: " + _daten.Mandant;
                meldung = meldung + "\n\rLANR: " + _daten.Lanr;

                if (!string.IsNullOrEmpty(_daten.ElNummer))
                    meldung = meldung + "\n\rEL-Nummer: " + _daten.ElNummer;
                if (!string.IsNullOrEmpty(_daten.Arbeistplatz))
                    meldung = meldung + "\n\rArbeitsplatz: " + _daten.Arbeistplatz;

                // A database error here propagates as RtfModulException after the document was
                // built, and the document is not returned.
                elManager.EintragenFehler(meldung, zusbem);

            }

            return result;
        }


        /// <summary>
        /// Appends the sections in reading order, since HinzufuegenAbschnitt adds to the end of the
        /// document's list.
        /// </summary>
        private void ErstellenDaten(Dokument dokument, ArztDaten arzt, Betreuer betreuer, string elVersion)
        {
            // Titel für Fehlermeldung
            EinfuegenParagraf($"EL-Fehlermeldung vom {DateTime.Now}", TextFormatTyp.Fett, dokument, true, TextAusrichtungTyp.Zentriert);

            // Kopfdatensätze neu formatieren
            var sbName = "Ihr Softwarebetreuer: " + betreuer.Name;

            // Wenn kein Händler vorhanden
            if (!betreuer.IstHaendler)
                sbName = betreuer.Name;

            // Without a dealer only the name is printed, without the supporter prefix.
            EinfuegenParagraf(sbName, TextFormatTyp.Normal, dokument, false, TextAusrichtungTyp.Links);
            EinfuegenParagraf("Fax: " + betreuer.Fax, TextFormatTyp.Fett, dokument, true, TextAusrichtungTyp.Links);

            // KV-Nummer und Seriennummer nebeneinander darstellen
            var kvParagraf = new Paragraf();
            // Two text runs in one paragraph put label and value on the same line.
            kvParagraf.Text("KV-Bereich:", TextFormatTyp.Unterstrichen);
            kvParagraf.Text(" " + arzt.KvBereich, TextFormatTyp.Normal);
            dokument.HinzufuegenAbschnitt(kvParagraf);
            // The break is added after the paragraph was handed to the document; this still takes
            // effect because the document keeps the same Paragraf reference.
            kvParagraf.Zeilenumruch();

            kvParagraf = new Paragraf();
            kvParagraf.Text("Seriennummer:", TextFormatTyp.Unterstrichen);
            kvParagraf.Text(" " + betreuer.Seriennummer, TextFormatTyp.Normal);
            dokument.HinzufuegenAbschnitt(kvParagraf);
            kvParagraf.Zeilenumruch();

            EinfuegenParagraf("Praxis: ", TextFormatTyp.Unterstrichen, dokument, true);

            EinfuegenParagraf(arzt.Praxisname, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf(arzt.Ort, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf(arzt.Strasse, TextFormatTyp.Normal, dokument, true);

            EinfuegenParagraf("Tel.: " + arzt.Telefon, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf("Fax: " + arzt.Fax, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf("Mail: " + arzt.Email, TextFormatTyp.Normal, dokument, true);


            EinfuegenParagraf("Fehlermeldung: ", TextFormatTyp.Fett | TextFormatTyp.Unterstrichen, dokument, true);

            // The message header ends with a break; the single message lines follow without
            // breaks.
            EinfuegenParagraf(_daten.FehlermeldungKopf, TextFormatTyp.Normal, dokument, true);


            foreach (var meldung in _daten.Meldungen)
                EinfuegenParagraf(meldung, TextFormatTyp.Normal, dokument, false);

            // A paragraph with one space and a break gives a blank separating line.
            EinfuegenParagraf(" ", TextFormatTyp.Normal, dokument, true);

            EinfuegenParagraf("Der Fehler ist in folgendem Zusammenhang aufgetreten:", TextFormatTyp.Unterstrichen, dokument, true);

            EinfuegenParagraf(" - EL-Version: " + elVersion, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf(" - Arbeitsstation: " + _daten.Arbeistplatz, TextFormatTyp.Normal, dokument, false);
            EinfuegenParagraf(" - Mandant: " + _daten.Mandant, TextFormatTyp.Normal, dokument, false);

            if(!string.IsNullOrEmpty(_daten.FormularName))
                EinfuegenParagraf(" - Aktive Form: " +_daten.FormularName, TextFormatTyp.Normal, dokument, false);

            if(!string.IsNullOrEmpty(_daten.ElNummer))
                EinfuegenParagraf(" - EL-Nr. des aktiven Patienten: " + _daten.ElNummer, TextFormatTyp.Normal, dokument, false);

            EinfuegenParagraf(" ", TextFormatTyp.Normal, dokument, true);

            EinfuegenParagraf("- Zusätzliche Bemerkungen:", TextFormatTyp.Fett, dokument, true);

            // Left out when empty, so only the heading remains.
            if (!string.IsNullOrEmpty(_daten.Zusatzbemerkung))
                EinfuegenParagraf(_daten.Zusatzbemerkung, TextFormatTyp.Normal, dokument, false);

            EinfuegenParagraf(" ", TextFormatTyp.Normal, dokument, true);

            EinfuegenParagraf("Vielen Dank für Ihre Mithilfe.", TextFormatTyp.Normal, dokument, true);

            EinfuegenParagraf("Ihr Prilariateam", TextFormatTyp.Normal, dokument, true);
        }

        /// <summary>
        /// Creates a paragraph with one text run, sets its alignment, optionally ends it with a
        /// line break and appends it to dokument; callers ignore the returned paragraph.
        /// </summary>
        private Paragraf EinfuegenParagraf(string text, TextFormatTyp typ, Dokument dokument, bool zeilenumbruch = false, TextAusrichtungTyp ausrichtung = TextAusrichtungTyp.Links)
        {
            var result = new Paragraf();
            result.Text(text, typ);
            result.Textausrichtung = ausrichtung;

            // Eventuellen Zeilenumbruch einfügen lassen?
            if (zeilenumbruch)
                result.Zeilenumruch();

            // Paragraf dem Dokument hinzufügen.
            dokument.HinzufuegenAbschnitt(result);

            return result;
        }

        /// <summary>
        /// Konvert eine in WPF genutzte Farbobjekt in das interne Format <br />
        /// für die Beschreibung von Farben.
        /// </summary>
        private static Farbe GibFarbe(SolidColorBrush brush)
        {
            // Copies the brush colour channel by channel in R, G, B, A order.
            return new Farbe(brush.Color.R, brush.Color.G, brush.Color.B, brush.Color.A);
        }
    }
}
