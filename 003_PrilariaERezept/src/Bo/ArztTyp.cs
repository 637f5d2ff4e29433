namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Art eines Leistungserbringers
    /// </summary>
    internal enum ArztTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Arzt
        /// </summary>
        Arzt,
        /// <summary>
        /// Zahnarzt
        /// </summary>
        Zahnarzt,
        /// <summary>
        /// Hebamme
        /// </summary>
        Hebamme,
        /// <summary>
        /// Arzt in weiterbildung
        /// </summary>
        ArztInWeiterbildung,
        /// <summary>
        /// Vertreter-Arzt
        /// </summary>
        VertreterArzt
    }
}
