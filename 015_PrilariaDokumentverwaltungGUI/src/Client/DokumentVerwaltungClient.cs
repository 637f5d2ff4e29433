/*
 * Exposes document management to COM callers: each public call maps the caller's context and
 * documents into internal types and either runs a modal document window or queries the document
 * store directly. A window call wires logger, data services and the view, then shows the dialog;
 * the view's Loaded event starts a chain of callbacks and self-removing events that loads value
 * sets, creates the WebView2 environment on the UI thread, reads patient and authorisation data on
 * a background task and finally builds the view models and sets the DataContext. While the window
 * is open, view models report added and deleted documents through DeclareChange. After the dialog
 * closes, those changes are returned as one array and the lists are reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using DateiTypChecker;
using DateiTypChecker.Interface;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Microsoft.Web.WebView2.Core;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.GUI.Views;
using Prilaria.Dokumentverwaltung.GUI.VM;
using Prilaria.Dokumentverwaltung.Logic;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Epa;
using Prilaria.Epa.DbService;
using Prilaria.Logger;
using Prilaria.Logger.Enum;
using Prilaria.MessageBox.Kontrakt;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Kontrakt.DTOs;
using Prilaria.MessageBox.Model;
using Prilaria.MioViewer;
using Prilaria.SplashScreen;
using Prilaria.Style.Wpf.SkinOrganization;
using Prilaria.WebView2;
using Prilaria.xArchiv;


namespace Prilaria.Dokumentverwaltung.GUI.Client
{
    #region COM Wrapper


    /// <summary>
    /// ClassInterfaceType.None exposes no generated class interface, so COM clients reach the
    /// object only through IDokumentVerwaltungClient; the public parameterless constructor is what
    /// COM activation through the ProgId uses.
    /// </summary>
    [Guid("44DB8322-1005-489B-86C2-BACD679EE64D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("Prilaria.Dokumentverwaltung.GUI.Client.DokumentVerwaltungClient")]
    public class    DokumentVerwaltungClient : IDokumentVerwaltungClient
    {
        /// <summary>
        /// Filter helpers are created once in the constructor and handed to every DokumentListeVM
        /// built by GetVms.
        /// </summary>
        private readonly IFilterChecker _filterChecker;
        private readonly IFilterListenSortierer _filterListenSortierer;
        private readonly IFilterListenAktualisierer _filterListenAktualisierer;

        /// <summary>
        /// Built in InitCoreServices on every entry point, so each call works against a service
        /// bound to that call's context.
        /// </summary>
        private IDokumentDataService _dokumentDataService;
        private readonly IQryHelper _qryHelper;
        /// <summary>
        /// Derived from the context by GetEpaKontext; used for patient, authorisation and ePA
        /// client lookups.
        /// </summary>
        private EpaKontext _epaKontext;

        /// <summary>
        /// Lazily created ePA query, cached by GibEpaAbfrage and cleared in InitKontextAndLogger so
        /// a new context reconnects.
        /// </summary>
        private IEpaAbfrage _epaAbfrage;
        private ISplashManager<int> _splashi;
        private IDateiSpeicherung _dateiSpeicherung;
        private ILogger _logger;
        private IKommandoZentrale _kommandoZentrale;
        /// <summary>
        /// One instance shared by the detail view model and the command centre, so the MIME entry
        /// removed in the constructor is missing for both.
        /// </summary>
        private IDateiTypCheck _dateiTypChecker;
        private ElPv _patient;
        private Kontext _kontext;

        private DokumentVerwaltungVM _verwaltungVM;
        private IMioAnzeigeHelfer _mioAnzeigeHelfer;
        private IPfadHelfer _pfadHelfer;
        private IIniHelfer _iniHelfer;
        private IWebViewHelper _webViewHelper;
        private CoreWebView2Environment _environment;
        private CoreWebView2ControllerOptions _wvOptions;
        private XArchivClient _xArchivClient;

        private StartPositionTyp _startPosition;
        /// <summary>
        /// Documents passed in by the caller; read later by SetDetailVmDokument and DokumenteLaden
        /// once the view models exist.
        /// </summary>
        private Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] _uebergabeStartDokumente;
        /// <summary>
        /// Change lists filled by DeclareChange while the window is open and drained by
        /// GibAenderungen.
        /// </summary>
        private List<ElDok> _hinzugefuegteDokumente;
        private List<ElDok> _geloeschteDokumente;

        private ViewManager _viewManager;
        private DokumentVerwaltungView _verwaltungView;
        private DokumentDetailVM _detailVM;
        private DokumentHinzuVM _hinzuVM;
        private DokumentListeVM _listeVM;

        /// <summary>
        /// Raised by InitValueSets; Init subscribes OnValueSetsInitialized, which then removes
        /// itself so it runs once per subscription.
        /// </summary>
        private event EventHandler ValueSetsInitialized;
        /// <summary>
        /// Raised by OnValueSetsInitialized after WebView2 setup, which triggers view model
        /// creation in OnWebViewStuffInitialized.
        /// </summary>
        private event EventHandler WebViewStuffInitializedEvent;

        public DokumentVerwaltungClient()
        {
            // Registered before anything else; _logger is still null here, so exceptions raised
            // before InitKontextAndLogger are not logged.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            _filterChecker = new FilterChecker();
            _filterListenSortierer = new FilterListenSortierer();
            _filterListenAktualisierer = new FilterListenAktualisierer();
            _qryHelper = new QryHelper();
            _splashi = new SplashManager<int>();
            _hinzugefuegteDokumente = new List<ElDok>();
            _geloeschteDokumente = new List<ElDok>();
            _viewManager = new ViewManager();
            _verwaltungView = null;
            _dateiTypChecker = new DateiTypCheck();
            // Drops the "application/xml" entry from this checker's MIME header table; the removal
            // affects all later checks done through _dateiTypChecker.
            _dateiTypChecker.MimeTypeHeaderDict.Remove("application/xml");
        }

        #region Open/Create Methoden

        public ElDok[] OeffneDokumentverwaltung(ElKontext kontext)
        {
            // Init blocks until the dialog closes, so GibAenderungen only sees the changes made
            // during this session.
            Init(GibKontext(kontext), StartPositionTyp.Liste, null);
            return GibAenderungen();
        }

        public ElDok[] OeffneDokumentverwaltungMitDokumenten(ElKontext kontext, ElDok[] dokumente)
        {
            Init(GibKontext(kontext), StartPositionTyp.Liste, GibElDokumentArray(dokumente));
            return GibAenderungen();
        }

        public ElDok[] ZeigeDetails(ElKontext kontext, ElDok dokument)
        {
            // The single document becomes a one-element array, which is the exact shape
            // SetDetailVmDokument requires to preselect it.
            var doks = new[] { GibElDokument(dokument) };

            Init(GibKontext(kontext), StartPositionTyp.Details, doks);
            return GibAenderungen();
        }

        public ElDok[] DateiHinzufuegen(ElKontext kontext)
        {
            Init(GibKontext(kontext), StartPositionTyp.Hinzu, null);
            return GibAenderungen();
        }

        public ElDok[] GibDokumente(ElKontext kontext, DateTime seit)
        {
            // Runs setup without any window, so _verwaltungView stays unset on this path and the
            // error splash below does not depend on it.
            AbfrageInit(GibKontext(kontext));
            List<Prilaria.Dokumentverwaltung.DataClasses.ElDokument> rueckgabe = new List<Prilaria.Dokumentverwaltung.DataClasses.ElDokument>();
            try
            {
                // On failure the list stays empty, so the caller gets an empty array rather than
                // an exception.
                rueckgabe = _dokumentDataService.GibAlleDokumenteFuerEL(seit);
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Abruf aller Dokumente für EL");
                _splashi?.Splash(() =>
                {
                    _splashi?.Fehler("Fehler bei der Abfrage von Dokumenten.", e.Message + "\r\n\r\n" + DvRes.Error_Betreuer);
                    return 0;
                });
            }

            // Documents are mapped back with GibElDok, which fills a blank Typ with "Dokument".
            return GibElDokArray(rueckgabe.ToArray());

        }

        public ElDok[] GibAktuelleDokumente(ElKontext kontext, DateTime seit)
        {
            AbfrageInit(GibKontext(kontext));
            List<Prilaria.Dokumentverwaltung.DataClasses.ElDokument> rueckgabe = new List<Prilaria.Dokumentverwaltung.DataClasses.ElDokument>();
            try
            {
                // Same flow as GibDokumente but reads through GibDokElDokumente instead of
                // GibAlleDokumenteFuerEL.
                rueckgabe = _dokumentDataService.GibDokElDokumente(seit);
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Abruf der aktuellen Dokumente.");
                _splashi?.Splash(() =>
                {
                    _splashi?.Fehler("Fehler bei der Abfrage von Dokumenten.", e.Message + "\r\n\r\n" + DvRes.Error_Betreuer);
                    return 0;
                });
            }

            return GibElDokArray(rueckgabe.ToArray());
        }

        /// <summary>
        /// Order matters: InitCoreServices reads _kontext and _logger, which InitKontextAndLogger
        /// sets first.
        /// </summary>
        private void AbfrageInit(Kontext kontext)
        {
            InitKontextAndLogger(kontext);
            InitCoreServices(kontext);
            InitValueSets(kontext);
        }

        #endregion
        #region Init

        private void Init(Kontext kontext, StartPositionTyp startPosition, Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] dokumente)
        {
            // Callback for the view manager once the main structure exists: resize the left grid
            // on the UI thread, then load value sets, which starts the event chain towards view
            // model creation.
            _viewManager.OnMainStructureLoaded = () =>
            {
                _logger?.Info("Start OnMainStructureLoaded");
                _verwaltungView.Dispatcher.Invoke(_viewManager.SetLeftGridSize);
                _logger?.Info("Start InitValueSets");
                InitValueSets(kontext);
            };

            // Removing before adding keeps exactly one subscription if Init runs more than once on
            // the same instance.
            ValueSetsInitialized -= OnValueSetsInitialized;
            ValueSetsInitialized += OnValueSetsInitialized;

            WebViewStuffInitializedEvent -= OnWebViewStuffInitialized;
            WebViewStuffInitializedEvent += OnWebViewStuffInitialized;

            _startPosition = startPosition;
            _uebergabeStartDokumente = dokumente;

            // The skin is read before the view is created in LoadFirstUI, so the window starts
            // with the configured style.
            SkinOrganizer.ReadSkinValueFromIni(kontext.ElPfad, kontext.Station);
            InitKontextAndLogger(kontext);
            InitCoreServices(kontext);
            // Must come last: it shows the modal dialog and only returns after the window has
            // closed.
            LoadFirstUI(startPosition);
        }

        /// <summary>
        /// Runs on a background task, so every touch of the view inside goes through the view's
        /// Dispatcher.
        /// </summary>
        private async void OnWebViewStuffInitialized(object sender, EventArgs e)
        {
            await Task.Run(() =>
            {
                var patientIsInitialized = InitPatient();
                // When the patient cannot be read, the method stops here; no view models are built
                // and the DataContext is never set.
                if (patientIsInitialized)
                {
                    var auth = InitAuth();
                    // The ePA needs both the TI at this station and the ePA's activation (el_is.is__epa).
                    var isTiActive = _dokumentDataService.IsTiActive() && _dokumentDataService.IsEpaAllowed();
                    // The command centre is built after InitWebViewStuff has run, because it
                    // captures _mioAnzeigeHelfer.
                    _kommandoZentrale = GetKommandoZentrale(_kontext);
                    InitVMs(auth, isTiActive);
                }
                else
                {
                    return;
                }

                // Grid splitter ratios are saved when the view closes; see SaveGridDimensions.
                _verwaltungView.OnClosingAction = SaveGridDimensions;
                // Subscribed before the DataContext is assigned below, so this handler sees that
                // assignment. It sets up sidebar, dialogs and the start view, and OnListeUiLoaded
                // later loads the list data.
                _verwaltungView.DataContextChanged += async (s, ev) =>
                {
                    _viewManager.InitSidebarCollapses();
                    SetMessageBoxFunctions(_verwaltungView, _hinzuVM, _listeVM);
                    _viewManager.ListeUiLoaded += OnListeUiLoaded;
                    // Activating the start view model happens after ListeUiLoaded is subscribed so
                    // the list load is not missed.
                    await ChooseActiveVM(_startPosition);
                    _verwaltungVM.ToastEvent += _viewManager.OnToastEvent;
                    _verwaltungView.Closing += OnVerwaltungViewClosing;
                    _viewManager.SetupSidebar();
                }; 

                try
                {
                    SetDetailVmDokument(_startPosition, _uebergabeStartDokumente, _detailVM);
                }
                catch (Exception)
                {
                    // Already logged in SetDetailVmDokument; the window opens without a selection.
                }
                // These assignments happen before the DataContext is set, so the
                // DataContextChanged handler finds them in place.
                _verwaltungView.Logger = _logger;
                _verwaltungVM.TheViewManager = _viewManager;
                _verwaltungView.Dispatcher.Invoke(() => _verwaltungView.DataContext = _verwaltungVM);
            });

            // Unsubscribes only after the background work has completed, so the handler runs once
            // per subscription.
            WebViewStuffInitializedEvent -= OnWebViewStuffInitialized;
        }

        private async void OnValueSetsInitialized(object sender, EventArgs e)
        {

            // InitWebViewStuff has to run on the UI thread because WebView2 environment creation
            // is thread-affine. The event is raised only after the await has completed, so
            // _environment and _mioAnzeigeHelfer are ready for the view models. If WebView2 cannot
            // be set up, the error is logged and the window opens without a preview.
            try
            {
                // InvokeAsync returns a dispatcher operation wrapping the Task from
                // InitWebViewStuff; the outer await yields that Task and the inner await waits for
                // the WebView2 setup itself.
                await await _verwaltungView.Dispatcher.InvokeAsync(InitWebViewStuff);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "Fehler beim Initialisieren von WebView2");
            }
            // Raised even when WebView2 setup failed, so the view models are still created.
            WebViewStuffInitializedEvent?.Invoke(this, EventArgs.Empty);
            ValueSetsInitialized -= OnValueSetsInitialized;
        }

        private void LoadFirstUI(StartPositionTyp startPosition)
        {
            _verwaltungView = new DokumentVerwaltungView();
            // Window dimension storage is only used when a local path is configured; otherwise the
            // view has no FormDimStore.
            if (!String.IsNullOrWhiteSpace(_kontext.ElWinLocPfad))
            {
                var dataService = new FormDimStoreService(_kontext, _logger);
                // Missing tables are created on first use so the dimension store can read and
                // write them.
                if (!File.Exists(Path.Combine(_kontext.ElWinLocPfad, "hzvformdim.dbf")))
                    dataService.CreateLeistungHzVFormDimTabelle();
                if (!File.Exists(Path.Combine(_kontext.ElWinLocPfad, "grids.dbf")))
                    dataService.CreateGridTabelle();
                _verwaltungView.FormDimStore = dataService;
            }
            _viewManager.MainView = _verwaltungView;
            // Starting sizes are read before the window shows so the view manager can apply them
            // when the structure is built.
            ReadStartingGridSizes();
            // Loading starts only once the window is loaded: a loading indicator first, then the
            // main structure, which leads to the OnMainStructureLoaded callback set in Init.
            _verwaltungView.Loaded += (object sender, RoutedEventArgs e) =>
            {
                _viewManager.StartLoadingWindow();
                _viewManager.SetupMainStructure(startPosition);
            };
            _verwaltungView.ShowDialog();
        }


        /// <summary>
        /// Expects InitKontextAndLogger to have run with the same context: the file storage and
        /// archive client read _kontext, and GetDokumentDataService builds its inner services from
        /// _kontext and _logger.
        /// </summary>
        private void InitCoreServices(Kontext kontext)
        {
            _epaKontext = GetEpaKontext(kontext);
            _pfadHelfer = new PfadHelfer(kontext);
            _iniHelfer = new IniHelfer(Path.Combine(kontext.ElPfad, "elwin.ini"));
            _dokumentDataService = GetDokumentDataService(kontext, _logger);
            _dateiSpeicherung = new Prilaria.Dokumentverwaltung.Logic.DateiSpeicherung(_kontext, _dokumentDataService, _logger, _pfadHelfer);
            _xArchivClient = new XArchivClient
            {
                ElPfad = _kontext.ElPfad,
                Mandant = _kontext.Mandant,
                PatNr = _kontext.ElNr,
                Station = _kontext.Station,
                Login = _kontext.Login
            };
        }

        private async Task InitWebViewStuff()
        {
            // The WebView2 helper and environment are created once per instance; later calls reuse
            // them.
            if (_webViewHelper == null)
            {
                _webViewHelper = new WebViewHelper();
                _webViewHelper.CreateDataPath(_kontext.ElWinLocPfad);
                // The user data folder is prepared and cleaned before the environment is created
                // on it.
                _webViewHelper.CleanUserdata();
                _environment = await _webViewHelper.Init(_kontext.ElWinLocPfad, _kontext.ElPfad, "Dokumentenverwaltung");
                _wvOptions = _webViewHelper.SetControllerOptions(_environment);
            }
            var mioConversionPath = Path.Combine(_kontext.ElPfad, "TI", "MIO");
            // The MIO display helper is rebuilt on every call, always against the current
            // environment and controller options.
            _mioAnzeigeHelfer = new Prilaria.MioStylesheet.MioAnzeigeHelfer(mioConversionPath, _webViewHelper, _environment, _wvOptions);
        }

        /// <summary>
        /// Value sets are read from the TI\EpaValueSets folder under ElPfad; raising the event
        /// afterwards continues the window setup when Init has subscribed to it.
        /// </summary>
        private void InitValueSets(Kontext kontext)
        {
            var creator = new ValueSetCreator();
            var epaValueSetLocation = Path.Combine(kontext.ElPfad, "TI", "EpaValueSets");
            creator.FillValueSets(epaValueSetLocation);
            ValueSetsInitialized?.Invoke(this, EventArgs.Empty);
        }

        private void InitKontextAndLogger(Kontext kontext)
        {
            // Clearing the cached ePA query forces GibEpaAbfrage to reconnect for the newly given
            // context.
            _epaAbfrage = null;
            _kontext = kontext;
            // The log file name contains the NLog ${shortdate} layout renderer, so a new file is
            // written per day.
            _logger = new NLogger(kontext.ElPfad, kontext.Station, @"Logs\Dokumentenverwaltung\DokVer_${shortdate}.log");
            _logger.Info("DokumentenVerwaltung wird gestartet.");
            _logger.Info($"Kontext: ElNr = {_kontext.ElNr} ElPfad = {_kontext.ElPfad} Mandant = {_kontext.Mandant} IstNebenstelle = {_kontext.IstNebenstelle} Profil = {_kontext.Profil} Station = {_kontext.Station}");
            _viewManager.Logger = _logger;
        }

        /// <summary>
        /// Returns false on any read error, after showing an error splash on the UI thread;
        /// OnWebViewStuffInitialized then stops building the window.
        /// </summary>
        private bool InitPatient()
        {
            try
            {
                _patient = PatDbService.BesorgePatient(_epaKontext, _kontext.ElNr);
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Auslesen des Patienten");
                _verwaltungView.Dispatcher.Invoke(() =>
                {
                    _splashi?.Splash(() =>
                    {
                        _splashi?.Fehler("Fehler beim Abrufen von Patientendaten. Die Dokumentenverwaltung kann nicht gestartet werden.", e.Message + "\r\n\r\n" + DvRes.Error_Betreuer);
                        return 0;
                    });
                }
                );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Falls back to a default Auth when the lookup fails, so the window still opens; the
        /// expiry then comes from that default object.
        /// </summary>
        private Auth InitAuth()
        {
            Auth auth = new Auth();
            try
            {
                auth = AutDbService.BesorgeAutorisierung(_epaKontext, _patient.pvPat);
            }
            catch (Exception e)
            {
                _logger?.Error(e);
            }

            return auth;
        }

        private void ReadStartingGridSizes()
        {
            try
            {
                // Only the "DvLeft" grid dimensions are requested; on error an empty list is used
                // so the layout falls back to the view manager's defaults.
                _viewManager.StartingGridSizes = _dokumentDataService.GetGridDimensions(new[] { "DvLeft" });
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Laden der Grid-Abmessungen");
                _viewManager.StartingGridSizes = new List<GridSize>();
            }
        }

        /// <summary>
        /// Stores the view models in this client and in the view manager so both refer to the same
        /// instances.
        /// </summary>
        private void InitVMs(Auth auth, bool tiActive)
        {
            var (lvm, dvm, hvm, verwaltungVM) = GetVms(_startPosition, auth, tiActive);
            _detailVM = dvm;
            _listeVM = lvm;
            _hinzuVM = hvm;
            _verwaltungVM = verwaltungVM;

            _viewManager.ListeVM = lvm;
            _viewManager.DetailVM = dvm;
            _viewManager.HinzuVM = hvm;
            _viewManager.VerwaltungVm = verwaltungVM;
        }

        /// <summary>
        /// Any unlisted start position behaves like Liste.
        /// </summary>
        private async Task ChooseActiveVM(StartPositionTyp startPosition)
        {
            switch (startPosition)
            {
                case StartPositionTyp.Liste:
                    await _verwaltungVM.ActivateListeVm(_listeVM);
                    break;
                case StartPositionTyp.Details:
                    _verwaltungVM.ActivateDetailVM(_detailVM);
                    break;
                case StartPositionTyp.Hinzu:
                    _verwaltungVM.ActivateHinzuVM(_hinzuVM);
                    // The add workflow starts at step 1, with steps limited to the range 1 to 4.
                    _hinzuVM.Stufe = 1;
                    _hinzuVM.KleinsteStufe = 1;
                    _hinzuVM.GroessteStufe = 4;
                    break;
                default:
                    await _verwaltungVM.ActivateListeVm(_listeVM);
                    break;
            }
        }

        /// <summary>
        /// Up to two confirmations can be shown in sequence; cancelling either one keeps the window
        /// open. The toast subscription is removed only when the window really closes.
        /// </summary>
        private void OnVerwaltungViewClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool willBeClosed = true;
            if (_verwaltungVM != null)
            {
                // The unsaved-document warning applies only while the add view model is active and
                // on step 3.
                if (_verwaltungVM.ActiveVM is DokumentHinzuVM hinzuVM && hinzuVM.Stufe == 3)
                {
                    IMessageBox msgBx = new MessageBoxErzeuger().Erstellen();
                    var parameter = new DialogFensterTastenParameter(
                        new List<TastenPaar>
                        {
                        new TastenPaar(DialogAntwortTyp.OK, "Beenden"),
                        new TastenPaar(DialogAntwortTyp.Abbrechen, "Abbrechen")
                        }
                    );
                    var nachricht = new NachrichtenFensterParameter("Beenden ohne Speichern?", "Möchten Sie die " +
                    "Dokumentenverwaltung beenden, ohne das Dokument zu speichern?", parameter);
                    var actionResult = msgBx.Show(nachricht);
                    if (actionResult == DialogAntwortTyp.Abbrechen)
                    {
                        e.Cancel = true;
                        willBeClosed = false;
                    }
                }
            }
            // The busy warning is checked separately, so it is shown even after the first dialog
            // was confirmed.
            if (_viewManager.BusyToastIsRunning)
            {
                IMessageBox msgBx = new MessageBoxErzeuger().Erstellen();
                var parameter = new DialogFensterTastenParameter(
                    new List<TastenPaar>
                    {
                        new TastenPaar(DialogAntwortTyp.OK, "Beenden"),
                        new TastenPaar(DialogAntwortTyp.Abbrechen, "Abbrechen")
                    }
                );
                var nachricht = new NachrichtenFensterParameter("Laufender Prozess - wirklich beenden?", "Zur Zeit " +
                $"läuft noch mindestens ein Prozess in der Dokumentenverwaltung. Wenn Sie das Fenster schließen, kann dieser " +
                $"wahrscheinlich nicht korrekt ausgeführt werden. Möchten Sie die Dokumentenverwaltung trotzdem beenden?",
                parameter);
                var actionResult = msgBx.Show(nachricht);
                if (actionResult == DialogAntwortTyp.Abbrechen)
                {
                    e.Cancel = true;
                    willBeClosed = false;
                }
            }
            if (willBeClosed)
            {
                _verwaltungVM.ToastEvent -= _viewManager.OnToastEvent;
            }
        }

        /// <summary>
        /// Errors are logged and swallowed so closing the window is never blocked by a failed save.
        /// </summary>
        private void SaveGridDimensions()
        {
            try
            {
                var dimensions = _viewManager.GetGridSplitterRatios();
                _dokumentDataService.SaveGridDimensions(dimensions);
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Speichern der Grid-Groessen hat eine Ausnahme verursacht.");
            }
        }

        private async void OnListeUiLoaded(object s, EventArgs ea)
        {
            // Unsubscribes first so the list data is loaded only once, even if the event fires
            // again.
            _viewManager.ListeUiLoaded -= OnListeUiLoaded;
            await DokumenteLaden(_listeVM, _uebergabeStartDokumente, _startPosition);
        }

        /// <summary>
        /// The inner services are built from the fields _kontext and _logger, which equal the
        /// parameters here because InitKontextAndLogger set them from the same context.
        /// </summary>
        private IDokumentDataService GetDokumentDataService(Kontext kontext, ILogger logger)
        {
            // One PkbService instance is shared by the Te, Be and Eab services.
            IPkbService pkbService = new PkbService(_kontext, _logger);
            IDokAutService dokAutService = new DokAutService(_logger, _qryHelper);
            IDokAzdService dokAzdService = new DokAzdService(_logger, _qryHelper);
            IDokDokService dokDokService = new DokDokService(_logger, _qryHelper, _kontext);
            IDokErService dokErService = new DokErService(_logger, _qryHelper);
            IDokKomService dokKomService = new DokKomService(_logger, _qryHelper);
            IDokSpeService dokSpeService = new DokSpeService(_logger, _qryHelper);
            IDokVerService dokVerService = new DokVerService(_logger, _qryHelper);
            ITeService teService = new TeService(_logger, _qryHelper, _kontext, pkbService);
            IBeService beService = new BeService(_logger, _qryHelper, _kontext, pkbService);
            IEabService eabService = new EabService(_logger, _kontext, pkbService);
            IProfilService profilService = new ProfilService(_kontext);
            IDokRefService dokRefService = new DokRefService(_kontext, _logger, _qryHelper);
            IGridDataService gridService = new GridDataService(_logger, _qryHelper);
            IAfService afService = new AfService(_logger);
            IElIproService elIproService = new ElIproService();
            IDokColService dokColService = new DokColService(_kontext, _qryHelper);
            IDokCzdService dokCzdService = new DokCzdService(_kontext, _qryHelper);
            IElisService elisService = new ElisService(_logger);
            IXarchivService xarchivService = new XarchivService();
            IFktService fktService = new FktService();
            IElIwService elIwService = new ElIwService(_logger, kontext.Station);

            return new DokumentDataService(kontext, logger, dokAutService, dokAzdService, dokDokService, dokErService,
                                           dokKomService, dokVerService, teService, dokSpeService, beService, eabService,
                                           profilService, dokRefService, gridService, dokColService, dokCzdService,
                                           afService, elIproService, elisService, xarchivService, fktService, elIwService);
        }

        /// <summary>
        /// Copies the fields the ePA side needs; ElNr, ElWinLocPfad and Login are not carried over.
        /// </summary>
        private EpaKontext GetEpaKontext(Kontext kontext)
        {
            return new EpaKontext()
            {
                ElPfad = kontext.ElPfad,
                Station = kontext.Station,
                ElMandant = kontext.Mandant,
                IstNebenstelle = kontext.IstNebenstelle,
                Profil = kontext.Profil,
                Lanr = kontext.Lanr
            };
        }

        /// <summary>
        /// Builds the three child view models and the managing view model; they share the command
        /// centre, logger and context, and change reports go to DeclareChange.
        /// </summary>
        private (DokumentListeVM, DokumentDetailVM, DokumentHinzuVM, DokumentVerwaltungVM) GetVms(StartPositionTyp startPosition, Auth auth, bool tiActive)
        {
            // The list view model receives GibEpaAbfrage as a factory, so the ePA connection is
            // only opened when it is first requested.
            var listeVM = new DokumentListeVM(_dokumentDataService, _filterChecker, _filterListenSortierer, _filterListenAktualisierer,
                                              _kontext, GibEpaAbfrage, _patient, _logger, _kommandoZentrale, DeclareChange,
                                              new RelationshipManager(),
                                              () => new Prilaria.Epa.EpaClient(_epaKontext).OeffneEpaProtokoll(_kontext.ElNr),
                                              auth.AutAblauf, tiActive, _xArchivClient);

            var detailVM = new DokumentDetailVM(_kontext, _logger, _kommandoZentrale, _dateiTypChecker, _mioAnzeigeHelfer, 
                _pfadHelfer, _environment, _webViewHelper, _wvOptions, _dateiSpeicherung);

            // The last argument is a delegate, so the add view model reads listeVM.Collections at
            // call time rather than a snapshot.
            var hinzuVM = new DokumentHinzuVM(_dokumentDataService, _kontext, _dateiSpeicherung, _logger,
                                              DeclareChange, _kommandoZentrale, _pfadHelfer, _iniHelfer, () => listeVM.Collections);

            var verwaltungVM = new DokumentVerwaltungVM(hinzuVM, listeVM, detailVM, startPosition, _logger, _kommandoZentrale,
                                                        _iniHelfer, _kontext);

            // Initial expiry and ePA flag go to detail and add view models; later expiry changes
            // reach them through the list view model's event.
            detailVM.AuthAblauf = auth.AutAblauf;
            hinzuVM.AuthAblauf = auth.AutAblauf;
            detailVM.EpaAllowed = tiActive;
            hinzuVM.EpaAllowed = tiActive;
            listeVM.AuthAblaufChangedEvent += (sender, e) =>
            {
                detailVM.AuthAblauf = e;
                hinzuVM.AuthAblauf = e;
            };

            if (startPosition == StartPositionTyp.Hinzu)
            {
                // For the add start position the add view model starts with no document set.
                hinzuVM.SetzeDokument(null);
            }

            return (listeVM, detailVM, hinzuVM, verwaltungVM);
        }

        private IKommandoZentrale GetKommandoZentrale(Kontext kontext)
        {
            // Built with the same delegates and services as the view models; GibEpaAbfrage and
            // DeclareChange are passed as methods, so ePA access stays lazy and changes are
            // recorded.
            IKommandoZentrale kommandoZentrale = new KommandoZentrale(GibEpaAbfrage, _dateiSpeicherung, _dokumentDataService,
                                                       _dateiTypChecker, _logger, DeclareChange, kontext, _mioAnzeigeHelfer, 
                                                        _pfadHelfer, new Bundler(),_xArchivClient);
            // Each text viewer request opens a new, non-modal TextView for that document.
            kommandoZentrale.TextViewerEvent += (sender, doc) =>
            {
                _logger.Info("TextViewer wird gestartet");
                var view = new TextView();
                view.SetzeDokument(doc);
                view.Show();
                _logger.Info("TextViewer wurde gestartet");
            };
            return kommandoZentrale;
        }

        private void SetDetailVmDokument(StartPositionTyp startPosition, Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] dokumente, DokumentDetailVM detailVM)
        {
            // Preselection only happens when the window starts in details and exactly one document
            // was passed; any other case leaves the detail view model untouched.
            if (startPosition == StartPositionTyp.Details && dokumente is { Length: 1 })
            {
                var gesuchtesDokument = dokumente[0];
                Prilaria.Dokumentverwaltung.DataClasses.Dokument dok = null;
                try
                {
                    if (!string.IsNullOrWhiteSpace(gesuchtesDokument.GUID))
                    {
                        // Matches on the ePA document entry id; with no match, dok stays null.
                        dok = _dokumentDataService.GibAlleDokumente().FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == gesuchtesDokument.GUID);
                    }
                    // When both GUID and Te_spec are set, the Te lookup runs second and overwrites
                    // the GUID result only when it finds a document.
                    if (!string.IsNullOrWhiteSpace(gesuchtesDokument.Te_spec))
                    {
                        // A Te match needs a real date: DateTime.MinValue and any date in year
                        // 1899 skip the lookup.
                        if (gesuchtesDokument.Te__dat != DateTime.MinValue)
                        {
                            if (gesuchtesDokument.Te__dat.Year != 1899)
                            {
                                // Matches on both document date and file path; the ?? keeps the
                                // GUID result when this lookup finds nothing.
                                dok = _dokumentDataService.GibTeDokumente().FirstOrDefault(x => x.DokDat == gesuchtesDokument.Te__dat && x.ContainerEpaDokument.Dateipfad == gesuchtesDokument.Te_spec) ?? dok;
                            }
                        }
                    }
                    if (dok != null)
                    {
                        detailVM.SelectedDokument = dok;
                    }
                    else
                    {
                        _logger?.Log(LogStufe.Error, "Es wurde versucht eine Detail-Ansicht von einem Dokument zu laden, das nicht gefunden werden konnte.");
                    }
                }
                catch (Exception e)
                {
                    _logger?.Error(e, "Fehler beim Laden des Dokuments für das eine Detail-Ansicht aufgerufen werden soll.");
                    // The exception is rethrown after logging. The caller in OnWebViewStuffInitialized
                    // catches it, and the detail view opens without a document.
                    throw;
                }
            }
        }

        /// <summary>
        /// Each delegate creates a fresh message box per call, owned by the main view; the
        /// confirmation delegates return true only when the user answers Yes.
        /// </summary>
        private void SetMessageBoxFunctions(DokumentVerwaltungView verwaltungView, DokumentHinzuVM hinzuVM, DokumentListeVM dokumentListeVm)
        {
            var msgBxCreator = new MessageBoxErzeuger();
            _kommandoZentrale.AreYouSureFunc = (string mimeType) => msgBxCreator.Erstellen(_kontext.ElPfad, _kontext.Station)
               .Show(verwaltungView, $"Für das Dokument wurde der Dateityp '{mimeType}' angegeben. Es gibt jedoch Anzeichen, dass der wahre Dateityp davon abweicht. Soll der Vorgang trotzdem fortgesetzt werden?", "Sicherheitswarnung", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            _kommandoZentrale.AreYouSureDeleteFunc = (string ueberschrift, string text) => msgBxCreator.Erstellen(_kontext.ElPfad, _kontext.Station)
               .Show(verwaltungView, text, ueberschrift, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            hinzuVM.AreYouSureDeleteFunc = (string ueberschrift, string text) => msgBxCreator.Erstellen(_kontext.ElPfad, _kontext.Station)
               .Show(verwaltungView, text, ueberschrift, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
            hinzuVM.OnNoScannerAction = () => msgBxCreator.Erstellen(_kontext.ElPfad, _kontext.Station)
                .Show(verwaltungView, "Prüfen Sie die Verbindung zum Scanner und probieren Sie anschließend erneut zu scannen.", "Kein Scanner gefunden", MessageBoxButton.OK);
            dokumentListeVm.AreYouSureDeleteLinkFunc = (string ueberschrift, string text) => msgBxCreator.Erstellen(_kontext.ElPfad, _kontext.Station)
               .Show(verwaltungView, text, ueberschrift, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Marks the view as loaded and fills the list only while the list view model is active;
        /// other start views leave the list unloaded here.
        /// </summary>
        private async Task DokumenteLaden(DokumentListeVM listeVM, Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] dokumente, StartPositionTyp startPosition)
        {
            _verwaltungVM.VerwaltungViewLoaded = true;
            if (_verwaltungVM.ActiveVM == listeVM)
            {
                // The database is read only on first load; a list that already has data is not
                // refreshed.
                if (listeVM.AlleDokumenteUngefiltert == null)
                {
                    await listeVM.RefreshFromDatabase();
                    listeVM.SetzeCollectionChanged();
                    listeVM.InitCollections();
                }
                // Filtering to the caller's documents applies only for the Liste start and only
                // when at least one document was passed and data is loaded; e.g.
                // OeffneDokumentverwaltungMitDokumenten with two documents shows just those two.
                if (startPosition == StartPositionTyp.Liste && dokumente != null && dokumente.Length > 0 && listeVM.AlleDokumenteUngefiltert != null)
                {
                    listeVM.FilterAufDokumente(dokumente);
                }
            }
        }

        private async Task<IEpaAbfrage> GibEpaAbfrage()
        {
            _logger?.Info("GibEpaAbfrage() gestartet");
            // Returns the cached connection; only the first request shows the busy toast and runs
            // the client setup.
            if (_epaAbfrage != null) return _epaAbfrage;

            // The same toast id is used for the busy and the end toast so the end message can be
            // paired with the one it closes.
            var toastId = IdGenerator.GibId();
            _verwaltungVM.IsBusy = true;
            _verwaltungVM.Toast(new ToastEventArgs() { MainMessage = "Verbindung zur ePA wird hergestellt", Typ = ToastType.Busy, ID = toastId });
            var epaClient = new Prilaria.Epa.EpaClient(_epaKontext);
            // Client initialisation runs on a worker thread so the UI stays responsive during the
            // connection.
            await Task.Run(() => epaClient.Init(_kontext.ElNr));
            _epaAbfrage = new EpaAbfrage(epaClient, _patient, _pfadHelfer);
            _verwaltungVM.IsBusy = false;
            _verwaltungVM.Toast(new ToastEventArgs() { MainMessage = "Verbindung zur ePA wurde hergestellt", Typ = ToastType.BusyEnd, ID = toastId });
            return _epaAbfrage;
        }

        #endregion

        #region Mapper

        /// <summary>
        /// Plain field copy; the caller's ElWinLoc becomes ElWinLocPfad.
        /// </summary>
        private Kontext GibKontext(ElKontext inputKontext)
        {
            return new Kontext()
            {
                ElNr = inputKontext.ElNr,
                ElPfad = inputKontext.ElPfad,
                IstNebenstelle = inputKontext.IstNebenstelle,
                Mandant = inputKontext.Mandant,
                Profil = inputKontext.Profil,
                Station = inputKontext.Station,
                Lanr = inputKontext.Lanr,
                ElWinLocPfad = inputKontext.ElWinLoc,
                Login = inputKontext.Login
            };
        }

        /// <summary>
        /// Typ is not copied into the internal document.
        /// </summary>
        private Prilaria.Dokumentverwaltung.DataClasses.ElDokument GibElDokument(ElDok elDok)
        {
            return new Prilaria.Dokumentverwaltung.DataClasses.ElDokument()
            {
                Te_dtim = elDok.Te_dtim,
                Te__pat = elDok.Te__pat,
                Te__dat = elDok.Te__dat,
                Te_text = elDok.Te_text,
                Te__bed = elDok.Te__bed,
                Te_spec = elDok.Te_spec,
                Te_save = elDok.Te_save,
                Te__gyr = elDok.Te__gyr,
                Te__pro = elDok.Te__pro,
                Epa = elDok.Epa,
                GUID = elDok.GUID
            };
        }

        /// <summary>
        /// A blank or null Typ is reported as "Dokument".
        /// </summary>
        private ElDok GibElDok(Prilaria.Dokumentverwaltung.DataClasses.ElDokument elDokument)
        {
            return new ElDok()
            {
                Te_dtim = elDokument.Te_dtim,
                Te__pat = elDokument.Te__pat,
                Te__dat = elDokument.Te__dat,
                Te_text = elDokument.Te_text,
                Te__bed = elDokument.Te__bed,
                Te_spec = elDokument.Te_spec,
                Te_save = elDokument.Te_save,
                Te__gyr = elDokument.Te__gyr,
                Te__pro = elDokument.Te__pro,
                Epa = elDokument.Epa,
                GUID = elDokument.GUID,
                Typ = String.IsNullOrWhiteSpace(elDokument.Typ) ? "Dokument" : elDokument.Typ
            };
        }

        /// <summary>
        /// Maps element by element, keeping order and length; an empty input gives an empty array.
        /// </summary>
        private Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] GibElDokumentArray(ElDok[] elDoks)
        {
            var rueckgabe = new Prilaria.Dokumentverwaltung.DataClasses.ElDokument[elDoks.Length];
            for (int i = 0; i < elDoks.Length; i++)
            {
                rueckgabe[i] = GibElDokument(elDoks[i]);
            }

            return rueckgabe;
        }

        private ElDok[] GibElDokArray(Prilaria.Dokumentverwaltung.DataClasses.ElDokument[] elDokuments)
        {
            var rueckgabe = new ElDok[elDokuments.Length];
            for (int i = 0; i < elDokuments.Length; i++)
            {
                rueckgabe[i] = GibElDok(elDokuments[i]);
            }

            return rueckgabe;
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Logs the exception, its stack trace and, when present, the inner exception with its
        /// stack trace; nothing is logged before a logger exists.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _logger?.Error(e.ExceptionObject as Exception, "Unbehandelte Ausnahme: ");
            _logger?.Error(((Exception)e.ExceptionObject).StackTrace);
            if (e.ExceptionObject != null)
            {
                var ex = e.ExceptionObject as Exception;
                if(ex is { InnerException: not null })
                {
                    _logger?.Error(ex.InnerException);
                    _logger?.Error(ex.InnerException.StackTrace);
                }
            }
        }

        /// <summary>
        /// Callback given to view models and the command centre; null documents are ignored, and
        /// each call adds one entry, so a document added and later deleted appears in both lists.
        /// </summary>
        private void DeclareChange(bool added, Dokument dokument)
        {
            if (dokument == null)
                return;

            if (added)
            {
                _hinzugefuegteDokumente.Add(GibElDok(dokument));
                return;
            }

            _geloeschteDokumente.Add(GibElDok(dokument));
        }

        /// <summary>
        /// Epa is true only when the storage locations include Epa but not Lokal: {Epa} gives true,
        /// {Epa, Lokal} gives false, a null list gives false.
        /// </summary>
        private ElDok GibElDok(Dokument dok)
        {
            var elDok = new ElDok
            {
                Te__pat = _kontext.ElNr,
                Te__dat = dok.DokDat,
                Te_text = dok.DokText,
                Te__bed = dok.DokBed,
                Te_spec = dok.ContainerEpaDokument.Dateipfad,
                Te_save = dok.DokSave,
                Te__gyr = dok.DokGyr,
                Te__pro = dok.DokPro,
                Te_dtim = dok.DokDtim,
                GUID = dok.ContainerEpaDokument.DocumentEntryUniqueId,
                Epa = dok.Speicherort?.Contains(SpeicherortTyp.Epa) == true && !dok.Speicherort.Contains(SpeicherortTyp.Lokal),
                Typ = dok.ContainerEpaDokument.Typ != null ? dok.ContainerEpaDokument.Typ.DisplayName : "Dokument"
            };
            return elDok;
        }

        /// <summary>
        /// Added documents come first, deleted ones after, each flagged through WurdeGeloescht;
        /// e.g. 2 added and 1 deleted give a 3-element array with indices 0 and 1 false and index 2
        /// true.
        /// </summary>
        private ElDok[] GibAenderungen()
        {
            var rueckgabe = new ElDok[_hinzugefuegteDokumente.Count + _geloeschteDokumente.Count];

            for (int i = 0; i < _hinzugefuegteDokumente.Count; i++)
            {
                _hinzugefuegteDokumente[i].WurdeGeloescht = false;
                rueckgabe[i] = _hinzugefuegteDokumente[i];
            }

            for (int i = 0; i < _geloeschteDokumente.Count; i++)
            {
                _geloeschteDokumente[i].WurdeGeloescht = true;
                rueckgabe[i + _hinzugefuegteDokumente.Count] = _geloeschteDokumente[i];
            }

            // Both lists are replaced, so a later call on the same instance reports only new
            // changes.
            _hinzugefuegteDokumente = new List<ElDok>();
            _geloeschteDokumente = new List<ElDok>();

            return rueckgabe;
        }

        #endregion
    }

    #endregion
}
