/*
 * Holds the settings of one client module and turns them into YAML text. ErstellenCmYaml builds
 * the service configuration from the module's ports, service name and version plus a list of
 * connectors, and ErstellenAdminYaml builds a short file for one connector, mandant and workplace.
 * IstYamlGleich reads an existing configuration file and compares selected keys with freshly
 * generated text, so a caller can decide whether the file must be rewritten. ErstellenSeriennumer
 * sets a random serial number derived from a new GUID.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Prilaria.AccountManager.Bo
{
    class ClientModulDaten
    {
        public ClientModulDaten()
        {
            Id = 0;
            DienstUrl = "";
            ClientModulZertifikat = "";
            ClientModulZertifikatPasswort = new Passwort();
            Praxisname = "";
            Seriennummer = "";
            Pop3Port = 0;
            SmtpPort = 0;
            HttpPort = 0;
            Pop3PortFd = 0;
            SmtpPortFd = 0;
            HttpPortFd = 0;
            VzdPort = 0;
            Bezeichnung = "";
            NutzenGrosseDateien = false;
            IstIbmModul = false;
            KimVersion = "";
            MasterPasswort = new Passwort();
            IpAdresse = "";
        }

        #region Public-Properties
        public int Id { get; set; }
        public string DienstUrl { get; set; }
        public string ClientModulZertifikat { get; set; }
        public Passwort ClientModulZertifikatPasswort { get; set; }
        public string Praxisname { get; set; }
        public int SmtpPort { get; set; }
        public int Pop3Port { get; set; }
        public int HttpPort { get; set; }
        public int VzdPort { get; set; }
        public int SmtpPortFd { get; set; }
        public int Pop3PortFd { get; set; }
        public int HttpPortFd { get; set; }
        public bool NutzenGrosseDateien { get; set; }
        public bool IstIbmModul { get; set; }
        public string KimVersion { get; set; }
        public Passwort MasterPasswort { get; set; }
        public string IpAdresse { get; set; }

        public string Bezeichnung { get; set; }
        public string Seriennummer { get; set; }
        public string Anzeige
        {
            get
            {
                // The text is empty while Id is 0. Otherwise Bezeichnung "Praxis" with Id 3 gives
                // "Praxis  (3)", and an empty Bezeichnung gives "  (3)", which Trim turns into
                // "(3)".
                if (this.Id == 0)
                {
                    return "";
                }
                return (Bezeichnung + "  (" + Id.ToString() + ")").Trim();
            }
        }
        #endregion


        #region ErstellenSeriennumer
        /// <summary>
        /// erstellt die Seriennummer eines Clientmoduls
        /// es wird der Int64-Wert einer GUID erstellt und in Seriennummer gesetzt
        /// @parm    keine
        /// </summary>
        public void ErstellenSeriennumer()
        {
            Guid guid = Guid.NewGuid();
            // The first eight bytes of a fresh GUID are read as a signed 64-bit number, so the
            // result can be negative.
            long serNr = BitConverter.ToInt64(guid.ToByteArray(), 0);
            if (serNr < 0)
            {
                // A negative value is negated before it is turned into text.
                serNr *= -1;
            }
            Seriennummer = serNr.ToString();
        }
        #endregion

        #region ErstellenCmYaml
        /// <summary>
        /// Erstellt die Yaml-Datei, über die der Dienst für den Client-Module konfiguriert wird 
        /// @param    konnektoren : die Konnektoren, die in die Yaml-Datei eingetragen werden
        /// @return   der erstellte Text
        /// </summary>
        public string ErstellenCmYaml(List<KonnektorDaten> konnektoren, string logName, CmLoggingSufe logStufe, bool loggingPerformance)
        {
            string cmLogStufe;
            // This maps the enum to the level text the service reads. Any value not listed here
            // falls back to INFO.
            switch (logStufe)
            {
                case CmLoggingSufe.Fatal:
                    cmLogStufe = "FATAL";
                    break;
                case CmLoggingSufe.Debug:
                    cmLogStufe = "DEBUG";
                    break;
                case CmLoggingSufe.Warnung:
                    cmLogStufe = "WARNING";
                    break;
                case CmLoggingSufe.Trace:
                    cmLogStufe = "TRACE";
                    break;
                case CmLoggingSufe.Fehler:
                    cmLogStufe = "ERROR";
                    break;
                default:
                    cmLogStufe = "INFO";
                    break;
            }


            StringBuilder builder = new StringBuilder();
            builder.AppendLine("logfile: " + logName);
            builder.AppendLine("loglevel: " + cmLogStufe);
            builder.AppendLine("performanceLog: " + (loggingPerformance ? "true" : "false"));
            // für mehrere Konnektoren eine Seite einfügen
            builder.AppendLine("konnektors:");
            foreach (KonnektorDaten konnektor in konnektoren)
            {
                // Each connector becomes one list item under konnektors. Its id is quoted so that
                // YAML reads it as a string.
                builder.AppendLine("- id: \"" + konnektor.KonnektorId.ToString() + "\"");
                string ssdsUrl = "https://" + konnektor.Url + "/connector.sds";
                if (!konnektor.IstTslVerbindung)
                {
                    ssdsUrl = "http://" + konnektor.Url + "/connector.sds";
                }
                
                builder.AppendLine("  url: " + ssdsUrl);
                builder.AppendLine("  ldapurl: ldaps://" + konnektor.Url + ":" + VzdPort.ToString());
            }

            // The mail keys are indented one space so they nest under mail. IstYamlGleich later
            // finds them by name wherever they stand, so the indentation does not affect that
            // comparison.
            builder.AppendLine("mail:");
            builder.AppendLine(" smtpLogintype: LOGIN"); // => "PLAIN  LOGIN  CRAM-MD5"
            builder.AppendLine(" pop3Logintype: USER/PASS");
            builder.AppendLine(" smtpPort: " + SmtpPort.ToString());  // => "587" "465" "995"
            builder.AppendLine(" pop3Port: " + Pop3Port.ToString());
            builder.AppendLine(" httpPort: " + HttpPort.ToString());
            builder.AppendLine(" serviceName: " + DienstUrl); // => "Mailproxy"
            builder.AppendLine("version: \"" + KimVersion + "\"");
            // Because every line, including the last value line, ends with a line break,
            // GibYamlEintrag can find the end of each value.
            builder.AppendLine();
            return builder.ToString();
        }
        #endregion

        #region ErstellenAdminYaml
        /// <summary>
        /// Erstellt die Yaml-Datei für die IBM-Version
        /// @param    
        /// @return   der erstellte Text
        /// </summary>
        public string ErstellenAdminYaml(KonnektorDaten konnektor, Prilaria.TiAdapter.Mandant mandant, 
                                         string arbeitsPlatz, string userId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("url: \"" + konnektor.Url + "\"");
            builder.AppendLine("konnektorid: \"" + konnektor.KonnektorId.ToString() + "\"");
            builder.AppendLine("clientsystemid: \"" + konnektor.ClientId + "\"");
            builder.AppendLine("mandantid: \"" + mandant.TiMandant + "\"");
            builder.AppendLine("workplaceid: \"" + arbeitsPlatz + "\"");
            // The userId line is left out when no user id is given, so the file then has five
            // lines.
            if(!string.IsNullOrEmpty(userId))
            {
                builder.AppendLine("userId: \"" + userId + "\"");
            }
            return builder.ToString();
        }
        #endregion


        #region IstYamlGleich
        /// <summary>
        /// prüft, ob Daten für den Clientmodul geändert wurden
        /// @param   konfigPfad : der Pfad der vorhandenen Konfigurationsdatei
        ///          yamlDaten  : die zu prüfenden Daten 
        /// @return  sind die Daten gleich : true ja, false : nein
        /// </summary>
        public bool IstYamlGleich(string konfigPfad, string yamlDaten)
        {
            // The file must exist. ReadAllText throws if it does not, and nothing here catches the
            // exception.
            string dateiDaten = System.IO.File.ReadAllText(konfigPfad);
            // Only loglevel, performanceLog, the three ports, serviceName and version are
            // compared. A change in logfile or in the konnektors list alone still yields true. The
            // first differing key ends the check.
            if(!IstYamlWertGleich(dateiDaten, yamlDaten, "loglevel"))
            {
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "performanceLog"))
            { 
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "smtpPort"))
            {
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "pop3Port"))
            {
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "httpPort"))
            {
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "serviceName"))
            {
                return false;
            }
            if (!IstYamlWertGleich(dateiDaten, yamlDaten, "version"))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region IstYamlWertGleich
        /// <summary>
        /// prüft, ob der Wert eines yaml-Keys der Datei mit den Daten wird
        /// @param   yamlDatei : der Dateiname der Yaml-Datei in Memo
        ///          yamlString : der Name der Yaml-Datei 
        ///          key : der zu vergleiche Wert
        /// @return  ist Yaml-Wert gleich
        /// </summary>
        private bool IstYamlWertGleich(string yamlDatei, string yamlString, string key)
        {
            string sollDaten = GibYamlEintrag(key, yamlDatei);
            string istDaten = GibYamlEintrag(key, yamlString);
            // A key found in neither text gives two empty strings, which count as equal.
            return sollDaten.Equals(istDaten);
        }
        #endregion

        #region GibYamlEintrag
        /// <summary>
        /// ermittelt den Wert eines Yaml-Eintrags
        /// @param  key : der Schlüssel für den der Wert gesucht wird
        /// @param  yamlDaten : die Daten zur Suche des Wertes
        ///  @return  der Wert des Schlüssels
        /// </summary>
        private string GibYamlEintrag(string key, string yamlDaten)
        {
            string erg = "";
            if (!string.IsNullOrEmpty(key))
            {
                // The key is trimmed and a colon is added if missing, so "loglevel" is searched as
                // "loglevel:".
                key = key.Trim();
                if (!key.EndsWith(":"))
                {
                    key = key + ":";
                }
                // This finds the first occurrence anywhere in the text, not only at the start of a
                // line.
                int keyStart = yamlDaten.IndexOf(key);
                if (keyStart > -1)
                {
                    int valueStart = keyStart + key.Length;
                    // The value runs from just after the colon to the next CR or LF. The space
                    // after the colon is kept, so "loglevel: DEBUG\r\n" yields " DEBUG". A key on
                    // a last line without a line break yields an empty string.
                    int valueEnd = yamlDaten.IndexOfAny(new char[] { '\n', '\r' }, valueStart);
                    if (valueEnd > -1)
                    {
                        erg = yamlDaten.Substring(valueStart, valueEnd - valueStart);
                    }

                }
            }
            return erg;
        }
        #endregion
    }
}
