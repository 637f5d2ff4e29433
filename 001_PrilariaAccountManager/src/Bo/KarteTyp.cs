/*
 * Distinguishes the card types HBA and SMCB, with Unbekannt as the default zero value.
 */
namespace Prilaria.AccountManager.Bo
{
    /// <summary>
    /// Kartentyp
    /// </summary>

    internal enum KarteTyp
    {
        Unbekannt,
        HBA,
        SMCB,
    }
}
