namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Tarif einer PKV-Versicherung
    /// </summary>
    internal enum PkvTarifTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Individualtarif
        /// </summary>
        Individualtarif,
        /// <summary>
        /// Standardtarif 
        /// </summary>
        Standardtarif,
        /// <summary>
        /// Basistarif 
        /// </summary>
        Basistarif,
        /// <summary>
        /// Notlagentarif 
        /// </summary>
        Notlagentarif
    }
}
