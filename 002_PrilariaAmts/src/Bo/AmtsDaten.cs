/*
 * Holds the medication-plan (Emp) and consent (Einwilligung) state for one record. It keeps two
 * copies: a card side and a local side, plus the archived card record and a plan from the BMP
 * table. The full constructor loads the local record, then the archive record, through
 * DatenVerwaltung. It copies each record's status and XML into the existing Emp and Einwilligung
 * instances, and loads the BMP plan only when the archive status is Unbekannt or Geloescht.
 * Callers then adjust the card side through the properties and SetzenAufKarteNachFehlercode, and
 * persist either side with SchreibenAktuelleAmtsDaten. Errors from DatenVerwaltung are gathered as
 * text in Fehler rather than thrown.
 */
using Prilaria.Amts.Daten;

namespace Prilaria.Amts.Bo
{
    
    /// <summary>
    /// Diese Klasse stellt die Informationen bereit, die sowohl für die Androidkomponenten (Kartenleser) als auch fü die EL
    /// bereitstehen müssen.
    /// </summary>
    class AmtsDaten
    {
        string _elNr;
        string _laNr;
        string _platz;
        string _nutzer;

        /// <summary>
        /// Stays null after the parameterless constructor, or when passed as null;
        /// SchreibenAktuelleAmtsDaten then returns false without writing.
        /// </summary>
        DatenVerwaltung _dbDaten;

        /// <summary>
        /// Raw records as loaded in the constructor; they are exposed as DatenLokalOriginal and
        /// DatenEgkOriginal and are not changed by later property updates.
        /// </summary>
        AmtsDatensatz _amtsLokal;
        AmtsDatensatz _amtsArchiv;
        Einwilligung _einwilligungEgk;
        Emp _empEgk;
        Emp _empAktuell;

        /// <summary>
        /// Accumulated flags; see the DurchgefuehrtAktionen setter.
        /// </summary>
        AktionenTyp _aktionen;


        #region Konstruktoren / Ctors

        /// <summary>
        /// Builds an empty instance with no data access: every Emp and Einwilligung is a fresh
        /// empty object and both statuses are Unbekannt.
        /// </summary>
        public AmtsDaten()
        {
            Fehler = "";
            _elNr = "";
            _nutzer = "";
            _laNr = "";
            _platz = "";
            _dbDaten = null;
            _aktionen = AktionenTyp.Keine;

            _empEgk = new Emp();
            _empAktuell = new Emp();
            BmpOriginal = new Emp();
            _einwilligungEgk = new Einwilligung();
            EinwilligungLokal = new Einwilligung();
            StatusLokal = EmpStatus.Unbekannt;
            StatusEgk = EmpStatus.Unbekannt;
            EmpWurdeGeandert = false;
            EmpAufKarte = false;
            _amtsArchiv = new AmtsDatensatz();
            _amtsLokal = new AmtsDatensatz();

            
        }

