using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using ServiceProvider.Common.Enums;
using ServiceProvider.Common.Interfaces;

namespace ServiceProvider.Common;

/// <summary>
/// Writes to one current log file, renames it to a week-stamped file when the calendar week
/// changes, and keeps at most seven files in total.
/// </summary>
public class Logger : ILogger
{
		private readonly bool _logToConsole;
		private readonly SemaphoreSlim _semaphoreSlim = new(1, 1);

		private const int _maxFileRetention = 7;

		public string LogFilePath { get; }

		internal bool HasEncounteredError { get; private set; }

		public LogEntryType LoggingLevel { get; set; } = LogEntryType.Warning;

		public Logger(string logFilePath)
		{
				if (string.IsNullOrWhiteSpace(logFilePath) || !Path.IsPathRooted(logFilePath))
				{
						throw new ArgumentException("Ein absoluter Logpfad muss angegeben werden", nameof(logFilePath));
				}

				LogFilePath = logFilePath;

				// Console output only happens when the process has a console window, so a service
				// without a console writes to file only.
				_logToConsole = GetConsoleWindow() != IntPtr.Zero;

				// Sicherstellen dass das Verzeichnis vorhanden ist und ggf. anlegen.
				var directory = Path.GetDirectoryName(LogFilePath)!;
				if (!Directory.Exists(directory))
				{
						try
						{
								Directory.CreateDirectory(directory);
						}
						catch (Exception)
						{
								// Schlucken, damit ein Logdatei-Pfad wo Logging nicht möglich ist nicht zum
								// Absturz des Service-Provider führt.
						}
				}
		}

		/// <summary>
		/// async void: callers cannot await or observe failures, and every exception is swallowed
		/// by the outer catch.
		/// </summary>
		public async void LogMessage(string message, LogEntryType type)
		{
				try
				{
						if (type == LogEntryType.Error)
						{
								// Set before the level check, so an error is recorded even when
								// file logging is filtered out.
								HasEncounteredError = true;
						}

						bool hasToLogToFile = type >= LoggingLevel;
						if (!hasToLogToFile && !_logToConsole)
						{
								return; // Das Log muss weder in die Konsole noch in die Datei geschrieben werden.
						}

						// Serializes rolling and appending so concurrent messages do not
						// interleave or collide on the file rename.
						await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

						// Called before the inner try, so the semaphore is only released if
						// rolling returns normally; rolling swallows its own exceptions.
						RollLogFileIfNecessary();

						try
						{
								var logEntry = new LogEntry(type, message);
								if (_logToConsole)
								{
										logEntry.LogToConsole();
								}

								if (!hasToLogToFile)
								{
										return; // Das Log muss nicht in die Datei geschrieben werden.
								}

								using var fileStream = new FileStream(LogFilePath, FileMode.Append, FileAccess.Write);
								using var streamWriter = new StreamWriter(fileStream, Encoding.UTF8);
								await streamWriter.WriteAsync(logEntry.ToString()).ConfigureAwait(false);
						}
						finally
						{
								_semaphoreSlim.Release();
						}
				}
				catch
				{
						// Schlucken, um zu verhindern, dass wegen Problemen beim Logging der Service-Provider instabil wird.
				}
		}

		internal string GetCompleteLog()
		{
				var stringBuilder = new StringBuilder();

				// Week-stamped names such as "ssp_202005" sort lexically in chronological order,
				// so the oldest content comes first.
				foreach (var fileInfo in GetDatedLogFiles().OrderBy(fi => fi.Name))
				{
						using var readStream = fileInfo.OpenRead();
						using var streamReader = new StreamReader(readStream, Encoding.UTF8);

						var logContent = streamReader.ReadToEnd();
						stringBuilder.AppendLine(logContent);
				}

				// Throws if the current log file does not exist, which happens before the first
				// written entry.
				using var stream = File.OpenRead(LogFilePath);
				using var reader = new StreamReader(stream, Encoding.UTF8);

				var serviceProviderLog = reader.ReadToEnd();
				stringBuilder.AppendLine(serviceProviderLog);

				// Die zusammengefügten Logs als String zurückgeben
				return stringBuilder.ToString();
		}

		private void RollLogFileIfNecessary()
		{
				try
				{
						if (!File.Exists(LogFilePath))
						{
								return;
						}

						var fileInfo = new FileInfo(LogFilePath);

						// Uses the file's creation time, so the new file's creation time must be
						// reset after the rename, or the roll would repeat.
						var creationDate = fileInfo.CreationTime.Date;
						var currentDate = DateTime.Today;

						var rollFileNeeded = HasToRollFile(creationDate, currentDate, out var oldFileSuffix);

						if (rollFileNeeded)
						{
								// Die aktuell vorhandene Logdatei wird umbenannt. Z.B. "ssp.log" in "ssp_202002.log".
								var oldFileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
								var newFilePath = Path.Combine(fileInfo.DirectoryName ?? Path.GetDirectoryName(LogFilePath)!, oldFileName + "_" + oldFileSuffix + fileInfo.Extension);
								fileInfo.MoveTo(newFilePath);

								// Eine neue leere "ssp.log" wird angelegt.
								File.WriteAllBytes(LogFilePath, Array.Empty<byte>());
								// Sets the creation time explicitly, because a file recreated
								// under a recently used name can keep the old creation time.
								File.SetCreationTimeUtc(LogFilePath, DateTime.UtcNow);

								// Ggf. alte Logdateien "ssp_<datum>.log" entfernen wenn die _maxFileRetention überschritten ist. 
								RemoveOldLogFiles();
						}
				}
				catch
				{
						// Ignorieren.
				}
		}

