namespace Prilaria.Logger
{
    /// <summary>
    /// Level für <see cref="Logger.Write(string, LogLevel)"/>. None schreibt nichts.
    /// </summary>
    public enum LogLevel
    {
        None,
        Fehler,
        Warnung,
        Info,
        Debug
    }
}
