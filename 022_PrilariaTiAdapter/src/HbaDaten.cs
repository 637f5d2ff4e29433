namespace Prilaria.TiAdapter {
    /// <summary>
    /// Daten vom HBA
    /// </summary>
    public class HbaDaten {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public HbaDaten() {
            Lanr = "";
            Name = "";
            IccsnHba = "";
            IccsnReserveHba = "";
            ElMandant = "";
        }

        /// <summary>
        /// LANR des HBA-Besitzers
        /// </summary>
        public string Lanr {
            get;
            set;
        }

        /// <summary>
        /// Name des HBA-Besitzers
        /// </summary>
        public string Name {
            get;
            set;
        }

        /// <summary>
        /// Kartenserialnummer (ICCSN) des HBA
        /// </summary>
        public string IccsnHba {
            get;
            set;
        }

        /// <summary>
        /// Kartenserialnummer (ICCSN) des Reserve-HBA
        /// </summary>
        public string IccsnReserveHba {
            get;
            set;
        }

        /// <summary>
        /// EL-Mandant
        /// nur wenn der Nutzer mehrere HBA hat
        /// </summary>
        public string ElMandant {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten der Klasse als String
        /// </summary>
        public override string ToString() {
            return
                "LANR = " + Lanr + System.Environment.NewLine +
                "Name = " + Name + System.Environment.NewLine +
                "HBA ICCSN = " + IccsnHba + System.Environment.NewLine +
                "Reserve-HBA ICCSN = " + IccsnReserveHba + System.Environment.NewLine +
                "EL-Mandant = " + ElMandant;
        }
    }
}
