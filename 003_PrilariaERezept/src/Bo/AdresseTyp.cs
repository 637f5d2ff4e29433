namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Beides stands for an address that serves as both the postal address and the physical
    /// address.
    /// </summary>
    internal enum AdresseTyp
    {
        /// <summary>
        /// unbekannt
        /// </summary>
        Unbekannt,
        /// <summary>
        /// Postbadresse
        /// </summary>
        Postanschrift,
        /// <summary>
        /// physikalische Adresse
        /// </summary>
        Physikalisch,
        /// <summary>
        /// Postanschrift und physikalische Adresse
        /// </summary>
        Beides
    }
}
