using ServiceProvider.Common.Enums;

namespace ServiceProvider.Common;

/// <summary>
/// Ein Status-Eintrag enthält detaillierte Informationen zu einem Zustand des Service-Providers bzw. einer seiner Komponenten.
/// Kann angezeigt werden.
/// </summary>
public class StatusEntry
{
		/// <summary>
		/// Zeitstempel
		/// </summary>
		public DateTime DateTime { get; }

		/// <summary>
		/// Grad der Meldung.
		/// </summary>
		public LogEntryType Type { get; }

		/// <summary>
		/// Nachricht
		/// </summary>
		public string Message { get; }

		/// <summary>
		/// Kurznachricht
		/// </summary>
		public string ShortMessage { get; }

		/// <summary>
		/// Story WEPS_485-PVS_Mitteilungswesen_150358___Service-Provider_soll_nach_Neustart_nicht_einfach_wieder_anspringen
		/// Wird aktuell nicht verwendet, soll aber am Statusmonitor.dll auch eventuell für eine Anzeige benutzt werden.
		/// </summary>
		public bool PvsStartNotPossible { get; }

		/// <summary>
		/// Erzeugt einen neue Instanz von StatusEntry.
		/// </summary>
		public StatusEntry(LogEntryType type, string message, string shortMessage, bool pvsStartNotPossible)
		{
				// The timestamp is local time when the entry was created, not when it was logged.
				DateTime = DateTime.Now;
				// Message and short message must not be null; the other fields have no checks.
				Message = message ?? throw new ArgumentNullException("message");
				ShortMessage = shortMessage ?? throw new ArgumentNullException("shortMessage");
				PvsStartNotPossible = pvsStartNotPossible;
				Type = type;
		}

		/// <summary>
		/// Creates an error entry.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="shortMessage"></param>
		/// <returns></returns>
		public static StatusEntry CreateErrorEntry(string message, string shortMessage)
		{
				return new StatusEntry(LogEntryType.Error, message, shortMessage, false);
		}

		/// <summary>
		/// Kennzeichnet eine Error-Meldung als Meldung, für die PVS-Start nicht möglich ist !
		/// </summary>
		/// <param name="message"></param>
		/// <param name="shortMessage"></param>
		public static StatusEntry CreatePvsStartNotPossibleEntry(string message, string shortMessage)
		{
				return new StatusEntry(LogEntryType.Error, message, shortMessage, true);
		}
}
