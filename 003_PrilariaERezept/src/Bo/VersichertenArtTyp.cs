namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Art des Versicherten
    /// </summary>
    internal enum VersichertenArtTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// GKV Versicherung
        /// </summary>
        Gkv,
        /// <summary>
        /// PKV-Versicherung
        /// </summary>
        Pkv,
        /// <summary>
        /// Berufsgenossenschaft
        /// </summary>
        Bg,
        /// <summary>
        /// unversicherter Selbstzahler
        /// </summary>
        Selbstzahler,
        /// <summary>
        /// Sozialamt
        /// </summary>
        Sozialamt,
        /// <summary>
        /// Gesetzliche Pflegekasse
        /// </summary>
        GesetztlichPflegeversicherung,
        /// <summary>
        /// Private Pflegeversicherung
        /// </summary>
        PrivatePflegeversicherung,
        /// <summary>
        /// Beihilfe
        /// </summary>
        Beihilfe,
        /// <summary>
        /// GKV-Selbstzahler
        /// </summary>
        GkvSelbstzahler
    }
}
