/*
 * Builds the patient's document list for the view and rebuilds it after every change.
 * RefreshFromDatabase reads the database entries on a worker task and joins them. It merges in the
 * ePA entries from the last fetch and links each document to its older versions. Filtere then
 * hides deleted entries, superseded versions and entries outside the profile. It applies the
 * search text, the filter lists and the chosen collection, and rebuilds each filter list from the
 * documents the other lists leave. The commands and events hand the chosen document to other parts
 * of the GUI, and most changes end in a new RefreshFromDatabase or Filtere.
 */
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.DTO;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Epa;
using Prilaria.Logger;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Prilaria.xArchiv;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    /// <summary>
    /// The list of the patient's documents: EL's own entries (dok, BE, TE, eArztbrief, xArchiv)
    /// joined by RelationshipManager, the ePA's entries when fetched, filtered by the search text,
    /// the chosen collection, the filter bar's lists and the profile's permanent filter. It hands
    /// the chosen document on to the details, the add form (edit, replace, upload) and the command
    /// centre (open, delete).
    /// </summary>
    public class DokumentListeVM : BindableBase
    {
        private readonly IDokumentDataService _dokumentDataService;
        private readonly IFilterChecker _filterChecker;
        private readonly IFilterListenSortierer _filterListenSortierer;
        private readonly IFilterListenAktualisierer _filterListenAktualisierer;
        private readonly Kontext _kontext;
        private readonly Func<Task<IEpaAbfrage>> _gibEpaAbfrage;
        private readonly ILogger _logger;
        private readonly IKommandoZentrale _kommandoZentrale;
        private readonly Action<bool, Dokument> _declareChange;
        private readonly IRelationshipManager _relationshipManager;
        private readonly Action _oeffneEpaProtokoll;
        private readonly XArchivClient _xArchivClient;

        /// <summary>
        /// The ePA entries from the last successful fetch. They are kept across refreshes so each
        /// RefreshFromDatabase can merge them in again, and UpdateAfterDelete trims them.
        /// </summary>
        private List<Dokument> _epaDokumente = new List<Dokument>();
        private ObservableCollection<Dokument> _dokumente = new ObservableCollection<Dokument>();
        private ObservableCollection<Collection> _collections = new ObservableCollection<Collection>();
        private Dokument _selectedDokument;
        private Collection _selectedCollection;
        private string _suchText;
        private bool _linkModus;
        /// <summary>
        /// The document that link mode was started from. It is set by LinkCommand and cleared by
        /// BeendeLinkModus.
        /// </summary>
        private Dokument _linkAnker;
        private DateTime _authAblauf;
        /// <summary>
        /// Loaded once, on the first refresh, and kept after that; until then ImProfil lets every
        /// document through.
        /// </summary>
        private ProfilPermanentFilter _permanentFilter;
        private IEnumerable<VarDateTime> _varDateBesteTreffer;
        private Filter<Tuple<DateTime, DateTime>> _datumFilter;
        private ObservableCollection<Filter<SpeicherortTyp>> _ortFilterListe;
        private ObservableCollection<Filter<IHEXDSpracticeSettingCode>> _fachrichtungFilterListe;
        private ObservableCollection<Filter<IHEXDStypeCode>> _artFilterListe;
        private ObservableCollection<Filter<IHEXDSclassCode>> _typFilterListe;
        private ObservableCollection<Filter<IheAutor>> _autorFilterListe;
        private ObservableCollection<Filter<string>> _elTypFilterListe;
        private ObservableCollection<Filter<Dokument>> _dokumentFilterListe;

        public event EventHandler<Dokument> ZeigeDetailEvent;
        public event EventHandler HinzuEvent;
        public event EventHandler<Dokument> ReplaceEvent;
        public event MetadatenEventHandler DatenBearbeitenEvent;
        public event MetadatenEventHandler DokMetadatenEvent;
        public event BusyEventHandler BusyEvent;
        public event ToastEventHandler ToastEvent;
        public event EventHandler<bool> LinkEvent;
        public event EventHandler RemoveFromCollectionEvent;
        public event EventHandler DatumFilterEntferntEvent;
        public event EventHandler<DateTime> AuthAblaufChangedEvent;

        public Func<string, string, bool> AreYouSureDeleteLinkFunc { get; set; }

        public ElPv Patient { get; }
        public bool EpaAllowed { get; }

        public DateTime AuthAblauf
        {
            get => _authAblauf;
            set
            {
                // The event fires only when the value really changes. The constructor writes the
                // field directly, so the starting value raises no event.
                if (SetProperty(ref _authAblauf, value))
                    AuthAblaufChangedEvent?.Invoke(this, value);
            }
        }

        /// <summary>All documents as loaded, before any filter; null until the first load.</summary>
        public List<Dokument> AlleDokumenteUngefiltert { get; private set; }

        public ObservableCollection<Dokument> Dokumente { get => _dokumente; private set => SetProperty(ref _dokumente, value); }

        public ObservableCollection<Collection> Collections { get => _collections; private set => SetProperty(ref _collections, value); }

        public Dokument SelectedDokument { get => _selectedDokument; set => SetProperty(ref _selectedDokument, value); }

        public Collection SelectedCollection
        {
            get => _selectedCollection;
            set
            {
                // Changing the chosen collection, including setting it to null, filters the list
                // again.
                if (SetProperty(ref _selectedCollection, value)) Filtere();
            }
        }

        public string SuchText
        {
            get => _suchText;
            set
            {
                // Each change of the search text filters again at once.
                if (SetProperty(ref _suchText, value)) Filtere();
            }
        }

        /// <summary>While set, the documents ticked in the list are linked to the one it started from.</summary>
        public bool LinkModus { get => _linkModus; private set => SetProperty(ref _linkModus, value); }

        /// <summary>
        /// Inhalt starts as an empty list, so the filter check never meets a null list before
        /// ZeigeLinksCommand first fills it.
        /// </summary>
        public Filter<List<string>> LinkFilter { get; } = new Filter<List<string>> { Inhalt = new List<string>() };

        // The filter bar's lists: each offers the values of the documents that the other lists' choices leave.
        public ObservableCollection<Filter<SpeicherortTyp>> OrtFilterListe { get => _ortFilterListe; private set => SetProperty(ref _ortFilterListe, value); }
        public ObservableCollection<Filter<IHEXDSpracticeSettingCode>> FachrichtungFilterListe { get => _fachrichtungFilterListe; private set => SetProperty(ref _fachrichtungFilterListe, value); }
        public ObservableCollection<Filter<IHEXDStypeCode>> ArtFilterListe { get => _artFilterListe; private set => SetProperty(ref _artFilterListe, value); }
        public ObservableCollection<Filter<IHEXDSclassCode>> TypFilterListe { get => _typFilterListe; private set => SetProperty(ref _typFilterListe, value); }
        public ObservableCollection<Filter<IheAutor>> AutorFilterListe { get => _autorFilterListe; private set => SetProperty(ref _autorFilterListe, value); }
        public ObservableCollection<Filter<string>> ElTypFilterListe { get => _elTypFilterListe; private set => SetProperty(ref _elTypFilterListe, value); }

        /// <summary>The documents EL handed over, each a filter of its own.</summary>
        public ObservableCollection<Filter<Dokument>> DokumentFilterListe { get => _dokumentFilterListe; private set => SetProperty(ref _dokumentFilterListe, value); }

        /// <summary>The creation times the date picker offers.</summary>
        public IEnumerable<VarDateTime> VarDateBesteTreffer { get => _varDateBesteTreffer; private set => SetProperty(ref _varDateBesteTreffer, value); }

        public Filter<Tuple<DateTime, DateTime>> DatumFilter { get => _datumFilter; private set => SetProperty(ref _datumFilter, value); }

        /// <summary>The range chosen in the date picker becomes the date filter.</summary>
        public Tuple<DateTime, DateTime> VarDateZeitspanneErgebnis
        {
            get => DatumFilter?.Inhalt;
            set
            {
                // Each range gets a new filter that is already set, and null removes the date
                // filter. Only the new filter gets the handler that drops it again when its state
                // changes.
                DatumFilter = value == null ? null : new Filter<Tuple<DateTime, DateTime>> { Inhalt = value, Gesetzt = true };
                if (DatumFilter != null) DatumFilter.GesetztChanged += OnDatumFilterGesetzt;
                Filtere();
            }
        }

        public ICommand OeffnenCommand { get; }
        public ICommand DetailsCommand { get; }
        public ICommand BearbeitenCommand { get; }
        public ICommand ReplaceCommand { get; }
        public ICommand UploadEpaCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand HinzuCommand { get; }
        public ICommand LinkCommand { get; }
        public ICommand SaveLinkCommand { get; }
        public ICommand CancelLinkCommand { get; }
        public ICommand DeleteLinkCommand { get; }
        public ICommand ZeigeLinksCommand { get; }
        public ICommand RemoveFromCollectionCommand { get; }
        public ICommand EpaAbrufenCommand { get; }
        public ICommand EpaProtokollCommand { get; }
        public ICommand EpaEinstellungenCommand { get; }

        public DokumentListeVM(IDokumentDataService dokumentDataService, IFilterChecker filterChecker, IFilterListenSortierer filterListenSortierer,
                               IFilterListenAktualisierer filterListenAktualisierer, Kontext kontext, Func<Task<IEpaAbfrage>> gibEpaAbfrage,
                               ElPv patient, ILogger logger, IKommandoZentrale kommandoZentrale, Action<bool, Dokument> declareChange,
                               IRelationshipManager relationshipManager, Action oeffneEpaProtokoll, DateTime authAblauf, bool epaAllowed,
                               XArchivClient xArchivClient)
        {
            _dokumentDataService = dokumentDataService;
            _filterChecker = filterChecker;
            _filterListenSortierer = filterListenSortierer;
            _filterListenAktualisierer = filterListenAktualisierer;
            _kontext = kontext;
            _gibEpaAbfrage = gibEpaAbfrage;
            Patient = patient;
            _logger = logger;
            _kommandoZentrale = kommandoZentrale;
            _declareChange = declareChange;
            _relationshipManager = relationshipManager;
            _oeffneEpaProtokoll = oeffneEpaProtokoll;
            _authAblauf = authAblauf;
            EpaAllowed = epaAllowed;
            _xArchivClient = xArchivClient;

            // Each command below can run only while a document is chosen, unless its own condition
            // says otherwise.
            OeffnenCommand = new RelayCommand(() => _kommandoZentrale.OpenDokument(SelectedDokument), () => SelectedDokument != null);
            DetailsCommand = new RelayCommand(() => ZeigeDetailEvent?.Invoke(this, SelectedDokument), () => SelectedDokument != null);
            // Editing is offered for every chosen document except Videobild entries.
            BearbeitenCommand = new RelayCommand(() =>
                DatenBearbeitenEvent?.Invoke(this, new MetadatenEventArgs { Dokument = SelectedDokument, Funktion = HinzuVmEnum.Bearbeiten }),
                () => SelectedDokument != null && SelectedDokument.DokBed != EintragTyp.Videobild);
            // Replacing needs a local copy. A null Speicherort makes the condition false, so the
            // command is disabled.
            ReplaceCommand = new RelayCommand(() => ReplaceEvent?.Invoke(this, SelectedDokument),
                () => SelectedDokument != null && SelectedDokument.Speicherort?.Contains(SpeicherortTyp.Lokal) == true);
            // Before an upload the form checks the metadata the ePA requires.
            UploadEpaCommand = new RelayCommand(() =>
                DokMetadatenEvent?.Invoke(this, new MetadatenEventArgs { Dokument = SelectedDokument, Funktion = HinzuVmEnum.UploadEpa }),
                () => EpaAllowed && SelectedDokument != null && SelectedDokument.Speicherort?.Contains(SpeicherortTyp.Epa) != true);
            DeleteCommand = new RelayCommand(async () =>
            {
                // The chosen document is captured before the await, so the later refresh uses the
                // document that was deleted even if the selection changes meanwhile.
                var dok = SelectedDokument;
                // The list is reloaded only when the deletion reports success.
                if (await _kommandoZentrale.DeleteDokument(dok))
                    await UpdateAfterDelete(dok);
            }, () => SelectedDokument != null);
            HinzuCommand = new RelayCommand(() => HinzuEvent?.Invoke(this, EventArgs.Empty));
            LinkCommand = new RelayCommand(() =>
            {
                _linkAnker = SelectedDokument;
                LinkModus = true;
                LinkEvent?.Invoke(this, true);
            }, () => SelectedDokument != null);
            // Links the anchor to the document chosen now. Choosing the anchor itself, or nothing,
            // leaves one entry, so nothing is saved, but link mode still ends and the list
            // reloads.
            SaveLinkCommand = new RelayCommand(async () =>
            {
                var auswahl = new List<Dokument> { _linkAnker };
                if (SelectedDokument != null && SelectedDokument != _linkAnker) auswahl.Add(SelectedDokument);
                if (auswahl.Count > 1)
                {
                    _dokumentDataService.SaveLinks(auswahl);
                    Toast("Dokumente wurden verknüpft", ToastType.Info);
                }
                BeendeLinkModus();
                await RefreshFromDatabase();
            });
            CancelLinkCommand = new RelayCommand(() =>
            {
                if (LinkModus) BeendeLinkModus();
            });
            DeleteLinkCommand = new RelayCommand(async () =>
            {
                // Without a confirmation function the links are removed without asking.
                if (AreYouSureDeleteLinkFunc == null || AreYouSureDeleteLinkFunc("Verknüpfungen lösen?", "Sollen alle Verknüpfungen des Dokuments gelöst werden?"))
                {
                    _dokumentDataService.DeleteLinks(SelectedDokument);
                    Toast("Verknüpfungen wurden gelöst", ToastType.Info);
                    await RefreshFromDatabase();
                }
            }, () => SelectedDokument != null);
            // The link filter shows the chosen document with the documents linked to it.
            ZeigeLinksCommand = new RelayCommand(() =>
            {
                // The ids are copied with ToList, so a later reload that replaces the document's
                // list does not change the filter.
                LinkFilter.Inhalt = SelectedDokument.ContainerEpaDokument.ReferenceIdList.ToList();
                LinkFilter.Gesetzt = true;
                Filtere();
            }, () => SelectedDokument?.ContainerEpaDokument.ReferenceIdList.Count > 1);
            // Unticking the link filter in the view raises GesetztChanged and brings the full list
            // back.
            LinkFilter.GesetztChanged += OnFilterGesetzt;
            RemoveFromCollectionCommand = new RelayCommand(() =>
            {
                // The database entry goes first, then the in-memory content, so Filtere drops the
                // document from the collection view at once.
                _dokumentDataService.DeleteDokFromCollection(SelectedCollection, SelectedDokument);
                SelectedCollection.Content.Remove(SelectedDokument);
                Filtere();
                RemoveFromCollectionEvent?.Invoke(this, EventArgs.Empty);
            }, () => SelectedCollection != null && SelectedDokument != null);
            EpaAbrufenCommand = new RelayCommand(async () => await RufeEpaAb(), () => EpaAllowed);
            EpaProtokollCommand = new RelayCommand(() => _oeffneEpaProtokoll?.Invoke(), () => EpaAllowed);
            EpaEinstellungenCommand = new RelayCommand(async () => (await _gibEpaAbfrage()).ShowEpaManagement(), () => EpaAllowed);
        }

        /// <summary>Reads all of the patient's entries from EL's database and joins them.</summary>
        public async Task RefreshFromDatabase()
        {
            // The busy signal is switched off again in finally, whether loading succeeds or fails.
            BusyEvent?.Invoke(this, new BusyEventArgs { Busy = true, Text = "Dokumente werden geladen" });
            try
            {
                // The database reads and the joining run off the calling thread. The merging and
                // filtering after the await work on the result.
                var alle = await Task.Run(() =>
                {
                    // SetRelationships receives the four lists of the patient's entries
                    // (documents, BE, TE and eArztbrief) and returns one list. xArchiv entries are
                    // appended only when xArchiv is in use.
                    var liste = _relationshipManager.SetRelationships(_dokumentDataService.GibAlleDokumente(), _dokumentDataService.GibBeDokumente(),
                                                                      _dokumentDataService.GibTeDokumente(), _dokumentDataService.GibEabDokumente());
                    if (_dokumentDataService.IsXArchiv())
                        liste.AddRange(_dokumentDataService.GetXarchivDokumente());
                    _permanentFilter ??= _dokumentDataService.GetProfilPermanentFilter();
                    SetzeLinks(liste);
                    return liste;
                });
                // The ePA entries are merged after the links are set, so entries found only in the
                // ePA keep the ReferenceIdList they came with.
                foreach (var epaDok in _epaDokumente)
                    MergeEpaDokument(alle, epaDok);
                // Each document lists the older versions it revises (RevisionOf), newest first; the list
                // shows them only there, and those of a deleted document not at all.
                foreach (var dok in alle)
                {
                    dok.AlteVersionen = new List<Dokument>();
                    // The chain ends at a missing predecessor, at the document itself, or at a
                    // version already listed, so a loop in the relations cannot run forever.
                    // Example: C revises B and B revises A, so C gets [B, A] and B gets [A].
                    for (var alt = Vorgaenger(alle, dok); alt != null && alt != dok && !dok.AlteVersionen.Contains(alt); alt = Vorgaenger(alle, alt))
                        dok.AlteVersionen.Add(alt);
                }
                // The handed-over documents' filters follow the documents as loaded anew.
                foreach (var filter in DokumentFilterListe ?? Enumerable.Empty<Filter<Dokument>>())
                    filter.Inhalt = alle.FirstOrDefault(d => d.ContainerEpaDokument.DocumentEntryUniqueId == filter.Inhalt.ContainerEpaDokument.DocumentEntryUniqueId) ?? filter.Inhalt;
                AlleDokumenteUngefiltert = alle;
                // The picker offers the creation time of every loaded document that has one,
                // including deleted and superseded ones.
                VarDateBesteTreffer = alle.Where(d => d.ContainerEpaDokument.CreationTime.HasValue).Select(d => d.ContainerEpaDokument.CreationTime.Value).ToList();
                Filtere();
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Laden der Dokumente");
                // On failure AlleDokumenteUngefiltert and the list stay as they were after the
                // last successful load.
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Laden der Dokumente", SubMessage = e.Message, Typ = ToastType.Error, Exc = e });
            }
            finally
            {
                BusyEvent?.Invoke(this, new BusyEventArgs { Busy = false });
            }
        }

        /// <summary>Shows only the documents EL handed over (by GUID, else by date and file).</summary>
        public void FilterAufDokumente(ElDokument[] dokumente)
        {
            // Needs a completed load, because Where on a null AlleDokumenteUngefiltert throws. A
            // GUID counts only when it is not blank; otherwise Te_spec must be non-blank, and both
            // the date and the file path must match.
            var filter = AlleDokumenteUngefiltert.Where(d => dokumente.Any(e =>
                    (!string.IsNullOrWhiteSpace(e.GUID) && e.GUID == d.ContainerEpaDokument.DocumentEntryUniqueId) ||
                    (!string.IsNullOrWhiteSpace(e.Te_spec) && e.Te__dat == d.DokDat && e.Te_spec == d.ContainerEpaDokument.Dateipfad)))
                .Select(d => new Filter<Dokument> { Inhalt = d, Gesetzt = true }).ToList();
            filter.ForEach(f => f.GesetztChanged += OnFilterGesetzt);
            // The new list replaces any earlier handed-over filters instead of adding to them.
            DokumentFilterListe = new ObservableCollection<Filter<Dokument>>(filter);
            Filtere();
        }

        public void InitCollections()
        {
            try
            {
                // A failed read is only logged, and the previous collections stay.
                Collections = new ObservableCollection<Collection>(_dokumentDataService.GetCollections());
                // This fills the collections only if documents are already loaded; otherwise they
                // stay empty until SetzeCollectionChanged runs after a load.
                SetzeCollectionChanged();
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Laden der Sammlungen");
            }
        }

        /// <summary>Fills the collections anew with the documents as they now stand.</summary>
        public void SetzeCollectionChanged()
        {
            // Returns until both the documents and the collections have been loaded.
            if (AlleDokumenteUngefiltert == null || Collections == null) return;
            // The content is cleared first so the refill holds only the documents of the current
            // load.
            foreach (var collection in Collections) collection.Content.Clear();
            _dokumentDataService.FillDocumentsInCollections(Collections, AlleDokumenteUngefiltert);
        }

        public void AddNewCollection(Collection collection)
        {
            // The database is written first, so a failed insert leaves the shown collections
            // unchanged.
            _dokumentDataService.InsertCollection(collection);
            Collections.Add(collection);
        }

        public void UpdateCollection(Collection collection)
        {
            _dokumentDataService.UpdateCollection(collection);
            var index = Collections.IndexOf(collection);
            // Writing the item back at its index makes the ObservableCollection raise a Replace
            // notification, so the view shows the changed collection. A collection not in the list
            // is only saved.
            if (index >= 0) Collections[index] = collection;
        }

        public void RemoveCollection(Collection collection)
        {
            _dokumentDataService.DeleteCollection(collection);
            Collections.Remove(collection);
            // Clearing the selection through the property also filters the list again, so the
            // documents of the removed collection are no longer the only ones shown.
            if (SelectedCollection == collection) SelectedCollection = null;
        }

        public void AddToCollection(Collection collection, Dokument dokument)
        {
            // A document with the same DocumentEntryUniqueId is already in the collection, so
            // nothing is saved twice.
            if (collection.Content.Any(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument.ContainerEpaDokument.DocumentEntryUniqueId))
                return;
            _dokumentDataService.InsertDokToCollection(collection, dokument);
            collection.Content.Add(dokument);
        }

        public async Task UpdateAfterDelete(Dokument dokument)
        {
            // The deleted document's ePA entry is dropped so the refresh does not merge it back.
            // With a null document, only entries whose id is null match.
            _epaDokumente.RemoveAll(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument?.ContainerEpaDokument.DocumentEntryUniqueId);
            await RefreshFromDatabase();
            // RefreshFromDatabase does not refill the collections, so this refill comes after it.
            SetzeCollectionChanged();
        }

        public async Task UpdateAfterInsert(Dokument dokument)
        {
            await RefreshFromDatabase();
            SetzeCollectionChanged();
            // Selects the new document in the filtered list. If the current filters hide it, the
            // selection becomes null.
            SelectedDokument = Dokumente.FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument?.ContainerEpaDokument.DocumentEntryUniqueId);
        }

        public async Task UpdateDokument(Dokument dokument)
        {
            await UpdateAfterInsert(dokument);
        }

        private async Task RufeEpaAb()
        {
            // One id ties the busy toast to the toast that ends it, either success or error.
            var toastId = IdGenerator.GibId();
            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "ePA wird abgerufen", Typ = ToastType.Busy, ID = toastId });
            try
            {
                var abfrage = await _gibEpaAbfrage();
                // Unsubscribing first keeps the handler attached only once when the same query
                // object comes back on each fetch.
                abfrage.AuthDateChangedEvent -= OnAuthDateChanged;
                abfrage.AuthDateChangedEvent += OnAuthDateChanged;
                var (alles, meldung) = await abfrage.RufeEpaAb();
                // A reported error ends the fetch and keeps the ePA entries of the last fetch.
                if (!string.IsNullOrWhiteSpace(meldung?.Fehler))
                {
                    ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Abruf der ePA", SubMessage = meldung.Fehler, Typ = ToastType.BusyError, ID = toastId });
                    return;
                }
                // The fetch replaces the earlier ePA entries entirely, and a null result counts as
                // empty. Each entry is wrapped as a document stored only in the ePA under the
                // current ElNr.
                _epaDokumente = (alles?.Dokumente ?? new List<ContainerEpaDokument>())
                    .Select(c => new Dokument { ContainerEpaDokument = c, Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Epa }, ElNr = _kontext.ElNr })
                    .ToList();
                // The refresh merges the new entries with the database entries.
                await RefreshFromDatabase();
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "ePA wurde abgerufen", Typ = ToastType.BusyEnd, ID = toastId });
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Abruf der ePA");
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Abruf der ePA", SubMessage = e.Message, Typ = ToastType.BusyError, ID = toastId, Exc = e });
            }
        }

        private void OnAuthDateChanged(object sender, DateTime ablauf) => AuthAblauf = ablauf;

        /// <summary>An ePA entry that EL holds too marks EL's entry; one EL lacks is listed as it is.</summary>
        private static void MergeEpaDokument(List<Dokument> alle, Dokument epaDok)
        {
            // Entries are matched by DocumentEntryUniqueId. Example: if the ePA and the database
            // both hold id X, the database entry gains Epa in its Speicherort and the ePA copy is
            // not listed. An ePA-only id Y is appended as it is.
            var lokal = alle.FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == epaDok.ContainerEpaDokument.DocumentEntryUniqueId);
            if (lokal == null)
            {
                alle.Add(epaDok);
                return;
            }
            lokal.Speicherort ??= new List<SpeicherortTyp>();
            // Epa is added only once, so repeated refreshes do not pile up entries.
            if (!lokal.Speicherort.Contains(SpeicherortTyp.Epa)) lokal.Speicherort.Add(SpeicherortTyp.Epa);
        }

        private void Filtere()
        {
            // Nothing is filtered before the first successful load.
            if (AlleDokumenteUngefiltert == null) return;
            // Every document listed as an older version of another is hidden. Only the newest
            // version of a chain stays visible.
            var revidiert = new HashSet<Dokument>(AlleDokumenteUngefiltert.SelectMany(d => d.AlteVersionen));
            // The filter lists are built from this base, so deleted, superseded and out-of-profile
            // documents never offer choices.
            var basis = AlleDokumenteUngefiltert.Where(d => !d.Deleted && !revidiert.Contains(d) && ImProfil(d)).ToList();
            var gefiltert = basis.Where(d => _filterChecker.TextFilterCheck(d, SuchText)
                                             && _filterChecker.OrtFilterCheck(d, OrtFilterListe)
                                             && _filterChecker.DatumFilterCheck(d, DatumFilter?.Inhalt)
                                             && _filterChecker.FachrichtungFilterCheck(d, FachrichtungFilterListe)
                                             && _filterChecker.ArtFilterCheck(d, ArtFilterListe)
                                             && _filterChecker.TypFilterCheck(d, TypFilterListe)
                                             && _filterChecker.AutorFilterCheck(d, AutorFilterListe)
                                             && _filterChecker.DokumentFilterCheck(d, DokumentFilterListe)
                                             && _filterChecker.LinkFilterCheck(d, LinkFilter)
                                             && _filterChecker.ElTypFilterCheck(d, ElTypFilterListe)
                                             && (SelectedCollection == null || SelectedCollection.Content.Contains(d)))
                             .OrderByDescending(d => d.DokDat);
            // The documents are chosen with the filter lists as they stood before the lists are
            // rebuilt below.
            Dokumente = new ObservableCollection<Dokument>(gefiltert);
            // Each list is rebuilt from the documents the other lists leave, keeping earlier
            // choices and attaching OnFilterGesetzt so a tick filters again. Each call creates new
            // collections, so the view is always told of the change.
            OrtFilterListe = new ObservableCollection<Filter<SpeicherortTyp>>(_filterListenAktualisierer.AktualisiereOrtListe(OnFilterGesetzt, OrtFilterListe, Auslese(basis, FilterTyp.Ort)));
            FachrichtungFilterListe = new ObservableCollection<Filter<IHEXDSpracticeSettingCode>>(_filterListenAktualisierer.AktualisiereFachrichtungListe(OnFilterGesetzt, FachrichtungFilterListe, Auslese(basis, FilterTyp.Fachrichtung)));
            ArtFilterListe = new ObservableCollection<Filter<IHEXDStypeCode>>(_filterListenAktualisierer.AktualisiereArtListe(OnFilterGesetzt, ArtFilterListe, Auslese(basis, FilterTyp.Art)));
            TypFilterListe = new ObservableCollection<Filter<IHEXDSclassCode>>(_filterListenAktualisierer.AktualisiereTypListe(OnFilterGesetzt, TypFilterListe, Auslese(basis, FilterTyp.Typ)));
            AutorFilterListe = new ObservableCollection<Filter<IheAutor>>(_filterListenAktualisierer.AktualisiereAutorListe(OnFilterGesetzt, AutorFilterListe, Auslese(basis, FilterTyp.Autor)));
            ElTypFilterListe = new ObservableCollection<Filter<string>>(_filterListenAktualisierer.AktualisiereElTypListe(OnFilterGesetzt, ElTypFilterListe, Auslese(basis, FilterTyp.ElDok)));
        }

        /// <summary>The documents that every filter list's choice leaves, but those of the list named.</summary>
        private List<Dokument> Auslese(List<Dokument> basis, FilterTyp ohne)
        {
            // Works on a copy, so the base passed in stays complete for the next list.
            var liste = new List<Dokument>(basis);
            if (ohne != FilterTyp.Ort) _filterListenSortierer.NachOrtAussortieren(liste, basis, OrtFilterListe);
            // The date and handed-over document filters narrow every list, since none of the lists
            // stands for them.
            _filterListenSortierer.NachDatumAussortieren(liste, basis, DatumFilter);
            if (ohne != FilterTyp.Fachrichtung) _filterListenSortierer.NachFachrichtungAussortieren(liste, basis, FachrichtungFilterListe);
            if (ohne != FilterTyp.Art) _filterListenSortierer.NachArtAussortieren(liste, basis, ArtFilterListe);
            if (ohne != FilterTyp.Typ) _filterListenSortierer.NachTypAussortieren(liste, basis, TypFilterListe);
            if (ohne != FilterTyp.Autor) _filterListenSortierer.NachAutorAussortieren(liste, basis, AutorFilterListe);
            if (ohne != FilterTyp.ElDok) _filterListenSortierer.NachElTypAussortieren(liste, basis, ElTypFilterListe);
            _filterListenSortierer.NachDokumentAussortieren(liste, basis, DokumentFilterListe);
            return liste;
        }

        /// <summary>
        /// Any filter being set or unset filters the list again.
        /// </summary>
        private void OnFilterGesetzt(object sender, bool gesetzt) => Filtere();

        /// <summary>Removing the date filter clears the date pickers too; the range they then report is dropped.</summary>
        private void OnDatumFilterGesetzt(object sender, bool gesetzt)
        {
            // The handler reacts to any change of the filter's state. It tells the view to clear
            // its pickers before the filter is dropped.
            DatumFilterEntferntEvent?.Invoke(this, EventArgs.Empty);
            DatumFilter = null;
            Filtere();
        }

        /// <summary>
        /// With the profile's permanent filter on, only the profile's own entries show, and entries of
        /// the excepted types; entries of no profile (ePA, xArchiv) always show.
        /// </summary>
        private bool ImProfil(Dokument dok)
        {
            // The profile match trims both sides and ignores case, so a document profile "ABC"
            // matches a current profile " abc ". Exceptions are compared with the type in upper
            // case.
            return _permanentFilter?.FilterAktiv != true || string.IsNullOrWhiteSpace(dok.DokPro)
                   || string.Equals(dok.DokPro.Trim(), _kontext.Profil?.Trim(), StringComparison.OrdinalIgnoreCase)
                   || _permanentFilter.Ausnahmen.Contains(dok.DokBed?.ToUpper());
        }

        /// <summary>Each linked document's ReferenceIdList holds its own id and the ids linked to it (dok_ref).</summary>
        private void SetzeLinks(List<Dokument> liste)
        {
            List<Tuple<string, string>> links;
            try
            {
                // If the links cannot be read, the error is logged and every ReferenceIdList stays
                // as it was loaded.
                links = _dokumentDataService.GetLinks();
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Laden der Verknüpfungen");
                return;
            }
            foreach (var dok in liste)
            {
                var id = dok.ContainerEpaDokument.DocumentEntryUniqueId;
                // Pairs count in both directions. Example: links (A,B) and (C,A) give A the list
                // [A, B, C] and give B the list [B, A].
                var verknuepft = links.Where(l => l.Item1 == id || l.Item2 == id).Select(l => l.Item1 == id ? l.Item2 : l.Item1).ToList();
                // Distinct removes repeats. A document linked only to itself ends with a count of
                // 1 and so does not count as linked.
                dok.ContainerEpaDokument.ReferenceIdList = verknuepft.Count == 0 ? new List<string>() : verknuepft.Prepend(id).Distinct().ToList();
            }
        }

        private static Dokument Vorgaenger(List<Dokument> alle, Dokument dok)
        {
            var relation = dok.ContainerEpaDokument.Relation;
            // Only a RevisionOf relation leads to a predecessor. Any other relation, or a target
            // not among the loaded documents, gives null.
            return relation?.RelationTyp == RelationshipTyp.RevisionOf
                ? alle.FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == relation.RelationTarget)
                : null;
        }

        private void BeendeLinkModus()
        {
            // Called after saving links and on cancel, so the view leaves link mode and the anchor
            // is released.
            LinkModus = false;
            _linkAnker = null;
            LinkEvent?.Invoke(this, false);
        }

        private void Toast(string text, ToastType typ)
        {
            // Short notices get a fixed ToastTime of 3.
            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = text, Typ = typ, ToastTime = 3 });
        }
    }
}
