/*
 * Holds the building blocks of an RTF document: a paragraph as an ordered list of text runs and
 * line breaks, a list whose entries are paragraphs, and a table whose rows are fixed-length arrays
 * of cell paragraphs. Each builder method appends to a private list. Each collection getter
 * returns a new copy of that list, so callers can read entries but cannot reorder or remove them
 * through it; the paragraph objects themselves are shared. An empty FormatId leaves the choice of
 * format to the writer's fallback.
 */
using System.Collections.Generic;

namespace RtfModul
{
    /// <summary>
    /// Ein Absatz aus Textläufen und Zeilenumbrüchen in der Reihenfolge, in der sie angefügt wurden.
    /// </summary>
    class Paragraf : IParagraf
    {
        private List<TextLauf> _laeufe;

        public Paragraf()
        {
            FormatId        = "";
            RandAbstand     = new Abstand();
            Textausrichtung = TextAusrichtungTyp.Links;
            _laeufe         = new List<TextLauf>();
        }

        public DokumentAbschnittTyp AbschnittTyp
        {
            get { return DokumentAbschnittTyp.Paragraf; }
        }

        public string FormatId { get; set; }

        public Abstand RandAbstand { get; set; }

        public TextAusrichtungTyp Textausrichtung { get; set; }

        public List<TextLauf> Laeufe
        {
            // Returns a copy, so adding to the result does not change the paragraph; runs are
            // added only through Text or Zeilenumruch.
            get { return new List<TextLauf>(_laeufe); }
        }

        public void Text(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId = "")
        {
            // A null text or format id is stored as an empty string, so the writer's escaping
            // never receives null and an empty id later inherits the paragraph's format.
            _laeufe.Add(new TextLauf { Text = text ?? "", Typ = typ, FormatId = formatId ?? "" });
        }

        public void Zeilenumruch()
        {
            // A break run leaves Text and FormatId null; the writer checks IstZeilenumbruch first
            // and never reads those fields for a break.
            _laeufe.Add(new TextLauf { IstZeilenumbruch = true });
        }
    }

    /// <summary>
    /// Ein Stück Text mit einheitlichem Format, oder ein Zeilenumbruch.
    /// </summary>
    class TextLauf
    {
        public string Text { get; set; }
        public TextFormatTyp Typ { get; set; }
        public string FormatId { get; set; }
        public bool IstZeilenumbruch { get; set; }
    }

    class Liste : IListe
    {
        private List<IParagraf> _eintraege;

        public Liste()
        {
            FormatId    = "";
            RandAbstand = new Abstand();
            _eintraege  = new List<IParagraf>();
        }

        public DokumentAbschnittTyp AbschnittTyp
        {
            get { return DokumentAbschnittTyp.Liste; }
        }

        public string FormatId { get; set; }

        public Abstand RandAbstand { get; set; }

        public List<IParagraf> Eintraege
        {
            get { return new List<IParagraf>(_eintraege); }
        }

        public IParagraf HinzufuegenEintrag(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId = "")
        {
            // Each entry is a new paragraph holding one run; the caller can use the returned
            // paragraph to append further runs or breaks to that entry.
            var eintrag = new Paragraf();
            eintrag.Text(text, typ, formatId);
            _eintraege.Add(eintrag);
            return eintrag;
        }
    }

    /// <summary>
    /// Eine Tabelle mit fester Spaltenzahl; die Spalten teilen sich die Seitenbreite zu gleichen Teilen.
    /// </summary>
    class Tabelle : ITabelle
    {
        private List<IParagraf[]> _zeilen;

        public Tabelle(uint anzahlSpalten)
        {
            AnzahlSpalten = anzahlSpalten;
            FormatId      = "";
            RandAbstand   = new Abstand();
            _zeilen       = new List<IParagraf[]>();
        }

        public DokumentAbschnittTyp AbschnittTyp
        {
            get { return DokumentAbschnittTyp.Tabelle; }
        }

        public string FormatId { get; set; }

        public Abstand RandAbstand { get; set; }

        public uint AnzahlSpalten { get; private set; }

        public List<IParagraf[]> Zeilen
        {
            get { return new List<IParagraf[]>(_zeilen); }
        }

        /// <summary>
        /// Texte über die Spaltenzahl hinaus werden nicht übernommen, fehlende Zellen bleiben leer.
        /// </summary>
        public IParagraf[] HinzufuegenZeile(params string[] texte)
        {
            // Every row has exactly AnzahlSpalten cells; for example, 3 columns and texte {"a"}
            // give the cells "a", empty and empty.
            var zeile = new IParagraf[AnzahlSpalten];

            for (var i = 0; i < zeile.Length; i++)
            {
                var zelle = new Paragraf();
                // texte is null when the method is called with an explicit null; every cell then
                // stays empty.
                if (texte != null && i < texte.Length)
                    zelle.Text(texte[i]);
                zeile[i] = zelle;
            }

            _zeilen.Add(zeile);
            return zeile;
        }
    }
}
