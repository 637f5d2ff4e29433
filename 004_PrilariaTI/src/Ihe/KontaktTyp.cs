namespace Prilaria.TI.Ihe
{
    /// <summary>
    /// Art eines Kontakts
    /// </summary>
    public enum KontaktTyp
    {
        /// <summary>
        /// Members are unnumbered, so Email is 0 and Telefon is 1.
        /// </summary>
        Email,
        Telefon,
    }
}
