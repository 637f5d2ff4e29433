namespace Prilaria.TiAdapter {
    /// <summary>
    /// CETP-Konfiguration eines Arbeitsplatzes
    /// </summary>
    public class CetpKonfiguration {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public CetpKonfiguration() {
            Arbeitsplatz = "";
            ArbeitsplatzIpv4 = "";
            Port = 0;
            ZertifikatPasswort = "";
            ZertifikatPfad = "";
            // Starts as KeinTls until a connection type is configured.
            Verbindung = TiVerbindungTyp.KeinTls;
        }

        /// <summary>
        /// Name des Arbeitsplatzes
        /// </summary>
        public string Arbeitsplatz {
            get;
            set;
        }

        /// <summary>
        /// IPv4-Adresse des Arbeitsplatzes
        /// </summary>
        public string ArbeitsplatzIpv4 {
            get;
            set;
        }

        /// <summary>
        /// Port des CETP-Empfängers
        /// </summary>
        public int Port {
            get;
            set;
        }

        /// <summary>
        /// Passwort des Zertifikats
        /// </summary>
        public string ZertifikatPasswort {
            get;
            set;
        }

        /// <summary>
        /// Pfad zum Zertifikat
        /// </summary>
        public string ZertifikatPfad {
            get;
            set;
        }

        /// <summary>
        /// Verbindungstyp
        /// </summary>
        public TiVerbindungTyp Verbindung {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten der CETP-Konfiguration als String
        /// </summary>
        public override string ToString() {
            return
                "Arbeitsplatz = " + Arbeitsplatz + System.Environment.NewLine +
                "IPv4 Arbeitsplatz = " + ArbeitsplatzIpv4 + System.Environment.NewLine +
                "Zertifikat-Pfad = " + ZertifikatPfad + System.Environment.NewLine +
                "Zertifikat-Passwort = " + (string.IsNullOrEmpty(ZertifikatPasswort) ? "" : "********") + System.Environment.NewLine +
                "Port = " + Port.ToString() + System.Environment.NewLine +
                "Verbindung = " + Hilfsfunktionen.GibVerbindungstypNamen(Verbindung);
        }
    }
}
