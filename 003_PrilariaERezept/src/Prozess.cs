using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Logging;
using Prilaria.TiAdapter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;

namespace Prilaria.ERezept
{
    /// <summary>
    /// Klasse für die Erstellung von eRezepten und anderer Prozesse im Zusammenhang mit eRezepten.
    /// <para/>
    /// Vorab sind immer 
    /// <code>
    /// Prozess.PruefenUmgebung ()
    /// Prozess.Verbinden ()
    /// </code>
    /// aufzurufen.
    /// </summary>
    internal class Prozess : IDisposable
    {
        /// <summary>
        /// _istValidiert is 0 while the background first validation is running and 1 once
        /// validation in ErstellenFhirXml is enabled.
        /// </summary>
        private DatenManager _datenManager;
        private FhirValidator _validator;
        private bool _istDisposed;
        private ILogger _logger;
        private AccsessToken _accessToken;
        private int _istValidiert;
        private string _elPfad;
        private string _elLokalPfad;
        private RezeptFhirDaten _rezeptAktuell;
        private Dictionary<string, MedikationDaten> _medikationDaten;

        /// <summary>
        /// Konstruktor, der den Prozess initialisiert.
        /// </summary>
        /// <param name="elWinPfad">Pfad zum Basisverzeichnis von Prescriptio</param>
        /// <param name="elLokalPfad">lokales APPDATA-Verzeichnis von Prescriptio</param>
        /// <param name="mandant">Mandantenkennung</param>
        /// <param name="platz">Name des Arbeitsplatzes</param>
        /// <param name="logger">Logger-Objekt für die Logging-Funktionalität</param>
        /// <param name="sollErstvalidierung">
        /// Gibt an, ob eine Erstvalidierung im Hintergrund gestartet werden soll.
        /// </param>
        public Prozess (string elWinPfad, string elLokalPfad, string mandant, string platz, ILogger logger
                                                                , bool sollErstvalidierung = true)
        {
            _logger = logger;
            _elPfad = elWinPfad;
            _elLokalPfad = elLokalPfad;
            _datenManager = new DatenManager (mandant, platz, elWinPfad, _logger);
            _validator = new FhirValidator (elWinPfad, _logger);
            _accessToken = new AccsessToken (_datenManager, _logger);
            _istDisposed = false;
            _istValidiert = 0;
            _rezeptAktuell = new RezeptFhirDaten ();

            HbaAktuell = null;
            ErgebnisAktuell = new ProzessErgebnis ();
            if (sollErstvalidierung)
            {
                Erstvalidierung (elWinPfad);
            }
            else
            {
                // Without a first validation the flag is set to 1 at once, so ErstellenFhirXml
                // validates from the first call on.
                _istValidiert = 1;
            }
            AktionAktuell = AktionTyp.Unbekannt;

            _medikationDaten = new Dictionary<string, MedikationDaten> ();
            ElWinPfad = elWinPfad;
            Arbeitsplatz = platz;
        }

        /// <summary>
        /// Pfad zum Verzeichnis der eigenen Mandantensoftware.
        /// </summary>
        public string ElWinPfad { get; private set; }

        /// <summary>
        /// Name des Arbeitsplatzes.
        /// </summary>
        public string Arbeitsplatz { get; private set; }


        /// <summary>
        /// Löschen der gespeicherten Daten zu Medikationen.
        /// </summary>
        public void LoeschenMedikationsDaten ()
            => _medikationDaten.Clear ();

        /// <summary>
        /// Gibt die DatenRezept-Objekte entweder aus dem Cache zurück bzw.
        /// lädt sie aus den entsprechenden Daten im Warenwirtschaftssystem vor.
        /// </summary>
        /// <param name="medikationId"></param>
        /// <returns></returns>
        public MedikationDaten GibMedikationDaten (string medikationId)
        { 
            // Cache per medication ID. Data is read only once until LoeschenMedikationsDaten
            // clears the cache. ErmittelnMedikationInfo does this on every call.
            if (!_medikationDaten.ContainsKey (medikationId))
            {
                MedikationDaten md = new MedikationDaten ();
                md.DatenRezept = _datenManager.LesenMedikationsDaten (medikationId);

                // A multiple prescription combined with one of the listed status markers is
                // rejected. The exception is thrown before the entry is cached, so every later
                // call reads the data again and throws again.
                if (md.DatenRezept.VerordnungDaten.IstMehrfachVerordnung)
                {
                    StatsusKennzeichenTyp statsusKennzeichen = md.DatenRezept.StatsusKennzeichen;
                    switch (statsusKennzeichen)
                    {
                        case StatsusKennzeichenTyp.AsvErsatzverordnung:
                        case StatsusKennzeichenTyp.Entlassung:
                        case StatsusKennzeichenTyp.EntlassungErsatzverordnung:
                        case StatsusKennzeichenTyp.Ersatzverordnung:
                        case StatsusKennzeichenTyp.TssErsatzverordnung:
                            throw new ErezeptException ("Eine Mehrfachverordnung mit dem Statuskennzeichen " +
                                                        statsusKennzeichen.ToString () + " ist unzulässig.");
                    }
                }

                // A text prescription loads free-text medication data. All others load the data by
                // PZN.
                if (md.DatenRezept.IstTextRezept)
                {
                    md.DatenMedikation = _datenManager.LesenMedikationText (md.DatenRezept.VerordnungDaten);
                }
                else
                {
                    md.DatenMedikation = _datenManager.LesenMedikationPzn (md.DatenRezept.VerordnungDaten);
                }

                _medikationDaten.Add (medikationId, md);
            }
            return _medikationDaten [medikationId];
        }

