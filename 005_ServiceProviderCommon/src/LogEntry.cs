/*
 * Holds an immutable log record of a timestamp, a type and a trimmed message, and renders it in
 * two ways: ToString builds a text line for log output, while LogToConsole writes a shorter
 * colored line to the console. Equality and hashing cover all three fields, so two entries match
 * only when time, type and trimmed message all agree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common
{
    public sealed class LogEntry : IEquatable<LogEntry>
    {
        public DateTime DateTime { get; }
        public LogEntryType Type { get; }
        public string Message { get; }

        public LogEntry(DateTime dateTime, LogEntryType type, string message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            DateTime = dateTime;
            Type = type;
            // Because the message is trimmed here, " a " and "a" give equal entries.
            Message = message.Trim();
        }

        /// <summary>
        /// The timestamp is the local time at construction.
        /// </summary>
        public LogEntry(LogEntryType type, string message) : this(DateTime.Now, type, message)
        {
        }

        public override string ToString()
        {
            StringBuilder logBuilder = new StringBuilder();
            logBuilder.AppendFormat("{0:O} {1}: ", DateTime, Type.LogString());
            logBuilder.Append(Message);
            // Indents every continuation line of the message by two spaces; it runs before the
            // final newline is appended, so that terminator stays unindented.
            logBuilder.Replace("\n", "\n  ");
            logBuilder.Append(Environment.NewLine);
            return logBuilder.ToString();
        }

        internal void LogToConsole()
        {
            // Types not listed here keep whatever console color is current.
            switch (Type)
            {
                case LogEntryType.Error:
                    Console.ForegroundColor = ConsoleColor.Red;
                    break;
                case LogEntryType.Warning:
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    break;
                case LogEntryType.Debug:
                    Console.ForegroundColor = ConsoleColor.Gray;
                    break;
            }

            Console.WriteLine($"{DateTime:T} {Message}");
            // Restores the default colors so that later console output is not tinted.
            Console.ResetColor();
        }

        public override bool Equals(object obj) => Equals(obj as LogEntry);
        public bool Equals(LogEntry other) =>
            other != null &&
                   DateTime == other.DateTime &&
                   Type == other.Type &&
                   Message == other.Message;

        public override int GetHashCode()
        {
            int hashCode = -299601527;
            hashCode = hashCode * -1521134295 + DateTime.GetHashCode();
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Message);
            return hashCode;
        }

        /// <summary>
        /// Uses the default comparer, which handles null operands before calling Equals, instead of
        /// recursing into this operator.
        /// </summary>
        public static bool operator ==(LogEntry entry1, LogEntry entry2) => EqualityComparer<LogEntry>.Default.Equals(entry1, entry2);
        public static bool operator !=(LogEntry entry1, LogEntry entry2) => !(entry1 == entry2);
    }
}
