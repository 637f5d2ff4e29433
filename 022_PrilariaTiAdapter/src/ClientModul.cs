namespace Prilaria.TiAdapter {
    /// <summary>
    /// Klasse für ein Client-Modul
    /// </summary>
    public class ClientModul {
        /// <summary>
        /// Konstruktor
        /// und setzt die Standardwerte
        /// </summary>
        public ClientModul() {
            // Every string starts as "" rather than null, so ToString and string comparisons work
            // on a freshly built instance without null checks.
            Id = 0;
            DienstUrl = "";
            Pop3Port = 0;
            SmtpPort = 0;
            VzdPort = 0;
            ManagementPort = 0;
            Pop3PortFd = 0;
            SmtpPortFd = 0;
            ManagementPortFd = 0;
            ClientModulZertifikatPfad = "";
            ClientModulZertifikatPasswort = "";
            Bezeichnung = "";
            NutzenGrosseDateien = false;
            IstIbmModul = false;
            // Unbekannt until SetzenStandardWerte or the caller sets a version; a new instance
            // does not claim any KIM version.
            KimVersion = KimVersionTyp.Unbekannt;
            MasterPasswort = "";
            IpAdresse = "";
        }

        /// <summary>
        /// Client-Modul-ID
        /// </summary>
        public int Id {
            get;
            set;
        }

        /// <summary>
        /// Bezeichnung des Client-Moduls
        /// </summary>
        public string Bezeichnung {
            get;
            set;
        }

        /// <summary>
        /// URL des KIM-Dienstes
        /// </summary>
        public string DienstUrl {
            get;
            set;
        }

        /// <summary>
        /// Port des POP3-Dienstes
        /// </summary>
        public int Pop3Port {
            get;
            set;
        }

        /// <summary>
        /// Port des SMTP-Dienstes
        /// </summary>
        public int SmtpPort {
            get;
            set;
        }

        /// <summary>
        /// Port des VZD-Dienstes
        /// </summary>
        public int VzdPort {
            get;
            set;
        }

        /// <summary>
        /// Port des POP3-Dienstes im Fachdienst-Modus
        /// </summary>
        public int Pop3PortFd {
            get;
            set;
        }

        /// <summary>
        /// Port des SMTP-Dienstes im Fachdienst-Modus
        /// </summary>
        public int SmtpPortFd {
            get;
            set;
        }

        /// <summary>
        /// Port des Management-Dienstes
        /// </summary>
        public int ManagementPort {
            get;
            set;
        }

        /// <summary>
        /// Port des Management-Dienstes im Fachdienst-Modus
        /// </summary>
        public int ManagementPortFd {
            get;
            set;
        }

        /// <summary>
        /// Pfad zum Zertifikat des Client-Moduls
        /// </summary>
        public string ClientModulZertifikatPfad {
            get;
            set;
        }

        /// <summary>
        /// Passwort des Zertifikats des Client-Moduls
        /// </summary>
        public string ClientModulZertifikatPasswort {
            get;
            set;
        }

        /// <summary>
        /// Nutzen von großen KIM-Nachrichten
        /// </summary>
        public bool NutzenGrosseDateien {
            get;
            set;
        }

        /// <summary>
        /// Ist dies das Client-Modul des IBM-KIM-Fachdienstes
        /// </summary>
        public bool IstIbmModul {
            get;
            set;
        }

        /// <summary>
        /// KIM-Version des IBM-Client-Moduls
        /// </summary>
        public KimVersionTyp KimVersion {
            get;
            set;
        }

        /// <summary>
        /// Master-Passwort für die Managementzugriff auf das Client-Modul
        /// </summary>
        public string MasterPasswort {
            get;
            set;
        }

        /// <summary>
        /// Setzen der Standardwerte
        /// </summary>
        public void SetzenStandardWerte() {
            // The normal-mode and Fachdienst-mode ports get the same values here, so a caller that
            // needs different Fd ports must set them after this call.
            Pop3Port = 995;
            SmtpPort = 465;
            VzdPort = 636;
            ManagementPort = 4443;
            Bezeichnung = "IBM Clientmodul";
            IstIbmModul = true;
            KimVersion = KimVersionTyp.Kim15;
            Pop3PortFd = 995;
            SmtpPortFd = 465;
            ManagementPortFd = 4443;
            // localhost assumes the client module runs on the same machine as the adapter.
            IpAdresse = "localhost";
        }

        /// <summary>
        /// IPv4-Adresse
        /// </summary>
        public string IpAdresse {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten als String
        /// </summary>
        public override string ToString() {
            return
                "ID = " + Id.ToString() + System.Environment.NewLine +
                "Bezeichnung = " + Bezeichnung + System.Environment.NewLine +
                "KIM-Dienst-URL = " + DienstUrl + System.Environment.NewLine +
                "POP3-Port = " + Pop3Port.ToString() + System.Environment.NewLine +
                "SMTP-Port = " + SmtpPort.ToString() + System.Environment.NewLine +
                "Management-Port = " + ManagementPort.ToString() + System.Environment.NewLine +
                "VZD-Port = " + VzdPort.ToString() + System.Environment.NewLine +
                "CM-Zertifikat-Pfad = " + ClientModulZertifikatPfad + System.Environment.NewLine +
                "POP3-Port-FD = " + Pop3PortFd.ToString() + System.Environment.NewLine +
                "SMTP-Port-FD = " + SmtpPortFd.ToString() + System.Environment.NewLine +
                "Management-Port-FD = " + ManagementPortFd.ToString() + System.Environment.NewLine +
                "CM-Passwort = " + (string.IsNullOrEmpty(ClientModulZertifikatPasswort) ? "" : "********") + System.Environment.NewLine +
                "NutzenGrosseDateien = " + NutzenGrosseDateien.ToString() + System.Environment.NewLine +
                "IstIbmModul = " + IstIbmModul.ToString() + System.Environment.NewLine +
                "KimVersion = " + KimVersion.ToString() + System.Environment.NewLine +
                "Master-Passwort = " + (string.IsNullOrEmpty(MasterPasswort) ? "" : "********") + System.Environment.NewLine +
                "IPv4-Adresse = " + IpAdresse;
        }
    }
}
