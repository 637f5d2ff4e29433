/*
 * Reads one value from an INI-style file named elwin.ini in a given directory by scanning its
 * lines for a section header and then a key. Every miss returns null.
 */
using System;
using System.IO;
using System.Linq;

namespace Prilaria.Common
{
    /// <summary>
    /// Liest Werte aus der elwin.ini im EL-Pfad (Skin des Arbeitsplatzes).
    /// </summary>
    public static class ElwinIni
    {
        /// <summary>
        /// Wert aus ElPfad\elwin.ini; null, wenn Datei, Abschnitt oder Schlüssel fehlen. Der Dateiname
        /// wird ohne Groß-/Kleinschreibung gesucht.
        /// </summary>
        public static string LeseWert(string elPfad, string abschnitt, string schluessel)
        {
            if (string.IsNullOrEmpty(elPfad) || !Directory.Exists(elPfad))
            {
                return null;
            }

            // Lists the directory and compares file names ignoring case, so ELWIN.INI is found as
            // well.
            string datei = Directory.GetFiles(elPfad)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), "elwin.ini", StringComparison.OrdinalIgnoreCase));
            if (datei == null)
            {
                return null;
            }

            bool imAbschnitt = false;
            foreach (string roh in File.ReadAllLines(datei))
            {
                string zeile = roh.Trim();
                if (zeile.StartsWith("["))
                {
                    // Every header line resets the flag, so only keys between the named header and
                    // the next header are considered.
                    imAbschnitt = string.Equals(zeile.Trim('[', ']'), abschnitt, StringComparison.OrdinalIgnoreCase);
                }
                else if (imAbschnitt)
                {
                    int pos = zeile.IndexOf('=');
                    // pos > 0 skips lines without '=' or with nothing before it. Key and value are
                    // trimmed, so "Name = Blau" under [Skin] gives "Blau" for skin/name, and the
                    // first match wins.
                    if (pos > 0 && string.Equals(zeile.Substring(0, pos).Trim(), schluessel, StringComparison.OrdinalIgnoreCase))
                    {
                        return zeile.Substring(pos + 1).Trim();
                    }
                }
            }

            return null;
        }
    }
}
