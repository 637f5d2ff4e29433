namespace Prilaria.AccountManager.Bo
{
    /// <summary>
    /// Für die Erstellung werden nur erwartet: Angelegt, Registriert, Deregistriert, Gekündigt, Gesperrt
    /// Bei Vorhandener Konta-Datei kann jeder Status vorkommen, je nach dem wann die Daten gesichert wurden.
    /// </summary>
    internal enum ErstellungStatusTyp
    {
        /// <summary>
        /// Unbekannt is value zero and so the default of an unset field. Neu and Aendern are not
        /// among the statuses the creation expects.
        /// </summary>
        Unbekannt,
        Angelegt,
        Registriert,
        Deregistriert,
        Gekuendigt,
        Gesperrt,
        Neu,
        Aendern
    }
}