        /// <summary>
        /// Each failure below appends a text block to Fehler, so a caller must inspect Fehler after
        /// construction rather than expect an exception.
        /// </summary>
        public AmtsDaten(string elNr, string nutzer, string laNr, string arbeitsplatz, DatenVerwaltung datenVerwaltung)
        {
            Fehler = "";
            _elNr = elNr;
            _nutzer = nutzer;
            _laNr = laNr;
            _platz = arbeitsplatz;
            _dbDaten = datenVerwaltung;
            _empEgk = new Emp();
            _empAktuell = new Emp();
            BmpOriginal = new Emp();
            _einwilligungEgk = new Einwilligung();
            EinwilligungLokal = new Einwilligung();
            StatusLokal = EmpStatus.Unbekannt;
            StatusEgk = EmpStatus.Unbekannt;
            EmpWurdeGeandert = false;
            EmpAufKarte = false;
            EinwilligungAufKarte = false;
            _amtsArchiv = new AmtsDatensatz();
            _amtsLokal = new AmtsDatensatz();
            // An empty _elNr is not rejected here; only a missing laNr, workplace or data access
            // aborts, leaving the empty defaults set above.
            if (string.IsNullOrEmpty(_laNr) || string.IsNullOrEmpty(_platz) || _dbDaten == null)
            {
                Fehler = "Fehlende Initialisierungparameter für AmtsDaten";
                return;

            }

            // Erstellungsdaten bereitstellen
            _amtsLokal = _dbDaten.GibAktuellenDatensatz(_elNr, false);
            // Fehler on DatenVerwaltung is read right after each call, so it is taken to describe
            // that call. A local load error is recorded but does not stop the archive load.
            if (_dbDaten.Fehler != null)
            {
                Fehler += ErstellenFehlerText("AmtsDaten-Lokal", _dbDaten.Fehler);
            }
            else
            {
                UebernehmenDbDaten(_amtsLokal, false);
            }
            
            // Archiv laden
            _amtsArchiv = _dbDaten.GibAktuellenDatensatz(_elNr, true);
            if (_dbDaten.Fehler != null)
            {
                Fehler += ErstellenFehlerText("AmtsDaten-Archiv", _dbDaten.Fehler);
                // An archive load error ends construction, so the BMP fallback below is not
                // attempted.
                return;
            }
            UebernehmenDbDaten(_amtsArchiv, true);


            // falls nicht vorhanden oder gelöscht -> bmp laden
            if (_amtsArchiv.DatenStatus == EmpStatus.Unbekannt || _amtsArchiv.DatenStatus == EmpStatus.Geloescht)
            {
                // Reached only when the archive status is Unbekannt or Geloescht, so BmpOriginal
                // stays an empty Emp whenever a usable archive record exists.
                BmpOriginal = _dbDaten.GibBmp(_elNr);
                if (_dbDaten.Fehler != null)
                {
                    Fehler += ErstellenFehlerText("AmtsDaten-Archiv", _dbDaten.Fehler);
                }
            }
        }


        #endregion Konstruktoren / Ctors

        /// <summary>
        /// Gibt den allgemeine Fehler bei der Klasse an.
        /// </summary>
        public string Fehler { get; private set; }

        /// <summary>
        /// Vom Kartenleser ausgeführte Aktionen.
        /// </summary>
        public AktionenTyp DurchgefuehrtAktionen
        {
            get
            {
                return _aktionen;
            }
            set
            {
                // Uses OR, so flags accumulate and can never be cleared. For example, assigning
                // EmpGeloescht and later another flag keeps both, and assigning Keine changes
                // nothing.
                _aktionen |= value;
            }
        }

        /// <summary>
        /// eMP-Daten von der Karte
        /// </summary>
        public Emp MedPlanEgk
        {
            get
            {
                return _empEgk;
            }
            set
            {
                // A null value is replaced by an empty Emp without touching StatusEgk or
                // EmpWurdeGeandert.
                if (value == null)
                {
                    _empEgk = new Emp();
                    return;
                }

                // StatusEgk becomes Gelesen only when emptiness flips. Replacing one filled plan
                // with another filled plan leaves the status as it was.
                if (_empEgk.IstLeer != value.IstLeer)
                {
                    StatusEgk = EmpStatus.Gelesen;
                }

                _empEgk = value;
                EmpWurdeGeandert = true;
            }
        }

        /// <summary>
        /// eMP-Daten für Stammdatenbank
        /// </summary>
        public Emp MedPlanLokal
        {
            get
            {
                return _empAktuell;
            }
            set
            {
                // Unlike MedPlanEgk, null is stored as given and no status is changed.
                _empAktuell = value;
                EmpWurdeGeandert = true;
            }
        }
        
        /// <summary>
        /// Flag, dass die Empdaten-Instanz geändert wurden.
        /// </summary>
        public bool EmpWurdeGeandert { get; private set; }

        /// <summary>
        /// true wenn E_AMTS1 vorhanden ist.
        /// </summary>
        public bool EmpAufKarte { get; set; }

        /// <summary>
        /// Flag, das anzeigt, ob eMP-Daten von der Karte oder lokal vorhanden sind.
        /// </summary>
        public bool EmpDatenVorhanden
        {
            get
            {
                // Once EmpAufKarte is true, only the card plan counts. A filled local plan with an
                // empty card plan then yields false.
                if (EmpAufKarte)
                {
                    return !MedPlanEgk.IstLeer;
                }
                else
                {
                    return (!MedPlanEgk.IstLeer) || (!MedPlanLokal.IstLeer);
                }
                
            }
        }

        /// <summary>
        /// Einwilligungsdaten von der Karte.
        /// </summary>
        public Einwilligung EinwilligungEgk
        {
            get
            {
                return _einwilligungEgk;
            }
            set
            {
                if (value == null)
                {
                    _einwilligungEgk = new Einwilligung();
                    return;
                }
                _einwilligungEgk = value;
            }
        }

