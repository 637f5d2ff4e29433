/*
 * Turns an IDokument into one RTF string in two passes. The first pass walks every format and
 * registers it by id. Each new font name gets the next \f index, starting at 0. Each new RGB
 * colour gets the next \colortbl index, starting at 1. The second pass writes the sections in
 * order and resolves each section's format id against the document's id; paragraph, cell and run
 * ids are then resolved against that result. The lookup tables are instance fields that each
 * Erstellen call rebuilds before the helper methods read them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace RtfModul
{
    /// <summary>
    /// Setzt ein Dokument in RTF um: Font- und Farbtabelle aus den Formatierungen, danach die Abschnitte
    /// in ihrer Reihenfolge. Ein Abschnitt ohne eigenes Format nutzt das Format seines Kontexts, zuletzt das des Dokuments.
    /// </summary>
    class RtfSchreiber
    {
        // Seitenbreite ohne Rand (17 cm) in Twips; Tabellenspalten teilen sie sich.
        private const int SeitenbreiteTwips = 9638;
        /// <summary>
        /// 1440 twips per inch divided by 2.54 cm per inch; for example, 1.5 cm becomes
        /// Round(850.4) = 850 twips.
        /// </summary>
        private const double TwipsJeZentimeter = 566.93;

        /// <summary>
        /// Maps a format id to its format, and the last format with a given id wins; GibFormatCodes
        /// throws for any id that is not in this table.
        /// </summary>
        private Dictionary<string, ITextFormatierung> _formate;
        private Dictionary<string, int> _fonts;
        /// <summary>
        /// Keyed by FarbSchluessel, so two Farbe objects with equal RGB values share one table
        /// entry whatever their alpha.
        /// </summary>
        private Dictionary<int, int> _farben;

        public string Erstellen(IDokument dokument)
        {
            var formatId = dokument.FormatId;

            _formate = new Dictionary<string, ITextFormatierung>();
            _fonts   = new Dictionary<string, int>();
            _farben  = new Dictionary<int, int>();

            var fonttbl  = new StringBuilder(@"{\fonttbl");
            var colortbl = new StringBuilder(@"{\colortbl;");

            foreach (var format in dokument.AlleFormate)
            {
                // A later format with the same id replaces the earlier one in this lookup, but the
                // earlier format's font and colours stay in the tables.
                _formate[format.Id] = format;

                if (!string.IsNullOrEmpty(format.Fontname) && !_fonts.ContainsKey(format.Fontname))
                {
                    // The index is the count before adding, so the first font becomes \f0, which
                    // \deff0 makes the default font.
                    _fonts.Add(format.Fontname, _fonts.Count);
                    fonttbl.Append(@"{\f" + (_fonts.Count - 1) + @"\fnil\fcharset0 " + format.Fontname + ";}");
                }

                foreach (var farbe in new[] { format.Textfarbe, format.Hintergrund })
                {
                    if (farbe != null && !_farben.ContainsKey(FarbSchluessel(farbe)))
                    {
                        // Count + 1 because entry 0 of the colour table is the empty "auto" entry
                        // that the leading semicolon writes.
                        _farben.Add(FarbSchluessel(farbe), _farben.Count + 1);
                        colortbl.Append(@"\red" + farbe.R + @"\green" + farbe.G + @"\blue" + farbe.B + ";");
                    }
                }
            }

            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0\uc1");
            rtf.Append(fonttbl).Append("}").Append(colortbl).Append("}").Append("\r\n");

            foreach (var abschnitt in dokument.AlleAbschnitte)
            {
                // A section with an empty FormatId takes the document's id; this resolved id is
                // passed down as the parent id for paragraphs, list entries and table cells.
                var abschnittFormat = Waehlen(abschnitt.FormatId, formatId);

                switch (abschnitt.AbschnittTyp)
                {
                    case DokumentAbschnittTyp.Paragraf:
                        SchreibenParagraf(rtf, (IParagraf)abschnitt, abschnittFormat, false, false);
                        break;
                    case DokumentAbschnittTyp.Liste:
                        foreach (var eintrag in ((IListe)abschnitt).Eintraege)
                            SchreibenParagraf(rtf, eintrag, abschnittFormat, true, false);
                        break;
                    case DokumentAbschnittTyp.Tabelle:
                        SchreibenTabelle(rtf, (ITabelle)abschnitt, abschnittFormat);
                        break;
                    case DokumentAbschnittTyp.Bild:
                        // Images ignore formats and are written only from their path, size and
                        // margins.
                        SchreibenBild(rtf, (IBild)abschnitt);
                        break;
                }
            }

            rtf.Append("}");
            return rtf.ToString();
        }

        private void SchreibenParagraf(StringBuilder rtf, IParagraf paragraf, string elternFormatId, bool listenpunkt, bool inTabelle)
        {
            // The paragraph's own id wins, otherwise the parent's id is used; each run then
            // resolves its own id again against this result.
            var formatId = Waehlen(paragraf.FormatId, elternFormatId);

            // \pard\plain resets paragraph and character formatting, so nothing carries over from
            // the previous paragraph.
            rtf.Append(@"\pard\plain");
            if (inTabelle)
                rtf.Append(@"\intbl");

            if (paragraf.Textausrichtung == TextAusrichtungTyp.Zentriert)
                rtf.Append(@"\qc");
            else if (paragraf.Textausrichtung == TextAusrichtungTyp.Rechts)
                rtf.Append(@"\qr");
            else
                rtf.Append(@"\ql");

            // A list entry gets 284 twips (about 0.5 cm) of extra left indent and a first-line
            // indent of -284, so the bullet hangs to the left and the tab lines the text up with
            // the indent.
            SchreibenAbstand(rtf, paragraf.RandAbstand, listenpunkt ? 284 : 0);

            if (listenpunkt)
                rtf.Append(@"\fi-284{").Append(GibFormatCodes(formatId, TextFormatTyp.Normal)).Append(@"\bullet\tab}");

            foreach (var lauf in paragraf.Laeufe)
            {
                if (lauf.IstZeilenumbruch)
                    rtf.Append(@"\line ");
                else
                    rtf.Append("{").Append(GibFormatCodes(Waehlen(lauf.FormatId, formatId), lauf.Typ)).Append(Maskieren(lauf.Text)).Append("}");
            }

            // A cell ends with \cell because it sits inside a table row; every other paragraph
            // ends with \par.
            rtf.Append(inTabelle ? @"\cell" : @"\par").Append("\r\n");
        }

        private void SchreibenTabelle(StringBuilder rtf, ITabelle tabelle, string formatId)
        {
            var links = Twips(tabelle.RandAbstand.Links);
            // Integer division: 3 columns give 9638 / 3 = 3212 twips each, so the row ends 2 twips
            // short of the full width.
            var breite = SeitenbreiteTwips / (int)tabelle.AnzahlSpalten;

            foreach (var zeile in tabelle.Zeilen)
            {
                rtf.Append(@"\trowd\trgaph108\trleft" + links);
                // \cellx gives each cell's right edge in absolute twips, so edge i is the left
                // margin plus i column widths; with left 0 and two columns the edges are 4819 and
                // 9638.
                for (var i = 1; i <= zeile.Length; i++)
                    rtf.Append(@"\clbrdrt\brdrs\clbrdrl\brdrs\clbrdrb\brdrs\clbrdrr\brdrs\cellx" + (links + i * breite));
                rtf.Append("\r\n");

                foreach (var zelle in zeile)
                    SchreibenParagraf(rtf, zelle, formatId, false, true);

                rtf.Append(@"\row").Append("\r\n");
            }
        }

        /// <summary>
        /// Bettet eine PNG- oder JPEG-Datei in der Größe des Bildabschnitts ein. Ein Bild ohne Pfad wird übergangen.
        /// </summary>
        private void SchreibenBild(StringBuilder rtf, IBild bild)
        {
            if (string.IsNullOrEmpty(bild.Pfad))
                return;

            var daten = File.ReadAllBytes(bild.Pfad);
            string blip;

            // The image type is taken from the file's signature bytes, not from its file
            // extension.
            if (daten.Length > 3 && daten[0] == 0x89 && daten[1] == 0x50 && daten[2] == 0x4E && daten[3] == 0x47)
                blip = @"\pngblip";
            else if (daten.Length > 1 && daten[0] == 0xFF && daten[1] == 0xD8)
                blip = @"\jpegblip";
            else
                throw new RtfModulException("Das Bild " + bild.Pfad + " ist weder PNG noch JPEG.");

            rtf.Append(@"\pard\plain\ql");
            SchreibenAbstand(rtf, bild.RandAbstand, 0);
            // \picw and \pich are written as the size values times 1000, while \picwgoal and
            // \pichgoal convert the same centimetre values to twips; for example, 4 cm gives 2268.
            rtf.Append(@"{\pict" + blip
                + @"\picw" + (int)(bild.Breite * 1000) + @"\pich" + (int)(bild.Hoehe * 1000)
                + @"\picwgoal" + Twips(bild.Breite) + @"\pichgoal" + Twips(bild.Hoehe)).Append("\r\n");

            // Writes the file as lowercase hex, two characters per byte, with a line break after
            // every 64 bytes.
            for (var i = 0; i < daten.Length; i++)
            {
                rtf.Append(daten[i].ToString("x2"));
                if (i % 64 == 63)
                    rtf.Append("\r\n");
            }

            rtf.Append(@"}\par").Append("\r\n");
        }

        private void SchreibenAbstand(StringBuilder rtf, Abstand abstand, int einzug)
        {
            // A null margin is written as all zeros instead of failing.
            if (abstand == null)
                abstand = new Abstand();

            // einzug is already in twips, so it is added after the left margin has been converted.
            rtf.Append(@"\li" + (Twips(abstand.Links) + einzug) + @"\ri" + Twips(abstand.Rechts)
                + @"\sb" + Twips(abstand.Oben) + @"\sa" + Twips(abstand.Unten));
        }

        /// <summary>
        /// Liefert Font, Größe, Farben und Auszeichnung eines Textlaufs, abgeschlossen mit einem Leerzeichen.
        /// </summary>
        private string GibFormatCodes(string formatId, TextFormatTyp typ)
        {
            ITextFormatierung format;

            // A null id is looked up as "", which is the id a default-constructed TextFormatierung
            // has.
            if (!_formate.TryGetValue(formatId ?? "", out format))
                throw new RtfModulException("Die Formatierung '" + formatId + "' ist im Dokument nicht vorhanden.");

            var codes = new StringBuilder();

            if (!string.IsNullOrEmpty(format.Fontname))
                codes.Append(@"\f" + _fonts[format.Fontname]);
            // RTF \fs counts half-points, so 10.5 pt becomes 21; a size of 0 writes no \fs at all.
            if (format.Schriftgroesse > 0.0)
                codes.Append(@"\fs" + (int)System.Math.Round(format.Schriftgroesse * 2));
            if (format.Textfarbe != null)
                codes.Append(@"\cf" + _farben[FarbSchluessel(format.Textfarbe)]);
            if (format.Hintergrund != null)
                codes.Append(@"\cb" + _farben[FarbSchluessel(format.Hintergrund)]);
            if ((typ & TextFormatTyp.Fett) != 0)
                codes.Append(@"\b");
            if ((typ & TextFormatTyp.Unterstrichen) != 0)
                codes.Append(@"\ul");

            // The trailing space ends the last control word, so the text that follows is not read
            // as part of it.
            return codes.Append(" ").ToString();
        }

        /// <summary>
        /// Schreibt Steuerzeichen als RTF: Backslash und Klammern maskiert, Zeilenwechsel als \line,
        /// Zeichen außerhalb ASCII als \uN. Ein Text, der mit "{\" beginnt, ist RTF und bleibt unverändert.
        /// </summary>
        internal static string Maskieren(string text)
        {
            // Text that already forms an RTF group is passed through raw, without escaping.
            if (text.StartsWith(@"{\"))
                return text;

            var result = new StringBuilder();

            for (var i = 0; i < text.Length; i++)
            {
                var z = text[i];

                if (z == '\\' || z == '{' || z == '}')
                    result.Append('\\').Append(z);
                else if (z == '\r' || z == '\n')
                {
                    // "\r\n" und "\n\r" sind je ein Zeilenwechsel.
                    if (i + 1 < text.Length && (text[i + 1] == '\r' || text[i + 1] == '\n') && text[i + 1] != z)
                        i++;
                    // For example, "a\r\nb" becomes a\line b, while "a\n\nb" produces two \line
                    // because the two characters are equal.
                    result.Append(@"\line ");
                }
                else if (z == '\t')
                    result.Append(@"\tab ");
                else if (z > 127)
                    result.Append(@"\u" + ((short)z).ToString(CultureInfo.InvariantCulture) + "?");
                else
                    result.Append(z);
            }

            return result.ToString();
        }

        private static string Waehlen(string eigeneId, string elternId)
        {
            // Both null and empty fall back to the parent id.
            return string.IsNullOrEmpty(eigeneId) ? elternId : eigeneId;
        }

        private static int FarbSchluessel(Farbe farbe)
        {
            // Packs RGB into 24 bits; for example, (255, 128, 0) gives 0xFF8000. Alpha is not part
            // of the key.
            return (farbe.R << 16) | (farbe.G << 8) | farbe.B;
        }

        private static int Twips(double zentimeter)
        {
            // Math.Round rounds exact halves to the even neighbour.
            return (int)System.Math.Round(zentimeter * TwipsJeZentimeter);
        }
    }
}
