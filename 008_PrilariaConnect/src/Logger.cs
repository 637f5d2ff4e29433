using Prilaria.Logger;

namespace Prilaria.Connect
{
    /// <summary>
    /// Der prozessweite Logger von Prilaria.Logger unter dem Namen, den die Klassen in Prilaria.Connect.* nutzen
    /// (dort verdeckt der Namensraum Prilaria.Logger die gleichnamige Klasse).
    /// </summary>
    public static class Logger
    {
        public static ILogger Instance => Prilaria.Logger.Logger.Instance;
    }
}