		/// <summary>
		/// Rolls when the creation week lies before the current week, comparing the week-based year
		/// first. Example: created 2020-01-30, in week 5 of 2020, gives the suffix "202005".
		/// </summary>
		internal static bool HasToRollFile(DateTime creationDate, DateTime currentDate, [NotNullWhen(true)] out string? oldFileSuffix)
		{
				var (creationWeekYear, creationWeekOfYear) = GetWeekOfYear(creationDate);
				var (currentWeekYear, currentWeekOfYear) = GetWeekOfYear(currentDate);

				// Wenn das Erstelldatum und das aktuelle Datum in der gleichen Kalenderwoche liegen oder das erstelldatum aus einem aktuelleren Jahr stammt, wird das Log nicht gerollt.
				if ((creationWeekYear == currentWeekYear && creationWeekOfYear < currentWeekOfYear) || creationWeekYear < currentWeekYear)
				{
						oldFileSuffix = $"{creationWeekYear:D4}{creationWeekOfYear:D2}";
						return true;
				}

				oldFileSuffix = null;
				return false;
		}

		/// <summary>
		/// Computes ISO-8601 week numbers: a week belongs to the year that contains its Thursday.
		/// </summary>
		private static (int year, int week) GetWeekOfYear(DateTime dateTime)
		{
				// 0 = Montag, 6 = Sonntag
				int dayOfWeekIndex = ((int)dateTime.DayOfWeek + 6) % 7;

				// Donnerstag in der Woche von dateTime
				var thursday = dateTime.AddDays(3 - dayOfWeekIndex);

				// Dann der n-te Donnerstag im Jahr.
				var weekOfYear = (thursday.DayOfYear - 1) / 7 + 1;

				// The year is corrected below because the Thursday can fall into the neighbouring
				// year.
				var year = dateTime.Year;

				// Bei Datum im Dezember, kann die Kalenderwoche 1 des Folgejahres sein.
				if ((weekOfYear == 1) && (dateTime.Month == 12))
				{
						// Example: Monday 2019-12-30 has its Thursday on 2020-01-02, so it is week
						// 1 of 2020.
						year++;
				}
				// Bei Datum im Januar, kann die Kalenderwoche 52(ggf. 53) des vorhergehenden Jahres sein.
				else if ((weekOfYear >= 52) && (dateTime.Month == 1))
				{
						// Example: Friday 2021-01-01 has its Thursday on 2020-12-31, so it is week
						// 53 of 2020.
						year--;
				}
				return (year, weekOfYear);
		}

		/// <summary>
		/// Lösche die ältesten Logdateien, falls mehr vorhanden sind als "_maxFileRetention"
		/// </summary>
		private void RemoveOldLogFiles()
		{
				var auchZuVerwaltendeLogZiele = GetDatedLogFiles();

				// Die Anzahl aller zu verwaltenden Datums-Logdateien plus die aktuelle Logdatei summieren.
				var zuVerwaltendeLogdateien = auchZuVerwaltendeLogZiele.Length + 1;

				// Ist die Anzahl der zu verwaltenden Logdateien kleiner oder gleich der maximalen Anzahl, gibt es
				// keine alten zu löschen.
				if (zuVerwaltendeLogdateien <= _maxFileRetention)
				{
						// Example: 6 dated files plus the current one make 7, so nothing is
						// deleted; with 8 dated files, 2 are deleted.
						return;
				}

				// Anzahl der ggf. zu löschenden Logdateien berechnen.
				var deleteCount = zuVerwaltendeLogdateien - _maxFileRetention;

				// Die Logdateien anhand ihres Namens sortieren und die erste X Dateien löschen. 
				foreach (var logFileToDelete in auchZuVerwaltendeLogZiele.OrderBy(fi => fi.Name)
						.Take(deleteCount))
				{
						try
						{
								logFileToDelete.Delete();
						}
						catch
						{
								// ignored
						}
				}
		}

		private FileInfo[] GetDatedLogFiles()
		{
				var directory = Path.GetDirectoryName(LogFilePath)!;
				var logFileName = Path.GetFileNameWithoutExtension(LogFilePath)!;
				var logFileExt = Path.GetExtension(LogFilePath)!; //Mit Punkt! => .log!

				if (string.IsNullOrEmpty(directory))
				{
						return Array.Empty<FileInfo>();
				}

				var directoryInfo = new DirectoryInfo(directory);

				// The pattern matches any "name_*.ext" file, so foreign files with that shape
				// count toward retention and can be deleted.
				var datedLogFiles = directoryInfo.GetFiles($"{logFileName}_*{logFileExt}");
				return datedLogFiles;
		}
		
		[DllImport("kernel32.dll")]
		private static extern IntPtr GetConsoleWindow();
}
