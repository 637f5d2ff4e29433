using ServiceProvider.Common.Enums;
using ServiceProvider.Common.Interfaces;

namespace ServiceProvider.Common;

public static class LoggerExtensions
{
		/// <summary>
		/// Schreibe einen <see cref="StatusEntry"/> ins Log.
		/// </summary>
		public static void LogStatusEntry(this ILogger logger, StatusEntry statusEntry)
		{
				logger.LogMessage(statusEntry.Message, statusEntry.Type);
		}

		/// <summary>
		/// Schreibe einen error ins Log.
		/// </summary>
		public static void LogError(this ILogger logger, string message)
		{
				// Goes through LogMessage, which also sets the logger's error flag when the logger
				// is a Logger.
				logger.LogMessage(message, LogEntryType.Error);
		}

		/// <summary>
		/// Schreibe einen error ins Log.
		/// </summary>
		public static void LogError(this ILogger logger, string message, Exception ex)
		{
				// Exception.ToString already includes the stack trace, so the trace appears twice
				// in the entry.
				var exceptionMessage = $"{message}: Message:{ex} StackTrace:{ex.StackTrace}";
				logger.LogError(exceptionMessage);
		}

		/// <summary>
		/// Schreibe eine Warnung ins Log.
		/// </summary>
		public static void LogWarning(this ILogger logger, string message)
		{
				logger.LogMessage(message, LogEntryType.Warning);
		}

		/// <summary>
		/// Schreibe eine Nachricht ins Log.
		/// </summary>
		public static void LogInfo(this ILogger logger, string message)
		{
				logger.LogMessage(message, LogEntryType.Info);
		}

		public static void LogDebug(this ILogger logger, string message)
		{
				logger.LogMessage(message, LogEntryType.Debug);
		}

		/// <summary>
		/// Schreibe einen Systemaufruf ins Log.
		/// </summary>
		public static void LogSystem(this ILogger logger, string message)
		{
				logger.LogMessage(message, LogEntryType.System);
		}

}
