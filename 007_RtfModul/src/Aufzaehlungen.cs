using System;

namespace RtfModul
{
    [Flags]
    enum TextFormatTyp
    {
        Normal        = 0,
        Fett          = 1,
        Unterstrichen = 2
    }

    enum TextAusrichtungTyp
    {
        Links,
        Zentriert,
        Rechts
    }

    /// <summary>
    /// KeineAnpassung: das Bild wird in der angegebenen Breite und Höhe eingefügt.
    /// </summary>
    enum BildDarstellungTyp
    {
        KeineAnpassung
    }

    enum DokumentAbschnittTyp
    {
        Paragraf,
        Liste,
        Tabelle,
        Bild
    }
}
