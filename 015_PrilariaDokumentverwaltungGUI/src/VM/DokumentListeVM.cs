using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Epa;
using Prilaria.Logger;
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
    /// the chosen collection and the link filter. It hands the chosen document on to the details,
    /// the add form (edit, replace, upload) and the command centre (open, delete).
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

        private List<Dokument> _epaDokumente = new List<Dokument>();
        private ObservableCollection<Dokument> _dokumente = new ObservableCollection<Dokument>();
        private ObservableCollection<Collection> _collections = new ObservableCollection<Collection>();
        private Dokument _selectedDokument;
        private Collection _selectedCollection;
        private string _suchText;
        private bool _linkModus;
        private Dokument _linkAnker;
        private DateTime _authAblauf;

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
                if (SetProperty(ref _selectedCollection, value)) Filtere();
            }
        }

        public string SuchText
        {
            get => _suchText;
            set
            {
                if (SetProperty(ref _suchText, value)) Filtere();
            }
        }

        /// <summary>While set, the documents ticked in the list are linked to the one it started from.</summary>
        public bool LinkModus { get => _linkModus; private set => SetProperty(ref _linkModus, value); }

        public Filter<List<string>> LinkFilter { get; } = new Filter<List<string>> { Inhalt = new List<string>() };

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

            OeffnenCommand = new RelayCommand(() => _kommandoZentrale.OpenDokument(SelectedDokument), () => SelectedDokument != null);
            DetailsCommand = new RelayCommand(() => ZeigeDetailEvent?.Invoke(this, SelectedDokument), () => SelectedDokument != null);
            BearbeitenCommand = new RelayCommand(() =>
                DatenBearbeitenEvent?.Invoke(this, new MetadatenEventArgs { Dokument = SelectedDokument, Funktion = HinzuVmEnum.Bearbeiten }),
                () => SelectedDokument != null && SelectedDokument.DokBed != EintragTyp.Videobild);
            ReplaceCommand = new RelayCommand(() => ReplaceEvent?.Invoke(this, SelectedDokument),
                () => SelectedDokument != null && SelectedDokument.Speicherort?.Contains(SpeicherortTyp.Lokal) == true);
            // Before an upload the form checks the metadata the ePA requires.
            UploadEpaCommand = new RelayCommand(() =>
                DokMetadatenEvent?.Invoke(this, new MetadatenEventArgs { Dokument = SelectedDokument, Funktion = HinzuVmEnum.UploadEpa }),
                () => EpaAllowed && SelectedDokument != null && SelectedDokument.Speicherort?.Contains(SpeicherortTyp.Epa) != true);
            DeleteCommand = new RelayCommand(async () =>
            {
                var dok = SelectedDokument;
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
            SaveLinkCommand = new RelayCommand(() =>
            {
                var auswahl = new List<Dokument> { _linkAnker };
                if (SelectedDokument != null && SelectedDokument != _linkAnker) auswahl.Add(SelectedDokument);
                if (auswahl.Count > 1)
                {
                    _dokumentDataService.SaveLinks(auswahl);
                    Toast("Dokumente wurden verknüpft", ToastType.Info);
                }
                BeendeLinkModus();
            });
            CancelLinkCommand = new RelayCommand(() =>
            {
                if (LinkModus) BeendeLinkModus();
            });
            DeleteLinkCommand = new RelayCommand(() =>
            {
                if (AreYouSureDeleteLinkFunc == null || AreYouSureDeleteLinkFunc("Verknüpfungen lösen?", "Sollen alle Verknüpfungen des Dokuments gelöst werden?"))
                {
                    _dokumentDataService.DeleteLinks(SelectedDokument);
                    Toast("Verknüpfungen wurden gelöst", ToastType.Info);
                }
            }, () => SelectedDokument != null);
            RemoveFromCollectionCommand = new RelayCommand(() =>
            {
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
            BusyEvent?.Invoke(this, new BusyEventArgs { Busy = true, Text = "Dokumente werden geladen" });
            try
            {
                var alle = await Task.Run(() =>
                {
                    var liste = _relationshipManager.SetRelationships(_dokumentDataService.GibAlleDokumente(), _dokumentDataService.GibBeDokumente(),
                                                                      _dokumentDataService.GibTeDokumente(), _dokumentDataService.GibEabDokumente());
                    if (_dokumentDataService.IsXArchiv())
                        liste.AddRange(_dokumentDataService.GetXarchivDokumente());
                    return liste;
                });
                foreach (var epaDok in _epaDokumente)
                    MergeEpaDokument(alle, epaDok);
                AlleDokumenteUngefiltert = alle;
                Filtere();
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler beim Laden der Dokumente");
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
            var ids = AlleDokumenteUngefiltert.Where(d => dokumente.Any(e =>
                    (!string.IsNullOrWhiteSpace(e.GUID) && e.GUID == d.ContainerEpaDokument.DocumentEntryUniqueId) ||
                    (!string.IsNullOrWhiteSpace(e.Te_spec) && e.Te__dat == d.DokDat && e.Te_spec == d.ContainerEpaDokument.Dateipfad)))
                .Select(d => d.ContainerEpaDokument.DocumentEntryUniqueId).ToList();
            LinkFilter.Inhalt = ids;
            LinkFilter.Gesetzt = true;
            Filtere();
        }

        public void InitCollections()
        {
            try
            {
                Collections = new ObservableCollection<Collection>(_dokumentDataService.GetCollections());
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
            if (AlleDokumenteUngefiltert == null || Collections == null) return;
            foreach (var collection in Collections) collection.Content.Clear();
            _dokumentDataService.FillDocumentsInCollections(Collections, AlleDokumenteUngefiltert);
        }

        public void AddNewCollection(Collection collection)
        {
            _dokumentDataService.InsertCollection(collection);
            Collections.Add(collection);
        }

        public void UpdateCollection(Collection collection)
        {
            _dokumentDataService.UpdateCollection(collection);
            var index = Collections.IndexOf(collection);
            if (index >= 0) Collections[index] = collection;
        }

        public void RemoveCollection(Collection collection)
        {
            _dokumentDataService.DeleteCollection(collection);
            Collections.Remove(collection);
            if (SelectedCollection == collection) SelectedCollection = null;
        }

        public void AddToCollection(Collection collection, Dokument dokument)
        {
            if (collection.Content.Any(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument.ContainerEpaDokument.DocumentEntryUniqueId))
                return;
            _dokumentDataService.InsertDokToCollection(collection, dokument);
            collection.Content.Add(dokument);
        }

        public async Task UpdateAfterDelete(Dokument dokument)
        {
            _epaDokumente.RemoveAll(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument?.ContainerEpaDokument.DocumentEntryUniqueId);
            await RefreshFromDatabase();
            SetzeCollectionChanged();
        }

        public async Task UpdateAfterInsert(Dokument dokument)
        {
            await RefreshFromDatabase();
            SetzeCollectionChanged();
            SelectedDokument = Dokumente.FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dokument?.ContainerEpaDokument.DocumentEntryUniqueId);
        }

        public async Task UpdateDokument(Dokument dokument)
        {
            await UpdateAfterInsert(dokument);
        }

        private async Task RufeEpaAb()
        {
            var toastId = IdGenerator.GibId();
            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "ePA wird abgerufen", Typ = ToastType.Busy, ID = toastId });
            try
            {
                var abfrage = await _gibEpaAbfrage();
                abfrage.AuthDateChangedEvent -= OnAuthDateChanged;
                abfrage.AuthDateChangedEvent += OnAuthDateChanged;
                var (alles, meldung) = await abfrage.RufeEpaAb();
                if (!string.IsNullOrWhiteSpace(meldung?.Fehler))
                {
                    ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Abruf der ePA", SubMessage = meldung.Fehler, Typ = ToastType.BusyError, ID = toastId });
                    return;
                }
                _epaDokumente = (alles?.Dokumente ?? new List<ContainerEpaDokument>())
                    .Select(c => new Dokument { ContainerEpaDokument = c, Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Epa }, ElNr = _kontext.ElNr })
                    .ToList();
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
            var lokal = alle.FirstOrDefault(x => x.ContainerEpaDokument.DocumentEntryUniqueId == epaDok.ContainerEpaDokument.DocumentEntryUniqueId);
            if (lokal == null)
            {
                alle.Add(epaDok);
                return;
            }
            lokal.Speicherort ??= new List<SpeicherortTyp>();
            if (!lokal.Speicherort.Contains(SpeicherortTyp.Epa)) lokal.Speicherort.Add(SpeicherortTyp.Epa);
        }

        private void Filtere()
        {
            if (AlleDokumenteUngefiltert == null) return;
            var gefiltert = AlleDokumenteUngefiltert.Where(d => !d.Deleted
                                                               && _filterChecker.TextFilterCheck(d, SuchText)
                                                               && _filterChecker.LinkFilterCheck(d, LinkFilter)
                                                               && (SelectedCollection == null || SelectedCollection.Content.Contains(d)))
                                                    .OrderByDescending(d => d.DokDat);
            Dokumente = new ObservableCollection<Dokument>(gefiltert);
        }

        private void BeendeLinkModus()
        {
            LinkModus = false;
            _linkAnker = null;
            LinkEvent?.Invoke(this, false);
        }

        private void Toast(string text, ToastType typ)
        {
            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = text, Typ = typ, ToastTime = 3 });
        }
    }
}
