using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Logger;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Prilaria.VideoCapture;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    /// <summary>Where the files of step 2 come from (UnterStufe).</summary>
    public enum HinzuVmEnumUnter
    {
        Oeffnen = 1,
        Scanner = 2,
        Videoquelle = 3
    }

    /// <summary>
    /// The add form in its steps: 1 choose the source, 2 the files (from the PC, the scanner or a
    /// camera), 3 the metadata, then save into EL (and, for an upload, into the ePA). The same form
    /// edits the metadata of a document (Bearbeiten), checks them before an upload (UploadEpa) and
    /// replaces a document's file by a new one (Replace).
    /// </summary>
    public class DokumentHinzuVM : BindableBase
    {
        private const string MoveDocumentsKey = "DokumentVerwaltungMoveDocuments";

        private readonly IDokumentDataService _dokumentDataService;
        private readonly Kontext _kontext;
        private readonly IDateiSpeicherung _dateiSpeicherung;
        private readonly Action<bool, Dokument> _declareChange;
        private readonly IKommandoZentrale _kommandoZentrale;
        private readonly IPfadHelfer _pfadHelfer;
        private readonly IIniHelfer _iniHelfer;
        private readonly Func<ObservableCollection<Collection>> _gibCollections;

        private int _stufe = 1;
        private int _unterStufe;
        private HinzuVmEnum _funktion = HinzuVmEnum.Hinzufuegen;
        private ObservableCollection<DokumentVM> _dokumente = new ObservableCollection<DokumentVM>();
        private ObservableCollection<ImageCapture> _videoCaptures = new ObservableCollection<ImageCapture>();
        private Vorgabe _aktivierteVorgabe;
        private string _einzeldokumentVorschau;
        private string _scanPfad;
        private Dokument _zuErsetzen;
        private bool _moveDocuments;
        private DateTime _authAblauf;
        private ObservableCollection<IheAutor> _autorListe;
        private Dictionary<string, Dokument> _musterListe;
        private Dokument _aktivesMuster;

        public event AdornerEventHandler AdornerEvent;
        public event EventHandler<Tuple<int, int>> StufeChangedEvent;
        public event ToastEventHandler ToastEvent;
        public event EventHandler<Dokument> ZurListeEvent;
        public event EventHandler<Dokument> DokumentUpdatedEvent;

        public ILogger Logger { get; }
        public string IniPfad => Path.Combine(_kontext.ElPfad, "elwin.ini");
        public string Station => _kontext.Station;

        public Func<string, string, bool> AreYouSureDeleteFunc { get; set; }
        public Action OnNoScannerAction { get; set; }
        public bool EpaAllowed { get; set; }
        public DateTime AuthAblauf { get => _authAblauf; set => SetProperty(ref _authAblauf, value); }

        /// <summary>Set when the metadata form opens, so that it shows what is missing at once.</summary>
        public bool ValidateOnLoaded { get; set; }

        public int KleinsteStufe { get; set; } = 1;
        public int GroessteStufe { get; set; } = 4;

        public int Stufe
        {
            get => _stufe;
            set
            {
                var alt = _stufe;
                if (SetProperty(ref _stufe, value))
                    StufeChangedEvent?.Invoke(this, new Tuple<int, int>(alt, value));
            }
        }

        public int UnterStufe { get => _unterStufe; set => SetProperty(ref _unterStufe, value); }

        public HinzuVmEnum Funktion { get => _funktion; set => SetProperty(ref _funktion, value); }

        public ObservableCollection<DokumentVM> Dokumente
        {
            get => _dokumente;
            set
            {
                SetProperty(ref _dokumente, value);
                RaisePropertyChanged(nameof(Metadaten));
            }
        }

        /// <summary>The metadata the form edits: those of the first document; saving gives them to all.</summary>
        public ContainerEpaDokument Metadaten => Dokumente?.FirstOrDefault()?.Dokument.ContainerEpaDokument;

        public IEnumerable<IHEXDSclassCode> TypListe => IHEXDSclassCode.Alle;
        public IEnumerable<IHEXDStypeCode> ArtListe => IHEXDStypeCode.Alle;
        public IEnumerable<LanguageCode> SprachListe => (LanguageCode[])System.Enum.GetValues(typeof(LanguageCode));
        public IEnumerable<IHEXDShealthcareFacilityTypeCode> EinrichtungsartListe => IHEXDShealthcareFacilityTypeCode.Alle;
        public IEnumerable<IHEXDSpracticeSettingCode> FachrichtungListe => IHEXDSpracticeSettingCode.Alle;
        public IEnumerable<IHEXDSformatCodeDE> FormatCodeListe => IHEXDSformatCodeDE.Alle;
        public List<Filter<IHEXDSconfidentialityCode>> VertraulichkeitAuswahl => Auswahl(IHEXDSconfidentialityCode.Alle, Metadaten?.ConfidentialityCode);
        public List<Filter<IHEXDSeventCodeList>> EreignisAuswahl => Auswahl(IHEXDSeventCodeList.Alle, Metadaten?.Ereignis);
        public IEnumerable<Vorgabe> VorgabenListe => new Vorgabe().AlleVorgabenGruppiert.Select(x => x.Item1);

        /// <summary>The authors EL knows: those of its stored documents and the Mandant's doctors.</summary>
        public ObservableCollection<IheAutor> AutorListe => _autorListe ??= Lade(() =>
        {
            var autoren = _dokumentDataService.GibAlleAutoren();
            foreach (var arzt in _dokumentDataService.GibAerzteMandant())
            {
                var autor = new IheAutor { Identifier = arzt.bs_lanr, Nachname = arzt.bs_name, Vorname = arzt.bs_vorn, Namensvorsatz = arzt.bs__tit, AutorGuid = Guid.NewGuid().ToString() };
                if (!autoren.Contains(autor)) autoren.Add(autor);
            }
            return autoren;
        }, "Autoren");

        /// <summary>The templates: documents stored under a template name (dok_must).</summary>
        public Dictionary<string, Dokument> MusterListe => _musterListe ??= Lade(_dokumentDataService.GibAlleMuster, "Muster");

        /// <summary>A chosen template gives its metadata to the documents.</summary>
        public Dokument AktivesMuster
        {
            get => _aktivesMuster;
            set
            {
                SetProperty(ref _aktivesMuster, value);
                if (value == null || Dokumente == null) return;
                var muster = value.ContainerEpaDokument;
                foreach (var dok in Dokumente.Select(x => x.Dokument.ContainerEpaDokument))
                {
                    dok.Typ = muster.Typ ?? dok.Typ;
                    dok.Art = muster.Art ?? dok.Art;
                    dok.FormatCode = muster.FormatCode ?? dok.FormatCode;
                    dok.Sprache = muster.Sprache ?? dok.Sprache;
                    dok.Einrichtungsart = muster.Einrichtungsart ?? dok.Einrichtungsart;
                    dok.Fachrichtung = muster.Fachrichtung ?? dok.Fachrichtung;
                    dok.Kommentare = muster.Kommentare ?? dok.Kommentare;
                    dok.ConfidentialityCode = new ObservableCollection<IHEXDSconfidentialityCode>(muster.ConfidentialityCode);
                    dok.Ereignis = new ObservableCollection<IHEXDSeventCodeList>(muster.Ereignis);
                    dok.Autor = new ObservableCollection<IheAutor>(muster.Autor);
                }
                RaisePropertyChanged(nameof(Metadaten));
            }
        }

        public ObservableCollection<ImageCapture> VideoCaptures { get => _videoCaptures; set => SetProperty(ref _videoCaptures, value); }

        public string EinzeldokumentVorschau { get => _einzeldokumentVorschau; set => SetProperty(ref _einzeldokumentVorschau, value); }

        /// <summary>The TE entry that the new document replaces, if any.</summary>
        public Dokument AltesTeDokument { get; set; }

        /// <summary>A chosen preset fills the codes of the metadata.</summary>
        public Vorgabe AktivierteVorgabe
        {
            get => _aktivierteVorgabe;
            set
            {
                SetProperty(ref _aktivierteVorgabe, value);
                if (value == null || Dokumente == null) return;
                foreach (var dok in Dokumente.Select(x => x.Dokument.ContainerEpaDokument))
                {
                    dok.FormatCode = value.FormatCode ?? dok.FormatCode;
                    dok.Typ = value.ClassCode ?? dok.Typ;
                    dok.Art = value.TypeCode ?? dok.Art;
                    if (value.EventCode != null) dok.Ereignis = new ObservableCollection<IHEXDSeventCodeList> { value.EventCode };
                    dok.MimeType = value.MimeType ?? dok.MimeType;
                }
                RaisePropertyChanged(nameof(Metadaten));
            }
        }

        public string ScanPfad { get => _scanPfad; set => SetProperty(ref _scanPfad, value); }

        /// <summary>ScanControl asks for the path of each new scan.</summary>
        public Func<string> GibScanPfadFunc => () =>
        {
            var ordner = Path.Combine(Path.GetTempPath(), "elScan");
            Directory.CreateDirectory(ordner);
            return Path.Combine(ordner, Guid.NewGuid().ToString("N") + ".tif");
        };

        public Action<IEnumerable<string>> VideoWeiterAction => pfade => UebernehmeDateien(pfade, EintragTyp.Videobild);

        public Action<ToastEventArgs> ToastAction => e => ToastEvent?.Invoke(this, e);

        public ICommand DateiOeffnenCommand { get; }
        public ICommand ScannerCommand { get; }
        public ICommand VideoquelleCommand { get; }
        public ICommand DateienWaehlenCommand { get; }
        public ICommand EntfernenCommand { get; }
        public ICommand ScanWeiterCommand { get; }
        public ICommand WeiterCommand { get; }
        public ICommand ZurueckCommand { get; }
        public ICommand SpeichernCommand { get; }
        public ICommand AutorHinzuCommand { get; }
        public ICommand AutorEntfernenCommand { get; }

        public DokumentHinzuVM(IDokumentDataService dokumentDataService, Kontext kontext, IDateiSpeicherung dateiSpeicherung, ILogger logger,
                               Action<bool, Dokument> declareChange, IKommandoZentrale kommandoZentrale, IPfadHelfer pfadHelfer,
                               IIniHelfer iniHelfer, Func<ObservableCollection<Collection>> gibCollections)
        {
            _dokumentDataService = dokumentDataService;
            _kontext = kontext;
            _dateiSpeicherung = dateiSpeicherung;
            Logger = logger;
            _declareChange = declareChange;
            _kommandoZentrale = kommandoZentrale;
            _pfadHelfer = pfadHelfer;
            _iniHelfer = iniHelfer;
            _gibCollections = gibCollections;
            try { _moveDocuments = _iniHelfer.ReadValue(_kontext.Station + "-SysOptions", MoveDocumentsKey) == "J"; } catch (Exception) { }

            DateiOeffnenCommand = new RelayCommand(() => ZuStufeZwei(HinzuVmEnumUnter.Oeffnen));
            ScannerCommand = new RelayCommand(() => ZuStufeZwei(HinzuVmEnumUnter.Scanner));
            VideoquelleCommand = new RelayCommand(() => ZuStufeZwei(HinzuVmEnumUnter.Videoquelle));
            DateienWaehlenCommand = new RelayCommand(() =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = Funktion != HinzuVmEnum.Replace, Title = "Dokument wählen" };
                if (dialog.ShowDialog() == true)
                {
                    foreach (var pfad in dialog.FileNames)
                        Dokumente.Add(NeuesDokument(pfad, EintragTyp.Dokument));
                    RaisePropertyChanged(nameof(Metadaten));
                }
            });
            EntfernenCommand = new RelayCommand(() =>
            {
                var auswahl = Dokumente.Where(x => x.IsSelected).ToList();
                if (auswahl.Count > 0 && (AreYouSureDeleteFunc == null || AreYouSureDeleteFunc("Entfernen?", "Sollen die gewählten Dateien aus der Auswahl entfernt werden?")))
                {
                    foreach (var dok in auswahl) Dokumente.Remove(dok);
                    RaisePropertyChanged(nameof(Metadaten));
                }
            });
            ScanWeiterCommand = new RelayCommand(() =>
            {
                if (!string.IsNullOrWhiteSpace(ScanPfad))
                    UebernehmeDateien(new[] { ScanPfad }, EintragTyp.Dokument);
            });
            WeiterCommand = new RelayCommand(() => Stufe = 3, () => Dokumente != null && Dokumente.Count > 0);
            ZurueckCommand = new RelayCommand(() =>
            {
                ClearAllErrors();
                if (Stufe <= KleinsteStufe || Funktion == HinzuVmEnum.Bearbeiten || Funktion == HinzuVmEnum.UploadEpa)
                    ZurListeEvent?.Invoke(this, null);
                else
                    Stufe--;
            });
            SpeichernCommand = new RelayCommand(async () => await Speichern(), () => Dokumente != null && Dokumente.Count > 0);
            AutorHinzuCommand = new RelayCommand<IheAutor>(autor =>
            {
                if (autor != null && Metadaten?.Autor.Contains(autor) == false) Metadaten.Autor.Add(autor);
            });
            AutorEntfernenCommand = new RelayCommand<IheAutor>(autor => Metadaten?.Autor.Remove(autor));
            // The ticked codes follow the metadata shown.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != nameof(Metadaten)) return;
                RaisePropertyChanged(nameof(VertraulichkeitAuswahl));
                RaisePropertyChanged(nameof(EreignisAuswahl));
            };
        }

        /// <summary>
        /// Null starts the form anew (no files, step 1); a document opens its metadata (edit,
        /// upload) or, to replace it, the choice of the new file. With raiseStufe false the step is
        /// reset without the view being rebuilt.
        /// </summary>
        public void SetzeDokument(Dokument dokument, bool raiseStufe = true)
        {
            _zuErsetzen = null;
            AktivesMuster = null;
            int stufe;
            if (dokument == null)
            {
                Dokumente = new ObservableCollection<DokumentVM>();
                EinzeldokumentVorschau = "";
                stufe = 1;
            }
            else if (Funktion == HinzuVmEnum.Replace)
            {
                _zuErsetzen = dokument;
                Dokumente = new ObservableCollection<DokumentVM>();
                stufe = 1;
            }
            else
            {
                Dokumente = new ObservableCollection<DokumentVM> { new DokumentVM { Dokument = dokument } };
                EinzeldokumentVorschau = dokument.ContainerEpaDokument?.Dateipfad;
                stufe = 3;
            }
            UnterStufe = 0;
            if (raiseStufe)
                Stufe = stufe;
            else
                _stufe = stufe;
        }

        /// <summary>Marks each missing ePA field in the form; true when none is missing.</summary>
        public bool Validiere()
        {
            var gueltig = true;
            foreach (var dok in Dokumente.Select(x => x.Dokument.ContainerEpaDokument))
            {
                var fehlend = new Dictionary<HinzuPropertyTyp, bool>
                {
                    { HinzuPropertyTyp.Titel, string.IsNullOrWhiteSpace(dok.Titel) },
                    { HinzuPropertyTyp.Zeitpunkt, !dok.CreationTime.HasValue },
                    { HinzuPropertyTyp.Typ, dok.Typ == null },
                    { HinzuPropertyTyp.Art, dok.Art == null },
                    { HinzuPropertyTyp.Sprache, !dok.Sprache.HasValue },
                    { HinzuPropertyTyp.ArtDerEinrichtung, dok.Einrichtungsart == null },
                    { HinzuPropertyTyp.Fachrichtung, dok.Fachrichtung == null },
                    { HinzuPropertyTyp.Formatcode, dok.FormatCode == null },
                    { HinzuPropertyTyp.Vertraulichkeit, dok.ConfidentialityCode == null || dok.ConfidentialityCode.Count < 1 },
                    { HinzuPropertyTyp.Autoren, dok.Autor == null || dok.Autor.Count < 1 },
                };
                foreach (var feld in fehlend)
                {
                    AdornerEvent?.Invoke(this, new AdornerEventArgs { Property = feld.Key, Activate = feld.Value });
                    gueltig &= !feld.Value;
                }
            }
            return gueltig;
        }

        public void ClearAllErrors()
        {
            foreach (HinzuPropertyTyp feld in System.Enum.GetValues(typeof(HinzuPropertyTyp)))
                AdornerEvent?.Invoke(this, new AdornerEventArgs { Property = feld, Activate = false });
        }

        /// <summary>Whether a file taken from the PC is moved (its original deleted) rather than copied; kept per station.</summary>
        public void SetMoveDocuments(bool verschieben)
        {
            _moveDocuments = verschieben;
            _iniHelfer.WriteValue(_kontext.Station + "-SysOptions", MoveDocumentsKey, verschieben ? "J" : "N");
        }

        /// <summary>Each value as a choice to tick; ticking adds it to the metadata's list, unticking removes it.</summary>
        private static List<Filter<T>> Auswahl<T>(IEnumerable<T> alle, ObservableCollection<T> gewaehlt)
        {
            return (alle ?? Enumerable.Empty<T>()).Select(wert =>
            {
                var filter = new Filter<T> { Inhalt = wert, Gesetzt = gewaehlt?.Contains(wert) == true };
                filter.GesetztChanged += (s, an) =>
                {
                    if (!an) gewaehlt?.Remove(wert);
                    else if (gewaehlt?.Contains(wert) == false) gewaehlt.Add(wert);
                };
                return filter;
            }).ToList();
        }

        private T Lade<T>(Func<T> lesen, string was) where T : new()
        {
            try
            {
                return lesen();
            }
            catch (Exception e)
            {
                Logger?.Error(e, "Fehler beim Laden der " + was);
                return new T();
            }
        }

        /// <summary>
        /// Stores edited metadata as a new entry that revises the one edited, as 014's SetDeleted
        /// writes its revising entry; the old one stays as the old version, deprecated where dok_dok
        /// holds it (a TE, BE or eArztbrief entry carries AlteTeDaten instead). Both changes are
        /// declared as a replacement's are, and the old one heads the new version's older versions.
        /// </summary>
        private void SpeichereAenderung(Dokument dok)
        {
            var alt = Kopie(dok);
            alt.ContainerEpaDokument = Kopie(dok.ContainerEpaDokument);
            var alteId = alt.ContainerEpaDokument.DocumentEntryUniqueId;
            dok.ContainerEpaDokument.Relation = new Relationship { RelationTyp = RelationshipTyp.RevisionOf, RelationTarget = alteId };
            dok.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();
            _dokumentDataService.UpdateDokument(dok);
            if (dok.AlteTeDaten == null)
                _dokumentDataService.VeralteDokumente(new List<string> { alteId });
            _declareChange(false, alt);
            _declareChange(true, dok);
            dok.AlteVersionen = dok.AlteVersionen.Prepend(alt).ToList();
        }

        /// <summary>A shallow copy: the edited entry under its old id, before it becomes the new version.</summary>
        private static T Kopie<T>(T quelle) => (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(quelle, null);

        private void ZuStufeZwei(HinzuVmEnumUnter quelle)
        {
            UnterStufe = (int)quelle;
            if (Stufe == 2)
                StufeChangedEvent?.Invoke(this, new Tuple<int, int>(2, 2));
            else
                Stufe = 2;
        }

        private void UebernehmeDateien(IEnumerable<string> pfade, string eintragTyp)
        {
            foreach (var pfad in pfade)
                Dokumente.Add(NeuesDokument(pfad, eintragTyp));
            if (Dokumente.Count == 1) EinzeldokumentVorschau = Dokumente[0].DateiPfad;
            RaisePropertyChanged(nameof(Metadaten));
            Stufe = 3;
        }

        private DokumentVM NeuesDokument(string pfad, string eintragTyp)
        {
            var vorlage = _zuErsetzen?.ContainerEpaDokument;
            var container = new ContainerEpaDokument
            {
                Titel = vorlage?.Titel ?? Path.GetFileNameWithoutExtension(pfad),
                Typ = vorlage?.Typ,
                Art = vorlage?.Art,
                MimeType = MimeMapping.GetMimeMapping(Path.GetFileName(pfad)),
                // A new entry is the current one (dok_stat "A"), as BeService sets it; a replacement revises the old.
                Status = true,
                Relation = vorlage == null ? null : new Relationship { RelationTyp = RelationshipTyp.RevisionOf, RelationTarget = vorlage.DocumentEntryUniqueId }
            };
            return new DokumentVM
            {
                Dokument = new Dokument
                {
                    ContainerEpaDokument = container,
                    ElNr = _kontext.ElNr,
                    DokBed = eintragTyp,
                    DokDat = DateTime.Today,
                    Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Lokal }
                },
                DateiPfad = pfad
            };
        }

        private async Task Speichern()
        {
            var doks = Dokumente.Select(x => x.Dokument).ToList();
            try
            {
                if (Funktion == HinzuVmEnum.UploadEpa)
                {
                    if (!Validiere()) return;
                    SpeichereAenderung(doks[0]);
                    if (await _kommandoZentrale.SingleUploadEpa(doks[0]))
                        _dokumentDataService.AktualisiereSpeicherort(doks[0]);
                    DokumentUpdatedEvent?.Invoke(this, doks[0]);
                    ZurListeEvent?.Invoke(this, doks[0]);
                    return;
                }
                if (string.IsNullOrWhiteSpace(Metadaten?.Titel))
                {
                    AdornerEvent?.Invoke(this, new AdornerEventArgs { Property = HinzuPropertyTyp.Titel, Activate = true });
                    return;
                }
                if (Funktion == HinzuVmEnum.Bearbeiten)
                {
                    SpeichereAenderung(doks[0]);
                    DokumentUpdatedEvent?.Invoke(this, doks[0]);
                    ZurListeEvent?.Invoke(this, doks[0]);
                    return;
                }

                var verschoben = new List<string>();
                foreach (var dok in doks)
                {
                    var container = dok.ContainerEpaDokument;
                    container.Titel = string.IsNullOrWhiteSpace(container.Titel) ? Metadaten.Titel : container.Titel;
                    container.Typ ??= Metadaten.Typ;
                    container.Art ??= Metadaten.Art;
                    container.CreationTime ??= Metadaten.CreationTime;
                    container.Sprache ??= Metadaten.Sprache;
                    container.Einrichtungsart ??= Metadaten.Einrichtungsart;
                    container.Fachrichtung ??= Metadaten.Fachrichtung;
                    container.FormatCode ??= Metadaten.FormatCode;
                    if (container.ConfidentialityCode.Count == 0) container.ConfidentialityCode = new ObservableCollection<IHEXDSconfidentialityCode>(Metadaten.ConfidentialityCode);
                    if (container.Autor.Count == 0) container.Autor = new ObservableCollection<IheAutor>(Metadaten.Autor);
                    if (string.IsNullOrWhiteSpace(container.DocumentEntryUniqueId))
                        container.DocumentEntryUniqueId = Oid.NeueDokumentOid();
                    var quelle = container.Dateipfad;
                    container.Dateipfad = _dateiSpeicherung.SpeicherDateiLokal(quelle)
                                          ?? throw new IOException($"Die Datei {quelle} konnte nicht in EL gespeichert werden.");
                    if (_moveDocuments && Funktion == HinzuVmEnum.Hinzufuegen && UnterStufe == (int)HinzuVmEnumUnter.Oeffnen && File.Exists(container.Dateipfad))
                        verschoben.Add(quelle);
                    dok.DokText = container.Titel;
                    dok.AlteTeDaten = AltesTeDokument;
                }
                _dokumentDataService.SchreibeDokumente(null, doks.ToArray());
                verschoben.ForEach(File.Delete);
                if (_zuErsetzen != null)
                {
                    _dokumentDataService.VeralteDokumente(new List<string> { _zuErsetzen.ContainerEpaDokument.DocumentEntryUniqueId });
                    _declareChange(false, _zuErsetzen);
                }
                foreach (var dok in doks)
                    _declareChange(true, dok);
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = doks.Count == 1 ? "Dokument wurde gespeichert" : $"{doks.Count} Dokumente wurden gespeichert", Typ = ToastType.Info, ToastTime = 3 });
                ZurListeEvent?.Invoke(this, doks[0]);
            }
            catch (Exception e)
            {
                Logger?.Error(e, "Fehler beim Speichern des Dokuments");
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Speichern des Dokuments", SubMessage = e.Message, Typ = ToastType.Error, Exc = e });
            }
        }
    }
}
