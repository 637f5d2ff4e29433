/*
 * Wraps TiAdapterClient for card access: listing cards, reading, writing and deleting eMP and
 * consent documents, and PIN operations. The constructor creates and initializes the client, and
 * an adapter failure is stored in InitFehler and logged instead of thrown. Most card operations
 * run the blocking adapter call inside Task.Run. They return a TiErgebnis or PinAktionErgebnis
 * that carries either the adapter's data or a Fehler built by EintragenFehler. Missing handles are
 * turned into an error result before the adapter is called. The client instance is shared by all
 * methods.
 */
using Prilaria.Amts.Interface.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Prilaria.TiAdapter;
using TAE = Prilaria.TiAdapter.TiAdapterException;
using AmtsFehler = Prilaria.Amts.Helper.FehlerItem;
using AmtsFehlerTyp = Prilaria.Amts.Interface.Fehler.FehlerItemTyp;
using IFehlerItem = Prilaria.Amts.Interface.Fehler.IFehlerItem;
using AmtsBo = Prilaria.Amts.Bo;

namespace Prilaria.Amts.Daten
{
    class TiVerwaltung
    {
        /// <summary>
        /// May be null; InitFehler only logs when a logger is present.
        /// </summary>
        readonly IAmtsLogger _logger;
        string _initFehler;
        TiAdapterClient _tiClient;
        public TiVerwaltung(string elwinPfad, string elMandant, string arbeitsPlatz, IAmtsLogger logger)
        {
            _logger = logger;
            _initFehler = "";
            try
            {
                // Only TiAdapterException is caught. If the client constructor throws it,
                // _tiClient stays null; if Init throws it, the client is kept but uninitialized.
                _tiClient = new TiAdapterClient(elwinPfad, arbeitsPlatz);
                _tiClient.Init(elMandant);
            }
            catch (TAE e)
            {
                InitFehler = "Bei der Initialisierung des TiAdapaters ist folgender Fehler aufgetreten:\n" + e.Message;
            }
        }
        public string InitFehler
        {
            get => _initFehler;
            private set
            {
                // Any non-empty value is logged at Fehler level with the prefix
                // "TI-Initialisierungsfehler: ".
                _initFehler = value;
                if (!string.IsNullOrEmpty(_initFehler) && _logger != null)
                {
                    _logger.Logeintrag("TI-Initialisierungsfehler: " + _initFehler, LoggingStufe.Fehler);
                }
            }
        }

        /// <summary>
        /// Testet die Verbindung des Adpaters zum TI.
        /// </summary>
        /// <returns></returns>
        public bool TestAufTi()
        {
            // Any exception, including one from a missing client, results in false.
            bool ergebnis = false;
            try
            {
                TiStatus status = _tiClient.GibTiStatus();
                // True only if the adapter reports both the mandant and the workplace as
                // connected.
                ergebnis = status.MandantInTi && status.PlatzInTi;
            }
            catch {  }
            return ergebnis;
            
        }

        /// <summary>
        /// Gibt die aktuellen Mandatendaten des verwendeten CTAPIs.
        /// </summary>
        public Mandant MandatenDaten => _tiClient.MandantDaten;

        /// <summary>
        /// Fragt alle gelesenen, sichtbaren Karten beid en Terminals / ECTs ab.
        /// </summary>
        /// <param name="egk">Übergabe: alle eGKs</param>
        /// <param name="smcb">Übergabe: alle SMC-Bs</param>
        /// <returns>Fehlerobjekt</returns>
        public IFehlerItem AbfragenKarten(IList<Karte> egk, IList<Karte> smcb)
        {
            // Returns null on success and an error item only for TiAdapterException; other
            // exceptions propagate to the caller.
            IFehlerItem fehler = null;
            try
            {
                // The lists are emptied first. After a failure during enumeration they may
                // therefore be empty or hold only the cards added so far.
                egk.Clear();
                smcb.Clear();
                var karten = _tiClient.GibAlleKarten();
                foreach (var karte in karten)
                {
                    if (karte.Typ == KarteTyp.Egk)
                    {
                        egk.Add(karte);

                    }

                    // Both SMC-B variants go into one list; cards of any other type are skipped.
                    if (karte.Typ == KarteTyp.Smcb || karte.Typ == KarteTyp.SmcbEsa)
                    {
                        smcb.Add(karte);
                    }

                }

            }
            catch (TAE e)
            {
                fehler = EintragenFehler(e); 
            }

            return fehler;
        }
        
