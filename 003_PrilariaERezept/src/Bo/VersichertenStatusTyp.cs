namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Status des versicherten
    /// </summary>
    internal enum VersichertenStatusTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Mitglied der Krankenkasse
        /// </summary>
        Mitglied,
        /// <summary>
        /// Familien-Angehöriger
        /// </summary>
        Familie,
        /// <summary>
        /// Rentner
        /// </summary>
        Rentner
    }
}
