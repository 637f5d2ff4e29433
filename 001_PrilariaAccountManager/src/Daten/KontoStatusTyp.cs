namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Typisierungen des Kontaktstatus
    /// </summary>
    internal enum KontoStatusTyp
    {
        /// <summary>
        /// Unbekannt is zero, so an unset account status reads as unknown rather than registered.
        /// </summary>
        Unbekannt,
        Registriert,
        Deregistriert,
        Gesperrt
    }
}