        /// <summary>
        /// Lesen der eMP-Daten in der Karte.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum lesen</param>
        /// <param name="smbcHandle">Preschlüssel-Karte</param>
        /// <param name="istVertreter">Flag, dass angibt, dass der Zugriff durch einen Vertreter erfolgt.</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.TiErgebnis> LesenEmp(string kartenHandle, string smbcHandle, bool istVertreter)
        {
            AmtsBo.Ti.TiErgebnis ergebnis = new AmtsBo.Ti.TiErgebnis();
            await Task.Run(() =>
            {
                ergebnis.ErgebnisTyp = AmtsBo.Ti.TiErgebnisTyp.eMP;
                // An empty handle produces an ArgumentException error without calling the adapter,
                // and ErgebnisIstOk keeps its default value.
                if (string.IsNullOrEmpty(kartenHandle) || string.IsNullOrEmpty(smbcHandle))
                {
                    ergebnis.Fehler = EintragenFehler(new ArgumentException("Fehlendes Kartenhandle"));
                    return;
                }
                try
                {
                    // ErgebnisIstOk is set only after the adapter call returns, so any exception
                    // leaves it unset and fills Fehler instead.
                    var empErgebnis = _tiClient.LesenEmpDokument(kartenHandle, smbcHandle, istVertreter, "");
                    ergebnis.ErgebnisIstOk = true;
                    ergebnis.Xml = empErgebnis.Xml;
                    ergebnis.EgkIstGueltig = empErgebnis.EgkIstGueltig;
                    ergebnis.Nutzungsgrad = empErgebnis.Nutzungsgrad;
                }
                catch (Exception ex)
                {
                    ergebnis.Fehler = EintragenFehler(ex);
                }

            });
            return ergebnis;
        }

        /// <summary>
        /// Schreibt die aktualisierten eMP-Daten in die Karte.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum Schreiben.</param>
        /// <param name="smbcHandle">Preschlüssel-Karte.</param>
        /// <param name="xml">XML mit den zu schreibenden eMP-Daten.</param>
        /// <param name="istVertreter">Flag, dass angibt, dass der Zugriff durch einen Vertreter erfolgt.</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.TiErgebnis> SchreibenEmp(string kartenHandle, string smbcHandle, string xml, bool istVertreter)
        {
            AmtsBo.Ti.TiErgebnis ergebnis = new AmtsBo.Ti.TiErgebnis();
            ergebnis.ErgebnisTyp = AmtsBo.Ti.TiErgebnisTyp.eMP;
            // Validation and the adapter call run on a pool thread; the result object is filled
            // there and returned after the await.
            await Task.Run(() =>
            {
                if (string.IsNullOrEmpty(kartenHandle) || string.IsNullOrEmpty(smbcHandle) || string.IsNullOrEmpty(xml))
                {
                    ergebnis.Fehler = EintragenFehler(new ArgumentException("Fehlende Eingabedaten"));
                    return;
                }
                try
                {

                    // Any occurrence of the text "AMTS_Document/v1.5" in the document is replaced
                    // by "AMTS_Document/v1.6" before writing; other content is passed unchanged.
                    if (xml.Contains("AMTS_Document/v1.5"))
                    {
                        xml = xml.Replace("AMTS_Document/v1.5", "AMTS_Document/v1.6");

                    }


                    var empErgebnis = _tiClient.SchreibenEmpDokument(kartenHandle, smbcHandle, xml, istVertreter, "");
                    ergebnis.ErgebnisIstOk = true;
                    ergebnis.Xml = empErgebnis.Xml;
                    ergebnis.EgkIstGueltig = empErgebnis.EgkIstGueltig;
                    ergebnis.Nutzungsgrad = empErgebnis.Nutzungsgrad;
                }
                catch (Exception ex)
                {
                    ergebnis.Fehler = EintragenFehler(ex);
                }

            });
            return ergebnis;
        }

        /// <summary>
        /// Lesen der Einwilligungsdaten in der Karte.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum lesen</param>
        /// <param name="smbcHandle">Preschlüssel-Karte</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.TiErgebnis> LesenEinwilligung(string kartenHandle, string smbcHandle)
        {
            AmtsBo.Ti.TiErgebnis ergebnis = new AmtsBo.Ti.TiErgebnis();
            ergebnis.ErgebnisTyp = AmtsBo.Ti.TiErgebnisTyp.Einwilligung;
            await Task.Run(() =>
            {
                
                if (string.IsNullOrEmpty(kartenHandle) || string.IsNullOrEmpty(smbcHandle))
                {
                    ergebnis.Fehler = EintragenFehler(new ArgumentException("Fehlendes Kartenhandle"));
                    return;
                }
                try
                {
                    // Uses the adapter's consent read call; the result fields are copied exactly
                    // as for the eMP read.
                    var empErgebnis = _tiClient.LesenEmpEinwilligung(kartenHandle, smbcHandle, "");
                    ergebnis.ErgebnisIstOk = true;
                    ergebnis.Xml = empErgebnis.Xml;
                    ergebnis.EgkIstGueltig = empErgebnis.EgkIstGueltig;
                    ergebnis.Nutzungsgrad = empErgebnis.Nutzungsgrad;
                }
                catch (Exception ex)
                {
                    ergebnis.Fehler = EintragenFehler(ex);
                }

            });
            return ergebnis;
        }

