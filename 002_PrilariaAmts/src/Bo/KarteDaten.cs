using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prilaria.Amts.Bo.Ti;
using Prilaria.Amts.Daten;
using Prilaria.Amts.Interface.Fehler;
using Prilaria.Amts.Interface.Logging;
using Prilaria.TiAdapter;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Wraps the card-related TI calls for one client context. Every public operation first resets
    /// Fehler and Fehlercode, so both only ever describe the most recent call.
    /// </summary>
    class KarteDaten
    {
        private TiVerwaltung _tiDaten;
        private IAmtsClientKontext _kontext;
        /// <summary>
        /// The card handles stay empty until AuswertenKarten finds the matching cards; every read,
        /// write and delete refuses to run while either one is empty.
        /// </summary>
        string _smcbHandle;
        string _egkHandle;
        string _smcbIccsn;

        #region Konstruktor + Eigenschaften
        //--------------------------------------------------------------------------------
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="kontext">Kontext des Clients</param>
        /// <param name="tiVerwaltung">TI-Verwaltung wird eine übergeben, so kann diese direkt aus der bereits vorhandenen Instanz genutzt werden, ansonsten wird diese erstellt</param>
        /// <param name="logger">Zugriff auf den Logger um Meldungen in dessen Logdatei zu schreiben</param>
        public KarteDaten(IAmtsClientKontext kontext, TiVerwaltung tiVerwaltung, IAmtsLogger logger)
        {
            Fehler = "";
            Fehlercode = 0;
            _egkHandle = "";
            _smcbHandle = "";
            _smcbIccsn = "";

            _kontext = kontext;

            // If a TiVerwaltung is passed in, it is reused as is and its InitFehler is not copied
            // into Fehler; only one created here reports its init error.
            _tiDaten = tiVerwaltung;
            if (_tiDaten == null)
            {
                _tiDaten = new TiVerwaltung(_kontext.ElPfad, _kontext.Mandant, _kontext.Arbeitsplatz, logger);
                //--------------------------------------------------------------------------------
                if (_tiDaten.InitFehler != "")
                {
                    Fehler = _tiDaten.InitFehler;
                }
            }

            DatenVerwaltung dv = new DatenVerwaltung(kontext.ElPfad, kontext.Mandant);
            if (dv.Fehler != null)
            {
                // A DatenVerwaltung error is appended to any TI init error rather than replacing
                // it, so both messages survive.
                Fehler = Fehler + "\n" + dv.Fehler.ToString();
                // Returning here leaves _smcbIccsn empty, so AuswertenKarten can then only match
                // an SMC-B whose Iccsn is also empty.
                return;
            }
            // The SMC-B is later chosen by this ICCSN, not by its handle, because handles are only
            // assigned when the cards are queried.
            _smcbIccsn = _tiDaten.MandatenDaten.SmcbIccsn;
        }

        public string Fehler { get; private set; }

        public int Fehlercode { get; private set; }

        /// <summary>
        /// Test, ob TI erreichbar ist
        /// </summary>
        public bool IstTiAn
        {
            // Every read of this property makes a fresh call through TiVerwaltung, so avoid
            // reading it in a tight loop.
            get { return _tiDaten.TestAufTi(); }
        }

        /// <summary>
        /// Test, ob eine eGK von AuswertenKarten gefunden wurde
        /// </summary>
        public bool IstEgkVorhanden
        {
            get
            {
                return _egkHandle != "";
            }
        }

        /// <summary>
        /// Gibt das Handle der eGK zurück, welche von AuswertenKarten gefunden wurde
        /// </summary>
        public string EgkHandle
        {
            get
            {
                return _egkHandle;
            }
        }

        /// <summary>
        /// Test, ob eine SMC-B von AuswertenKarten gefunden wurde
        /// </summary>
        public bool IstSmcbVorhanden
        {
            get
            {
                return _smcbHandle != "";
            }
        }
        //------------------------------------------------------------------------------
        #endregion

        #region eMP-Funktionen
        /// <summary>
        /// eGK auf der TI mit der SMC-B auslesen
        /// </summary>
        /// <param name="istVertreter">Soll das eMP des eGK-Vertreters ausgelesen werden</param>
        /// <returns>Eine Instanz von eMP, wenn keine erfolgreich ausgelesen wurde, so ist die Instanz leer</returns>
        public async Task<Emp> LesenEmp(bool istVertreter)
        {
            Fehler = "";
            Fehlercode = 0;

            Emp emp = new Emp();

            // Both handles are needed because the eGK is read under the authority of the practice
            // card.
            if (_egkHandle == "" || _smcbHandle == "")
            {
                Fehler = "Fehlendes Kartenhandle für das Auslesen des eMPs.";
                return emp;
            }

            //Auslesen des eMPs
            TiErgebnis ergebnis = await _tiDaten.LesenEmp(_egkHandle, _smcbHandle, istVertreter);
            //--------------------------------------------------------------------------------
            if ((ergebnis.Fehler != null) || (ergebnis.ErgebnisIstOk == false))
            {
                Fehler = "Beim Auslesen des eMPs trat folgender Fehler auf:\n" + (ergebnis.Fehler != null ? ergebnis.Fehler.Nachricht : "");
                Fehlercode = ergebnis.Fehler != null ? ergebnis.Fehler.Fehlercode : 0;
                return emp;
            }

            // This check runs only after a successful call. An expired card is reported with its
            // own code, 6063, separate from the TI error codes.
            if (ergebnis.EgkIstGueltig == false)
            {
                Fehler = "Der eMP konnte nicht von der eGK gelesen werden, weil die eGK NICHT MEHR GÜLTIG ist!";
                Fehlercode = 6063;
                return emp;
            }

            
            // On every failure path the returned Emp stays empty, so callers must check Fehler
            // rather than test for null.
            emp.NutzungsgradKarte = ergebnis.Nutzungsgrad;
            emp.Xml = ergebnis.Xml;
            return emp;
        }

        /// <summary>
        /// eMP-Daten auf die eGK auf der TI mit der SMC-B schreiben
        /// </summary>
        /// <param name="emp">eMP-Daten die auf die eGK geschrieben werden sollen</param>
        /// <param name="istVertreter">Sollen die eMP-Daten des eGK-Vertreter beschrieben werden</param>
        /// <returns></returns>
        public async Task<bool> SchreibenEmp(Emp emp, bool istVertreter)
        {
            Fehler = "";
            Fehlercode = 0;

            if (_egkHandle == "" || _smcbHandle == "")
            {
                Fehler = "Fehlendes Kartenhandle für das Schreiben des eMPs.";
                return false;
            }
            
            // An empty plan is rejected here before anything is sent to the card.
            if (string.IsNullOrEmpty(emp.Xml))
            {
                Fehler = "Es sind keine eMP-Daten vorhanden, die auf die eGK geschrieben werden könnten.";
                return false;
            }
            
            //Schreiben des eMPs
            TiErgebnis ergebnis = await _tiDaten.SchreibenEmp(_egkHandle, _smcbHandle, emp.Xml, istVertreter);
            //---------------------------------------------------------------------------------
            if ((ergebnis.Fehler != null) || (ergebnis.ErgebnisIstOk == false))
            {
                Fehler = "Beim Schreiben des eMPs trat folgender Fehler auf:\n" + (ergebnis.Fehler != null ? ergebnis.Fehler.Nachricht : "");
                Fehlercode = ergebnis.Fehler != null ? ergebnis.Fehler.Fehlercode : 0;
                return false;
            }
            
            if (ergebnis.EgkIstGueltig == false)
            {
               Fehler = "Der eMP konnte nicht auf die eGK geschrieben werden, weil die eGK NICHT MEHR GÜLTIG ist!";
                Fehlercode = 6063;
                return false;
            }
            
            return true;
        }
        #endregion

        #region Einwilligung-Funktionen
        /// <summary>
        /// Auslesen der eGK-Einwilligung auf der TI mit SMC-B
        /// </summary>
        /// <returns>Die Einwilligungsdaten wenn das Auslesen erfolgreich war, ansonsten eine leere Instanz</returns>        
        public async Task<Einwilligung> LesenEinwilligung()
        {
            Fehler = "";
            Fehlercode = 0;

            Einwilligung einwilligung = new Einwilligung();

            if (_egkHandle == "" || _smcbHandle == "")
            {
                Fehler = "Fehlendes Kartenhandle für Auslesen der Karten.";
                return einwilligung;
            }
            TiErgebnis ergebnis = await _tiDaten.LesenEinwilligung(_egkHandle, _smcbHandle);
            //--------------------------------------------------------------------------------
            if (ergebnis.Fehler != null)
            {
                Fehler = "Beim Auslesen der Einwilligung trat folgender Fehler auf:\n" + ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return einwilligung;
            }

            if (ergebnis.EgkIstGueltig == false)
            {
                // Fehlercode stays 0 here, unlike the eMP paths, which set 6063 for the same
                // condition.
                Fehler = "Die eingelesene eGK ist ungültig!";
                return einwilligung;
            }

            // An XML parse error sets only the text and still returns the partly filled instance.
            IFehlerItem fehler = einwilligung.LesenXml(ergebnis.Xml);
            if (fehler != null)
            {
                Fehler = "Beim Auslesen der XML-Daten der Einwilligung trat folgender Fehler auf:\n" + fehler.Nachricht;
            }

            return einwilligung;
        }


        /// <summary>
        /// Schreibt die eGK-Einwilligung auf die eGK mit der SMC-B
        /// </summary>
        /// <param name="einwilligung">Einwilligungsdaten die auf die eGK geschrieben werden sollen</param>
        /// <returns></returns>
        public async Task<bool> SchreibenEinwilligung(Einwilligung einwilligung)
        {
            Fehler = "";
            Fehlercode = 0;

            if (_egkHandle == "" || _smcbHandle == "")
            {
                Fehler = "Fehlendes Kartenhandle für das Schreiben der Einwilligung auf die eGK.";
                return false;
            }

            IFehlerItem fehler;
            string xml;
            // Building the XML can fail, and that failure is caught before the TI is contacted.
            fehler = einwilligung.GibXml(out xml);
            if (fehler != null)
            {
                Fehler = "Es ist folgender Fehler bei der XML-Erstellung der Einwilligung aufgetreten:\n" + fehler.Nachricht;
                return false;
            }
            
            TiErgebnis ergebnis = await _tiDaten.SchreibenEinwilligung(_egkHandle, _smcbHandle, xml);
            //--------------------------------------------------------------------------------
            if (ergebnis.Fehler != null)
            {
                Fehler = "Beim Schreiben der Einwilligung auf die eGK trat folgender Fehler auf:\n" + ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Löscht die eGK-Einwilligung mit der SMC-B auf der eGK
        /// </summary>
        /// <returns></returns>
        public async Task<bool> LoeschenEinwilligung()
        {
            Fehler = "";
            Fehlercode = 0;

            if (_egkHandle == "" || _smcbHandle == "")
            {
                Fehler = "Fehlendes Kartenhandle für das Löschen der Einwilligung auf die eGK.";
                return false;
            }

            TiErgebnis ergebnis = await _tiDaten.LoeschenEinwilligung(_egkHandle, _smcbHandle);
            //--------------------------------------------------------------------------------
            if (ergebnis.Fehler != null)
            {
                Fehler = "Beim Löschen der Einwilligung trat folgender Fehler auf:\n" + ergebnis.Fehler.Nachricht;
                Fehlercode = ergebnis.Fehler.Fehlercode;
                return false;
            }
            return true;
        }
        #endregion

        //--------------------------------------------------------------------------------
        #region Karten-Funktionen
        /// <summary>
        /// Auslesen der Kartenhandle der SMC-B für den Mandanten und der eGK des Versicherten
        /// </summary>
        public bool AuswertenKarten()
        {
            Fehler = "";
            Fehlercode = 0;
            // The handles are cleared first so that a failed query cannot leave stale handles from
            // an earlier run.
            _egkHandle = "";
            _smcbHandle = "";

            List<Karte> egkListe = new List<Karte>();
            List<Karte> smcbListe = new List<Karte>();

            IFehlerItem fehler = _tiDaten.AbfragenKarten(egkListe, smcbListe);
            //--------------------------------------------------------------------------------
            if (fehler != null)
            {
                Fehler = fehler.Nachricht;
                return false;
            }

            //nach eGK suchen
            Karte karte = egkListe.FirstOrDefault(k => k.Kvnr == _kontext.Kvnr);
            if (karte != null)
            {
                _egkHandle = karte.Handle;
            }
            else
            {
                Fehler = "Die eGK mit der Versichertennummer " + _kontext.Kvnr + "ist nicht vorhanden.";
            }

            //nach SMC-B suchen
            karte = smcbListe.FirstOrDefault(k => k.Iccsn == _smcbIccsn);
            if (karte != null)
            {
                _smcbHandle = karte.Handle;
            }
            else
            {
                // The eGK and SMC-B messages are separated by a newline so both can be reported
                // together.
                if (Fehler != "") Fehler += "\n";
                Fehler = Fehler + "Die SMC-B für Mandanten " + _kontext.Mandant + " ist nicht vorhanden.";
            }

            return true;
        }

        /// <summary>
        /// Gibt alle für die TI existierenden eGKs sooft sie verfügbar sind zurück
        /// </summary>
        /// <param name="kvnr">Versichertennummer der eGK</param>
        /// <returns>Liste der eGks</returns>
        public IList<Karte> GibEgks(string kvnr)
        {
            List<Karte> egkListe = new List<Karte>();
            List<Karte> smcbListe = new List<Karte>();

            IFehlerItem fehler = _tiDaten.AbfragenKarten(egkListe, smcbListe);
            if (fehler != null)
            {
                Fehler = fehler.Nachricht;
                return new List<Karte>();
            }

            // An empty or null KVNR matches only cards whose Kvnr is equal to it; an empty result
            // means either no card or a query error.
            return egkListe.FindAll(k => k.Kvnr == kvnr);
        }
        //--------------------------------------------------------------------------------
        #endregion
    }
}
