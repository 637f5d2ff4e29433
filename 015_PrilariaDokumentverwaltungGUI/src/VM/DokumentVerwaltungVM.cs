/*
 * Coordinates the document management screen: it holds the add/edit, list and detail view models,
 * switches which one is active and hands it to the ViewManager, and turns their events into
 * navigation. Busy state and toasts from the child view models and the command centre are
 * funnelled into its own IsBusy, BusyText and ToastEvent. Sidebar collapse flags are toggled by
 * commands and stored as J/N values in an INI section named after the station, and are read back
 * at the end of construction.
 */
using Prilaria.Common;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Logger;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prilaria.VideoCapture;
using Prilaria.Common.Wpf.Command;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    public class DokumentVerwaltungVM : BindableBase
    {
        #region Sidebar Properties and Commands

        /// <summary>
        /// Child view models and settings come from the wiring constructor; the parameterless
        /// constructor leaves them null.
        /// </summary>
        private readonly DokumentHinzuVM? _hinzuVM;

        private readonly DokumentListeVM? _listeVM;
        private readonly DokumentDetailVM? _detailVM;
        private readonly IIniHelfer? _iniHelfer;
        private readonly Kontext? _kontext;
        private bool _sidebarAutoCollapse;
        private bool _sidebarMinimized;

        #endregion

        #region Events

        public event ToastEventHandler? ToastEvent;

        #endregion

        #region Properties

        public ILogger? Logger { get; private set; }

        public bool SidebarAutoCollapse
        {
            get => _sidebarAutoCollapse;
            set => SetProperty(ref _sidebarAutoCollapse, value);
        }

        public bool SidebarMinimized
        {
            get => _sidebarMinimized;
            set => SetProperty(ref _sidebarMinimized, value);
        }

        /// <summary>
        /// Gates the lazy database load in ActivateListeVm and the matching check in the
        /// ZurListeEvent handler; no code in this class assigns it.
        /// </summary>
        public bool VerwaltungViewLoaded { get; set; }
        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private string _busyText;

        public string BusyText
        {
            get => _busyText;
            set => SetProperty(ref _busyText, value);
        }

        /// <summary>
        /// Derives the heading from the runtime type of ActiveVM; any other value, including null,
        /// yields an empty string. It has no notification of its own, so each activation raises
        /// Title's change together with ActiveVM's.
        /// </summary>
        public string Title
        {
            get
            {
                if (ActiveVM is DokumentHinzuVM)
                {
                    return "Dokument hinzufügen";
                }
                else if (ActiveVM is DokumentListeVM)
                {
                    return "Dokumentenliste";
                }
                else if (ActiveVM is DokumentDetailVM)
                {
                    return "Dokument-Details";
                }
                return string.Empty;
            }
        }
        public object? ActiveVM { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Before switching to the add/edit view, a pending link action on the list is cancelled if
        /// the list is the active view, and the video capture state and temp folder are cleared.
        /// </summary>
        public void ActivateHinzuVM(DokumentHinzuVM hinzuVM)
        {
            (ActiveVM as DokumentListeVM)?.CancelLinkCommand.Execute(null);
            ResetVideoCaptures();
            ActiveVM = hinzuVM;
            RaisePropertyChanged(nameof(ActiveVM));
            RaisePropertyChanged(nameof(this.Title));
            TheViewManager?.SetzeVm(hinzuVM);
        }

        /// <summary>
        /// Clears the add/edit view's validation errors but, unlike the other two activations,
        /// leaves its captures alone.
        /// </summary>
        public void ActivateDetailVM(DokumentDetailVM detailVM)
        {
            _hinzuVM?.ClearAllErrors();
            ActiveVM = detailVM;
            RaisePropertyChanged(nameof(this.ActiveVM));
            RaisePropertyChanged(nameof(this.Title));
            TheViewManager?.SetzeVm(detailVM);
        }

        /// <summary>
        /// The list is loaded from the database only on its first activation after the view has
        /// loaded, detected by AlleDokumenteUngefiltert still being null; the collection-changed
        /// hookup follows the load. Later activations reuse the in-memory list.
        /// </summary>
        public async Task ActivateListeVm(DokumentListeVM listeVM)
        {
            if (listeVM.AlleDokumenteUngefiltert == null && VerwaltungViewLoaded)
            {
                await listeVM.RefreshFromDatabase();
                listeVM.SetzeCollectionChanged();
            }
            _hinzuVM?.ClearAllErrors();
            ActiveVM = listeVM;
            RaisePropertyChanged(nameof(ActiveVM));
            RaisePropertyChanged(nameof(this.Title));
            this.TheViewManager?.SetzeVm(listeVM);
            this.ResetVideoCaptures();
        }

        public ViewManager? TheViewManager { get; set; }

        #region Commands

        public ICommand ZurListeCommand { get; }


        public ICommand CollapseSidebarCommand { get; }

        public ICommand AutoCollapseSidebarCommand { get; }

        /// <summary>
        /// Leaves the commands and all collaborators unset.
        /// </summary>
        public DokumentVerwaltungVM()
        {

        }

        public DokumentVerwaltungVM(DokumentHinzuVM hinzuVM, DokumentListeVM listeVM,
        DokumentDetailVM detailVM, StartPositionTyp startPosition, ILogger logger, IKommandoZentrale kommandoZentrale, IIniHelfer iniHelfer,
    Kontext kontext)
        {
            _hinzuVM = hinzuVM;
            _listeVM = listeVM;
            _detailVM = detailVM;
            this.Logger = logger;
            _iniHelfer = iniHelfer;
            _kontext = kontext;

            // Events from ListeVM
            _listeVM.ZeigeDetailEvent += (sender, e) =>
            {
                // A null document is ignored, so the current view stays active.
                if (e != null)
                {
                    _detailVM.SelectedDokument = e;
                    this.ActivateDetailVM(_detailVM);
                }

            };
            _listeVM.HinzuEvent += (sender, e) =>
            {
                // Starts a fresh add with no document, an empty file list and no previous
                // document; the replace and edit paths do not reset the file list.
                _hinzuVM.Funktion = HinzuVmEnum.Hinzufuegen;
                _hinzuVM.SetzeDokument(null);
                _hinzuVM.Dokumente = new ObservableCollection<DokumentVM>();
                _hinzuVM.AltesTeDokument = null;

                this.ActivateHinzuVM(_hinzuVM);
            };

            this.ZurListeCommand = new Common.Wpf.Command.RelayCommand(async () =>
              {
                  await this.ActivateListeVm(this._listeVM);
              });
            _listeVM.BusyEvent += (sender, e) =>
            {
                IsBusy = e.Busy;
                BusyText = e.Text;
            };

            _listeVM.ToastEvent += (sender, e) =>
            {
                ToastEvent?.Invoke(this, e);
            };

            _listeVM.ReplaceEvent += (sender, dok) =>
            {
                // Replace mode reuses the chosen document; ResetVideoCaptures keeps the
                // single-document preview for this mode and for Bearbeiten.
                this._hinzuVM.Funktion = HinzuVmEnum.Replace;
                this._hinzuVM.SetzeDokument(dok);

                this.ActivateHinzuVM(this._hinzuVM);
            };

            // Events from HinzuVm
            _hinzuVM.ToastEvent += (sender, e) =>
            {
                ToastEvent?.Invoke(this, e);
            };

            _detailVM.ToastEvent += (sender, e) =>
            {
                ToastEvent?.Invoke(this, e);
            };

            _listeVM.DokMetadatenEvent += (sender, e) =>
            {
                // Same as DatenBearbeitenEvent, but also asks the add view to validate as soon as
                // it is loaded.
                _hinzuVM.Funktion = e.Funktion;
                _hinzuVM.SetzeDokument(e.Dokument);
                _hinzuVM.ValidateOnLoaded = true;
                this.ActivateHinzuVM(this._hinzuVM);
            };

            _listeVM.DatenBearbeitenEvent += (sender, e) =>
            {
                _hinzuVM.Funktion = e.Funktion;
                _hinzuVM.SetzeDokument(e.Dokument);
                this.ActivateHinzuVM(this._hinzuVM);
            };

            _detailVM.DatenBearbeitenEvent += (sender, e) =>
            {
                _hinzuVM.Funktion = e.Funktion;
                _hinzuVM.SetzeDokument(e.Dokument);
                this.ActivateHinzuVM(this._hinzuVM);
            };

            _detailVM.DokumentDeletedEvent += async (sender, e) =>
            {
                // The list drops the deleted document first, then the list view is activated.
                await _listeVM.UpdateAfterDelete(e);
                await this.ActivateListeVm(this._listeVM);
            };

            // Busy reports from the command centre and from the list share IsBusy and BusyText, so
            // whichever reports last wins.
            kommandoZentrale.BusyEvent += (sender, e) =>
            {
                IsBusy = e.Busy;
                BusyText = e.Text;
            };

            kommandoZentrale.ToastEvent += (sender, e) =>
            {
                // Forwards the original sender rather than this view model.
                ToastEvent?.Invoke(sender, e);
            };

            _hinzuVM.DokumentUpdatedEvent += async (sender, e) =>
            {
                await _listeVM.UpdateDokument(e);
            };

            _hinzuVM.ZurListeEvent += async (sender, d) =>
            {
                // When the list has never been loaded, ActivateListeVm is about to fetch it from
                // the database, so the incremental UpdateAfterInsert is skipped; otherwise the new
                // document is merged into the existing list after switching.
                bool updateAfterInsert = true;
                if (listeVM.AlleDokumenteUngefiltert == null && this.VerwaltungViewLoaded)
                {
                    updateAfterInsert = false;
                }
                await this.ActivateListeVm(this._listeVM);
                if (updateAfterInsert)
                {
                    await _listeVM.UpdateAfterInsert(d);
                }
            };

            _detailVM.ZeigeAktuelleVersionEvent += (sender, e) =>
            {
                if (this._listeVM != null && this._listeVM.AlleDokumenteUngefiltert != null)
                {
                    // Finds the current document by looking for one whose AlteVersionen contains
                    // an entry with the same DocumentEntryUniqueId as the shown old version.
                    Dokument? d = this._listeVM.AlleDokumenteUngefiltert.FirstOrDefault(x => x.AlteVersionen.Count(y => y.ContainerEpaDokument.DocumentEntryUniqueId == e.ContainerEpaDokument.DocumentEntryUniqueId) > 0);
                    if (d != null)
                    {
                        this._detailVM.SelectedDokument = d;
                        this.ActivateDetailVM(this._detailVM);
                        return;
                    }
                    else
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs() { Typ = ToastType.Warning, MainMessage = "Aktuelle Version des Dokuments wurde nicht gefunden", ToastTime = 0 });
                        return;
                    }
                }
                // Reached when the list has not been loaded yet, so there is nothing to search.
                ToastEvent?.Invoke(this, new ToastEventArgs() { Typ = ToastType.Warning, MainMessage = "Aktuelle Version des Dokuments wurde nicht gefunden", ToastTime = 0 });
            };
            // command binding to toggle sidebar minimized and persist to INI
            CollapseSidebarCommand = new RelayCommand(() =>
            {
                // The flag flips first and is kept even if writing the INI value throws, since any
                // exception is swallowed. For a station named PC1 the value goes to section
                // PC1-SysOptions.
                SidebarMinimized = !SidebarMinimized;
                string val = SidebarMinimized ? "J" : "N";
                try { _iniHelfer!.WriteValue(_kontext!.Station + "-SysOptions", "DokumentVerwaltungSidebarMinimized", val); } catch (Exception) { }
            });

            AutoCollapseSidebarCommand = new RelayCommand(() =>
            {
                SidebarAutoCollapse = !SidebarAutoCollapse;
                string val = SidebarAutoCollapse ? "J" : "N";
                try { _iniHelfer!.WriteValue(_kontext!.Station + "-SysOptions", "DokumentVerwaltungSidebarAutoCollapse", val); } catch (Exception) { }
            });

            // load saved state from INI on startup
            InitSidebarCollapseState();
        }

        /// <summary>
        /// Anything other than exactly J, including a missing value, reads as false; if either read
        /// throws, both flags keep their current values.
        /// </summary>
        private void InitSidebarCollapseState()
        {
            try
            {
                string auto = _iniHelfer!.ReadValue(_kontext!.Station + "-SysOptions", "DokumentVerwaltungSidebarAutoCollapse");
                string minimized = _iniHelfer.ReadValue(_kontext.Station + "-SysOptions", "DokumentVerwaltungSidebarMinimized");

                SidebarAutoCollapse = (auto == "J");
                SidebarMinimized = (minimized == "J");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Lets outside code raise a toast as if it came from this view model.
        /// </summary>
        public void Toast(ToastEventArgs args)
        {
            this.ToastEvent?.Invoke(this, args);
        }



        #endregion

        /// <summary>
        /// Runs when the add view or the list becomes active. Outside edit and replace mode the
        /// single-document preview is cleared; the capture list is always replaced with an empty
        /// one, and the elVideoCapture folder under the temp path is deleted with its contents,
        /// logging rather than throwing on failure.
        /// </summary>
        private void ResetVideoCaptures()
        {
            if (this._hinzuVM != null)
            {
                if (this._hinzuVM.Funktion != HinzuVmEnum.Bearbeiten && this._hinzuVM.Funktion != HinzuVmEnum.Replace)
                {
                    _hinzuVM.EinzeldokumentVorschau = "";
                }
                _hinzuVM.VideoCaptures = new ObservableCollection<ImageCapture>();
                var tempDirectory = Path.Combine(Path.GetTempPath(), "elVideoCapture");
                try
                {
                    if (Directory.Exists(tempDirectory))
                    {
                        Directory.Delete(tempDirectory, recursive: true);
                    }
                }
                catch (Exception e)
                { Logger?.Error(e); }
            }



        }



    }
}
#endregion
