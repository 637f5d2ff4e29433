namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Kategorie einer Medikation
    /// </summary>
    internal enum MedikationKategorieTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGestzt,
        /// <summary>
        /// Arzneimittel
        /// </summary>
        Arzneimittel,
        /// <summary>
        /// Betäubungsmittel
        /// </summary>
        Btm,
        /// <summary>
        /// Arzneimittel nach AMVV
        /// </summary>
        Amvv
    }
}
