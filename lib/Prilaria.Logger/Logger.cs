using Prilaria.Logger.Enum;

namespace Prilaria.Logger
{
    /// <summary>
    /// Statischer Zugang zum Logger mit den Vorgaben von NLog (<see cref="NLogger()"/>).
    /// </summary>
    public static class Logger
    {
        private static readonly ILogger _logger = new NLogger();

        public static void Write(string message, LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Fehler:
                    _logger.Error(message);
                    break;
                case LogLevel.Warnung:
                    _logger.Log(LogStufe.Warnung, message);
                    break;
                case LogLevel.Info:
                    _logger.Log(LogStufe.Info, message);
                    break;
                case LogLevel.Debug:
                    _logger.Log(LogStufe.Debug, message);
                    break;
            }
        }
    }
}