        /// <summary>
        /// Erstvalidierung im Hintergrund starten.
        /// </summary>
        /// <param name="elWinPfad"></param>
        private void Erstvalidierung (string elWinPfad)
        {
            // The first validation of a sample file runs on a thread-pool task so the constructor
            // returns at once. _istValidiert is written from this thread and read by
            // ErstellenFhirXml on others.
            Task.Run (() =>
            {
                string pfadErstVal = Path.Combine (elWinPfad, "eForm", "eRezept"
                                                           , Umgebung.Instanz.ErstValidierungsDatei);
                if (File.Exists (pfadErstVal))
                {
                    string fhirXml = File.ReadAllText (pfadErstVal);
                    _validator.Validieren (fhirXml);
                    // Goes from 0 to 1 only after Validieren returns. An exception in Validieren
                    // ends the task before this line, and the flag stays 0.
                    Interlocked.Increment (ref _istValidiert);
                }
                else
                {
                    // With no sample file there is nothing to validate first, so validation in
                    // ErstellenFhirXml is enabled straight away.
                    _istValidiert = 1;
                }
            });
        }

        /// <summary>
        /// Implementierung für IDisposable.
        /// </summary>
        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }


        /// <summary>
        /// Implementierung der Dispose-Methode
        /// </summary>
        /// <param name="disposing">Gibt an, ob die Methode von Dispose aufgerufen wird.</param>
        private void Dispose (bool disposing)
        {
            // A second Dispose call does nothing. Without a finalizer, only the disposing path
            // does any work.
            if (!_istDisposed)
            {
                if (disposing)
                {
                    _accessToken.Dispose ();
                }
                _istDisposed = true;
            }
        }


        /// <summary>
        /// Der aktuell gewählte HBA.
        /// </summary>
        public Karte HbaAktuell { get; set; }


        /// <summary>
        /// Objekt mit den letzten Ergebnissen der Prozessausführung.
        /// </summary>
        public ProzessErgebnis ErgebnisAktuell { get; private set; }


        /// <summary>
        /// Aktion, die gerade als letztes ausgeführt wurde.
        /// </summary>
        public AktionTyp AktionAktuell { get; set; }


        /// <summary>
        /// Pfad zur XSLT-Datei
        /// </summary>
        private string XsltPfad
        {
            get => Path.Combine (_elPfad, "eForm", "eRezept", Umgebung.Instanz.XsltDatei);
        }


        /// <summary>
        /// Lokaler Ausgabepfad für die HTML-Vorschau
        /// </summary>
        private string HtmlAusgabeVerzeichnis
        {
            get => Path.Combine (_elLokalPfad, "eRezept");
        }


        /// <summary>
        /// Gibt den accessToken für den Dienst zurück.
        /// </summary>
        /// <returns></returns>
        public SecureString GibAccessToken ()
        {
            return _accessToken.ErmittelnAccessToken (true);
        }


        /// <summary>
        /// Arbeiten vor dem Beenden der Anwendung
        /// </summary>
        public void Beenden ()
        {
            try
            {
                // Cleanup errors are only logged, so ending the application is never interrupted
                // by them.
                _datenManager.LoeschenTaskDaten (Umgebung.Instanz.LoeschZeitraumFuerTask);
                LeerenHtmlAusgabeVerzeichnis ();
            }
            catch (Exception ex)
            {
                _logger.Logeintrag ("Ausnahme bei Beenden", ex);
            }
        }


        /// <summary>
        /// Erstellen der Fhir-Daten und/oder die Signierung der eRezepte.
        /// <para/>
        /// Die einzelnen Unterschritte können beim Aufruf von AusfuehrenAktion festgelegt werden.
        /// </summary>
        /// <param name="medikationIds">Ids der Medikationen</param>
        /// <param name="erstellenFhirDateien">
        /// Gibt an, ob bei der Signierung die erstellten Fhir-Dateien gespeichert werden. 
        /// Diese Funktion ist nur für Testzwecke vorgesehen.
        /// </param>
        /// <param name="fhirNichtValidieren">
        /// Gibt an, ob die erstellten Dateien vor der Signierung validiert 
        /// werden sollen.
        /// </param>
        /// <param name="rezeptNichtAktivieren"></param>
        /// <param name="workflowTyp"></param>
        public void ErstellenNeuesRezept (
            string [] medikationIds
            , bool erstellenFhirDateien
            , bool fhirNichtValidieren
            , bool rezeptNichtAktivieren
            , WorkflowTyp workflowTyp)
        {
            // An empty selection returns without touching the current prescription data or
            // ErgebnisAktuell.
            if (medikationIds.Length == 0)
            {
                return;
            }
            // The previous run's data is replaced before the TI check. If PruefenTiUmgebung
            // throws, that data is already gone.
            _rezeptAktuell = new RezeptFhirDaten ();
            PruefenTiUmgebung ();
            _rezeptAktuell.AlleMedikationIds = medikationIds;
            // The first medication is the current one, so an Erstellen step run directly (the
            // gematik tests) finds its seeded status entry; the dialog sets each one in turn.
            _rezeptAktuell.MedikationId = medikationIds [0];
            _rezeptAktuell.ErstellenFhirDateien = erstellenFhirDateien;
            _rezeptAktuell.FhirNichtValidieren = fhirNichtValidieren;
            _rezeptAktuell.RezeptNichtAktivieren = rezeptNichtAktivieren;
            _rezeptAktuell.AktuelleAktion = AktionTyp.Initialisieren;
            // Each run gets its own service object, which is shared by creation and activation of
            // all its medications.
            _rezeptAktuell.ErezeptFachdienst = new Fachdienst (new VauDienst (_logger, _datenManager), _logger);
            _rezeptAktuell.Workflow = workflowTyp;
            AktionAktuell = AktionTyp.Initialisieren;
            foreach (string medikationId in medikationIds)
            {
                MedikationStatus ms = new MedikationStatus ();
                ms.Status = AktionAktuell;
                ms.MedikationId = medikationId;
                // The indexer overwrites entries with the same ID. Entries for IDs from earlier
                // runs stay in ErgebnisAktuell.Status.
                ErgebnisAktuell.Status [medikationId] = ms;
            }
        }


