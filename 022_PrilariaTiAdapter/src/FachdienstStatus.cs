using System;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Status eines Fachdienstes
    /// </summary>
    public class FachdienstStatus {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public FachdienstStatus() {
            Zeitpunkt = DateTime.MinValue;
            FachdienstId = "";
            Produktname = "";
            ProduktId = "";
            Organisation = "";
            Kommentar = "";
            Umgebung = TiUmgebungTyp.NichtGesetzt;
            IstVerfuegbar = false;
        }

        /// <summary>
        /// Zeitpunkt der Statusmeldung
        /// </summary>
        public DateTime Zeitpunkt {
            get;
            set;
        }

        /// <summary>
        /// Fachdienst-ID
        /// </summary>
        public string FachdienstId {
            get;
            set;
        }

        /// <summary>
        /// Produktname des KIM-Dienstes
        /// </summary>
        public string Produktname {
            get;
            set;
        }

        /// <summary>
        /// Produkt-ID des KIM-Dienstes
        /// </summary>
        public string ProduktId {
            get;
            set;
        }

        /// <summary>
        /// Name der Organisation, die den KIM-Dienst verantwortet
        /// </summary>
        public string Organisation {
            get;
            set;
        }

        /// <summary>
        /// Kommentar zum Status des KIM-Dienstes
        /// </summary>
        public string Kommentar {
            get;
            set;
        }

        /// <summary>
        /// TI-Umgebung für die der KIM-Dienst gilt
        /// </summary>
        public TiUmgebungTyp Umgebung {
            get;
            set;
        }

        /// <summary>
        /// Ist der KIM-Dienst verfügbar
        /// </summary>
        public bool IstVerfuegbar {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten des KIM-Fachdienstes als String
        /// </summary>
        public override string ToString() {
            return
                "Produktname = " + Produktname + System.Environment.NewLine +
                "Produkt-ID = " + ProduktId + System.Environment.NewLine +
                "Zeitpunkt = " + Zeitpunkt.ToString() + System.Environment.NewLine +
                "Fachdienst-ID = " + FachdienstId + System.Environment.NewLine +
                "Organisation = " + Organisation + System.Environment.NewLine +
                "TI-Umgebung = " + Umgebung.ToString() + System.Environment.NewLine +
                "Kommentar = " + Kommentar + System.Environment.NewLine +
                "IstVerfügbar = " + IstVerfuegbar.ToString();
        }
    }

    /// <summary>
    /// Status eines Fachdienstes
    /// </summary>
    internal class FachdienstStatusIntern {
        /// <summary>
        /// Zeitpunkt der Statusmeldung
        /// </summary>
        public string time {
            get;
            set;
        }

        public string ci {
            get;
            set;
        }

        public string tid {
            get;
            set;
        }

        public string bu {
            get;
            set;
        }

        /// <summary>
        /// Fachdienstname
        /// </summary>
        public string organization {
            get;
            set;
        }

        /// <summary>
        /// Produktname
        /// </summary>
        public string pdt {
            get;
            set;
        }

        /// <summary>
        /// Fachdienst-ID
        /// </summary>
        public string product {
            get;
            set;
        }

        /// <summary>
        /// Verfügbarkeit
        /// </summary>
        public int? availability {
            get;
            set;
        }

        /// <summary>
        /// Kommentar
        /// </summary>
        public string comment {
            get;
            set;
        }

        /// <summary>
        /// Name des Fachdienstes
        /// </summary>
        public string name {
            get;
            set;
        }
    }
}
