namespace Prilaria.TiAdapter {
    /// <summary>
    /// Informationen über einen KIM-Arbeitsplatz
    /// </summary>
    public class KimPlatz {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KimPlatz() {
            ElMandant = "";
            Arbeitsplatz = "";
            ClientModulUrl = "";
            Pop3Port = 0;
            SmtpPort = 0;
            ZertifikatPfad = "";
        }

        /// <summary>
        /// EL-Mandant des KIM-Arbeitsplatzes
        /// </summary>
        public string ElMandant {
            get;
            set;
        }

        /// <summary>
        /// Name des KIM-Arbeitsplatzes
        /// </summary>
        public string Arbeitsplatz {
            get;
            set;
        }

        /// <summary>
        /// URL des KIM-Client-Moduls für den KIM-Arbeitsplatz
        /// </summary>
        public string ClientModulUrl {
            get;
            set;
        }

        /// <summary>
        /// POP3-Port des KIM-Client-Moduls
        /// </summary>
        public int Pop3Port {
            get;
            set;
        }

        /// <summary>
        /// SMTP-Port des KIM-Client-Moduls
        /// </summary>
        public int SmtpPort {
            get;
            set;
        }

        /// <summary>
        /// Pfad zum SM/C-B-Zertifikat für den KIM-Arbeitsplatz
        /// </summary>
        public string ZertifikatPfad {
            get;
            set;
        }

        /// <summary>
        /// Setzen der POP3- und SMTP-Ports mit den Standard-Ports
        /// </summary>
        public void SetzenStandardWerte() {
            Pop3Port = 995;
            SmtpPort = 465;
        }

        /// <summary>
        /// übergibt alle Daten des Kim-Arbeitsplatzes als String
        /// </summary>
        public override string ToString() {
            return
                "EL-Mandant = " + ElMandant + System.Environment.NewLine +
                "Arbeitsplatz = " + Arbeitsplatz + System.Environment.NewLine +
                "CM-URL = " + ClientModulUrl + System.Environment.NewLine +
                "POP3-Port = " + Pop3Port.ToString() + System.Environment.NewLine +
                "SMTP-Port = " + SmtpPort.ToString() + System.Environment.NewLine +
                "CM-Pfad = " + ZertifikatPfad;
        }
    }
}