        /// <summary>
        /// Eine Aktion im Rahmen der Erstellung bzw. Signierung von E-Rezepten ausführen.
        /// </summary>
        /// <param name="aktion">
        /// Aktion, die ausgeführt werden soll. Mit der nachfolgenden Aktion werden in jedem Fall
        /// alle "vorherigen" Aktionen ebenfalls ausgeführt, soweit sie nicht schon ausgeführt wurden.
        /// </param>
        /// <param name="warteText">
        /// Eventuelle Aktion zum Schreiben einer Meldung, falls länger auf einen Vorgang gewartet wird.
        /// </param>
        public void AusfuehrenAktion (AktionTyp aktion, Action<string> warteText = null)
        {
            // This guard only compares against _rezeptAktuell.AktuelleAktion, which
            // ErstellenNeuesRezept and LoeschenRezept set to Initialisieren and which nothing here
            // advances, so every later action passes it. It relies on AktionTyp ordering
            // Initialisieren before Erstellen, Signieren and Aktivieren. Per-medication progress
            // is tracked in ErgebnisAktuell.Status instead.
            if (_rezeptAktuell.AktuelleAktion < aktion)
            {
                switch (aktion)
                {
                    default:
                        break;
                    case AktionTyp.Erstellen:
                        {
                            // Requires ErstellenNeuesRezept to have seeded a status entry for this
                            // ID. Otherwise the indexer throws, and so does EintragenAusnahme.
                            string medikationId = _rezeptAktuell.MedikationId;
                            try
                            {
                                // Only medications still at Initialisieren are created. An ID
                                // listed twice, or creation attempted again, therefore does not
                                // register a second task with the service.
                                if (ErgebnisAktuell.Status [medikationId].Status == AktionTyp.Initialisieren)
                                {
                                    FhirDaten fhirDaten = ErstellenRezeptUndFhirDaten (
                                                                          medikationId
                                                                        , _rezeptAktuell.ErezeptFachdienst
                                                                        , _rezeptAktuell.FhirNichtValidieren
                                                                        , _rezeptAktuell.Workflow);
                                    // An entry is added to the list, and the status moves to
                                    // Erstellen, only when both the XML and the task data are
                                    // present. Otherwise the medication stays at Initialisieren
                                    // and is left out of signing.
                                    if (fhirDaten.FhirXml != "" && fhirDaten.Daten != null)
                                    {
                                        _rezeptAktuell.Fhir.Add (fhirDaten);
                                        ErgebnisAktuell.Status [medikationId].Status = aktion;
                                    }
                                }
                                AktionAktuell = aktion;
                            }
                            catch (Exception e)
                            {
                                EintragenAusnahme (e, medikationId, aktion);
                            }
                            break;
                        }
                    case AktionTyp.Signieren:
                        {
                            try
                            {
                                // One call signs all created medications together. If it throws,
                                // the same error is recorded for every medication in the list, and
                                // all of them stay at Erstellen.
                                _rezeptAktuell.FhirSigniert = SignierenRezept (
                                                                    _rezeptAktuell.Fhir
                                                                  , _rezeptAktuell.ErstellenFhirDateien);
                                AktionAktuell = aktion;
                                foreach (FhirDaten fhirDaten in _rezeptAktuell.Fhir)
                                {
                                    ErgebnisAktuell.Status [fhirDaten.Daten.MedikationId].Status = AktionAktuell;
                                }
                            }
                            catch (Exception e)
                            {
                                foreach (FhirDaten fhirDaten in _rezeptAktuell.Fhir)
                                {
                                    EintragenAusnahme (e, fhirDaten.Daten.MedikationId, aktion);
                                }
                            }
                            break;
                        }
                    case AktionTyp.Aktivieren:
                        {
                            int aktiviert = 0;
                            int anzahlSigniert = _rezeptAktuell.Fhir.Count;
                            foreach (FhirDaten fhirDaten in _rezeptAktuell.Fhir)
                            {
                                try
                                {
                                    // Only medications that reached Signieren are activated. Each
                                    // one has its own try block, so one failed activation does not
                                    // stop the others.
                                    if (ErgebnisAktuell.Status [fhirDaten.Daten.MedikationId].Status == AktionTyp.Signieren)
                                    {
                                        if (AktivierenRezept (fhirDaten, _rezeptAktuell.FhirSigniert
                                                                 , _rezeptAktuell.ErezeptFachdienst
                                                                 , _rezeptAktuell.ErstellenFhirDateien))
                                        {

                                            ErgebnisAktuell.Status [fhirDaten.Daten.MedikationId].Status = aktion;
                                            // The counter counts successful activations only, e.g.
                                            // 5 signed with one failure ends at "4 von 5
                                            // aktiviert".
                                            warteText?.Invoke ((++aktiviert).ToString () + " von " + anzahlSigniert.ToString () + " aktiviert");
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    EintragenAusnahme (e, fhirDaten.Daten.MedikationId, aktion);
                                }
                                AktionAktuell = aktion;
                            }
                            break;
                        }
                }
            }
        }


        /// <summary>
        /// Ausnahme auswerten und Text in ErgebnisAktuell eintragen.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="medikationId"></param>
        /// <param name="aktion"></param>
        private void EintragenAusnahme (Exception ex, string medikationId, AktionTyp aktion)
        {
            string fehlerMeldung;
            // For ErezeptException the display text from Anzeige is recorded. For other
            // exceptions, Message is used.
            ErezeptException erezeptException = ex as ErezeptException;
            if (erezeptException != null)
            {
                fehlerMeldung = erezeptException.Anzeige ();
            }
            else
            {
                fehlerMeldung = ex.Message;
            }
            _logger.Logeintrag ("ErstellenRezept Aktion: " + aktion.ToString ()
                              + Environment.NewLine + fehlerMeldung);
            // Requires an existing status entry for the ID. The status itself is left unchanged,
            // so it shows the last step that succeeded.
            ErgebnisAktuell.Status [medikationId].FehlerMeldung = fehlerMeldung;
        }


        /// <summary>
        /// Signieren und Aktivieren des erstellten eRezepts
        /// </summary>
        /// <param name="startBusyIndicatorAction"></param>
        /// <param name="stopBusyIndicatorAction"></param>
        /// <param name="warteText"></param>
        /// <returns></returns>
        public async Task<bool> SignierenUndAktivieren (
              Action startBusyIndicatorAction
            , Action stopBusyIndicatorAction
            , Action <string> warteText)
        {
            bool istFehler = false;
            startBusyIndicatorAction.Invoke ();
            // Creation, signing and activation run on a thread-pool thread. warteText is called
            // from that thread and must do its own marshalling to the UI thread. The busy actions
            // run on the caller's thread.
            await Task.Run (() =>
            {
                try
                {
                    // The card is checked before any service call, so without a selected HBA no
                    // task is created with the service.
                    if (HbaAktuell == null || String.IsNullOrEmpty (HbaAktuell.Handle))
                    {
                        throw new ErezeptException ("Es ist kein HBA zum Signieren des eRezepts vorhanden.");
                    }

                    warteText ("Erstellung der eRezepte");
                    int erstellt = 0;
                    int anzahl = _rezeptAktuell.AlleMedikationIds.Length;
                    foreach (string medikationId in _rezeptAktuell.AlleMedikationIds)
                    {
                        _rezeptAktuell.MedikationId = medikationId;
                        AusfuehrenAktion (AktionTyp.Erstellen);
                        warteText ((++erstellt).ToString () + " von " + anzahl.ToString () + " erstellt");
                    }

                    warteText ("Signierung der eRezepte." + Environment.NewLine
                             + "Achten Sie unbedingt auf das Kartenterminal mit dem zu signierenden eHBA." + Environment.NewLine
                             + "Eventuell ist eine PIN-Eingabe erforderlich!");
                    AusfuehrenAktion (AktionTyp.Signieren);
                    warteText ("Aktivierung der eRezepte");
                    AusfuehrenAktion (AktionTyp.Aktivieren, warteText);
                    // The success text is set only when no overall error message exists and no
                    // medication has recorded an error.
                    if (ErgebnisAktuell.FehlerMeldung == "")
                    {
                        bool istFehlerFrei = !ErgebnisAktuell.Status.Values.Any (s => s.FehlerMeldung != "");
                        if (istFehlerFrei)
                        {
                            ErgebnisAktuell.SetzenMeldung (
                                "Das eRezept für die ausgewählten Medikationen wurde erfolgreich eingestellt."
                              , "");
                        }
                    }
                    warteText ("Erstellung der eRezepte erfolgreich beendet");
                }
                catch (Exception ex)
                {
                    _logger.Logeintrag ("ErstellenRezept", ex);
                    ErgebnisAktuell.SetzenFehlerMeldung (
                        "Während der Erstellung des eRezepts ist folgende Ausnahme aufgetreten:"
                        + Environment.NewLine + ex.Message, "");
                    istFehler = true;
                }
            });
            stopBusyIndicatorAction.Invoke ();

            // true means an exception ended the run. Errors for single medications are recorded in
            // ErgebnisAktuell.Status and leave this value false.
            return istFehler;
        }


        /// <summary>
        /// Erstellung der Fhir-XML-Struktur für einen Datensatz und Speicherung der
        /// Taskdaten als XML in die Bo.
        /// </summary>
        /// <param name="medikationId">Ausgewählte Datensätze</param>
        /// <param name="fachdienst">Klasse für den Fachdienstzugriff</param>
        /// <param name="workflowtyp"></param>
        /// <param name="fhirNichtValidieren"></param>
        /// <returns></returns>
        private FhirDaten ErstellenRezeptUndFhirDaten (string medikationId, Fachdienst fachdienst
                                                      , bool fhirNichtValidieren, WorkflowTyp workflowtyp)
        {
            FhirDaten fhirDaten = new FhirDaten ();
            // An empty ID returns a FhirDaten with empty XML and null Daten. The Erstellen case
            // does not add such an entry to the list.
            if (!String.IsNullOrEmpty (medikationId))
            {
                SecureString accessToken = _accessToken.ErmittelnAccessToken (false);
                // The service creates the task first and supplies the prescription ID. The FHIR
                // XML needs that ID, so this call must come before ErstellenFhirXml.
                string xmlFachdienst = fachdienst.EinstellenRezept (accessToken, workflowtyp);
                TaskDaten td = new TaskDaten ();
                string rezeptId = td.SetzenTaskDaten (xmlFachdienst, medikationId);
                // Without a prescription ID no FHIR data can be built. The exception reaches the
                // Erstellen case, which records it for this medication only.
                if (String.IsNullOrEmpty (rezeptId))
                {
                    throw new ProzessException ("Es wurde keine Rezept-ID vom Fachdienst für Medikation "
                                               + medikationId + " zurückgeliefert.");
                }
                fhirDaten.FhirXml = ErstellenFhirXml (medikationId, rezeptId, fhirNichtValidieren);
                fhirDaten.Daten = td;
            }
            return fhirDaten;
        }


        /// <summary>
        /// Aufruf der SIGS für die Signierung der FhirXmlDaten mit dem HBA.
        /// </summary>
        /// <param name="fhirDaten">
        /// Enthält für jede MedikationId die erstellten Fhir-XML-Daten.
        /// </param>
        ///  <param name="erstellenFhirDateien">
        /// Gibt an, ob bei der Signierung die erstellten Fhir-Dateien gespeichert werden. 
        /// Diese Funktion ist nur für Testzwecke vorgesehen.
        /// </param>
        /// <returns></returns>
        private Dictionary<string, string> SignierenRezept (List<FhirDaten> fhirDaten, bool erstellenFhirDateien)
        {
            Dictionary<string, string> fhirDir = new Dictionary<string, string> ();
            foreach (var fd in fhirDaten)
            {
                string fhirXml = fd.FhirXml;
                string medikationId = fd.Daten.MedikationId;
                fhirDir.Add (medikationId, fhirXml);
                if (erstellenFhirDateien)
                {
                    SchreibenFhirDaten (fhirXml, false, medikationId);
                }
            }
            return _datenManager.SignierenErezept (fhirDir, HbaAktuell);
        }


        /// <summary>
        /// Aktivierung eines signierten eRezept.
        /// </summary>
        /// <param name="fhirDaten"></param>
        /// <param name="datenSigniert">
        /// Dictionary mit den Signaturen zu jeder MedikationId als Key.
        /// </param>
        /// <param name="fachdienst">Klasse für den Fachdienstzugriff</param>
        /// <param name="erstellenFhirDateien">
        /// Gibt an, ob bei der Signierung die erstellten Fhir-Dateien gespeichert werden. 
        /// Diese Funktion ist nur für Testzwecke vorgesehen.
        /// </param>
        /// <returns>true wenn alles erfolgreich verlaufen ist.</returns>
        private bool AktivierenRezept (FhirDaten fhirDaten, Dictionary<string, string> datenSigniert
                                      , Fachdienst fachdienst
                                      , bool erstellenFhirDateien)
        {
            string medikationId = fhirDaten.Daten.MedikationId;
            if (!datenSigniert.ContainsKey (medikationId))
            {
                // A medication without a signature yields false rather than an exception, so its
                // status stays Signieren.
                return false;
            }
            SecureString accessToken = _accessToken.ErmittelnAccessToken (false);
            TaskDaten td = fhirDaten.Daten;
            string fhirXmlSigniert = datenSigniert [medikationId];
            if (erstellenFhirDateien)
            { 
                SchreibenFhirDaten (fhirXmlSigniert, true, medikationId);
            }
            // The task data, including the access code, is stored before the service call. It is
            // therefore already on disk when the activation throws, and LoeschenRezept reads it
            // from there.
            _datenManager.SchreibenTaskDaten (td);
            fachdienst.AktivierenRezept (fhirXmlSigniert, td.AccessCode, accessToken, td.TaskId);

            return true;
        }


        /// <summary>
        /// Löschen des eRezeptes für eine Medikation.
        /// </summary>
        /// <param name="medikationId"></param>
        public void LoeschenRezept (string medikationId)
        {
            _rezeptAktuell.AlleMedikationIds = new string [1];
            _rezeptAktuell.AlleMedikationIds [0] = medikationId;
            _rezeptAktuell.MedikationId = medikationId;
            _rezeptAktuell.AktuelleAktion = AktionTyp.Initialisieren;
            MedikationStatus ms = new MedikationStatus ();
            ms.MedikationId = medikationId;
            ms.Status = AktionTyp.Initialisieren;
            // The caller clears ErgebnisAktuell first (Loeschen), so Add meets no earlier entry
            // for this ID.
            ErgebnisAktuell.Status.Add (medikationId, ms);
            PruefenTiUmgebung ();
            SecureString accessToken = _accessToken.ErmittelnAccessToken (false);
            TaskDaten td = _datenManager.LesenTaskDaten (medikationId);
            // A returned record with a different MedikationId is treated as "no stored task data"
            // for this medication.
            if (td.MedikationId != medikationId)
            {
                throw new ProzessException ("Es sind keine eRezept-Taskdaten für die Medikation "
                                            + medikationId + " vorhanden.");
            }
            // The service call below needs the access code that was stored on activation.
            if (String.IsNullOrEmpty (td.AccessCode))
            {
                throw new ProzessException ("Es sind kein Access-Code zum eRezept für die Medikation "
                                            + medikationId + " vorhanden.");
            }
            Fachdienst fd = new Fachdienst (new VauDienst (_logger, _datenManager), _logger);
            fd.LoeschenRezept (td.AccessCode, accessToken, td.TaskId);
            // Aktivieren is the status recorded for a completed delete. If anything above throws,
            // the status stays Initialisieren.
            ErgebnisAktuell.Status [medikationId].Status = AktionTyp.Aktivieren;
        }


        /// <summary>
        /// Erstellt die FHIR-Daten für eine Medikation.
        /// </summary>
        /// <param name="medikationId"></param>
        /// <param name="rezeptId"></param>
        /// <param name="fhirNichtValidieren"></param>
        /// <returns></returns>
        public string ErstellenFhirXml (string medikationId, string rezeptId, bool fhirNichtValidieren)
        {
            string ergebnis;

            MedikationDaten md = GibMedikationDaten (medikationId);

            // Ausstellungsdatum aktualisieren
            DateTime? str = md.DatenRezept.VerordnungDaten.AusstellungsDatum;
            DateTime jetzt = DateTime.Now;
            // Compared by calendar day: a date from earlier days is replaced with now, while a
            // date from today keeps its time. The change is written into the cached object.
            if (!str.HasValue || str.Value.Year != jetzt.Year || str.Value.Month != jetzt.Month || str.Value.Day != jetzt.Day)
            {
                md.DatenRezept.VerordnungDaten.AusstellungsDatum = jetzt;
            }

            RezeptBundle rb = new RezeptBundle ();
            rb.SetzenRezeptDaten (md.DatenRezept, md.DatenMedikation, rezeptId);

            ergebnis = rb.ErstellenFhirXml ();
            // The XML is canonicalised before validation and before it is handed on for signing,
            // so the validated text and the signed text are the same byte sequence.
            ergebnis = GibKanonischeForm (ergebnis);
            // Validation runs only after the background first validation has finished
            // (_istValidiert == 1). Until then, and for good if that validation throws inside its
            // task, the XML is returned without being validated.
            if (!fhirNichtValidieren && _istValidiert == 1)
            {
                FhirValidierungErgebnis fvm = _validator.Validieren (ergebnis);
                if (!fvm.IstValide)
                {
                    string fehlermeldungen = "";
                    foreach (var msg in fvm.Fehlermeldungen)
                    {
                        // Each validator message goes on its own line, indented by three spaces.
                        fehlermeldungen += Environment.NewLine + "   " + msg;
                    }
                    throw new ProzessException ("Das FHIR-XML für das eRezept war nicht valide. Es enthält "
                                              + "folgende Fehler:" + fehlermeldungen);
                }
            }
            return ergebnis;
        }


        /// <summary>
        /// Gibt eine Liste aller HBA's zurück, die zurzeit am System angemeldet sind.
        /// </summary>
        /// <returns></returns>
        public List<Karte> GibAlleHba ()
        {
            return _datenManager.GibAlleHba ();
        }


        /// <summary>
        /// Aufbereitung einer Übersicht über die ausgewählten Medikationsdatensätze.
        /// </summary>
        /// <param name="medikationsIds"></param>
        /// <returns></returns>
        public List<MedikationInfo> ErmittelnMedikationInfo (string [] medikationsIds)
        {
            List<MedikationInfo> ergebnis = new List<MedikationInfo> ();
            // Before the first ErstellenNeuesRezept this is WorkflowTyp.Unbekannt, and that value
            // is passed to the multiple-prescription check.
            WorkflowTyp wt = _rezeptAktuell.Workflow;
            // The cache is cleared first so the overview always shows freshly read data. Later
            // ErstellenFhirXml calls then use this new cache.
            LoeschenMedikationsDaten ();
            foreach (string medikationId in medikationsIds)
            {
                MedikationInfo mi = new MedikationInfo ();

                // Einlesen des RezeptDaten-Objektes einschl. VerordnungDaten
                MedikationDaten medikationsDaten = GibMedikationDaten (medikationId);
                Verordnung vd = medikationsDaten.DatenRezept.VerordnungDaten;

                mi.Id = medikationId;
                if (medikationsDaten.DatenMedikation is MedikationPzn pznInfo)
                {
                    mi.Beschreibung = medikationsDaten.DatenRezept.VerordnungDaten.PackungsAnzahl.ToString ()
                                      + " x " + pznInfo.Name
                                      + ", " + pznInfo.Packungsgroesse + " " + pznInfo.Einheit
                                      + " " + pznInfo.Normgroesse.ToString () + ", "
                                      + medikationsDaten.DatenRezept.VerordnungDaten.Dosierung;
                    mi.Darreichung = pznInfo.Darreichung;
                }
                else if (medikationsDaten.DatenMedikation is MedikationText textInfo)
                {
                    // Names of up to 49 characters are kept. Longer ones are cut to 47 characters
                    // plus "...", e.g. a 60-character name becomes 50 characters.
                    mi.Beschreibung = textInfo.Name.Length < 50 ? textInfo.Name : textInfo.Name.Substring (0, 47) + "...";
                }

                mi.IstMehrfachVerordnung = vd.IstMehrfachVerordnung;
                mi.AktuelleMehrfachverordnung = vd.AktuelleMehrfachverordnung;
                mi.MaximaleMehrfachverordnung = vd.MaximaleMehrfachverordnung;
                mi.StartMehrfachverordnung = vd.StartMehrfachverordnung;
                mi.FehlerMehrfachverordnung = vd.PruefenMehrfachverordnung (wt
                                            , medikationsDaten.DatenRezept.StatsusKennzeichen);

                mi.Aussteller = medikationsDaten.DatenRezept.Aussteller;
                mi.Patient = medikationsDaten.DatenRezept.Versicherter;
                mi.RezeptTyp = medikationsDaten.DatenRezept.PatientenInfo.VersichertenArt;

                ergebnis.Add (mi);
            }
            return ergebnis;
        }


        /// <summary>
        /// Anzeige einer HTML-Vorschau von Medikations-Datensätzen.
        /// </summary>
        /// <param name="medikationId"></param>
        /// <param name="startBusyIndicatorAction"></param>
        /// <param name="stopBusyIndicatorAction"></param>
        /// <returns></returns>
        public async Task <string> AnzeigenMedikationVorschau (
              string medikationId
            , Action startBusyIndicatorAction
            , Action stopBusyIndicatorAction)
        {
            string fehlerMeldung = "";
            startBusyIndicatorAction.Invoke ();
            await Task.Run (() =>
            {
                try
                {
                     // The preview builds the XML with a fixed prescription ID and without
                     // validation, so no task is created with the service.
                     StringReader sr = new StringReader (ErstellenFhirXml (medikationId
                                                                         , "160.123.456.789.123.58", true));
                    XmlReader xmlReader = XmlReader.Create (sr);
                    if (!Directory.Exists (HtmlAusgabeVerzeichnis))
                    {
                        Directory.CreateDirectory (HtmlAusgabeVerzeichnis);
                    }
                    // One file per medication ID, overwritten on each preview. Beenden deletes
                    // these files.
                    string htmlFile = Path.Combine (HtmlAusgabeVerzeichnis, medikationId + ".html");
                    StreamWriter htmlWriter = File.CreateText (htmlFile);

                    XslCompiledTransform xslt = new XslCompiledTransform ();
                    xslt.Load (XsltPfad);
                    xslt.Transform (xmlReader, null, htmlWriter);

                    htmlWriter.Close ();
                    xmlReader.Close ();
                    sr.Close ();

                    if (File.Exists (htmlFile))
                    {
                        // Opens the HTML file with the program associated with .html.
                        Process.Start (htmlFile);
                    }
                }
                catch (ErezeptException e)
                {
                    string meldung = e.Anzeige ();
                    fehlerMeldung = "Bei der Erstellung der Anzeige ist folgende Ausnahme aufgetreten:"
                                  + Environment.NewLine + meldung;
                    _logger.Logeintrag ("Ausnahme bei Erstellung/Anzeige der Medikation per XSLT:"
                                       + Environment.NewLine + meldung);
                }
                catch (Exception e)
                {
                    fehlerMeldung = "Bei der Erstellung der Anzeige ist folgende Ausnahme aufgetreten:"
                                  + Environment.NewLine + e.Message;
                    _logger.Logeintrag ("Ausnahme bei Erstellung/Anzeige der Medikation per XSLT: ", e);
                }
            });
            stopBusyIndicatorAction.Invoke ();

            // An empty string means the preview was created without error.
            return fehlerMeldung;
        }


        /// <summary>
        /// Leeren des lokalen HTML-Ausgabeverzeichnisses
        /// </summary>
        private void LeerenHtmlAusgabeVerzeichnis ()
        {
            try
            {
                if (Directory.Exists (HtmlAusgabeVerzeichnis))
                {
                    foreach (string file in Directory.GetFiles (HtmlAusgabeVerzeichnis, "*.html"))
                    {
                        File.Delete (file);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Logeintrag ("Ausnahme beim Löschen der HTML-Vorschaudatei", ex);
            }
        }


        /// <summary>
        /// Im Konnektor die Komfortsignatur aktivieren.
        /// </summary>
        /// <returns></returns>
        public bool AktivierenKomfortsignatur ()
        {
            // Requires a selected HBA. With HbaAktuell null the access to Handle throws.
            return _datenManager.AktivierenKomfortsignatur (HbaAktuell.Handle);
        }


        /// <summary>
        /// Im Konnektor die Komfortsignatur deaktivieren.
        /// </summary>
        public void DeaktivierenKomfortsignatur ()
        {
            _datenManager.DeaktivierenKomfortsignatur (HbaAktuell.Handle);
        }


        /// <summary>
        /// Status der Komfortsignatur für den aktuell gewählten HBA abfragen.
        /// </summary>
        /// <returns></returns>
        public KomfortSignaturModus GibSignaturModus ()
        {
            // With no HBA selected, a default mode object is returned instead of querying the
            // connector.
            if (HbaAktuell == null)
            {
                return new KomfortSignaturModus ();
            }
            return _datenManager.GibSignaturModus (HbaAktuell.Handle);
        }


        /// <summary>
        /// Signieren beliebiger Xml-Daten.
        /// </summary>
        /// <param name="xmlDaten">Daten, die Signiert werden sollen.</param>
        /// <returns></returns>
        public Dictionary<string, string> SignierenErezept (Dictionary<string, string> xmlDaten)
        {
            return _datenManager.SignierenErezept (xmlDaten, HbaAktuell);
        }


        /// <summary>
        /// Prüfung, ob Systemumgebung eRezept fähig ist.
        /// </summary>
        public void PruefenTiUmgebung ()
        {
            // The checks run in a fixed order: client registration, then workplace, then SMC-B.
            // Only the first failing one is reported.
            TiStatus tisb = _datenManager.StatusTi;

            if (!tisb.MandantInTi)
            {
                throw new ProzessException ("Der Mandant " + _datenManager.Mandant.ElMandant
                                          + " ist nicht für die TI registriert.");
            }
            if (!tisb.PlatzInTi)
            {
                throw new ProzessException ("Der Arbeitsplatz " + _datenManager.ArbeitsPlatz
                                          + " ist nicht für die TI registriert.");
            }
            if (!_datenManager.IstSmcbFreigeschaltet)
            {
                throw new ProzessException ("Die SMC-B für Mandaten " + _datenManager.Mandant.ElMandant
                                          + " ist nicht freigeschaltet.");
            }
        }


        /// <summary>
        /// Abfragen der aktuell am System freigeschalteten HBA's für die LANR.
        /// </summary>
        /// <param name="lanr"></param>
        /// <returns></returns>
        public List <string> GibHbaIccsn (string lanr)
        {
            return _datenManager.GibHbaIccsn (lanr);
        }


        /// <summary>
        /// Freischalten des aktuell gewählten HBAs.
        /// Dabei ist die HBA-PIN erforderlich.
        /// </summary>
        /// <returns></returns>
        public string FreischaltenAktuellenHba ()
        {
            try
            {
                // Every failure, including one with no HBA selected, is returned as text instead
                // of being thrown.
                return _datenManager.FreischaltenHba (HbaAktuell.Handle);
            }
            catch (ErezeptException erex)
            {
                return "Die Freischaltung des HBAs war nicht erfolgreich:" + Environment.NewLine
                       + erex.Anzeige ();
            }
            catch (Exception ex)
            {
                return "Die Freischaltung des HBAs war nicht erfolgreich:" + Environment.NewLine
                       + ex.Message;
            }
        }


        /// <summary>
        /// Abfragen von Statusinformationen zur TI beim Fachdienst und IDP.
        /// </summary>
        /// <returns></returns>
        public StatusFachdienst AbfragenIdpUndFachdienst ()
        {
            return _datenManager.AbfragenIdpUndFachdienst ();
        }


        /// <summary>
        /// Ermittelt die kanonische Form einer XML-Struktur.
        /// <para/>
        /// Auf diese Weise lässt sich die XML-Struktur später in der gleichen Form auf
        /// den Bytestrom abbilden, wie anschließend signiert wird.
        /// </summary>
        /// <param name="xmlOrg">XML als String</param>
        /// <returns></returns>
        private string GibKanonischeForm (string xmlOrg)
        {
            string xmlCan = xmlOrg;
            try
            {
                // true includes comments in the canonical output.
                XmlDsigC14NTransform tr = new XmlDsigC14NTransform (true)
                {
                    Algorithm = "http://www.w3.org/2001/10/xml-exc-c14n#"
                };
                XmlDocument xD = new XmlDocument ();
                xD.LoadXml (xmlOrg);
                tr.LoadInput (xD);
                MemoryStream msTr = (MemoryStream)tr.GetOutput (typeof (Stream));
                StreamReader sr = new StreamReader (msTr);
                xmlCan = sr.ReadToEnd ();
                msTr.Close ();
                sr.Close ();
            }
            catch (Exception ex)
            {
                _logger.Logeintrag ("Ausnahme bei der XML-Kanonisierung", ex);
            }
            return xmlCan;
        }


        /// <summary>
        /// Schreiben von erstellten oder signierten Fhir-Daten in das eRezept-Unterverzeichnis.
        /// </summary>
        /// <param name="daten"></param>
        /// <param name="istSigniert"></param>
        /// <param name="medikationId"></param>
        private void SchreibenFhirDaten (string daten, bool istSigniert, string medikationId)
        {
            // Client "A" writes to eForm. Any other client writes to eForm followed by its code,
            // e.g. client "B" writes to eFormB.
            string str = _datenManager.Mandant.ElMandant == "A" ? "eForm" : "eForm" + _datenManager.Mandant.ElMandant;
            string pfad = Path.Combine (_datenManager.ElWinPfad, str, "eRezept");
            if (!Directory.Exists (pfad))
            {
                Directory.CreateDirectory (pfad);
            }
            pfad = Path.Combine (pfad, "Verordnungen");
            if (!Directory.Exists (pfad))
            {
                Directory.CreateDirectory (pfad);
            }
            string dateiname = istSigniert ? medikationId + ".p7s" : medikationId + ".xml";
            pfad = Path.Combine (pfad, dateiname);
            if (istSigniert)
            {
                // Signed data arrives Base64-encoded and is stored decoded as a .p7s file.
                // Unsigned XML is stored as UTF-8 text.
                File.WriteAllBytes (pfad, Convert.FromBase64String (daten));
            }
            else
            {
                File.WriteAllText (pfad, daten, Encoding.UTF8);
            }
        }


        /// <summary>
        /// Interne Klasse zum Speichern der Fhir-Daten.
        /// </summary>
        private class FhirDaten
        {
            public FhirDaten ()
            {
                // An empty FhirXml marks a medication for which no FHIR data was created. Daten
                // stays null in that case.
                FhirXml = "";
            }


            /// <summary>
            /// FHIR-Daten zu einer Medikation als XML-String.
            /// </summary>
            public string FhirXml { get; set; }


            /// <summary>
            /// Taskdaten
            /// </summary>
            public TaskDaten Daten { get; set; }

        }


        /// <summary>
        /// Interne Klasse mit den Katalogdaten zu einer Medikation.
        /// </summary>
        internal class MedikationDaten
        {
            public RezeptDaten DatenRezept { get; set; }

            public Medikation DatenMedikation { get; set; }
        }

        /// <summary>
        /// Interne Klasse zum Speichern der aktuellen Daten für die Erstellung von eRezepten.
        /// </summary>
        private class RezeptFhirDaten
        {
            public RezeptFhirDaten ()
            {
                Fhir = new List<FhirDaten> ();
                FhirSigniert = new Dictionary<string, string> ();
                MedikationId = "";
                AktuelleAktion = AktionTyp.Unbekannt;
                ErezeptFachdienst = null;
                Workflow = WorkflowTyp.Unbekannt;
                AlleMedikationIds = new string [0];
            }

            /// <summary>
            /// Enthält für jede MedikationId alle erfolgreich erstellten Fhir-XML-Daten bzw. leere Strings.
            /// </summary>
            public List<FhirDaten> Fhir { get; set; }


            /// <summary>
            /// Enthält für jede MedikationId die erfolgreich signierten Fhir-XML-Daten bzw. leere Strings.
            /// </summary>
            public Dictionary<string, string> FhirSigniert { get; set; }


            /// <summary>
            /// MedikationId, für die aktuell das eRezept erstellt wird.
            /// </summary>
            public string MedikationId { get; set; }


            /// <summary>
            /// Alle MedikationIds, für die aktuell ein eRezept erstellt werden soll.
            /// </summary>
            public string [] AlleMedikationIds { get; set; }


            /// <summary>
            /// Gibt an, ob bei der Signierung die erstellten Fhir-Dateien gespeichert werden. 
            /// Diese Funktion ist nur für Testzwecke vorgesehen.
            /// </summary>
            public bool ErstellenFhirDateien { get; set; }


            /// <summary>
            /// Gibt an, ob die erstellten Dateien vor der Signierung validiert werden sollen.
            /// </summary>
            public bool FhirNichtValidieren { get; set; }


            /// <summary>
            /// Gibt an, ob das eRezept nicht aktiviert werden soll (nur testweise).
            /// </summary>
            public bool RezeptNichtAktivieren { get; set; }


            /// <summary>
            /// Bearbeitung durch die letzte Aktion
            /// </summary>
            public AktionTyp AktuelleAktion { get; set; }


            /// <summary>
            /// Klasse für die Fachdienstzugriffe
            /// </summary>
            public Fachdienst ErezeptFachdienst { get; set; }


            /// <summary>
            /// Art des eRezept-Workflows
            /// </summary>
            public WorkflowTyp Workflow { get; set; }


        }
    }
}