        /// <summary>
        /// Schreibt die aktualisierten Einwilligungsdaten in die Karte.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum Schreiben.</param>
        /// <param name="smbcHandle">Preschlüssel-Karte.</param>
        /// <param name="xml">XML mit den zu schreibenden Einwilligungsdaten.</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.TiErgebnis> SchreibenEinwilligung(string kartenHandle, string smbcHandle, string xml)
        {
            AmtsBo.Ti.TiErgebnis ergebnis = new AmtsBo.Ti.TiErgebnis();
            await Task.Run(() =>
            {
                ergebnis.ErgebnisTyp = AmtsBo.Ti.TiErgebnisTyp.Einwilligung;
                // Writing consent requires non-empty XML as well as both handles.
                if (string.IsNullOrEmpty(kartenHandle) || string.IsNullOrEmpty(smbcHandle) || string.IsNullOrEmpty(xml))
                {
                    ergebnis.Fehler = EintragenFehler(new ArgumentException("Fehlende Eingabedaten"));
                    return;
                }
                try
                {
                    var empErgebnis = _tiClient.SchreibenEmpEinwilligung(kartenHandle, smbcHandle, xml, "");
                    ergebnis.ErgebnisIstOk = true;
                    ergebnis.Xml = empErgebnis.Xml;
                    ergebnis.EgkIstGueltig = empErgebnis.EgkIstGueltig;
                    ergebnis.Nutzungsgrad = empErgebnis.Nutzungsgrad;
                }
                catch (Exception ex)
                {
                    ergebnis.Fehler = EintragenFehler(ex);
                }

            });
            return ergebnis;
        }

        /// <summary>
        /// Löscht die Einwilligungsdaten in der Karte.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum löschen.</param>
        /// <param name="smbcHandle">Handle Preschlüssel-Karte.</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.TiErgebnis> LoeschenEinwilligung(string kartenHandle, string smbcHandle)
        {
            AmtsBo.Ti.TiErgebnis ergebnis = new AmtsBo.Ti.TiErgebnis();
            await Task.Run(() =>
            {
                ergebnis.ErgebnisTyp = AmtsBo.Ti.TiErgebnisTyp.Einwilligung;
                if (string.IsNullOrEmpty(kartenHandle) || string.IsNullOrEmpty(smbcHandle))
                {
                    ergebnis.Fehler = EintragenFehler(new ArgumentException("Fehlendes Kartenhandle"));
                    return;
                }
                try
                {
                    // Deletion returns the adapter's resulting XML and card state in the same
                    // shape as reading.
                    var empErgebnis = _tiClient.LoeschenEmpEinwilligung(kartenHandle, smbcHandle, "");
                    ergebnis.ErgebnisIstOk = true;
                    ergebnis.Xml = empErgebnis.Xml;
                    ergebnis.EgkIstGueltig = empErgebnis.EgkIstGueltig;
                    ergebnis.Nutzungsgrad = empErgebnis.Nutzungsgrad;
                }
                catch (Exception ex)
                {
                    ergebnis.Fehler = EintragenFehler(ex);
                }

            });
            return ergebnis;

        }

        /// <summary>
        /// Ändert die PIN oder das Aktivierungspasswort.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum ändern</param>
        /// <param name="person">Besitzer der eGK</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.PinAktionErgebnis> AendernPin(string kartenHandle, AmtsBo.Ti.PinPerson person)
        {
            AmtsBo.Ti.PinAktionErgebnis rueckgabe = new AmtsBo.Ti.PinAktionErgebnis();
            await Task.Run(() =>
            {
                try
                {
                    // Handles are not validated here; an empty handle reaches the adapter and any
                    // exception becomes Fehler in the result.
                    var empErgebnis = _tiClient.AendernPin(kartenHandle, GibPinTyp(person), "");
                    rueckgabe.PinVersuche = empErgebnis.VerbleibendeVersuche;
                    rueckgabe.Ergebnis = empErgebnis.Ergebnis;
                }
                catch (Exception ex)
                {
                    rueckgabe.Fehler = EintragenFehler(ex);
                }

            });
            return rueckgabe;
        }

