using System;
using System.IO;
using System.Reflection;
using System.Text;
using Prilaria.Logger;

namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Static file helpers plus the constants for the container configuration names.
    /// </summary>
    public static class Dateisystem
    {
        /// <summary>
        /// Container-Konfiguration für Standardparameter
        /// </summary>
        public const string gcSYS = "Sys";

        /// <summary>
        /// Container-Konfiguration für GEVKO-Daten
        /// </summary>
        public const string gcGEVKO = "Gevko";

        /// <summary>
        /// Container-Konfiguration für MANDANT-Daten
        /// </summary>
        public const string gcMANDANT = "Mandant";

        /// <summary>
        /// Wichtigkeitslevel für den Logger
        /// </summary>
        public const string gcLOG_LEVEL = "LogLevel";

        /// <summary>
        /// prüft die aufgerufene Umgebung auf LM-Einsatz
        /// </summary>
        /// <returns>bool</returns>
        internal static bool pruefeUmgebung(string tcPfad = "")
        {
            bool llGefunden = true;

            // With no path given, the directory one level above the executing assembly is used,
            // and no elwin.exe check is made; the result is then always true.
            if (string.IsNullOrWhiteSpace(tcPfad))
            {
                tcPfad = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                tcPfad = Path.Combine(tcPfad, "../"); ;// Das aktuelle Verzeichnis ist typischerweise ELWIN/bin
            }
            else
            {
                // An explicit path only counts when elwin.exe sits directly in it; otherwise the
                // miss is logged as an error.
                if (!new FileInfo(Path.Combine(tcPfad, "elwin.exe")).Exists)
                {
                    Logger.Write("DateiSystem.pruefeUmgebung() - Offensichtlich kein EL-Verzeichnis (elwin.exe nicht gefunden): " + tcPfad, LogLevel.Fehler);
                    return false;
                }
            }

            return llGefunden;
        }

        /// <summary>
		/// Liest den Inhalt einer vorhandenen .txt-Datei ein
		/// </summary>
		/// <param name="tcPfad">Pfad+Dateiname</param>
		internal static string leseDateiEin(string tcPfad)
        {
            var lcResult = string.Empty;

            var lofFileInfo = new FileInfo(tcPfad);

            // Only existing files ending in ".txt", compared case-insensitively, are read. In
            // every other case the result is an empty string, never null.
            if (lofFileInfo != null && lofFileInfo.Exists && lofFileInfo.Name.ToLower().EndsWith(".txt"))
            {
                // The reader is only closed when ReadToEnd succeeds, because there is no using
                // block.
                var loStreamReader = new StreamReader(lofFileInfo.OpenRead());
                lcResult = loStreamReader.ReadToEnd();
                loStreamReader.Close();
            }

            return lcResult;
        }

        #region FileToString

        // Datei einlesen - readDataFile

        public static string FileToString(string lcDatei)
        {
            // Unbedingt ohne Zeilenkonvertierung !  ErrorLevel und Hangup-Level werden sonst verfaelscht
            using (var loStreamReader = new StreamReader(
                Path.Combine("C:\\Users\\jdoe\\Desktop\\Arbeit\\examples-TelematikInterfaces\\conn\\PHRService\\Document_Lifecycle\\", lcDatei),
                Encoding.UTF8))
            {
                return loStreamReader.ReadToEnd();
            }
        }

        #endregion FileToString

        /// <summary>
        /// Two nulls count as equal. One null, or different lengths, count as unequal.
        /// </summary>
        public static bool SindStreamsIdentisch(Stream Stream1, Stream Stream2)
        {
            bool llResult = false;

            if (Stream1 == null && Stream2 == null)
            {
                return true;
            }
            else if (Stream1 != null && Stream2 != null && Stream1.Length == Stream2.Length)
            {
                // Both streams are rewound and read from the start into buffers sized by Length.
                // A cast length over int.MaxValue fails here.
                byte[] byteArray1 = new byte[Stream1.Length];
                byte[] byteArray2 = new byte[Stream1.Length];

                // A single Read call may return fewer bytes than asked. Only equal counts go on to
                // the content comparison.
                Stream1.Position = 0;
                Stream2.Position = 0;
                int l_ByteRead1 = Stream1.Read(byteArray1, 0, (int)Stream1.Length);
                int l_ByteRead2 = Stream2.Read(byteArray2, 0, (int)Stream2.Length);
                if (l_ByteRead1 == l_ByteRead2)
                {
                    // Comparing the Base64 texts is a byte-for-byte comparison of the full
                    // buffers, including any unread tail.
                    string l_Base64Hash1 = Convert.ToBase64String(byteArray1);
                    string l_Base64Hash2 = Convert.ToBase64String(byteArray2);
                    if (l_Base64Hash1.Equals(l_Base64Hash2))
                    {
                        llResult = true;
                    }
                }
            }

            return llResult;
        }
    }
}
