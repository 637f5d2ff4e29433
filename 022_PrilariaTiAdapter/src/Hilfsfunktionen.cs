using System;
using System.IO;
using Prilaria.TiAdapter.Daten;

namespace Prilaria.TiAdapter {
    internal class Hilfsfunktionen {
        /// <summary>
        /// prüft ob eine Versionszeichenfolge gültig ist
        /// und gibt als Ergebnis ein Version-Objekt
        /// ist die Zeichenfolge nicht gültig, wird eine Version 0.0.0.0 zurück gegeben
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static System.Version GibVersion(string version) {
            System.Version ergebnis;
            if (!System.Version.TryParse(version, out ergebnis)) {
                ergebnis = new System.Version(0, 0, 0, 0);
            }
            return ergebnis;
        }

        /// <summary>
        /// prüft und korrigiert einen Pdf-Pfad
        /// entfernt führende Backslash/Slash
        /// </summary>
        /// <param name="pfad"></param>
        /// <param name="elPfad"></param>
        /// <returns></returns>
        public static string PfadOhneElPfad(string pfad, string elPfad) {
            var ergebnis = pfad;
            if (pfad.StartsWith(elPfad, StringComparison.InvariantCultureIgnoreCase)) {
                int laenge = elPfad.Length + (elPfad.EndsWith(Path.DirectorySeparatorChar.ToString()) || elPfad.EndsWith(Path.AltDirectorySeparatorChar.ToString()) ? 0 : 1);
                if (pfad.Length <= laenge) {
                    return "";
                }
                ergebnis = pfad.Substring(laenge);
                // Removes a second separator as well, so "C:\el\\a.pdf" also gives "a.pdf".
                if (ergebnis.StartsWith(Path.DirectorySeparatorChar.ToString())) {
                    ergebnis = ergebnis.Substring(1);
                }
            }
            return ergebnis;
        }

        /// <summary>
        /// prüft und korrigiert einen Pdf-Pfad
        /// fügt eine Backslash/Slash am Anfang ein
        /// </summary>
        /// <param name="pfad"></param>
        /// <param name="elPfad"></param>
        /// <returns></returns>
        public static string PfadMitElPfad(string pfad, string elPfad) {
            if (!pfad.ToLower().StartsWith(elPfad.ToLower())) {
                return Path.Combine(elPfad, pfad);
            }
            return pfad;
        }

        /// <summary>
        /// Ermittelt die Zeichen die jeweils von Ziffern stammen
        /// </summary>
        /// <param name="zahlen"></param>
        /// <returns></returns>
        public static string GibNurZahlen(string zahlen) {
            string ergebnis = "";
            foreach (char zeichen in zahlen) {
                if (char.IsDigit(zeichen)) {
                    ergebnis += zeichen;
                }
            }
            return ergebnis;
        }

        /// <summary>
        /// entschlüsselt ein verschlüsseltes Passwort
        /// </summary>
        /// <param name="passwort"></param>
        /// <returns></returns>
        public static string EntschluesselnPasswort(string passwort) {
            if (string.IsNullOrEmpty(passwort)) {
                return "";
            }
            Cipher verschluesseln = new Cipher();
            return verschluesseln.EntschluesselnPasswort(passwort);
        }

        /// <summary>
        /// verschlüsselt Passwort zur Sicherung gegen Snooping
        /// </summary>
        /// <param name="passwort"></param>
        /// <returns></returns>
        public static string VerschluesselnPasswort(string passwort) {
            if (string.IsNullOrEmpty(passwort)) {
                return "";
            }
            Cipher verschluesseln = new Cipher();
            return verschluesseln.VerschluesselnPasswort(passwort);
        }

        /// <summary>
        /// übergibt den Verbindungstypnamen
        /// </summary>
        /// <param name="typ"></param>
        /// <returns></returns>
        public static string GibVerbindungstypNamen(TiVerbindungTyp typ) {
            string ergebnis;
            switch (typ) {
                case TiVerbindungTyp.KeinTls:
                    ergebnis = "keine TLS";
                    break;
                case TiVerbindungTyp.ServerTls:
                    ergebnis = "Server-TLS";
                    break;
                case TiVerbindungTyp.ServerTlsClientPasswort:
                    ergebnis = "TLS mit Client-Passwort";
                    break;
                case TiVerbindungTyp.ServerTlsClientTls:
                    ergebnis = "Server-TLS mit Clientauthentifizierung";
                    break;
                default:
                    ergebnis = "keine Angabe";
                    break;
            }
            return ergebnis;
        }

        /// <summary>
        /// übergibt den Verbindungstyp
        /// </summary>
        /// <param name="zahl"></param>
        /// <returns></returns>
        public static TiVerbindungTyp IntToVerbindungstyp(int zahl) {
            TiVerbindungTyp ergebnis = TiVerbindungTyp.KeinTls;
            switch (zahl) {
                case 2:
                    ergebnis = TiVerbindungTyp.ServerTls;
                    break;
                case 3:
                    ergebnis = TiVerbindungTyp.ServerTlsClientPasswort;
                    break;
                case 4:
                    ergebnis = TiVerbindungTyp.ServerTlsClientTls;
                    break;
            }
            return ergebnis;
        }
    }
}
