/*
 * Holds the personal and clinical data of one insured person. The name and number setters pass
 * every value through the Left helper with a fixed limit (6 for Elnr, 10 for Kvnr, 45 for first
 * and last name, 20 for the other name parts). Weight and height ignore negative values. PatientId
 * can only be set through SetzenPatientId, which combines the client code with Elnr.
 */
using Prilaria.Amts.Helper;

namespace Prilaria.Amts.Bo
{
    class Versicherter
    {
        private string _elnr;
        private string _kvnr;
        private string _vorname;
        private string _nachname;
        private string _vorsatzwort;
        private string _namenszusatz;
        private string _titel;
        private double _gewicht;
        private int _groesse;

        public Versicherter()
        {
            // Fields start empty so a new instance reports HatDaten as false; DateTime.MinValue
            // marks dates that were never recorded.
            _elnr = "";
            _kvnr = "";
            Geburtstag = "";
            _vorname = "";
            _nachname = "";
            _vorsatzwort = "";
            _namenszusatz = "";
            _titel = "";
            Geschlecht = Geschlecht.X;
            _gewicht = 0;
            _groesse = 0;
            ErfassungKreatinin = System.DateTime.MinValue;
            Entbindungstermin = System.DateTime.MinValue;
            PatientId = "";
        }
        
        public string Elnr
        {
            get
            {
                return _elnr;
            }
            set
            {
                _elnr = value.Left(6);
            }
        }
        
        /// <summary>
        /// The setter is private: besides the constructor, only SetzenPatientId assigns it.
        /// </summary>
        public string PatientId
        {
            get; private set;
        }
        
        public string Kvnr
        {
            get
            {
                return _kvnr;
            }
            set
            {
                _kvnr = value.Left(10);
            }
        }
        
        public string Geburtstag
        {
            get; set;
        }
        
        public string Vorname
        {
            get
            {
                return _vorname;
            }
            set
            {
                _vorname = value.Left(45);
            }
        }
        
        public string Nachname
        {
            get
            {
                return _nachname;
            }
            set
            {
                _nachname = value.Left(45);
            }
        }

        public string Vorsatzwort
        {
            get
            {
                return _vorsatzwort;
            }
            set
            {
                _vorsatzwort = value.Left(20);
            }
        }
        
        public string Namenszusatz
        {
            get
            {
                return _namenszusatz;
            }
            set
            {
                _namenszusatz = value.Left(20);
            }
        }

        public string Titel
        {
            get
            {
                return _titel;
            }
            set
            {
                _titel = value.Left(20);
            }
        }

        public Geschlecht Geschlecht
        {
            get;
            set;
        }

        public bool? IstSchwanger
        {
            get;
            set;
        }

        public bool? IstStillend
        {
            get;
            set;
        }

        public double Gewicht
        {
            get
            {
                return _gewicht;
            }
            set
            {
                // A negative value is dropped and the previous weight stays, e.g. setting 70 and
                // then -5 leaves 70.
                if(value >= 0)
                {
                    _gewicht = value;
                }
            }
        }
        
        public int Groesse
        {
            get
            {
                return _groesse;
            }
            set
            {
                // As with Gewicht, a negative height keeps the old value; 0 is the initial value.
                if (value >= 0)
                {
                    _groesse = value;
                }
            }
        }
        
        /// <summary>
        /// Null means no value is known, unlike Gewicht and Groesse, where 0 is the starting value.
        /// </summary>
        public double? Kreatininwert
        {
            get;
            set;
        }
        
        public System.DateTime ErfassungKreatinin
        {
            get;
            set;
        }

        public System.DateTime Entbindungstermin
        {
            get;
            set;
        }

        /// <summary>
        /// Gibt an ob Daten vorhanden sind
        /// </summary>
        public bool HatDaten
        {
            get
            {
                // Either a last name or an insurance number is enough; a record holding only a
                // first name counts as having no data.
                if((this.Nachname != "")|| (this.Kvnr != ""))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Setzt die PatientId auf den MandantCode plus ELNr, wobei alle Nullen entfernt werden
        /// </summary>
        /// <param name="elMandant"></param>
        public void SetzenPatientId(string elMandant)
        {
            // Both Elnr and the client code must be non-empty, otherwise PatientId keeps its
            // previous value. Every zero is removed, not only leading ones: "A10" plus "001234"
            // gives "A10001234", which becomes "A11234".
            if(_elnr != "" && (string.IsNullOrEmpty(elMandant) == false))
            {
                PatientId = (elMandant + _elnr).Replace("0", "");
            }
        }
    }
}
