using System.Threading.Tasks;
using Prilaria.Amts.Bo.Ti;
using Prilaria.Amts.Daten;
using Prilaria.Amts.Interface.Logging;
using Prilaria.TiAdapter;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Tracks the PIN state of one selected eGK. The status is requeried whenever the handle
    /// changes and after each activation or deactivation.
    /// </summary>
    class PinDaten
    {
        private TiVerwaltung _tiVerwaltung;
        private IAmtsClientKontext _kontext;
        private string _egkHandle;

        //--------------------------------------------------------------------------------
        #region Konstruktor + Eigenschaften
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="kontext">Kontext des Clients</param>
        /// <param name="tiVerwaltung">TI-Verwaltung wird eine übergeben, so kann diese direkt aus der bereits vorhandenen Instanz genutzt werden, ansonsten wird diese erstellt</param>
        /// <param name="logger">Zugriff auf den Logger um Meldungen in dessen Logdatei zu schreiben</param>
        public PinDaten(IAmtsClientKontext kontext, TiVerwaltung tiVerwaltung, IAmtsLogger logger)
        {
            Fehler = "";
            Fehlercode = 0;
            _egkHandle = "";
            VersichertenPinVorhanden = false;
            VertreterPinVorhanden = false;

            _kontext = kontext;

            _tiVerwaltung = tiVerwaltung;
            if (_tiVerwaltung == null)
            {
                _tiVerwaltung = new TiVerwaltung(_kontext.ElPfad, _kontext.Mandant, _kontext.Arbeitsplatz, logger);
                //--------------------------------------------------------------------------------
                if (_tiVerwaltung.InitFehler != "")
                {
                    Fehler = _tiVerwaltung.InitFehler;
                }
            }
        }

        public string Fehler { get; private set; }

        public int Fehlercode { get; private set; }

        /// <summary>
        /// Das Ergebnis der zuletzt ausgeführten PIN-Operation
        /// </summary>
        public PinAktionErgebnis Aktionsergebnis { get; private set;}

        private void AbfragePinStatus()
        {
            // Clearing the handle resets both flags but leaves the old PinStatusMeldung in place.
            if (string.IsNullOrEmpty(EgkHandle))
            {
                VertreterPinVorhanden = false;
                VersichertenPinVorhanden = false;
                return;
            }

            // The flags are reset before the query, so a failed query leaves them false.
            PinStatusMeldung = "";
            VertreterPinVorhanden = false;
            VersichertenPinVorhanden = false;
            PinAktionErgebnis ergebnisVorlage = _tiVerwaltung.GibPinStatus(EgkHandle, PinPerson.Versicherter);
            if (ergebnisVorlage.Fehler != null)
            {
                PinStatusMeldung =
                    "Der PIN-Status für den eMP auf der eGK des Versicherten konnte nicht ermittelt werden, da während der Abfrage ein Fehler aufgetreten ist.";
                return;
            }
            ErstellenPinStatusMeldung(ergebnisVorlage.Status, false);

            ergebnisVorlage = _tiVerwaltung.GibPinStatus(EgkHandle, PinPerson.Vertreter);
            if (ergebnisVorlage.Fehler != null)
            {
                return;
            }

            // The representative counts as present only when the PIN is enabled (verifiable or
            // already verified), while the insured counts as present also when the PIN has not
            // yet been changed.
            VertreterPinVorhanden = (ergebnisVorlage.Status == PinStatusTyp.Verifizierbar || ergebnisVorlage.Status == PinStatusTyp.Verifiziert);
            // The representative's message replaces the insured's message only when the insured
            // has no active PIN.
            if ((!VersichertenPinVorhanden) && (VertreterPinVorhanden))
            {
                ErstellenPinStatusMeldung(ergebnisVorlage.Status, true);
            }
        }

        /// <summary>
        /// Erstellt in PinStatusMeldung anhand vom PinStatusTyp einen Meldungstext zum PIN-Status der eGK
        /// </summary>
        /// <param name="status"></param>
        /// <param name="istVertreter"></param>
        private void ErstellenPinStatusMeldung(PinStatusTyp status, bool istVertreter)
        {
            string daten = "Versicherten";
            if (istVertreter)
            {
                daten = "Vertreter des Versicherten";
            }

            switch (status)
            {
                case PinStatusTyp.Verifizierbar:
                case PinStatusTyp.Verifiziert:
                case PinStatusTyp.Transport:
                    // This flag is set for either person, which matches its meaning: the service
                    // is active for the insured or the representative.
                    VersichertenPinVorhanden = true;
                    PinStatusMeldung = "Die PIN für den eMP ist für den " + daten + " aktiviert.";
                    break;
                case PinStatusTyp.Ausgeschaltet:
                    PinStatusMeldung = "Die PIN des " + daten +
                                       " für den eMP ist deaktiviert! Somit können keine eMP-Daten auf die eGK geschrieben oder gelesen werden!\nAktivieren Sie die PIN über die Schaltfläche 'PIN aktivieren'.";
                    break;
                case PinStatusTyp.WartetAufOfflinePruefung:
                case PinStatusTyp.WartetAufOnlinePruefung:
                case PinStatusTyp.SignaturAbgelaufen:
                    PinStatusMeldung = "Die PIN des " + daten + " für den eMP hat einen Status (" + status.ToString() +
                                       ") welcher ein Bearbeiten der Karte nicht erlaubt.\nGehen Sie in den Menüpunkt 'Optionen->TI-Einstellungen' und ändern Sie den Status im Reiter 'Karten und Terminals' so, dass Sie die PIN aktivieren können.";
                    break;
            }
        }



        //--------------------------------------------------------------------------------

        /// <summary>
        /// Handle der ausgewählten eGK
        /// </summary>
        public string EgkHandle
        {
            get
            {
                return _egkHandle;
            }
            
            // Setting the same handle again does not trigger a new query; the next line with the
            // status call runs only when the handle actually changes.
            set
            {
                //Wenn gewechselt wird, dann ist der Status unbekannt 
                //und muss hier deshalb neu abgefragt werden
                if (value != _egkHandle)
                {
                    _egkHandle = value;
                    AbfragePinStatus();
                }
            }
        }

        /// <summary>
        ///  Ob der eMP-Fachdienst auf der eGK aktiv ist, egal für Versicherter oder Vertreter
        /// </summary>
        public bool VersichertenPinVorhanden
        {
            get;
            private set;
        }

        /// <summary>
        /// Ob diese spezielle eGK einen Vertreter hat
        /// </summary>
        public bool VertreterPinVorhanden
        {
            get;
            private set;
        }

        /// <summary>
        /// Gibt den Text des aktuellen PIN-Status zurück
        /// </summary>
        public string PinStatusMeldung 
        { 
            get; 
            private set;
        }

        //--------------------------------------------------------------------------------
        #endregion


        #region PIN-Funktionen
        /// <summary>
        /// PIN des Versicherten für die eMP-Schreibrechte aktivieren
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PinAktivieren()
        {
            Fehler = "";
            Fehlercode = 0;

            if (string.IsNullOrEmpty(EgkHandle))
            {
                Fehler = "Es ist keine eGK für die PIN-Aktivierung vorhanden.";
                return false;
            }

            PinAktionErgebnis ergebnis = await _tiVerwaltung.AktivierenPin(EgkHandle, PinPerson.Versicherter);
            Aktionsergebnis = ergebnis;
            if (ergebnis.Fehler != null)
            {
                Fehler = ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return false;
            }
            AbfragePinStatus();
            return true;
        }

        /// <summary>
        /// PIN des Versicherten für die eMP-Schreibrechte deaktivieren
        /// </summary>
        /// <returns></returns>
        public async Task<bool> PinDeaktivieren()
        {
            Fehler = "";
            Fehlercode = 0;

            if (string.IsNullOrEmpty(EgkHandle))
            {
                Fehler = "Es ist keine eGK für die PIN-Deaktivierung vorhanden.";
                return false;
            }

            PinAktionErgebnis ergebnis = await _tiVerwaltung.DeaktivierenPin(EgkHandle, PinPerson.Versicherter);
            Aktionsergebnis = ergebnis;
            if (ergebnis.Fehler != null)
            {
                Fehler = ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return false;
            }
            AbfragePinStatus();
            return true;
        }

        /// <summary>
        /// PIN des Versicherten ändern
        /// </summary>
        /// <returns></returns>
        public async Task<bool> AendernVersichertenPin()
        {
            return await AendernPin(PinPerson.Versicherter);
        }

        /// <summary>
        /// PIN des Vertreter ändern
        /// </summary>
        /// <returns></returns>
        public Task<bool> AendernVertreterPin()
        {
            return AendernPin(PinPerson.Vertreter);
        }


        private async Task<bool> AendernPin(PinPerson person)
        {
            Fehler = "";
            Fehlercode = 0;

            if (string.IsNullOrEmpty(EgkHandle))
            {
                Fehler = "Es ist keine eGK für die PIN-Änderung vorhanden.";
                return false;
            }

            PinAktionErgebnis ergebnis = await _tiVerwaltung.AendernPin(EgkHandle, person);
            Aktionsergebnis = ergebnis;
            if (ergebnis.Fehler != null)
            {
                Fehler = ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return false;
            }
            return true;
        }
        //--------------------------------------------------------------------------------
        #endregion
    }
}
