/*
 * Drives an external client-module executable through command-line calls. It starts the module as
 * a long-running process tied to a PID file, and it stops or checks that process by reading the
 * PID back. It also runs one-off admin and client commands that set or remove connector and mail
 * certificates, check a key, set a KIM version or request a TI certificate. Starts and commands go
 * through a Prozess instance whose ProzessErgebnis signals failure with a non-empty Ausnahme,
 * which the methods turn into ClientModulException. Stopping reports its problems as a returned
 * string instead. Passwords and certificate values are sent in quotes after MaskierenArgument
 * escapes them.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Ausnahmen;
using Prilaria.AccountManager.Interface.Logging;

namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// After construction the paths and settings are never reassigned; every method reads what a
    /// constructor captured.
    /// </summary>
    internal class IbmCmKonfiguration
    {
        #region Konstruktoren
        /// <summary>
        /// Takes the executable and PID file paths as given and starts from new ClientModulDaten
        /// and ClientModulParameter objects, so commands see whatever those types hold by default.
        /// </summary>
        public IbmCmKonfiguration(string cmExePfad, string pidPfad, IAccountLogger logger)
        {
            Logger = logger;
            CmDaten = new ClientModulDaten();
            CmParameter = new ClientModulParameter();
            Programm = new Prozess(logger);
            CmPfad = cmExePfad;
            PidPfad = pidPfad;
        }

        /// <summary>
        /// Derives both paths from the parameters, e.g. ProgrammPfad "C:\cm" with ProgrammName
        /// "cm.exe" gives CmPfad "C:\cm\cm.exe"; the PID file is placed in the same folder.
        /// </summary>
        public IbmCmKonfiguration(ClientModulDaten cmDaten, ClientModulParameter cmParameter, IAccountLogger logger)
        {
            Logger = logger;
            CmDaten = cmDaten;
            CmParameter = cmParameter;
            Programm = new Prozess(logger);
            CmPfad = System.IO.Path.Combine(CmParameter.ProgrammPfad, CmParameter.ProgrammName);
            PidPfad = System.IO.Path.Combine(CmParameter.ProgrammPfad, CmParameter.ProzessIdDatei);
        }
        #endregion


        #region Properties
        private IAccountLogger Logger { get; set; }

        private ClientModulDaten CmDaten { get; set; }
        private ClientModulParameter CmParameter { get; set; }

        private Prozess Programm { get; set; }
        private string CmPfad { get; set; }
        private string PidPfad { get; set; }
        #endregion


        #region Methoden
        /// <summary>
        /// Launches the module in run mode with the YAML and BIN configuration and the quoted
        /// master password. It passes PidPfad, the same file LesenProzessId later reads, and
        /// returns the process ID from the result.
        /// </summary>
        public Int32 StartenClientmodul()
        {
            // The guards run before any argument is built, so missing YAML or BIN names fail
            // without starting a process.
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationYaml)) throw new ClientModulException("Es wurde kein Clientmodul-YAML-Datei angegeben.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde kein Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e run -p " + CmParameter.KonfigurationYaml +
                               " -k " + CmParameter.KonfigurationBin +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.StartenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, PidPfad);
            // ProzessErgebnis starts Ausnahme as an empty string, so any text here means the start
            // failed and is rethrown with CmDaten attached.
            if (ergebnis.Ausnahme != "") throw new ClientModulException(ergebnis.Ausnahme, CmDaten);

            return ergebnis.ProzessId;
        }


        /// <summary>
        /// Returns an empty string on success and a message otherwise: when no valid PID was read,
        /// when StoppenProzess returns false, or when an exception occurred. Only the exception
        /// case is also logged.
        /// </summary>
        public String StoppenClientmodul()
        {
            if (Programm == null) return "Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.";

            string ausnahme = "";
            try
            {
                // -1 covers a missing, blank or non-numeric PID file as well as a read error.
                var prozessId = LesenProzessId();
                if (prozessId != -1)
                {
                    if (Programm.StoppenProzess(prozessId) == false)
                        ausnahme = "Das Clientmodul konnte nicht beendet werden (Prozess-ID: " + prozessId.ToString() + ").";
                }
                else ausnahme = "Das Clientmodul ist nicht aktiv.";
            }
            catch (Exception ex)
            {
                ausnahme = "Beim Beenden des Clientmoduls ist folgender Fehler aufgetreten: " + ex.Message;
                Logger.Logeintrag(ausnahme, LoggingStufe.Fehler);
            }
            
            return ausnahme;
        }


        /// <summary>
        /// True only when a PID was read and Prozess reports that process as running; any PID
        /// problem gives false.
        /// </summary>
        public Boolean IstClientmodulAktiv()
        {
            bool istAktiv = false;

            var prozessId = LesenProzessId();
            if (prozessId != -1)
            {
                istAktiv = Programm.WirdProzessAusgefuehrt(prozessId);
            }

            return istAktiv;
        }


        /// <summary>
        /// Runs admin task koncert against the BIN configuration for the given connector; the
        /// certificate and master password are quoted and escaped, and the ID is written in
        /// decimal.
        /// </summary>
        public void SetzenKonnektorZertifikat(Int32 konnektorId, string konnektorZertifikat)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(konnektorZertifikat)) throw new ClientModulException("Es wurde kein Konnektorzertifikat angegeben.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t koncert" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -kcf \"" + MaskierenArgument(konnektorZertifikat) + "\"" +
                               " -kid " + konnektorId.ToString() +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Setzen des Konnektorzertifikats ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Counterpart to SetzenKonnektorZertifikat using task delkoncert; it needs only the
        /// connector ID and the master password.
        /// </summary>
        public void LoeschenKonnektorZertifikat(Int32 konnektorId)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);
            
            string arguments = "-e admin" +
                               " -t delkoncert" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -kid " + konnektorId.ToString() +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Löschen des Konnektorzertifikats ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Runs task konkey with a client certificate and its password for the connector. The
        /// Passwort object must be non-null because its Wert is read; an empty Wert becomes an
        /// empty quoted argument.
        /// </summary>
        public void SetzenKonnektorAuthentisierung(Int32 konnektorId, string clientZertifikat, Passwort passwort)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(clientZertifikat)) throw new ClientModulException("Es wurde kein Clientzertifikat angegeben.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t konkey" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -kkf \"" + MaskierenArgument(clientZertifikat) + "\"" +
                               " -kkp \"" + MaskierenArgument(passwort.Wert) + "\"" +
                               " -kid " + konnektorId.ToString() +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Setzen des Clientzertifikats für die Konnektorverbindung ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Counterpart to SetzenKonnektorAuthentisierung using task delkonkey.
        /// </summary>
        public void LoeschenKonnektorClientZertifikat(Int32 konnektorId)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t delkonkey" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -kid " + konnektorId.ToString() +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Löschen des Clientzertifikats für die Konnektorverbindung ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Runs task clientkey with a certificate and password but no connector ID.
        /// clientZertifikat is not checked for emptiness, so an empty value is sent as "".
        /// </summary>
        public void SetzenMailZertifikat(string clientZertifikat, Passwort passwort)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t clientkey" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -ckf \"" + MaskierenArgument(clientZertifikat) + "\"" +
                               " -ckp \"" + MaskierenArgument(passwort.Wert) + "\"" +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Setzen des Mailzertifikats ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Runs task checkkey and decides from standard output alone. Output containing the
        /// upper-case word NICHT gives false; anything else, including empty output, gives true.
        /// </summary>
        public bool IstFdZertfikatVorhanden()
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            bool istVorhanden = false;
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t checkkey" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Löschen des Clientzertifikats für die Konnektorverbindung ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);

            istVorhanden = !ergebnis.Ausgabe.Contains("NICHT");
            return istVorhanden;
        }

       
        /// <summary>
        /// Counterpart to SetzenMailZertifikat using task delclientkey.
        /// </summary>
        public void LoeschenMailZertifikat()
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (string.IsNullOrEmpty(CmParameter.KonfigurationBin)) throw new ClientModulException("Es wurde keine Clientmodul-BIN-Datei angegeben.", CmDaten);

            string arguments = "-e admin" +
                               " -t delclientkey" +
                               " -k " + CmParameter.KonfigurationBin +
                               " -m \"" + MaskierenArgument(CmDaten.MasterPasswort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Löschen des Mailzertifikats ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Uses client mode with the admin YAML instead of the BIN file and master password. It
        /// identifies the account by card handle and e-mail, sends the account password as -pin and
        /// sends the kimVersion argument as the version.
        /// </summary>
        public void SetzenKimVersion(string kimVersion, KimAccount konto, string kartenHandle)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (CmDaten.KimVersion == "") throw new ClientModulException("Es wurde keine KIM-Version für das Clientmodul angegeben.", CmDaten);

            string arguments = "-e client" +
                               " -t version" +
                               " -p " + CmParameter.AdminYaml +
                               " -cid " + kartenHandle + 
                               " -uid " + konto.Email +
                               " -pin \"" + MaskierenArgument(konto.Passwort.Wert) + "\"" +
                               " -kimversion " + kimVersion;

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Beim Setzen der KIM-Version im Fachdienst ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Same client-mode call as SetzenKimVersion, but with task rekey and no version.
        /// </summary>
        public void SetzenTiZertifikat(KimAccount konto, string kartenHandle)
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            
            string arguments = "-e client" +
                               " -t rekey" +
                               " -p " + CmParameter.AdminYaml +
                               " -cid " + kartenHandle +
                               " -uid " + konto.Email +
                               " -pin \"" + MaskierenArgument(konto.Passwort.Wert) + "\"";

            var ergebnis = Programm.AusfuehrenProzess(CmPfad, arguments, CmParameter.ProgrammPfad, CmParameter.ProgrammPfad);
            if (ergebnis.Ausnahme != "") throw new ClientModulException("Bei der Erzeugung des TI-Zertifikats durch den Fachdienst ist folgender Fehler aufgetreten: " + ergebnis.Ausnahme, CmDaten);
        }


        /// <summary>
        /// Checks in a fixed order so that the first missing piece is reported: program folder,
        /// executable, PID file, then whether the PID names a running process. A PID file that
        /// exists but yields no valid number leaves the status Unbekannt.
        /// </summary>
        public ClientModulStatusTyp GibClientmodulStatus()
        {
            if (Programm == null) throw new ClientModulException("Es sind noch keine Konfigurationsdaten für das Clientmodul vorhanden.", CmDaten);
            if (!Directory.Exists(CmParameter.ProgrammPfad)) return ClientModulStatusTyp.OrdnerNichtVorhanden;
            if (!File.Exists(CmPfad)) return ClientModulStatusTyp.ModulNichtVorhanden;
            if (!File.Exists(PidPfad)) return ClientModulStatusTyp.PidNichtVorhanden;

            ClientModulStatusTyp status = ClientModulStatusTyp.Unbekannt;
            var prozessId = LesenProzessId();
            if (prozessId != -1)
            {
                if (Programm.WirdProzessAusgefuehrt(prozessId)) status = ClientModulStatusTyp.ModulGestartet;
                else status = ClientModulStatusTyp.ModulNichtGestartet;
            }

            return status;
        }


        /// <summary>
        /// Returns -1 for every failure: empty PidPfad, missing file (logged), blank content,
        /// non-numeric text, or a read exception (logged). The content is trimmed first, so
        /// "4711\r\n" yields 4711.
        /// </summary>
        private Int32 LesenProzessId()
        {
            Int32 prozessId = -1;
            try
            {
                if (PidPfad != "")
                {
                    if (File.Exists(PidPfad))
                    {
                        var prozessIdStr = File.ReadAllText(PidPfad);
                        prozessIdStr = prozessIdStr.Trim();
                        if (string.IsNullOrEmpty(prozessIdStr) == false && prozessIdStr.Length > 0)
                        {
                            Int32 prozIdTest;
                            if (Int32.TryParse(prozessIdStr, out prozIdTest))
                            {
                                prozessId = prozIdTest;
                            }
                        }
                    }
                    else Logger.Logeintrag("PID Datei '" + PidPfad + "' nicht vorhanden.");
                }
            }
            catch (Exception ex)
            {
                Logger.Logeintrag("Ausnahmen beim LesenProzessId", ex);
            }

            return prozessId;
        }


        /// <summary>
        /// Escapes a value for use inside double quotes on a Windows-style command line. Each quote
        /// gets a backslash, and any backslashes just before it are doubled, e.g. a\"b becomes
        /// a\\\"b. Trailing backslashes are doubled so the caller's closing quote stays a
        /// delimiter, e.g. C:\dir\ becomes C:\dir\\. Null or empty input gives an empty string.
        /// </summary>
        private static string MaskierenArgument(string wert)
        {
            if (string.IsNullOrEmpty(wert)) return "";
            string maskiert = Regex.Replace(wert, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(maskiert, @"(\\+)$", @"$1$1");
        }
        #endregion
    }
}
