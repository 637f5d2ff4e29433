namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Normgröße der Packung
    /// </summary>
    public enum NormgroesseTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// keine Angabe
        /// </summary>
        KeineAngabe,
        /// <summary>
        /// nicht therapiegerecht
        /// </summary>
        NichtTherapiegerecht,
        /// <summary>
        /// N1-Norm
        /// </summary>
        N1,
        /// <summary>
        /// N2-Norm
        /// </summary>
        N2,
        /// <summary>
        /// N3-Norm
        /// </summary>
        N3,
        /// <summary>
        /// nicht betroffen
        /// </summary>
        NichtBetroffen,
        /// <summary>
        /// sonstiges Normgröße
        /// </summary>
        Sonstiges         
    }
}
