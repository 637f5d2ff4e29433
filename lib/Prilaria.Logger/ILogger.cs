/*
 * Logging contract whose shortcuts for error, info and debug all map onto Log with a LogStufe and
 * an optional exception.
 */
using System;
using Prilaria.Logger.Enum;

namespace Prilaria.Logger
{
    public interface ILogger
    {
        void Error(string nachricht);
        void Error(Exception ex);
        void Error(Exception ex, string nachricht);
        void Info(string nachricht);
        void Debug(string nachricht);
        void Log(LogStufe stufe, string nachricht);
        void Log(LogStufe stufe, Exception ex, string nachricht);
    }
}
