using Prilaria.Logger.Enum;

namespace Prilaria.Logger
{
    /// <summary>
    /// Prozessweiter Logger. Bis Init läuft, schreibt Instance mit den Vorgaben von NLog (<see cref="NLogger()"/>).
    /// </summary>
    public static class Logger
    {
        public static ILogger Instance = new NLogger();

        /// <summary>
        /// Ersetzt Instance durch einen Logger unter ElPfad\Logs (ProjektTyp.EArztBrief); früher geholte
        /// Instanzen schreiben weiter ins alte Ziel.
        /// </summary>
        public static void Init(string elPfad, string station)
        {
            Instance = new NLogger(elPfad, station, ProjektTyp.EArztBrief);
        }

        /// <summary>
        /// Schreibt über Instance; LogLevel.None schreibt nichts.
        /// </summary>
        public static void Write(string message, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Fehler:
                    Instance.Error(message);
                    break;
                case LogLevel.Warnung:
                    Instance.Log(LogStufe.Warnung, message);
                    break;
                case LogLevel.Info:
                    Instance.Log(LogStufe.Info, message);
                    break;
                case LogLevel.Debug:
                    Instance.Log(LogStufe.Debug, message);
                    break;
            }
        }
    }
}
