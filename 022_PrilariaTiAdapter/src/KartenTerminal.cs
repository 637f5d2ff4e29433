using System.Collections.Generic;

namespace Prilaria.TiAdapter {
    /// <summary>
    /// Eigenschaften eines Kartenterminals
    /// </summary>
    public class KartenTerminal {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public KartenTerminal() {
            TerminalId = "";
            // Only the getter is public, so callers add to or clear this list instead of replacing
            // it; it is never null after construction.
            Arbeitspltaetze = new List<string>();
            Name = "";
            MacAdresse = "";
            Ip4Adresse = "";
            IstPhysisch = false;
            IstVerbunden = false;
            FirmwareVersion = new System.Version(0, 0, 0);
            HardwareVersion = new System.Version(0, 0, 0);
            ProduktName = "";
        }

        /// <summary>
        /// MAC-Adresse des Kartenterminals als Identifikation
        /// </summary>
        public string TerminalId {
            get;
            set;
        }

        /// <summary>
        /// Liste der Arbeitsplätze
        /// </summary>
        public List<string> Arbeitspltaetze {
            get;
            private set;
        }

        /// <summary>
        /// Name des Kartenterminals
        /// </summary>
        public string Name {
            get;
            set;
        }

        /// <summary>
        /// MAC-Adresse des Kartenterminals als Information
        /// </summary>
        public string MacAdresse {
            get;
            set;
        }

        /// <summary>
        /// IPv4-Adresse des Kartenterminals
        /// </summary>
        public string Ip4Adresse {
            get;
            set;
        }

        /// <summary>
        /// ist das Kartenterminal physisch
        /// </summary>
        public bool IstPhysisch {
            get;
            set;
        }

        /// <summary>
        /// ist das Kartenterminal verbunden
        /// </summary>
        public bool IstVerbunden {
            get;
            set;
        }

        /// <summary>
        /// Firmware-Version des Kartenterminals
        /// </summary>
        public System.Version FirmwareVersion {
            get;
            set;
        }

        /// <summary>
        /// Hardware-Version des Kartenterminals
        /// </summary>
        public System.Version HardwareVersion {
            get;
            set;
        }

        /// <summary>
        /// Produktname (Typ) des Kartenterminals
        /// </summary>
        public string ProduktName {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten des Kartenterminal als String
        /// </summary>
        public override string ToString() {
            return
                "Terminal-ID = " + TerminalId + System.Environment.NewLine +
                "Arbeitsplätze = " + string.Join(", ", Arbeitspltaetze.ToArray()) + System.Environment.NewLine +
                "Name = " + Name + System.Environment.NewLine +
                "MAC-Adresse = " + MacAdresse + System.Environment.NewLine +
                "IPv4-Adresse = " + Ip4Adresse + System.Environment.NewLine +
                "IstPhysisch = " + IstPhysisch.ToString() + System.Environment.NewLine +
                "IstVerbunden = " + IstVerbunden.ToString() + System.Environment.NewLine +
                "Firmware-Version = " + FirmwareVersion?.ToString() + System.Environment.NewLine +
                "Hardware-Version = " + HardwareVersion?.ToString() + System.Environment.NewLine +
                "Produktname = " + ProduktName;
        }
    }
}