        /// <summary>
        /// Einwilligungsdaten für Stammdatenbank
        /// </summary>
        public Einwilligung EinwilligungLokal { get; set; }

        /// <summary>
        /// Flag, ob Einwilligung auf der Karte gespeichert ist.
        /// </summary>
        public bool EinwilligungAufKarte { get; set; }

        /// <summary>
        /// Status der Lokalen medpla-Daten
        /// </summary>
        public EmpStatus StatusLokal { get; set; }

        /// <summary>
        /// Status der medpla-Daten von Karte
        /// </summary>
        public EmpStatus StatusEgk { get; set; }

        /// <summary>
        /// Gesamtstatus (Karte übersteuert EL-Status)
        /// </summary>
        public EmpStatus StatusGesamt
        {
            get
            {
                // The card status wins unless it is Unbekannt or Geloescht. For example, StatusEgk
                // Geloescht with StatusLokal Gelesen returns Gelesen.
                if (StatusEgk == EmpStatus.Unbekannt || StatusEgk == EmpStatus.Geloescht)
                {
                    return StatusLokal;
                }
                else
                {
                    return StatusEgk;
                }
            }
        }

        /// <summary>
        /// Original der in die SD geschriebenen lokalen Daten.
        /// </summary>
        public AmtsDatensatz DatenLokalOriginal => _amtsLokal;

        /// <summary>
        /// Original der in die SD geschriebenen eGK-Daten (Archiv).
        /// </summary>
        public AmtsDatensatz DatenEgkOriginal => _amtsArchiv;

        /// <summary>
        /// eMP-Daten, die in der BMP-Tabelle enthalten sind.
        /// </summary>
        public Emp BmpOriginal { get; private set; }

        // Methoden
        #region Sonstige Methoden

        /// <summary>
        /// Bestimmt von welchem Ort die Daten bezogen wurden (karte/lokale daten) auf Basis des Felwerrückgabe.
        /// </summary>
        /// <param name="fehlercode"></param>
        public void SetzenAufKarteNachFehlercode(int fehlercode)
        {

            // Each listed code sets only the flags named in its branch; any other code leaves both
            // flags as they are. 6000, 6049, 6051, 6063, 6064 and 6072 clear both flags, 6010 and
            // 6065 set only EinwilligungAufKarte, 6056 clears only EmpAufKarte, and 6061 clears
            // only EinwilligungAufKarte.
            switch (fehlercode)
            {
                case 6000:
                case 6049:
                case 6051:
                case 6063:
                case 6064:
                case 6072:
                    EmpAufKarte = false;
                    EinwilligungAufKarte = false;
                    break;

                case 6010:
                case 6065:
                    EinwilligungAufKarte = true;
                    break;
                case 6056:
                    EmpAufKarte = false;      
                    break;
                case 6061:
                    EinwilligungAufKarte = false;
                    break;

            }
        }



        

        /// <summary>
        /// Löshcen der eMp-Daten
        /// </summary>
        /// <param name="fuerKarte">Flag, ob für Karte oder lokale EMP-Daten.</param>
        public void LoeschenDaten(bool fuerKarte)
        {
            if (fuerKarte)
            {
                // Going through the setter can set StatusEgk to Gelesen when a filled plan becomes
                // empty. StatusEgk is therefore assigned Geloescht afterwards, and this order must
                // be kept.
                MedPlanEgk = new Emp();
                EinwilligungEgk = new Einwilligung();
                StatusEgk = EmpStatus.Geloescht;
                EinwilligungAufKarte = false;
                EmpAufKarte = false;
                DurchgefuehrtAktionen = AktionenTyp.EmpGeloescht;

            }
            else
            {
                // Local deletion leaves StatusLokal and the card flags unchanged.
                MedPlanLokal = new Emp();
                EinwilligungLokal = new Einwilligung();
            }
            // Cleared after the setters above have set it, so deletion itself does not count as a
            // change.
            EmpWurdeGeandert = false;
        }


