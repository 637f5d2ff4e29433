namespace Prilaria.ERezept.Daten
{
    /// <summary>
    /// Art des Workflows
    /// </summary>
    internal enum WorkflowTyp
    {
        /// <summary>
        /// Nicht zugewisen
        /// </summary>
        Unbekannt = 0,
        /// <summary>
        /// Muster16 Arzneimittelverschreibung mit Token-Datei für Einlösung in Apotheke
        /// </summary>
        Muster16Apotheke = 160,
        /// <summary>
        /// Muster16 Betäubungsmittelverschreibung mit Token-Datei für Einlösung in Apotheke
        /// </summary>
        Muster16Btm = 165,
        /// <summary>
        /// Muster16 T-Rezept mit Token-Datei für Einlösung in Apotheke
        /// </summary>
        Muster16T = 166,
        /// <summary>
        /// Muster16 mit direkter Zuweisung
        /// </summary>
        Muster16Direkt = 169,
        /// <summary>
        /// Apotheken-Rezept mit Token-Datei für PKV
        /// </summary>
        PkvApotheke = 200,
        /// <summary>
        /// Betäubungsmittel-Rezept mit Token-Datei für PKV
        /// </summary>
        Pkv16Btm = 205,
        /// <summary>
        /// T-Rezept mit Token-Datei für PKV
        /// </summary>
        Pkv16T = 206,
        /// <summary>
        /// Rezept mit direkter Zuweisung für PKV
        /// </summary>
        PkvDirekt = 209

    }
}
