namespace Prilaria.TiAdapter {
    /// <summary>
    /// Informationen über einen KIM-Fachdienst
    /// </summary>
    public class KimDienst {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KimDienst() {
            ElMandant = "";
            DienstUrl = "";
            Pop3Port = 0;
            SmtpPort = 0;
            VzdPort = 0;
            ManagementPort = 0;
            ClientModulZertifikatPfad = "";
            ClientModulZertifikatPasswort = "";
        }

        /// <summary>
        /// EL-Mandant des KIM-Dienstes
        /// </summary>
        public string ElMandant {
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
        /// POP3-Port des KIM-Dienstes
        /// </summary>
        public int Pop3Port {
            get;
            set;
        }

        /// <summary>
        /// SMTP-Port des KIM-Dienstes
        /// </summary>
        public int SmtpPort {
            get;
            set;
        }

        /// <summary>
        /// VZD-Port des KIM-Dienstes
        /// </summary>
        public int VzdPort {
            get;
            set;
        }

        /// <summary>
        /// Management-Port des KIM-Dienstes
        /// </summary>
        public int ManagementPort {
            get;
            set;
        }

        /// <summary>
        /// Pfad zum Client-Modul-Zertifikat für den KIM-Dienst
        /// </summary>
        public string ClientModulZertifikatPfad {
            get;
            set;
        }

        /// <summary>
        /// Passwort für das Client-Modul-Zertifikat für den KIM-Dienst
        /// </summary>
        public string ClientModulZertifikatPasswort {
            get;
            set;
        }

        /// <summary>
        /// Setzen der Pop3- SMTP-, VZD und Management-Ports mit den Standard-Werten
        /// </summary>
        public void SetzenStandardWerte() {
            Pop3Port = 995;
            SmtpPort = 465;
            VzdPort = 636;
            ManagementPort = 4443;
        }

        /// <summary>
        /// übergibt alle Daten des KIM-Dienstes als String
        /// </summary>
        public override string ToString() {
            return
                "EL-Mandant = " + ElMandant + System.Environment.NewLine +
                "KIM-Dienst-URL = " + DienstUrl + System.Environment.NewLine +
                "POP3-Port = " + Pop3Port.ToString() + System.Environment.NewLine +
                "SMTP-Port = " + SmtpPort.ToString() + System.Environment.NewLine +
                "Management-Port = " + ManagementPort.ToString() + System.Environment.NewLine +
                "VZD-Port = " + VzdPort.ToString() + System.Environment.NewLine +
                "CM-Pfad = " + ClientModulZertifikatPfad + System.Environment.NewLine +
                "CM-Passwort = " + (string.IsNullOrEmpty(ClientModulZertifikatPasswort) ? "" : "********");
        }
    }
}
