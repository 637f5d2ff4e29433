namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Unfall-Kennzeichen
    /// </summary>
    public enum  UnfallKennzeichenTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Unfall
        /// </summary>
        Unfall,
        /// <summary>
        /// Arbeitsunfall
        /// </summary>
        Arbeitsunfall,
        /// <summary>
        /// Berufskrankheit
        /// </summary>
        Berufskrankheit
    }
}
