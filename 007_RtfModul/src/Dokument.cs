using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace RtfModul
{
    /// <summary>
    /// Holds the formats by Id and the sections in the order they were added. The Standard format
    /// is always present, so FormatId starts out pointing at a known format.
    /// </summary>
    class Dokument : IDokument
    {
        private Dictionary<string, ITextFormatierung> _formate;
        private List<IDokumentAbschnitt>              _abschnitte;
        

        public Dokument()
        {
            _formate    = new Dictionary<string, ITextFormatierung>();
            _abschnitte = new List<IDokumentAbschnitt>();

            // Standard-Format anlegen.
            var std = new TextFormatierung()
            {
                Id = "Standard",
                Hintergrund = new Farbe(Brushes.White.Color.R,Brushes.White.Color.B,Brushes.White.Color.G, Brushes.White.Color.A),
                Textfarbe   = new Farbe(Brushes.Black.Color.R, Brushes.Black.Color.B, Brushes.Black.Color.G, Brushes.Black.Color.A),
                Fontname    = "Courier New",
                Schriftgroesse = 13.0
            };

            
                
            // Registered before FormatId is set, so the default id always resolves to an entry in
            // _formate.
            _formate.Add(std.Id, std);
            FormatId = std.Id;
        }

       


        /// <summary>
        /// Eine ID, die für die Verknüpfung auf eine zugehörige Formatierung.
        /// </summary>
        public string FormatId { get; set; }

        /// <summary>
        /// Erstellt ein Paragraf-Dokumentenabschnitt.
        /// </summary>
        /// <param name="text">
        /// Text, der in das Paragrafobjekt eingefügt wird. Ist die Angabe eines RTF-Formatiers nötig, kann hier ein RTF-Text angegeben werden.
        /// Dies setzt allerdings die Kenntnis von RTF voraus.
        /// </param>
        /// <param name="typ">
        /// Formattyp für das neu erstellte Paragrafobjekt, wenn ein Text angegeben wurde.
        /// </param>
        /// <param name="formatId">
        /// ID einer definierten Formatierung.
        /// </param>
        public IParagraf ErstellenParagraf(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId="")
        {
            var paragraf = new Paragraf();

            // An empty formatId leaves the paragraph's own default format in place.
            if (!string.IsNullOrEmpty(formatId))
                paragraf.FormatId = formatId;

            // The same formatId is passed on to the text run, so paragraph and run share one
            // format.
            paragraf.Text(text, typ, formatId);

            return paragraf;
        }


        public IParagraf ErstellenParagraf(string formatId = "")
        {
            var paragraf = new Paragraf();

            if (!string.IsNullOrEmpty(formatId))
                paragraf.FormatId = formatId;

            return paragraf;
        }

        /// <summary>
        /// Erstellt ein Liste-Dokumentenabschnitt.
        /// </summary>
        /// <param name="formatId">
        /// ID einer definierten Formatierung.
        /// </param>
        public IListe ErstellenListe(string formatId = "")
        {
            var liste = new Liste();

            if (!string.IsNullOrEmpty(formatId))
                liste.FormatId = formatId;

            return liste;
        }

        /// <summary>
        /// Erstellt einen Tabelle-Dokumentenabschnitt.
        /// </summary>
        /// <param name="anzahlSpalten">
        /// Anzahl der Spalten für die Tabelle.
        /// </param>
        /// <param name="formatId">
        /// ID einer definierten Formatierung.
        /// </param>
        public ITabelle ErstellenTabelle(uint anzahlSpalten, string formatId = "")
        {
            

            // A table needs at least one column, so zero is raised to 1.
            if (anzahlSpalten == 0)
                anzahlSpalten = 1;

            var tabelle = new Tabelle(anzahlSpalten);

            if (!string.IsNullOrEmpty(formatId))
                tabelle.FormatId = formatId;

            return tabelle;
        }

        /// <summary>
        /// Erstellt ein Bild-Dokumentenabschnitt.
        /// </summary>
        public IBild ErstellenBild()
        {
            return new Bild();
        }

        /// <summary>
        /// Fügt dem Dokumentenobjekt einen Dokumentenabschnitt per Referenz hinzu.
        /// </summary>
        public void HinzufuegenAbschnitt(IDokumentAbschnitt abschnitt)
        {
            if (abschnitt != null)
                _abschnitte.Add(abschnitt);
        }

        /// <summary>
        /// Liste aller hinzugefügen Formate.
        /// </summary>
        public List<ITextFormatierung> AlleFormate
        {
            // A new list is built on every call. Changing it does not add or remove formats.
            get { return _formate.Values.ToList(); }
        }

        /// <summary>
        /// Liste der Dokumentenabschnitte, die, in der Reihenfolge, in der sie hinzugefügt wurden vorhanden sind.
        /// </summary>
        public List<IDokumentAbschnitt> AlleAbschnitte
        {
            // Returns a copy, so callers cannot reorder or remove sections. The sections
            // themselves are shared by reference.
            get { return new List<IDokumentAbschnitt>(_abschnitte); }
        }


        /// <summary> 
        /// Erstellt eine Formatierung, die mit HinzufuegenFormatierung in ein Dokument eingefügt werden kann.
        /// </summary>
        public ITextFormatierung ErstellenFormatierung()
        {
            return new TextFormatierung();
        }

        /// <summary> 
        /// Erstellt intern eine Formatierung aus den angegebenen Daten und fügt diese dem Dokumentenobjekt hinzu.<para />
        /// </summary>
        /// <param name="id">
        /// ID, über die sich die Formatierung bei der Erstellung identifiziert.
        /// </param>
        /// <param name="textFarbe">
        /// Farbe des Textes.
        /// </param>
        /// <param name="hintergrund">
        /// Hintergrundfarbe für den Text.
        /// </param>
        /// <param name="fontName">
        /// Fontname. Bei einer leeren Zeichenfolge wird kein Fontname gesetzt.
        /// </param>
        /// <param name="schriftGroesse">
        /// Schriftgröße, die benutzt wird.
        /// </param>
        public void HinzufuegenFormatierung(string id, Farbe textFarbe = null, Farbe hintergrund = null,string fontName = "", double schriftGroesse = 0.0)
        {
            // A format without an id could not be looked up later, so it is ignored.
            if (string.IsNullOrEmpty(id))
                return;
            

            var f = new TextFormatierung();

            f.Id = id;
            // Null colours and a size of 0.0 are stored as they are. An empty font name leaves the
            // default font of TextFormatierung.
            f.Textfarbe = textFarbe;

            f.Hintergrund = hintergrund;
            f.Schriftgroesse = schriftGroesse;

            if (!string.IsNullOrEmpty(fontName))
                f.Fontname = fontName;

            HinzufuegenFormatierung(f);
        }

        /// <summary> 
        /// Fügt die Formatierung (Text- Hintergrundfarbe, Fontname und -größe) anhand der angegebenen Referenz zum Dokumentenobjekt hinzu.
        /// </summary>
        public void HinzufuegenFormatierung(ITextFormatierung format)
        {
            if (format == null || string.IsNullOrEmpty(format.Id))
                return;

            // A copy is stored, so later changes to the caller's object do not affect the
            // document.
            var neuformat = new TextFormatierung(format);

            // A second format with the same Id replaces the first one instead of throwing.
            if (_formate.ContainsKey(format.Id))
                _formate[neuformat.Id] = neuformat;
            else
                _formate.Add(neuformat.Id, neuformat);
        }
    }
}
