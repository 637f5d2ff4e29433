/*
 * Backs the AMTS dialog, with the constructor gathering patient, doctor and stored AMTS data and
 * initialising the TI adapter. Each button handler then checks TI and cards, awaits the card call
 * through AusfuehrenKartenaktion, copies the result into AmtsDaten, archives it with
 * SpeichernDaten and reports through Melden or MeldenFehler. Shared state is the AmtsDaten object,
 * the current consent with its view model, the DatenQuelle behind DatenQuelleText, and the fields
 * for editing, transfer and running card calls. SetzenView must be called before an eMP can be
 * edited, because it installs the editor handler and passes the consent view model to the view.
 * Bound properties are refreshed through OnChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;
using EmpEditor;
using Prilaria.Amts.Bo;
using Prilaria.Amts.Daten;
using Prilaria.Amts.Helper;
using Prilaria.Amts.Interface.Emp;
using Prilaria.Amts.Interface.Logging;
using Prilaria.ModulDm;
using Prilaria.TiAdapter;

namespace Prilaria.Amts.Gui
{
    /// <summary>
    /// View model of the AMTS dialog. It holds the patient's eMP and consent (card, local data, BMP),
    /// runs the card operations through KarteDaten and PinDaten, and drives the card-to-card
    /// transfer by calling the next DatenUebertrag step on each status change.
    /// </summary>
    class VmAmts : INotifyPropertyChanged
    {
        private readonly IAmtsClientKontext _kontext;
        private readonly IAmtsLogger _logger;
        private readonly TiVerwaltung _tiVerwaltung;
        private readonly KarteDaten _karteDaten;
        private readonly PinDaten _pinDaten;
        private readonly AmtsDaten _amtsDaten;
        private readonly DatenQuelle _datenQuelle;
        private readonly Versicherter _versicherter;
        private readonly Arztdaten _arztdaten;
        private Einwilligung _einwilligung;
        private VmEinwilligung _vmEinwilligung;
        private ViewEinwilligung _view;
        private DatenUebertrag _datenUebertrag;
        /// <summary>
        /// Set by StartenBearbeitung and cleared by OnEmpRueckgabe or OnClosing; while it is set, a
        /// second edit is refused and KannProgrammBeenden is false.
        /// </summary>
        private Emp _empBearbeitung;
        private string _hinweis;
        private bool _vertreterPin;
        /// <summary>
        /// Set when the consent is changed in the view and cleared only by a successful non-archive
        /// save; OnClosing saves only while it is set.
        /// </summary>
        private bool _lokalGeaendert;
        /// <summary>
        /// Number of card calls currently awaited; OnClosing refuses to close while it is above
        /// zero.
        /// </summary>
        private int _laufendeKartenaktionen;

        /// <summary>
        /// Raised when an eMP is created or edited; the eMP editor changes EmpAktuell and answers
        /// through OnEmpRueckgabe.
        /// </summary>
        internal EventHandler<EmpEventArgs> EmpBearbeitenHandler;

        /// <summary>
        /// Loading order matters here: the patient is filled before its KVNR is reconciled with the
        /// context, and a failed TI init leaves _karteDaten and _pinDaten null, which PruefenTi
        /// later reports instead of accessing them.
        /// </summary>
        public VmAmts(IAmtsClientKontext kontext, IAmtsLogger logger)
        {
            _kontext = kontext;
            _logger = logger;
            _hinweis = "";

            var datenVerwaltung = new DatenVerwaltung(kontext.ElPfad, kontext.Mandant);
            _versicherter = new Versicherter { Elnr = kontext.ElNummer };
            if (datenVerwaltung.EintragenVersichertendaten(_versicherter))
            {
                datenVerwaltung.EintragenCaveDaten(_versicherter);
            }
            // DatenVerwaltung keeps problems in its Fehler property instead of throwing; they are
            // logged as warnings and loading goes on with whatever was found.
            ProtokollierenDatenFehler(datenVerwaltung);
            _versicherter.SetzenPatientId(kontext.Mandant);
            // The eGK is looked up by the context's KVNR, so it is taken from the patient data
            // when the caller passed none.
            if (string.IsNullOrEmpty(kontext.Kvnr))
            {
                kontext.Kvnr = _versicherter.Kvnr;
            }
            else
            {
                _versicherter.Kvnr = kontext.Kvnr;
            }

            _arztdaten = datenVerwaltung.GibArztdaten(kontext.Lanr, kontext.Mandant);
            ProtokollierenDatenFehler(datenVerwaltung);
            // The context's LANR overrides whatever the doctor lookup put into the record.
            _arztdaten.Lanr = kontext.Lanr;

            _amtsDaten = new AmtsDaten(kontext.ElNummer, kontext.Nutzer, kontext.Lanr, kontext.Arbeitsplatz, datenVerwaltung);
            // Problems with the AMTS data only show up as a hint; the dialog still opens.
            if (_amtsDaten.Fehler != "")
            {
                Melden(_amtsDaten.Fehler, LoggingStufe.Warnung);
            }

            // Without an initialised TI adapter there is no mandant data (SMC-B) and no card
            // access, so the card classes are only created after a successful init.
            _tiVerwaltung = new TiVerwaltung(kontext.ElPfad, kontext.Mandant, kontext.Arbeitsplatz, logger);
            if (_tiVerwaltung.InitFehler == "")
            {
                _karteDaten = new KarteDaten(kontext, _tiVerwaltung, logger);
                _pinDaten = new PinDaten(kontext, _tiVerwaltung, logger);
            }
            else
            {
                Melden(_tiVerwaltung.InitFehler, LoggingStufe.Warnung);
            }

            _datenQuelle = new DatenQuelle();
            // The display text is re-read whenever either data source changes.
            _datenQuelle.OrtHandler += (s, e) => OnChanged(nameof(DatenQuelleText));
            // Runs last because it reads the loaded AMTS data and builds the consent view model
            // with _arztdaten.
            SetzenStartdaten();
        }

        #region Eigenschaften

        /// <summary>
        /// Name, birthday and KVNR of the insured person for the dialog title.
        /// </summary>
        public string VersicherternDaten
        {
            get
            {
                // Trim removes the blank left by an empty title, e.g. "" + " " + "Vorname" + " " +
                // "Nachname" gives "Vorname Nachname", followed by ", geb. " and the date only
                // when the date text is not empty.
                string name = (_versicherter.Titel + " " + _versicherter.Vorname + " " + _versicherter.Nachname).Trim();
                string geburtstag = _versicherter.Geburtstag.FromIso8601();
                if (geburtstag != "")
                {
                    name += ", geb. " + geburtstag;
                }
                return name + " (KVNR: " + _versicherter.Kvnr + ")";
            }
        }

        /// <summary>
        /// eMP is read and written with the representative's access instead of the insured's.
        /// </summary>
        public bool VertreterPin
        {
            get { return _vertreterPin; }
            set
            {
                _vertreterPin = value;
                OnChanged(nameof(VertreterPin));
            }
        }

        public string Hinweis
        {
            get { return _hinweis; }
            // Set only from inside: by Melden, by the consent view model's hint and by the
            // transfer's hint events.
            private set
            {
                _hinweis = value;
                OnChanged(nameof(Hinweis));
            }
        }

        public string DatenQuelleText => _datenQuelle.Anzeige;

        /// <summary>
        /// Empty while the TI init failed and _pinDaten is null.
        /// </summary>
        public string PinStatus => _pinDaten?.PinStatusMeldung ?? "";

        /// <summary>
        /// Feedback for the host: the actions done in this dialog, e.g. "EmpGelesen, EmpGeschrieben".
        /// </summary>
        public string AktionenText
        {
            get
            {
                var aktionen = _amtsDaten.DurchgefuehrtAktionen;
                // A flags value prints its set flags separated by commas; Keine gives an empty
                // string instead of the word "Keine".
                return aktionen == AktionenTyp.Keine ? "" : aktionen.ToString();
            }
        }

        public bool IstDatenUebertragung => _datenUebertrag != null;

        /// <summary>
        /// False while an eMP is being edited.
        /// </summary>
        public bool KannProgrammBeenden => _empBearbeitung == null;

        #endregion

        /// <summary>
        /// Passes the view model built in the constructor to the view, follows its consent changes,
        /// and installs OeffnenEmpEditor, without which StartenBearbeitung refuses to start
        /// editing.
        /// </summary>
        public void SetzenView(ViewEinwilligung view)
        {
            _view = view;
            _view.Einwilligung = _vmEinwilligung;
            _view.EinwilligungChangedHandler += OnEinwilligungChanged;
            EmpBearbeitenHandler = OeffnenEmpEditor;
        }

        #region Karten, eMP und Einwilligung

        public void EinlesenKarten()
        {
            // During a transfer the button moves the transfer on to the next card.
            if (_datenUebertrag != null)
            {
                // The status is remembered to tell whether KartenLesen moved the transfer on; if
                // it did, the status handler already shows the next hint, so the box is shown here
                // only when nothing changed.
                var status = _datenUebertrag.Status;
                _datenUebertrag.KartenLesen();
                // Checked again because a status handler may have ended the transfer and set the
                // field to null.
                if (_datenUebertrag != null && _datenUebertrag.Status == status)
                {
                    AnzeigenUebertragHinweis();
                }
                return;
            }
            // Both checks stop before any card is looked up: PruefenTi when the adapter failed to
            // init, IstTiAn when mandant or workstation are not in the TI.
            if (!PruefenTi())
            {
                return;
            }
            if (!_karteDaten.IstTiAn)
            {
                MeldenFehler("Es besteht keine Verbindung zur TI (Mandant oder Arbeitsplatz sind nicht in der TI).", null);
                return;
            }
            // Also hands the eGK handle to the PIN data, so the PIN status shown afterwards
            // belongs to the card just found.
            AuswertenKarten();
            if (_karteDaten.Fehler != "")
            {
                MeldenFehler(_karteDaten.Fehler, null);
                return;
            }
            Melden("Die Karten wurden eingelesen.\n" + _pinDaten.PinStatusMeldung, LoggingStufe.Info);
        }

        public async void EinlesenEmp()
        {
            if (!PruefenKarten(true))
            {
                return;
            }
            var emp = await AusfuehrenKartenaktion(() => _karteDaten.LesenEmp(VertreterPin));
            // Success is judged by Fehler, not by the returned eMP; an empty eMP is a valid read
            // meaning that nothing is stored on the card.
            if (_karteDaten.Fehler != "")
            {
                BehandelnKartenfehler(null);
                return;
            }
            _amtsDaten.EmpAufKarte = !emp.IstLeer;
            _amtsDaten.MedPlanEgk = emp;
            _amtsDaten.StatusEgk = EmpStatus.Gelesen;
            _amtsDaten.DurchgefuehrtAktionen = AktionenTyp.EmpGelesen;
            // An empty eMP sets the source to NichtVorhanden so the display does not claim card
            // data.
            _datenQuelle.EmpQuelle = emp.IstLeer ? DatenQuelleOrt.NichtVorhanden : DatenQuelleOrt.Karte;
            // true archives the read result; _lokalGeaendert is left unchanged.
            SpeichernDaten(true);
            Melden("Der eMP wurde von der eGK gelesen (Speicherbelegung der Karte: " + emp.NutzungsgradKarte + " %).", LoggingStufe.Info);
        }

        public async void SchreibenEmp(DependencyObject fenster)
        {
            if (!PruefenKarten(true))
            {
                return;
            }
            // A locally created eMP is preferred, so the edited plan is what goes to the card.
            Emp emp = GibAktuellenEmp();
            // Only ZuGross blocks the write, and it does so before the card is touched; every
            // other Auslastung value, including Voll, is still written.
            if (emp.Auslastung == EmpAuslastung.ZuGross)
            {
                MeldenFehler("Der eMP ist zu groß für den Speicher der eGK und kann nicht geschrieben werden.", fenster);
                return;
            }
            var erfolg = await AusfuehrenKartenaktion(() => _karteDaten.SchreibenEmp(emp, VertreterPin));
            if (!erfolg)
            {
                BehandelnKartenfehler(fenster);
                return;
            }
            // The card copy is stored as a separate Clone of the written eMP rather than the local
            // object itself.
            _amtsDaten.MedPlanEgk = (Emp)emp.Clone();
            _amtsDaten.StatusEgk = EmpStatus.Geschrieben;
            _amtsDaten.EmpAufKarte = true;
            _amtsDaten.DurchgefuehrtAktionen = AktionenTyp.EmpGeschrieben;
            _datenQuelle.EmpQuelle = DatenQuelleOrt.Karte;
            SpeichernDaten(true);
            Melden("Der eMP wurde auf die eGK geschrieben.", LoggingStufe.Info);
        }

        public async void EinlesenEinwilligung()
        {
            if (!PruefenKarten(true))
            {
                return;
            }
            var einwilligung = await AusfuehrenKartenaktion(() => _karteDaten.LesenEinwilligung());
            if (_karteDaten.Fehler != "")
            {
                BehandelnKartenfehler(null);
                return;
            }
            _amtsDaten.EinwilligungEgk = einwilligung;
            _amtsDaten.EinwilligungAufKarte = !einwilligung.IstLeer;
            _amtsDaten.DurchgefuehrtAktionen = AktionenTyp.EinwilligungGelesen;
            SetzenEinwilligung((Einwilligung)einwilligung.Clone(), einwilligung.IstLeer ? DatenQuelleOrt.NichtVorhanden : DatenQuelleOrt.Karte);
            SpeichernDaten(true);
            Melden(einwilligung.IstLeer ? "Auf der eGK ist keine Einwilligung gespeichert." : "Die Einwilligung wurde von der eGK gelesen.", LoggingStufe.Info);
        }

        public async void SchreibenEinwilligung(DependencyObject fenster)
        {
            // A non-empty text from CheckEinwilligung names what is missing and stops before any
            // card access.
            string fehlend = _einwilligung.CheckEinwilligung();
            if (fehlend != "")
            {
                MeldenFehler(fehlend, fenster);
                return;
            }
            if (!PruefenKarten(true))
            {
                return;
            }
            // The consent date is the day it is first written to the card.
            if (!_einwilligung.Datum.HasValue || _einwilligung.Datum.Value == DateTime.MinValue)
            {
                // The date is set before the write, so it stays on the consent even when the write
                // then fails.
                _einwilligung.Datum = DateTime.Now;
            }
            var erfolg = await AusfuehrenKartenaktion(() => _karteDaten.SchreibenEinwilligung(_einwilligung));
            if (!erfolg)
            {
                BehandelnKartenfehler(fenster);
                return;
            }
            _amtsDaten.EinwilligungEgk = (Einwilligung)_einwilligung.Clone();
            _amtsDaten.EinwilligungAufKarte = true;
            _amtsDaten.DurchgefuehrtAktionen = AktionenTyp.EinwilligungGeschrieben;
            _vmEinwilligung.EinwilligungWurdeGespeichert();
            _datenQuelle.EinwilligungQuelle = DatenQuelleOrt.Karte;
            SpeichernDaten(true);
            Melden("Die Einwilligung wurde auf die eGK geschrieben.", LoggingStufe.Info);
        }

        /// <summary>
        /// Deleting the consent on the card also removes the eMP from it.
        /// </summary>
        public async void LoeschenEmp()
        {
            if (!PruefenKarten(true))
            {
                return;
            }
            // Deleting goes through the consent call only; the eMP is not deleted separately.
            var erfolg = await AusfuehrenKartenaktion(() => _karteDaten.LoeschenEinwilligung());
            if (!erfolg)
            {
                BehandelnKartenfehler(null);
                return;
            }
            _amtsDaten.LoeschenDaten(true);
            _datenQuelle.EmpQuelle = DatenQuelleOrt.NichtVorhanden;
            // A fresh empty consent and view model replace the shown one, so both sources become
            // NichtVorhanden.
            SetzenEinwilligung(new Einwilligung(), DatenQuelleOrt.NichtVorhanden);
            SpeichernDaten(true);
            Melden("Die Einwilligung und der eMP wurden auf der eGK gelöscht.", LoggingStufe.Info);
        }

        #endregion

        #region PIN

        public async void AktivierenPin()
        {
            // PIN actions pass false to PruefenKarten: they need the eGK but not the SMC-B.
            if (PruefenKarten(false))
            {
                AuswertenPinAktion(await AusfuehrenKartenaktion(() => _pinDaten.PinAktivieren()), "Die Aktivierung der PIN");
            }
        }

        public async void DeaktivierenPin(DependencyObject fenster)
        {
            if (!PruefenKarten(false))
            {
                return;
            }
            // Any answer other than Yes ends without a card call.
            if (NachrichtAnzeige.ShowMessagebox("Mit deaktivierter PIN können keine eMP-Daten auf die eGK geschrieben oder von ihr gelesen werden.\nWollen Sie die PIN wirklich deaktivieren?",
                    "PIN deaktivieren", MessageBoxButton.YesNo, MessageBoxImage.Question, fenster) != MessageBoxResult.Yes)
            {
                return;
            }
            AuswertenPinAktion(await AusfuehrenKartenaktion(() => _pinDaten.PinDeaktivieren()), "Die Deaktivierung der PIN");
        }

        public async void AendernPinVersicherter()
        {
            if (PruefenKarten(false))
            {
                AuswertenPinAktion(await AusfuehrenKartenaktion(() => _pinDaten.AendernVersichertenPin()), "Die Änderung der PIN des Versicherten");
            }
        }

        public async void AendernPinVertreter()
        {
            if (PruefenKarten(false))
            {
                AuswertenPinAktion(await AusfuehrenKartenaktion(() => _pinDaten.AendernVertreterPin()), "Die Änderung der PIN des Vertreters");
            }
        }

        /// <summary>
        /// There are two failure levels: erfolg false means the call itself failed, with the text
        /// in _pinDaten.Fehler; a completed call can still report a non-Ok result, e.g. a wrong PIN
        /// with 2 tries left yields "... war nicht erfolgreich (&lt;result&gt;, verbleibende
        /// Versuche: 2)."
        /// </summary>
        private void AuswertenPinAktion(bool erfolg, string aktion)
        {
            // Refreshed first so the PIN display is updated on failure too.
            OnChanged(nameof(PinStatus));
            if (!erfolg)
            {
                MeldenFehler(aktion + " ist fehlgeschlagen:\n" + _pinDaten.Fehler, null);
                return;
            }
            var ergebnis = _pinDaten.Aktionsergebnis;
            if (ergebnis.Ergebnis != PinErgebnisTyp.Ok)
            {
                MeldenFehler(aktion + " war nicht erfolgreich (" + ergebnis.Ergebnis + ", verbleibende Versuche: " + ergebnis.PinVersuche + ").", null);
                return;
            }
            Melden(aktion + " war erfolgreich.\n" + _pinDaten.PinStatusMeldung, LoggingStufe.Info);
        }

        #endregion

        #region eMP-Bearbeitung

        /// <summary>
        /// Starts a new eMP; the patient's BMP is taken as its start when there is one.
        /// </summary>
        public void ErstellenEmp(DependencyObject fenster)
        {
            if (_empBearbeitung != null)
            {
                MeldenFehler("Es wird bereits ein eMP bearbeitet.", fenster);
                return;
            }
            // The question is only asked when eMP data already exists; otherwise a new eMP starts
            // right away.
            if (_amtsDaten.EmpDatenVorhanden &&
                NachrichtAnzeige.ShowMessagebox("Es sind bereits eMP-Daten vorhanden.\nWollen Sie trotzdem einen neuen eMP erstellen?",
                    "eMP neu", MessageBoxButton.YesNo, MessageBoxImage.Question, fenster) != MessageBoxResult.Yes)
            {
                return;
            }
            // The editor gets a Clone of BmpOriginal, not the object held in AmtsDaten, and the
            // doctor's LANR is set on it.
            Emp emp = _amtsDaten.BmpOriginal.IstLeer ? new Emp() : (Emp)_amtsDaten.BmpOriginal.Clone();
            emp.Lanr = _kontext.Lanr;
            StartenBearbeitung(emp, fenster);
        }

        public void BearbeitenEmp(DependencyObject fenster)
        {
            if (_empBearbeitung != null)
            {
                MeldenFehler("Es wird bereits ein eMP bearbeitet.", fenster);
                return;
            }
            Emp emp = GibAktuellenEmp();
            if (emp.IstLeer)
            {
                MeldenFehler("Es ist kein eMP zum Bearbeiten vorhanden. Erstellen Sie einen neuen eMP.", fenster);
                return;
            }
            // A Clone is edited, so the eMP held in AmtsDaten is replaced only when
            // ZwischenspeichernEmp stores the result.
            StartenBearbeitung((Emp)emp.Clone(), fenster);
        }

        /// <summary>
        /// Stores the eMP being edited as the local eMP, without ending the editing.
        /// </summary>
        public void ZwischenspeichernEmp()
        {
            if (_empBearbeitung == null)
            {
                Melden("Es wird kein eMP bearbeitet.", LoggingStufe.Info);
                return;
            }
            // StatusLokal Erstellt together with a non-empty plan makes GibAktuellenEmp return
            // this local eMP for later writes and edits.
            _amtsDaten.MedPlanLokal = (Emp)_empBearbeitung.Clone();
            _amtsDaten.StatusLokal = EmpStatus.Erstellt;
            _datenQuelle.EmpQuelle = DatenQuelleOrt.LokalErstellung;
            // false makes a local, non-archive save that also clears _lokalGeaendert on success.
            if (SpeichernDaten(false))
            {
                Melden("Der eMP wurde lokal gespeichert.", LoggingStufe.Info);
            }
        }

        /// <summary>
        /// Answer of the eMP editor: a saved eMP becomes the local eMP, then the editing ends.
        /// </summary>
        internal void OnEmpRueckgabe(object sender, EmpRueckgabeEventArgs args)
        {
            // Answers arriving while no edit is open are ignored, e.g. an editor event after
            // OnClosing has cleared _empBearbeitung.
            if (_empBearbeitung == null)
            {
                return;
            }
            if (args.Status == EmpRueckgabeStatus.Gespeichert)
            {
                // Must run before _empBearbeitung is cleared, because ZwischenspeichernEmp reads
                // it.
                ZwischenspeichernEmp();
            }
            _empBearbeitung = null;
            OnChanged(nameof(KannProgrammBeenden));
        }

        /// <summary>
        /// Opens the eMP editor over the eMP's XML beside the dialog; saving takes the XML into
        /// EmpAktuell (a text the eMP refuses keeps the editor open), and both answers go to
        /// OnEmpRueckgabe.
        /// </summary>
        private void OeffnenEmpEditor(object sender, EmpEventArgs args)
        {
            // Owner ties the editor to the dialog window; Show opens it modeless, so the dialog
            // stays usable during editing.
            var editor = new EmpEditorFenster(args.EmpAktuell.Xml) { Owner = Window.GetWindow(_view) };
            editor.Gespeichert += (s, e) =>
            {
                // The XML goes into the same Emp object that _empBearbeitung holds, which
                // OnEmpRueckgabe then stores.
                args.EmpAktuell.Xml = editor.Xml;
                OnEmpRueckgabe(this, new EmpRueckgabeEventArgs { Status = EmpRueckgabeStatus.Gespeichert });
            };
            editor.Abgebrochen += (s, e) => OnEmpRueckgabe(this, new EmpRueckgabeEventArgs { Status = EmpRueckgabeStatus.Abgebrochen });
            editor.Show();
        }

        private void StartenBearbeitung(Emp emp, DependencyObject fenster)
        {
            // Null until SetzenView installs OeffnenEmpEditor.
            if (EmpBearbeitenHandler == null)
            {
                MeldenFehler("Es ist kein eMP-Editor verfügbar.", fenster);
                return;
            }
            // Set before raising the handler, since OnEmpRueckgabe ignores any answer while this
            // field is null.
            _empBearbeitung = emp;
            OnChanged(nameof(KannProgrammBeenden));
            EmpBearbeitenHandler(this, new EmpEventArgs { EmpAktuell = emp });
        }

        /// <summary>
        /// The eMP to write or edit: the local one while it was created here, else the card's.
        /// </summary>
        private Emp GibAktuellenEmp()
        {
            // A local eMP counts only when it was created here and is not empty; otherwise the
            // card copy is returned, which may itself be empty, as BearbeitenEmp checks.
            if (_amtsDaten.StatusLokal == EmpStatus.Erstellt && !_amtsDaten.MedPlanLokal.IstLeer)
            {
                return _amtsDaten.MedPlanLokal;
            }
            return _amtsDaten.MedPlanEgk;
        }

        #endregion

        #region Übertragung alte eGK -> neue eGK

        public void UebertragenEmp(DependencyObject fenster)
        {
            // Only one transfer at a time; a second call while one runs does nothing and shows
            // nothing.
            if (_datenUebertrag != null || !PruefenTi())
            {
                return;
            }
            _datenUebertrag = new DatenUebertrag(_kontext.Kvnr, _kontext, _tiVerwaltung, _logger);
            // Handlers are attached before StartenUebertragung runs.
            _datenUebertrag.StatusHandler += OnUebertragungStatus;
            _datenUebertrag.HinweisHandler += OnUebertragungHinweis;
            OnChanged(nameof(IstDatenUebertragung));
            _datenUebertrag.StartenUebertragung(fenster);
            // Checked again because a status event during the start can end the transfer through
            // BeendenUebertragung, which sets the field to null.
            if (_datenUebertrag != null)
            {
                AnzeigenUebertragHinweis();
            }
        }

        public void AbbrechenUebertragen()
        {
            if (_datenUebertrag != null)
            {
                // The default call also detaches the hint handler, so no later text of the aborted
                // transfer overwrites Hinweis.
                BeendenUebertragung();
                Melden("Die Datenübertragung des eMPs wurde abgebrochen.", LoggingStufe.Warnung);
            }
        }

        /// <summary>
        /// Each status the transfer reaches starts the next step; the states in which the user has
        /// to change the card show the instruction, and the end states close the transfer.
        /// </summary>
        private void OnUebertragungStatus(object sender, UebertragungStatusEventArgs args)
        {
            // sender is used rather than _datenUebertrag, which is null once the transfer has been
            // ended.
            var uebertrag = (DatenUebertrag)sender;
            _logger.Logeintrag("eMP-Übertragung: " + args.Status);
            // The cases form a chain: KarteAltGelesen leads to EinlesenEinwilligung, whose status
            // EinwilligungAltGelesen leads to EinlesenEmp; at EmpAltGelesen and EmpNeuGeschrieben
            // nothing is called and only the hint is shown, and the user then triggers
            // EinlesenKarten, which moves the transfer on.
            switch (args.Status)
            {
                case UebertragungStatus.KarteAltGelesen:
                    uebertrag.EinlesenEinwilligung();
                    break;
                case UebertragungStatus.EinwilligungAltGelesen:
                    uebertrag.EinlesenEmp(VertreterPin);
                    break;
                case UebertragungStatus.EgkGewechseltAufNeu:
                    uebertrag.SchreibenEinwilligung();
                    break;
                case UebertragungStatus.EinwilligungNeuGeschrieben:
                    uebertrag.SchreibenEmp(VertreterPin);
                    break;
                case UebertragungStatus.EgkGewechseltAufAlt:
                    uebertrag.LoeschenEinwilligung();
                    break;
                case UebertragungStatus.EmpAltGelesen:
                case UebertragungStatus.EmpNeuGeschrieben:
                    AnzeigenUebertragHinweisDanach();
                    break;
                case UebertragungStatus.Ende:
                    // At Ende the transferred consent and eMP become the card data; the consent is
                    // marked as on the card even when the eMP is empty.
                    _amtsDaten.EinwilligungEgk = uebertrag.EinwilligungKarte;
                    _amtsDaten.MedPlanEgk = uebertrag.EmpKarte;
                    _amtsDaten.StatusEgk = EmpStatus.Geschrieben;
                    _amtsDaten.EmpAufKarte = !uebertrag.EmpKarte.IstLeer;
                    _amtsDaten.EinwilligungAufKarte = true;
                    _amtsDaten.DurchgefuehrtAktionen = AktionenTyp.EmpUebertragen;
                    SetzenEinwilligung((Einwilligung)uebertrag.EinwilligungKarte.Clone(), DatenQuelleOrt.Karte);
                    _datenQuelle.EmpQuelle = DatenQuelleOrt.Karte;
                    SpeichernDaten(true);
                    AnzeigenUebertragHinweisDanach();
                    // false keeps the hint handler attached, so the closing text that arrives
                    // after this event still reaches Hinweis.
                    BeendenUebertragung(false);
                    break;
                case UebertragungStatus.Fehler:
                case UebertragungStatus.Abbruch:
                    AnzeigenUebertragHinweisDanach();
                    BeendenUebertragung(false);
                    break;
            }
        }

        private void OnUebertragungHinweis(object sender, UebertragungHinweisEventArgs args)
        {
            Hinweis = args.Hinweis;
        }

        /// <summary>
        /// In an end state DatenUebertrag sets its closing text after the status event, so the
        /// hint handler stays subscribed for it (the transfer makes no further step).
        /// </summary>
        private void BeendenUebertragung(bool hinweisAbmelden = true)
        {
            _datenUebertrag.StatusHandler -= OnUebertragungStatus;
            if (hinweisAbmelden)
            {
                _datenUebertrag.HinweisHandler -= OnUebertragungHinweis;
            }
            // Callers such as EinlesenKarten and UebertragenEmp check this null to see that the
            // transfer ended inside an event.
            _datenUebertrag = null;
            OnChanged(nameof(IstDatenUebertragung));
        }

        private void AnzeigenUebertragHinweis()
        {
            // Shows whatever Hinweis holds at this moment, so it must run after the transfer has
            // set its text.
            NachrichtAnzeige.ShowMessagebox(Hinweis, "eMP-Datenübertragung", MessageBoxButton.OK, MessageBoxImage.Information, _view);
        }

        /// <summary>
        /// The status event comes before DatenUebertrag sets the instruction for it, so the
        /// message is shown once the current step has returned.
        /// </summary>
        private void AnzeigenUebertragHinweisDanach()
        {
            if (_view != null)
            {
                // BeginInvoke queues the box on the view's dispatcher; without a view no box is
                // shown.
                _view.Dispatcher.BeginInvoke(new Action(AnzeigenUebertragHinweis));
            }
        }

        #endregion

        #region Fremdmedikation

        /// <summary>
        /// Offers the medication of the eMP read from the card in this dialog to the host's
        /// permanent-medication module, whose dialog opens at (links, oben).
        /// </summary>
        public void EintragenFremdmedikation(double links, double oben)
        {
            // Runs only when an eMP was read in this dialog; the test uses &, e.g.
            // EmpGelesen|EinwilligungGelesen = 9, and 9 & 1 is non-zero.
            if ((_amtsDaten.DurchgefuehrtAktionen & AktionenTyp.EmpGelesen) == 0 || _amtsDaten.MedPlanEgk.IstLeer)
            {
                return;
            }
            // Errors from XML parsing or from the module are logged instead of being passed on to
            // the caller.
            try
            {
                var medikationen = GibMedikationen(_amtsDaten.MedPlanEgk.Xml);
                if (medikationen.Count == 0)
                {
                    return;
                }
                var modul = new DmFremdmedikation(_kontext.ElPfad, _kontext.Mandant, _kontext.ElNummer);
                // Eintragen returns the entries that were taken over, which can be fewer than
                // offered; the log records both counts, e.g. "2 von 3".
                var uebernommen = modul.Eintragen(medikationen, links, oben);
                _logger.Logeintrag(uebernommen.Count + " von " + medikationen.Count + " Medikationen des eMPs in die Dauermedikation übernommen");
            }
            catch (Exception ex)
            {
                _logger.Logeintrag("Fehler beim Eintragen der Fremdmedikation", ex);
            }
        }

        /// <summary>
        /// The medication entries (M) of an eMP with a PZN: p = PZN, a = name, m/d/v/h = dosage
        /// morning/noon/evening/night, dud = dosage unit, i = hint, r = reason.
        /// </summary>
        internal static IList<DauerMedikation> GibMedikationen(string xml)
        {
            var liste = new List<DauerMedikation>();
            // The reader walks the XML forward once; every element named M is taken regardless of
            // its depth, and missing attributes become empty strings.
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "M")
                    {
                        continue;
                    }
                    var dm = new DauerMedikation
                    {
                        Pzn = reader.GetAttribute("p") ?? "",
                        Handelsname = reader.GetAttribute("a") ?? "",
                        DosierungMorgens = reader.GetAttribute("m") ?? "",
                        DosierungMittags = reader.GetAttribute("d") ?? "",
                        DosierungAbends = reader.GetAttribute("v") ?? "",
                        DosierungNachts = reader.GetAttribute("h") ?? "",
                        DosiereinheitText = reader.GetAttribute("dud") ?? "",
                        Hinweis = reader.GetAttribute("i") ?? "",
                        Verordungsgrund = reader.GetAttribute("r") ?? ""
                    };
                    // Only entries with a PZN can go into the permanent medication.
                    if (new Medikation(dm).PznToInt() > 0)
                    {
                        liste.Add(dm);
                    }
                }
            }
            return liste;
        }

        #endregion

        /// <summary>
        /// Closing is refused while a card operation still runs; otherwise a running transfer is
        /// stopped and changed local data is stored.
        /// </summary>
        public bool OnClosing()
        {
            // Checked first, so no state is torn down while a card call is still awaited.
            if (_laufendeKartenaktionen > 0)
            {
                MeldenFehler("Es wird noch auf die eGK zugegriffen. Bitte warten Sie, bis der Vorgang beendet ist.", null);
                return false;
            }
            if (_datenUebertrag != null)
            {
                BeendenUebertragung();
                _logger.Logeintrag("eMP-Übertragung beim Schließen abgebrochen", LoggingStufe.Warnung);
            }
            // Drops any open edit; a later answer from the editor is then ignored by
            // OnEmpRueckgabe.
            _empBearbeitung = null;
            if (_lokalGeaendert)
            {
                // Only the local, non-archive save happens here; card results were archived when
                // they happened.
                SpeichernDaten(false);
            }
            return true;
        }

        #region Hilfsmethoden

        /// <summary>
        /// Shows the stored card data first, then the local data, then the BMP.
        /// </summary>
        private void SetzenStartdaten()
        {
            if (!_amtsDaten.MedPlanEgk.IstLeer)
            {
                // Card data stored earlier is shown as LokalKarte; Karte is used only after a
                // read, write or transfer in this dialog.
                _datenQuelle.EmpQuelle = DatenQuelleOrt.LokalKarte;
            }
            else if (!_amtsDaten.MedPlanLokal.IstLeer)
            {
                _datenQuelle.EmpQuelle = DatenQuelleOrt.LokalErstellung;
            }
            else if (!_amtsDaten.BmpOriginal.IstLeer)
            {
                _datenQuelle.EmpQuelle = DatenQuelleOrt.Bmp;
            }

            if (!_amtsDaten.EinwilligungEgk.IstLeer)
            {
                // The card consent is passed as a Clone, the local one as the object itself; in
                // both cases edits come back through OnEinwilligungChanged into EinwilligungLokal.
                SetzenEinwilligung((Einwilligung)_amtsDaten.EinwilligungEgk.Clone(), DatenQuelleOrt.LokalKarte);
            }
            else if (!_amtsDaten.EinwilligungLokal.IstLeer)
            {
                SetzenEinwilligung(_amtsDaten.EinwilligungLokal, DatenQuelleOrt.LokalErstellung);
            }
            else
            {
                SetzenEinwilligung(new Einwilligung(), DatenQuelleOrt.NichtVorhanden);
            }
        }

        /// <summary>
        /// Creates a new view model on every call and passes it to the view when one is set; before
        /// SetzenView, the view receives it there instead.
        /// </summary>
        private void SetzenEinwilligung(Einwilligung einwilligung, DatenQuelleOrt ort)
        {
            _einwilligung = einwilligung;
            _vmEinwilligung = new VmEinwilligung(einwilligung, _arztdaten, _logger);
            if (_view != null)
            {
                _view.Einwilligung = _vmEinwilligung;
            }
            _datenQuelle.EinwilligungQuelle = ort;
        }

        private void OnEinwilligungChanged(object sender, EinwilligungChangedArgs args)
        {
            // A change in the view makes the consent local: it replaces EinwilligungLokal, marks
            // the data for saving on close and shows the view model's hint.
            _einwilligung = args.Einwilligung;
            _amtsDaten.EinwilligungLokal = args.Einwilligung;
            _lokalGeaendert = true;
            _datenQuelle.EinwilligungQuelle = DatenQuelleOrt.LokalErstellung;
            Hinweis = _vmEinwilligung.Hinweis;
        }

        private bool PruefenTi()
        {
            if (_karteDaten == null)
            {
                MeldenFehler("Der Zugriff auf die TI ist nicht möglich:\n" + _tiVerwaltung.InitFehler, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks the cards up when the eGK (and, for eMP and consent, the SMC-B) has not been
        /// found yet.
        /// </summary>
        private bool PruefenKarten(bool mitSmcb)
        {
            if (!PruefenTi())
            {
                return false;
            }
            // The lookup is retried once before failing, e.g. when the eGK was inserted after the
            // dialog opened; PIN actions ignore a missing SMC-B.
            if (!_karteDaten.IstEgkVorhanden || (mitSmcb && !_karteDaten.IstSmcbVorhanden))
            {
                AuswertenKarten();
                if (!_karteDaten.IstEgkVorhanden || (mitSmcb && !_karteDaten.IstSmcbVorhanden))
                {
                    MeldenFehler(_karteDaten.Fehler, null);
                    return false;
                }
            }
            return true;
        }

        private void AuswertenKarten()
        {
            _karteDaten.AuswertenKarten();
            // The PIN data works on the handle found here, so it is refreshed after every lookup.
            _pinDaten.EgkHandle = _karteDaten.EgkHandle;
            OnChanged(nameof(PinStatus));
        }

        private async Task<T> AusfuehrenKartenaktion<T>(Func<Task<T>> aktion)
        {
            // The counter goes up before the await and down in finally, so a card call that throws
            // still lets OnClosing proceed.
            _laufendeKartenaktionen++;
            try
            {
                return await aktion();
            }
            finally
            {
                _laufendeKartenaktionen--;
            }
        }

        /// <summary>
        /// The error code tells whether eMP or consent are on the card at all.
        /// </summary>
        private void BehandelnKartenfehler(DependencyObject fenster)
        {
            // The error code is handed to AmtsDaten before the message is shown.
            _amtsDaten.SetzenAufKarteNachFehlercode(_karteDaten.Fehlercode);
            MeldenFehler(_karteDaten.Fehler, fenster);
        }

        /// <summary>
        /// true is used after card actions, false for local changes; only a successful false save
        /// clears _lokalGeaendert, and a failure shows AmtsDaten's error as the hint.
        /// </summary>
        private bool SpeichernDaten(bool istArchiv)
        {
            if (_amtsDaten.SchreibenAktuelleAmtsDaten(istArchiv))
            {
                if (!istArchiv)
                {
                    _lokalGeaendert = false;
                }
                return true;
            }
            Melden(_amtsDaten.Fehler, LoggingStufe.Warnung);
            return false;
        }

        private void ProtokollierenDatenFehler(DatenVerwaltung datenVerwaltung)
        {
            // null means the last DatenVerwaltung call had no error.
            if (datenVerwaltung.Fehler != null)
            {
                _logger.Logeintrag(datenVerwaltung.Fehler.ToString(), LoggingStufe.Warnung);
            }
        }

        private void Melden(string text, LoggingStufe stufe)
        {
            // Every message becomes the hint and is also logged at the given level.
            Hinweis = text;
            _logger.Logeintrag(text, stufe);
        }

        private void MeldenFehler(string text, DependencyObject fenster)
        {
            Melden(text, LoggingStufe.Warnung);
            // The box is parented to the given window, or to the dialog view when none is passed.
            NachrichtAnzeige.ShowMessagebox(text, "AMTS", MessageBoxButton.OK, MessageBoxImage.Warning, fenster ?? _view);
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
