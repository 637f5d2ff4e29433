/*
 * Wraps one MedikationInfo as a list row for display. It exposes patient data, a description with
 * a multiple-prescription prefix, and a label and brush chosen from the prescription type. It also
 * holds a selection flag that reports every change through the callback given to the constructor.
 * The wrapped info is read on each property access, so the item holds no cached copies of its
 * values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;

namespace Prilaria.ERezept.Gui
{
    class MedikationItem
    {

        private MedikationInfo _info;
        /// <summary>
        /// Called after every write to IstAusgewaehlt, so the owner can react to selection changes.
        /// </summary>
        private Action _auswahl;

        public MedikationItem(MedikationInfo info, Action auswahl)
        {
            // New items start selected; the field is set directly, so the callback is not invoked
            // during construction.
            _istAusgewaehlt = true;
            _info = info;
            _auswahl = auswahl;
        }

        public string ElNummer
        {
            get { return _info.Patient.ElNummer; }
        }
        public string PatientName
        {
            // Formats the name as "Nachname, Vorname".
            get { return _info.Patient.Namen.Nachname + ", " + _info.Patient.Namen.Vorname; }
        }
        public string PatientGeburtsdatum
        {
            get { return _info.Patient.Geburtstag; }
        }
        public string Darreichung
        {
            get { return _info.Darreichung; }
        }

        private bool _istAusgewaehlt;

        public bool IstAusgewaehlt
        {
            get { return _istAusgewaehlt; }
            // The callback runs on every assignment, even when the new value equals the old one.
            set { _istAusgewaehlt = value;
                _auswahl();
            }
        }

        public string Id
        {
            get { return _info.Id; }
        }

        public string Beschreibung
        {
            get
            {
                string tmp = "";
                // For a multiple prescription the text gets a prefix such as "[MVO 2/4 dd.MM.yyyy]
                // ", where 2 is the current and 4 the maximum count. The date appears only when a
                // start is set; otherwise the prefix is "[MVO 2/4] ".
                if(_info.IstMehrfachVerordnung)
                {
                    tmp = "[MVO "
                    + _info.AktuelleMehrfachverordnung.ToString()
                    + "/"
                    + _info.MaximaleMehrfachverordnung.ToString();

                // Only the date append depends on this condition; the closing "] " below is added
                // for every multiple prescription.
                if (_info.StartMehrfachverordnung.HasValue)
                    tmp += " " + _info.StartMehrfachverordnung.Value.ToString("dd.MM.yyyy");
                    tmp += "] ";
                }
                tmp += _info.Beschreibung;
                return tmp;
            }
        }

        

        public string RezeptTyp
        {
            get
            {
                string tmp;
                // Only Bg, Selbstzahler and GkvSelbstzahler get their own label; Gkv and every
                // other value fall through to "Kasse".
                switch (_info.RezeptTyp)
                {
                    case VersichertenArtTyp.Bg:
                        tmp = "BG";
                        break;
                    case VersichertenArtTyp.Selbstzahler:
                        tmp = "Grün";
                        break;
                    case VersichertenArtTyp.GkvSelbstzahler:
                        tmp = "Blau";
                        break;
                    default:
                        tmp = "Kasse";
                        break;
                        
                }
                return tmp;

            }
        }

        public SolidColorBrush RezeptFarbe
        {
            get
            {
                SolidColorBrush tmp;
                // Values without a case here, for example Pkv, get a transparent brush, so the row
                // has no colour.
                switch (_info.RezeptTyp)
                {
                    case VersichertenArtTyp.Gkv:
                        tmp = Brushes.LightSalmon;
                        break;
                    case VersichertenArtTyp.Bg:
                        tmp = Brushes.OrangeRed;
                        break;
                    case VersichertenArtTyp.Selbstzahler:
                        tmp = Brushes.LightGreen;
                        break;
                    case VersichertenArtTyp.GkvSelbstzahler:
                        tmp = Brushes.LightBlue;
                        break;
                    default:
                        tmp = Brushes.Transparent;
                        break;
                }
                return tmp;
            }
        }
    }
}
