using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Prilaria.AccountManager.Daten
{
    internal class DateiManager
    {
        public DateiManager()
        {
        }

        /// <summary>
        /// stellt fest, ob für zielDatei ein Update durchgeführt werden soll
        /// </summary>
        /// <param name="quellDatei"></param>
        /// <param name="zielDatei"></param>
        /// <returns></returns>
        public bool TestenAufUpdate(string quellDatei, string zielDatei)
        {
            var ergebnis = false;
            // A missing target always counts as update-worthy, even when the source is missing
            // too; the copy then fails at the caller.
            if (File.Exists(zielDatei))
            {
                if (File.Exists(quellDatei))
                {
                    // ermitteln Version der Quelldatei
                    var vQuell = GibDateiVersion(quellDatei);

                    // ermitteln Version der Ziel-Datei
                    var vZiel = GibDateiVersion(zielDatei);

                    // wenn die Quelldatei eine größere Version hat als die Zieldatei,
                    // dann wird ein Update empfohlen
                    if (vZiel < vQuell)
                    {
                        ergebnis = true;
                    }
                }
            }
            else
            {
                // wenn zielDatei nicht vorhanden, dann Updaten auf Grund der Quelldatei,
                // unabhängig von der Version der Quelldatei
                ergebnis = true;
            }

            return ergebnis;
        }

        /// <summary>
        /// ermittelt die Version der angegebenen Datei
        /// </summary>
        /// <param name="dateiPfad">
        /// Pfad zur Datei, deren Version ermittelt werden soll
        /// </param>
        /// <returns></returns>
        public Version GibDateiVersion(string dateiPfad)
        {
            // Version der angegebenen Datei ermitteln
            var vt = FileVersionInfo.GetVersionInfo(dateiPfad);
            // File version takes precedence; the product version is used only when major, minor
            // and build of the file version are all zero. The private part is ignored in both
            // cases.
            if (vt != null)
            {
                if ((vt.FileMinorPart != 0) ||
                    (vt.FileMajorPart != 0) ||
                    (vt.FileBuildPart != 0))
                {
                    return new Version(vt.FileMajorPart, vt.FileMinorPart, vt.FileBuildPart);
                }

                if ((vt.ProductMinorPart != 0) ||
                    (vt.ProductMajorPart != 0) ||
                    (vt.ProductBuildPart != 0))
                {
                    return new Version(vt.ProductMajorPart, vt.ProductMinorPart, vt.ProductBuildPart);
                }
            }

            return new Version();
        }

        /// <summary>
        /// schreibt yaml-Daten in Datei
        /// </summary>
        /// <param name="konfigYamlPfad">
        /// Pfad zur konfigyaml.yml
        /// </param>
        public void SchreibenYamlDatei(string konfigYamlPfad, string yamlDaten)
        {
            // yaml-Datei mit den übergebenen Daten schreiben
            StreamWriter writer = new StreamWriter(konfigYamlPfad, false, Encoding.UTF8);
            // Overwrites an existing file completely. Encoding.UTF8 writes a byte order mark at
            // the start of the file.
            writer.Write(yamlDaten);
            writer.Flush();
            writer.Close();
        }

        /// <summary>
        /// kopiert eine Datei von quellPfad nach zielPfad<para/>
        /// eine vorhandene Datei wird überschrieben<para/>
        /// es wird die Zielverzeichnisstruktur versucht anzulegen
        /// </summary>
        public void KopierenDatei(string quellPfad, string zielPfad)
        {
            ///<summary>
            ///legt das Zielverzeichnis an
            ///dazu wird von Pfad Verzeichniss abgeleitet
            ///</summary>
            Directory.CreateDirectory(Path.GetDirectoryName(zielPfad));

            /// <summary>
            /// kopiert, überschreibt
            /// </summary>
            File.Copy(quellPfad, zielPfad, true);
        }

        /// <summary>
        /// kopiert rekursiv die Datei eines Verzeichnisses nach ziel
        /// Unterverzeichnisse sind standardmäßig mit eingeschlossen<para/>
        /// eine Unterverzeichnis wird im Ziel erstellt auf dessen Ebene<para/>
        /// nur Dateien inkl. Unterverzeichnisse werden kopiert, Zielverzeichnise werden angelegt nicht löschen
        /// </summary>
        private void KopierenVerzeichnis(string quelle, string ziel)
        {
            // falls kein Zielverzeichnis vorhanden ist anlegen
            if (!Directory.Exists(ziel))
            {
                // CreateDirectory also creates missing parent directories, and existing files in
                // the target are kept.
                Directory.CreateDirectory(ziel);
            }

            // objekt wird verwendet Zugriff auf die Funktion kopieren
            DirectoryInfo dir = new DirectoryInfo(quelle);

            // alle Dateien des übergebenen Verzeichnisses werden kopiert
            foreach (FileInfo file in dir.GetFiles())
            {
                // Files with the same name in the target are overwritten; files that exist only in
                // the target remain.
                file.CopyTo(Path.Combine(ziel, file.Name), true);
            }

            // alle Unterverzeichnisse des übergebenen Verzeichnisses werden
            // über den Aufruf angelegt und die entsprechende Ebene 
            // wird im KopierVerzeichnis angelegt
            foreach (DirectoryInfo subdir in dir.GetDirectories())
            {
                // The recursion mirrors the source tree one level at a time; each subdirectory is
                // created under the target directory of its own level.
                KopierenVerzeichnis(subdir.FullName, Path.Combine(ziel, subdir.Name));
            }
        }
    }
}
