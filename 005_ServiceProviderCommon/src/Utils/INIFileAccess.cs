using System.Runtime.InteropServices;
using System.Text;

namespace ServiceProvider.Common.Utils;

/// <summary>
/// Wraps the kernel32 INI functions with ANSI marshalling, so characters outside the system code
/// page are not preserved.
/// </summary>
internal sealed class INIFileAccess
{
		// kernel32 exists only on Windows; elsewhere (Mono) the file is read by ManagedIni.
		private static bool IsWindows => System.Environment.OSVersion.Platform == System.PlatformID.Win32NT;

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "GetPrivateProfileInt")]
		private static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int lpDefault, string lpFileName);
		
		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "WritePrivateProfileString")]
		private static extern int WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

		/// <summary>
		/// Einen Wert aus einer INI-Datei holen.
		/// </summary>
		/// <param name="appName">Name des Programmabschnittes</param>
		/// <param name="keyName">Name des Keys</param>
		/// <param name="defaultValue">Defaultwert falls Program/Key nicht vorhanden</param>
		/// <param name="fileName">Name der INI-Datei</param>
		/// <returns>Ermittelter Wert</returns>
		public static string GetPrivateProfileString(string appName, string keyName, string defaultValue, string fileName)
		{
				if (!IsWindows)
				{
						return ManagedIni.Read(appName, keyName, fileName) ?? defaultValue;
				}

				// Values longer than 1023 characters are cut off by the API, because the buffer
				// holds 1024 characters including the terminator.
				var data = new StringBuilder(1024);
				GetPrivateProfileString(appName, keyName, defaultValue, data, 1024, fileName);

				return data.ToString();
		}

		/// <summary>
		/// Einen Wert aus der INI-Datei holen.
		/// </summary>
		/// <param name="appName">Programmabschnitt.</param>
		/// <param name="keyName">Key.</param>
		/// <param name="fileName">Dateiname.</param>
		/// <returns>Den ermittelten Wert. Ist der Wert nicht in der Datei enthalten, wird -1 zurückgegeben.</returns>
		public static int GetPrivateProfileInt(string appName, string keyName, string fileName)
		{
				if (!IsWindows)
				{
						return int.TryParse(ManagedIni.Read(appName, keyName, fileName), out var value) ? value : -1;
				}

				// -1 means the key is missing, so a stored value of -1 cannot be told apart from a
				// missing key.
				return GetPrivateProfileInt(appName, keyName, -1, fileName);
		}
		
		/// <summary>
		/// Schreibt einen Wert in eine INI-Datei. 
		/// </summary>
		/// <param name="appName">Name des Programmabschnittes.</param>
		/// <param name="keyName">Name des Keys.</param>
		/// <param name="value">Zu schreibender Wert.</param>
		/// <param name="fileName">Name der INI-Datei.</param>
		/// <returns>true, wenn erfolgreich, sonst false.</returns>
		public static bool WritePrivateProfile(string appName, string keyName, string value, string fileName)
		{
				// The API returns nonzero on success; comparing with 1 is what this wrapper uses
				// as success.
				return WritePrivateProfileString(appName, keyName, value, fileName) == 1; 
		}
}
