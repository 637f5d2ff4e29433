using System;
using System.IO;
using System.Text;

namespace ServiceProvider.Common.Utils;

/// <summary>
/// Reads one value of an INI file as GetPrivateProfileString does (section and key without regard
/// to case, value trimmed), for systems without kernel32.
/// </summary>
internal static class ManagedIni
{
		/// <summary>Null when the file, the section or the key is missing.</summary>
		public static string? Read(string section, string key, string fileName)
		{
				if (!File.Exists(fileName))
				{
						return null;
				}

				var inSection = false;
				foreach (var raw in File.ReadAllLines(fileName, Encoding.Default))
				{
						var line = raw.Trim();
						if (line.StartsWith("[") && line.EndsWith("]"))
						{
								inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
						}
						else if (inSection && line.IndexOf('=') is var eq and > 0
								 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
						{
								return line.Substring(eq + 1).Trim();
						}
				}

				return null;
		}
}
