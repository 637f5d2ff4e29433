namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Level for Logger.Write; None writes nothing.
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