        /// <summary>
        /// Schreibt die aktuellen AMTS-Daten in die SD
        /// </summary>
        /// <param name="istArchiv"></param>
        /// <returns></returns>
        public bool SchreibenAktuelleAmtsDaten(bool istArchiv)
        {
            Fehler = "";
            // Fehler has just been reset to empty, so a false result here comes with no error
            // text.
            if (_dbDaten == null)
            {
                return false;
                
            }

            bool ergebnis = true;
            // Builds the record from the current state of the chosen side; see ErstellenDbDaten.
            _dbDaten.SchreibenAktuellenDatenstatz(ErstellenDbDaten(istArchiv));
            if (_dbDaten.Fehler != null)
            {
                Fehler = ErstellenFehlerText("Bei der lokalen Speicherung der eMP-Daten trat folgender Fehler auf:", _dbDaten.Fehler);
                ergebnis = false;
            }
            
            return ergebnis;

        }

        #endregion

        #region Hilfsmethoden

        /// <summary>
        /// Uebernehemn die Daten, die von der SD bezogen wurden.
        /// </summary>
        /// <param name="dbDaten"></param>
        /// <param name="istArchiv"></param>
        private void UebernehmenDbDaten(AmtsDatensatz dbDaten, bool istArchiv)
        {
            // Writes into the existing Emp and Einwilligung instances instead of going through the
            // property setters. Loading therefore does not set EmpWurdeGeandert or change
            // StatusEgk through emptiness.
            if (istArchiv)
            {
                StatusEgk = dbDaten.DatenStatus;
                if (!string.IsNullOrEmpty(dbDaten.EinwilligungXml))
                {
                    _einwilligungEgk.LesenXml(dbDaten.EinwilligungXml);
                }

                // EmpXml is assigned even when empty, while consent XML is parsed only when
                // non-empty, so a record without consent keeps the current Einwilligung object.
                _empEgk.Xml = dbDaten.EmpXml;
                return;
            }
            StatusLokal = dbDaten.DatenStatus;
            if (!string.IsNullOrEmpty(dbDaten.EinwilligungXml))
            {
                EinwilligungLokal.LesenXml(dbDaten.EinwilligungXml);
            }
            // Uses the MedPlanLokal getter, so the setter's change flag is not touched.
            MedPlanLokal.Xml = dbDaten.EmpXml;
            
        }

        







        /// <summary>
        /// Erstellt den Datensatz aus der Amts-Klasse um diesen in die SD zu schreiben.
        /// </summary>
        /// <param name="istArchiv">Flag, ob für Archiv oder eigentliche Daten.</param>
        /// <returns></returns>
        private AmtsDatensatz ErstellenDbDaten(bool istArchiv)
        {
            var ergebnis = new AmtsDatensatz();
            // Each built record is stamped with the current local time and the identifiers from
            // the constructor.
            ergebnis.LetzteAenderung = System.DateTime.Now;
            ergebnis.ElNr = _elNr;
            ergebnis.Lanr = _laNr;
            ergebnis.Arbeistplatz = _platz;
            ergebnis.Nutzer = _nutzer;
            ergebnis.IstArchiveintrag = istArchiv;
            // An empty consent or plan is written as an empty string rather than serialized.
            var einwilligung = "";
            if (istArchiv)
            { 
                ergebnis.DatenStatus = StatusEgk;
                if (!EinwilligungEgk.IstLeer)
                {
                    EinwilligungEgk.GibXml(out einwilligung);
                }
                ergebnis.EinwilligungXml = einwilligung;
                ergebnis.EmpXml = "";
                if (!MedPlanEgk.IstLeer)
                {
                    ergebnis.EmpXml = MedPlanEgk.Xml;
                }

            }
            else
            {
                ergebnis.DatenStatus = StatusLokal;
                if (!EinwilligungLokal.IstLeer)
                {
                    EinwilligungLokal.GibXml(out einwilligung);
                }
                ergebnis.EinwilligungXml = einwilligung;
                ergebnis.EmpXml = "";
                if (!MedPlanLokal.IstLeer)
                {
                    ergebnis.EmpXml = MedPlanLokal.Xml;
                }

            }

            return ergebnis;
        }

        /// <summary>
        /// Formats a header line followed by a dash line with the error message. For example,
        /// header "AmtsDaten-Lokal" gives "AmtsDaten-Lokal\n- " plus the message plus "\n"; an
        /// empty header gives only the dash line.
        /// </summary>
        string ErstellenFehlerText(string header, Interface.Fehler.IFehlerItem fehler)
        {
            var text = "";
            if (!string.IsNullOrEmpty(header))
            {
                text = header + "\n";
            }
            text += "- " + fehler.Nachricht + "\n";
            return text;

        }


        #endregion
    }
}
