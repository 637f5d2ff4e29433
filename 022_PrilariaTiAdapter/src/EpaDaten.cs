namespace Prilaria.TiAdapter {
    /// <summary>
    /// Laufzeitinformationen des ePA-Fachdienstes
    /// </summary>
    public class EpaDaten {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public EpaDaten() {
            PhrServiceUrl = "";
            // An empty Version prints as "0.0", so an unset version is still visible in ToString
            // output instead of being null.
            PhrServiceVersion = new System.Version();
            PhrManagementUrl = "";
            PhrManagementVersion = new System.Version();
        }

        /// <summary>
        /// URL des PHR-Fachdienstes
        /// z.B. https://ePA.example.xy:8081/phrs/v1
        /// </summary>
        public string PhrServiceUrl {
            get;
            set;
        }

        /// <summary>
        /// Version des PHR-Fachdienstes
        /// </summary>
        public System.Version PhrServiceVersion {
            get;
            set;
        }

        /// <summary>
        /// URL des PHR-Managementdienstes
        /// z.B. https://ePA.example.xy:6022/phrm/v1
        /// </summary>
        public string PhrManagementUrl {
            get;
            set;
        }

        /// <summary>
        /// Version des PH-Managementdienstes
        /// </summary>
        public System.Version PhrManagementVersion {
            get;
            set;
        }

        /// <summary>
        /// übergibt alle Daten der Klasse als String
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return
                "PhrServiceUrl = " + PhrServiceUrl + System.Environment.NewLine +
                "PhrServiceVersion = " + PhrServiceVersion?.ToString() + System.Environment.NewLine +
                "PhrManagementUrl = " + PhrManagementUrl + System.Environment.NewLine +
                "PhrManagementVersion = " + PhrManagementVersion?.ToString();
        }
    }
}
