/*
 * Logger with a settable logging level, the path of its log file, and a method that writes one
 * message at a given level.
 */
using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common.Interfaces
{
    public interface ILogger
    {
        LogEntryType LoggingLevel { get; set; }

        string LogFilePath { get; }

        void LogMessage(string message, LogEntryType loggingLevel);
    }
}
