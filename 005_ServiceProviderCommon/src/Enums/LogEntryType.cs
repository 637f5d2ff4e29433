/*
 * Defines the log severity levels from Debug (0) to System (4), each with a German display
 * description. Two extension methods turn a level into either a short tag for log lines or a
 * German summary of which severities that level lets through. Both methods throw ArgumentException
 * for any value outside the five named members, including values produced by casting a byte.
 */
using System;
using System.ComponentModel;

namespace ServiceProvider.Common.Enums
{
    public enum LogEntryType : byte
    {
        [Description("Entwickler-Information")]
        Debug = 0,

        [Description("Information")]
        Info = 1,

        [Description("Warnung")]
        Warning = 2,

        [Description("Fehler")]
        Error = 3,

        [Description("System")]
        System = 4
    }

    public static class LogEntryTypeExtensions
    {
        /// <summary>
        /// Each text names the given level together with every more severe one, so Warning gives
        /// "Fehler, Warnungen". System is the only level described by itself alone.
        /// </summary>
        public static string LogLevelString(this LogEntryType type)
        {
            switch (type)
            {
                case LogEntryType.Debug:
                    return "Fehler, Warnungen, Informationen, Entwickler-Informationen";
                case LogEntryType.Info:
                    return "Fehler, Warnungen, Informationen";
                case LogEntryType.Warning:
                    return "Fehler, Warnungen";
                case LogEntryType.Error:
                    return "Nur Fehler";
                case LogEntryType.System:
                    return "System";
                default:
                    throw new ArgumentException();
            }
        }


        /// <summary>
        /// Returns upper-case tags such as "WARN" for Warning, short enough for a fixed column in a
        /// log line.
        /// </summary>
        public static string LogString(this LogEntryType type)
        {
            switch (type)
            {
                case LogEntryType.Debug:
                    return "DEBUG";
                case LogEntryType.Info:
                    return "INFO";
                case LogEntryType.Warning:
                    return "WARN";
                case LogEntryType.Error:
                    return "ERROR";
                case LogEntryType.System:
                    return "SYSTEM";
                default:
                    throw new ArgumentException();
            }
        }
    }
}
