using System;
using Prilaria.Amts.Bo;
using Prilaria.Amts.Helper;

namespace Prilaria.Amts.Daten
{
    /// <summary>
    /// enthält Daten aus/für die Tabelle Amts
    /// </summary>
    internal class AmtsDatensatz
    {
        private string _elNr;
        private string _lanr;
        private string _nutzer;
        private string _platz;

        /// <summary>
        /// Every text field starts empty rather than null, so a record that was never filled can
        /// still be written; the date starts at MinValue and the status at Unbekannt.
        /// </summary>
        public AmtsDatensatz()
        {
            _elNr = "";
            _lanr = "";
            this.EmpXml = "";
            this.EinwilligungXml = "";
            _nutzer = "";
            _platz = "";
            this.LetzteAenderung = DateTime.MinValue;
            this.DatenStatus = EmpStatus.Unbekannt;
        }


        /// <summary>
        /// Eindeutige ID des Versicherten
        /// </summary>
        public string ElNr
        {
            get { return _elNr; }
            // Values are cut to 6 characters, the width of the EL number; the setter calls Left on
            // the value, so null is not guarded here.
            set { _elNr = value.Left(6); }
        }

        /// <summary>
        /// LANR des Arztes
        /// </summary>
        public string Lanr
        {
            get { return _lanr; }
            // Cut to 12 characters, like the other text setters that cut to 60 and 15, so longer
            // input is shortened silently instead of failing on write.
            set { _lanr = value.Left(12); }
        }

        /// <summary>
        /// Zeitpunkt der letzten Änderung von EMP (Realtime) oder Einwilligung (Test/Prod)
        /// </summary>
        public DateTime LetzteAenderung { get; set; }


        /// <summary>
        /// Status der Daten
        /// </summary>
        public EmpStatus DatenStatus { get; set; }

        /// <summary>
        /// Kasse - Nutzeranmeldung an der Kasse
        /// </summary>
        public string Nutzer
        {
            get { return _nutzer; }
            set { _nutzer = value.Left(60); }
        }

        /// <summary>
        /// Kasse - Arbeitplatz-Name
        /// </summary>
        public string Arbeistplatz
        {
            get { return _platz; }
            set { _platz = value.Left(15); }
        }

        /// <summary>
        /// EMP ist archiviert
        /// </summary>
        public bool IstArchiveintrag { get; set; }


        /// <summary>
        /// Text des EMP als XML
        /// </summary>
        public string EmpXml { get; set; }
        /// <summary>
        /// Text der Mehrfachverordnungs-Einwilligung als XML
        /// </summary>
        public string EinwilligungXml { get; set; }

    }
}
