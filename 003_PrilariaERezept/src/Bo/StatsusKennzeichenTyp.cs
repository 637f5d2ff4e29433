namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Kennung des Verortgungstatus
    /// </summary>
    internal enum StatsusKennzeichenTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// ohne Angabe
        /// </summary>
        Ohne,
        /// <summary>
        /// Ambulante spezialfachärztliche Versorgung
        /// </summary>
        Asv,
        /// <summary>
        /// Entlassverordnung
        /// </summary>
        Entlassung,
        /// <summary>
        /// Terminservicestelle
        /// </summary>
        Tss,
        /// <summary>
        /// Ersatzverordnung
        /// </summary>
        Ersatzverordnung,
        /// <summary>
        /// Ambulante spezialfachärztliche Versorgung/Ersatzverordnung
        /// </summary>
        AsvErsatzverordnung,
        /// <summary>
        /// Entlassung/Ersatzverordnung
        /// </summary>
        EntlassungErsatzverordnung,
        /// <summary>
        /// Terminservicestelle/Ersatzverordnung
        /// </summary>
        TssErsatzverordnung
    }
}