        /// <summary>
        /// Gibt den Status der PIN / Aktivierungspasswort der eGK.
        /// </summary>
        /// <param name="kartenHandle"></param>
        /// <param name="person">Besitzer der eGK</param>
        public AmtsBo.Ti.PinAktionErgebnis GibPinStatus(string kartenHandle, AmtsBo.Ti.PinPerson person)
        {
            // Synchronous, unlike the other PIN methods; the adapter call runs on the caller's
            // thread.
            AmtsBo.Ti.PinAktionErgebnis rueckgabe = new AmtsBo.Ti.PinAktionErgebnis();
            try
            {
                var status = _tiClient.GibPinStatus(kartenHandle, GibPinTyp(person), "");
                rueckgabe.PinVersuche = status.VerbleibendeVersuche;
                rueckgabe.Status = status.Status;
            }
            catch (Exception ex)
            {
                rueckgabe.Fehler = EintragenFehler(ex);
            }


            return rueckgabe;
        }

        /// <summary>
        /// Aktiviert die PIN oder das Aktivierungspasswort.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum Aktivieren</param>
        /// <param name="person">Besitzer der eGK</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.PinAktionErgebnis> AktivierenPin(string kartenHandle, AmtsBo.Ti.PinPerson person)
        {
            AmtsBo.Ti.PinAktionErgebnis rueckgabe = new AmtsBo.Ti.PinAktionErgebnis();
            await Task.Run(() =>
            {
                try
                {
                    var empErgebnis = _tiClient.AktivierenPin(kartenHandle, GibPinTyp(person));
                    rueckgabe.PinVersuche = empErgebnis.VerbleibendeVersuche;
                    rueckgabe.Ergebnis = empErgebnis.Ergebnis;
                }
                catch (Exception ex)
                {
                    rueckgabe.Fehler = EintragenFehler(ex);
                }

            });
            return rueckgabe;

        }

        /// <summary>
        /// Deaktiviert die PIN oder das Aktivierungspasswort.
        /// </summary>
        /// <param name="kartenHandle">Handle für Karte zum deaktivieren</param>
        /// <param name="person">Besitzer der eGK</param>
        /// <returns></returns>
        public async Task<AmtsBo.Ti.PinAktionErgebnis> DeaktivierenPin(string kartenHandle, AmtsBo.Ti.PinPerson person)
        {
            AmtsBo.Ti.PinAktionErgebnis rueckgabe = new AmtsBo.Ti.PinAktionErgebnis();

            await Task.Run(() =>
            {
                try
                {
                    var empErgebnis = _tiClient.DeaktivierenPin(kartenHandle, GibPinTyp(person));
                    rueckgabe.PinVersuche = empErgebnis.VerbleibendeVersuche;
                    rueckgabe.Ergebnis = empErgebnis.Ergebnis;
                }
                catch (Exception ex)
                {
                    rueckgabe.Fehler = EintragenFehler(ex);
                }

            });
            return rueckgabe;
        }

        /// <summary>
        /// The representative has the AMTS representative PIN, the insured person the AMTS PIN.
        /// </summary>
        private PinArtTyp GibPinTyp(AmtsBo.Ti.PinPerson person)
        {
            // Any value other than Vertreter maps to the Amts PIN type.
            if (person == AmtsBo.Ti.PinPerson.Vertreter)
            {
                return PinArtTyp.AmtsRep;
            }

            return PinArtTyp.Amts;
        }

        /// <summary>
        /// CallerMemberName supplies the enclosing method's name, also when called from a lambda.
        /// For example, a TiAdapterException with Meldung "X" in LesenEmp gives "TI-Ausnahme in
        /// Methode LesenEmp: X", and other exceptions use "Ausnahme" and their Message.
        /// </summary>
        private IFehlerItem EintragenFehler(Exception ex, [CallerMemberName]string methode = null)
        {
            bool istTiAusnahme = ex is TAE;



            string text = istTiAusnahme ? "TI-Ausnahme" : "Ausnahme";
            if (methode != null)
            {
                text += " in Methode " + methode;
            }
            if (istTiAusnahme)
            {
                text += ": " + ((TAE)ex).Meldung;
            }
            else
            {
                text += ": " + ex.Message;
            }


            // Every exception, TI or not, becomes an item of type Fehler with "TI-Ausnahme" as its
            // last argument.
            return new AmtsFehler(AmtsFehlerTyp.Fehler, text, "TI-Ausnahme");
        }
    }
}
