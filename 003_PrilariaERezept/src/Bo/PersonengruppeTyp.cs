namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// besondere Personengruppe des Versicherten
    /// </summary>
    internal enum PersonengruppeTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Sozialhilfe
        /// </summary>
        SOZ,
        /// <summary>
        /// Bundesversorgungsgesetz
        /// </summary>
        BVG,
        /// <summary>
        /// Sozialversicherungsabkommen, Abrechnung nach Aufwand
        /// </summary>
        SVA1,
        /// <summary>
        /// Sozialversicherungsabkommen, pauschale Abrechnung
        /// </summary>
        SVA2,
        /// <summary>
        /// Asylbewerberleistungsgesetz
        /// </summary>
        ASY
    }
}
