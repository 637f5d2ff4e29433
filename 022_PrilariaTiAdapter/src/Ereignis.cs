using System;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Ereignis-Konfiguration
    /// </summary>
    public class Ereignis {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public Ereignis() {
            Topic = "";
            Filter = "";
            EmpfaengerUrl = "";
            AboId = "";
            // null means no expiry time is known; ToString then prints an empty value instead of a
            // date.
            Ablaufzeit = null;
        }

        /// <summary>
        /// Topic des Ereignisses
        /// </summary>
        public string Topic {
            get;
            set;
        }

        /// <summary>
        /// Filterkriterium des Ereignisses
        /// </summary>
        public string Filter {
            get;
            set;
        }

        /// <summary>
        /// URL des Ereignidempfängers
        /// </summary>
        public string EmpfaengerUrl {
            get;
            set;
        }

        /// <summary>
        /// Abo-ID des Ereignisses
        /// </summary>
        public string AboId {
            get;
            set;
        }

        /// <summary>
        /// Ablaufzeit des Ereignisses
        /// </summary>
        public DateTime? Ablaufzeit {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten des Ereignisses als String
        /// </summary>
        public override string ToString() {
            return
                "Topic = " + Topic + System.Environment.NewLine +
                "Filter = " + Filter + System.Environment.NewLine +
                "Empfänger-URL = " + EmpfaengerUrl + System.Environment.NewLine +
                "Abo-ID = " + AboId + System.Environment.NewLine +
                "Ablaufzeit = " + (Ablaufzeit.HasValue?Ablaufzeit.ToString():"");
        }
    }

    /// <summary>
    /// Konfiguration eines Standard-Ereignisses
    /// um z.B. Ereignisse auf Deutsch im Monitoring darstellen zu können
    /// </summary>
    public class StandardEreignis {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public StandardEreignis() {
            Topic = "";
            Beschreibung = "";
            NutzerAnweisung = "";
            // 0 is the default importance until a configuration assigns one.
            Wichtigkeit = 0;
            Gruppe = "";
        }

        /// <summary>
        /// Topic des Ereignisdienstes
        /// </summary>
        public string Topic {
            get;
            set;
        }

        /// <summary>
        /// eine ausführliche Beschreibung des Ereignisses
        /// </summary>
        public string Beschreibung {
            get;
            set;
        }

        /// <summary>
        /// ein Hilfstext für den Nutzer
        /// </summary>
        public string NutzerAnweisung {
            get;
            set;
        }

        /// <summary>
        /// Wichtigkeit des Ereignisses für die Nutzer-Kommunikation
        /// </summary>
        public int Wichtigkeit {
            get;
            set;
        }

        /// <summary>
        /// Gruppenname der Ereignisse
        /// </summary>
        public string Gruppe {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten des Ereignisses als String
        /// </summary>
        public override string ToString() {
            return
                "Topic = " + Topic + System.Environment.NewLine +
                "Beschreibung = " + Beschreibung + System.Environment.NewLine +
                "Nutzeranweisung = " + NutzerAnweisung + System.Environment.NewLine +
                 "Wichtigkeit = " + Wichtigkeit.ToString() + System.Environment.NewLine +
                 "Gruppe = " + Gruppe;
        }
    }
}
