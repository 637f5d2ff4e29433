namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Status der Zahlungsart
    /// </summary>
    internal enum ZahlungsStatusTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Verordnung gebührenpflichtig
        /// </summary>
        Gebuehrenpflichtig,
        /// <summary>
        /// Verordnung befreit
        /// </summary>
        Befreit,
        /// <summary>
        /// Verordnung im Rahmen einer künstlichen Befruchtung
        /// </summary>
        Befruchtung
    }
}
