using Prilaria.TI.Konnektor;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Basisklasse für Ereignis-Klienten
    /// </summary>
    public class EreignisClient {
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="client">konkreter Client</param>
        /// <param name="port">Port des Ereignisdienstes</param>
        public EreignisClient(KonnektorClient client, int port) {
            Client = client;
            Ipv4Adresse = "";
            Port = port;
            IstTslVerbindung = false;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="client">konkreter Client</param>
        /// <param name="ipv4Adresse">IPv4-Adresse des Ereignisdienstes</param>
        /// <param name="port">Port des Ereignisdienstes</param>
        public EreignisClient(KonnektorClient client, string ipv4Adresse, int port, bool istTsl) {
            Client = client;
            Ipv4Adresse = ipv4Adresse;
            Port = port;
            IstTslVerbindung = istTsl;
        }

        /// <summary>
        /// Client
        /// </summary>
        public object Client {
            get;
        }

        /// <summary>
        /// IPv4-Adresse des Ereignisdienstes
        /// </summary>
        public string Ipv4Adresse {
            get;
            private set;
        }

        /// <summary>
        /// Port des Ereignisdienstes
        /// </summary>
        public int Port {
            get;
            private set;
        }

        /// <summary>
        /// ist TSL-Verbindung
        /// </summary>
        public bool IstTslVerbindung {
            get;
            private set;
        }

        /// <summary>
        /// übergibt alle Daten des Ereignisdienstes als String
        /// </summary>
        public override string ToString() {
            return
                "Client = " + (Client == null ? "nicht vorhanden" : "vorhanden") + System.Environment.NewLine +
                "IPv4-Adresse = " + Ipv4Adresse + System.Environment.NewLine +
                "Port = " + Port.ToString() + System.Environment.NewLine +
                "IstTslVerbindung = " + IstTslVerbindung.ToString() + System.Environment.NewLine;
        }
    }
}
