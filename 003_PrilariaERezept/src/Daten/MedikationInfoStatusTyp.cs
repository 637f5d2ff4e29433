namespace Prilaria.ERezept.Daten
{
    /// <summary>
    /// Medikationinfostatus
    /// </summary>
    internal enum MedikationInfoStatusTyp
    {
        /// <summary>
        /// ok   
        /// </summary>
        Ok,
        /// <summary>
        /// Keine Id
        /// </summary>
        KeineId,
        /// <summary>
        /// Keine Beschreibung
        /// </summary>
        KeineBeschreibung,
        /// <summary>
        /// Keine Lanr
        /// </summary>
        KeineLanr,
        /// <summary>
        /// Fehler in MVO
        /// </summary>
        FehlerMvo
    }
}
