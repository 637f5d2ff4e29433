namespace Prilaria.Common
{
    /// <summary>
    /// Versionsangaben der Prilaria-Module. 010 importiert den Namen (using Version = Prilaria.Common.Version),
    /// nutzt aber kein Mitglied.
    /// </summary>
    public static class Version
    {
    }
}
