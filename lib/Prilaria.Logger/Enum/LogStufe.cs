namespace Prilaria.Logger.Enum
{
    /// <summary>
    /// Stufe eines Logeintrags. Die Aufrufer nutzen deutsche und englische Schreibweisen;
    /// gleichbedeutende Namen haben denselben Wert.
    /// </summary>
    public enum LogStufe
    {
        Trace = 0,
        Debug = 1,
        Info = 2,
        Information = Info,
        Meldung = Info,
        Warn = 3,
        Warning = Warn,
        Warnung = Warn,
        Error = 4,
        Fehler = Error
    }
}
