namespace Prilaria.TiAdapter {
    /// <summary>
    /// Resultat einer Egk-Konsistenzprüfung (Elektronische Gesundheitskarte)
    /// </summary>
    public class EmpErgebnis {
        private int _nutzung;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public EmpErgebnis() {
            Xml = "";
            EgkIstGueltig = false;
            Nutzungsgrad = 0;
        }

        /// <summary>
        /// das XML-Dokument
        /// </summary>
        public string Xml {
            get;
            set;
        }

        /// <summary>
        /// EGK-Status
        /// War der Prüfungsvorgang erfolgreich ⇒ Karte ist gültig
        /// </summary>
        public bool EgkIstGueltig {
            get;
            set;
        }

        /// <summary>
        /// Nutzungsgrad der Egk
        /// </summary>
        public int Nutzungsgrad {
            get {
                return _nutzung;
            }
            set {
                _nutzung = value;
                if (_nutzung < 0) {
                    _nutzung = 0;
                }
                if (_nutzung > 100) {
                    _nutzung = 100;
                }
            }
        }

        /// <summary>
        /// übergibt alle Daten der Klasse als String
        /// </summary>
        public override string ToString() {
            return
                "XML = " + Xml + System.Environment.NewLine +
                "EgkIstGueltig = " + EgkIstGueltig.ToString() + System.Environment.NewLine +
                "Nutzungsgrad = " + Nutzungsgrad.ToString();
        }
    }
}
