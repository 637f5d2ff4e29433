using System.Collections.Generic;

namespace RtfModul
{
    /// <summary>
    /// Ein Dokument aus Formatierungen und Abschnitten, das der RtfSchreiber in RTF umsetzt.
    /// </summary>
    interface IDokument
    {
        string FormatId { get; set; }
        IParagraf ErstellenParagraf(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId = "");
        IParagraf ErstellenParagraf(string formatId = "");
        IListe ErstellenListe(string formatId = "");
        ITabelle ErstellenTabelle(uint anzahlSpalten, string formatId = "");
        IBild ErstellenBild();
        void HinzufuegenAbschnitt(IDokumentAbschnitt abschnitt);
        List<ITextFormatierung> AlleFormate { get; }
        List<IDokumentAbschnitt> AlleAbschnitte { get; }
        ITextFormatierung ErstellenFormatierung();
        void HinzufuegenFormatierung(string id, Farbe textFarbe = null, Farbe hintergrund = null, string fontName = "", double schriftGroesse = 0.0);
        void HinzufuegenFormatierung(ITextFormatierung format);
    }

    /// <summary>
    /// Ein Abschnitt des Dokuments. Ein leeres FormatId verweist auf das Format des übergeordneten Kontexts.
    /// </summary>
    interface IDokumentAbschnitt
    {
        DokumentAbschnittTyp AbschnittTyp { get; }
        string FormatId { get; set; }
        Abstand RandAbstand { get; set; }
    }

    interface IParagraf : IDokumentAbschnitt
    {
        TextAusrichtungTyp Textausrichtung { get; set; }
        /// <summary>
        /// Hängt einen Textlauf an. Ein Text, der mit "{\" beginnt, wird als RTF-Gruppe unverändert übernommen.
        /// </summary>
        void Text(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId = "");
        /// <summary>
        /// Hängt einen Zeilenumbruch an.
        /// </summary>
        void Zeilenumruch();
        List<TextLauf> Laeufe { get; }
    }

    interface IListe : IDokumentAbschnitt
    {
        /// <summary>
        /// Fügt einen Listenpunkt an und liefert dessen Paragraf.
        /// </summary>
        IParagraf HinzufuegenEintrag(string text, TextFormatTyp typ = TextFormatTyp.Normal, string formatId = "");
        List<IParagraf> Eintraege { get; }
    }

    interface ITabelle : IDokumentAbschnitt
    {
        uint AnzahlSpalten { get; }
        /// <summary>
        /// Fügt eine Zeile mit einem Paragrafen je Spalte an und liefert die Zellen.
        /// </summary>
        IParagraf[] HinzufuegenZeile(params string[] texte);
        List<IParagraf[]> Zeilen { get; }
    }

    interface IBild : IDokumentAbschnitt
    {
        BildDarstellungTyp Darstellung { get; set; }
        double Breite { get; set; }
        double Hoehe { get; set; }
        string Pfad { get; set; }
        void HinzufuegenBild(string pfad, double breite, double hoehe);
    }

    interface ITextFormatierung
    {
        string Id { get; set; }
        Farbe Hintergrund { get; set; }
        Farbe Textfarbe { get; set; }
        string Fontname { get; set; }
        double Schriftgroesse { get; set; }
    }
}
