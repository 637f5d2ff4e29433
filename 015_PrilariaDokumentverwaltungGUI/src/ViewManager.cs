/*
 * Builds and switches the WPF layout of the document window. One MainStructure is created, placed
 * in the main view's grid, and its left, right, full and full-right areas are cleared and refilled
 * whenever SetzeVm receives the list, detail or add view model. Child views are created on first
 * use, kept in fields and reused, and their DataContext is set again on each use. Larger views are
 * added through chains queued on the dispatcher: each view's Loaded event queues the next step,
 * and the last step closes the loading window opened at the start. SetupMainStructure has to run
 * first, because most other members use _structure without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.Views;
using Prilaria.Dokumentverwaltung.GUI.VM;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.GUI
{
    public class ViewManager
    {
        /// <summary>
        /// Child views of the list layout (filter bar and document grid) and of the detail layout
        /// (metadata display and preview). Each is built once and re-added on later visits.
        /// </summary>
        private FilterLeiste _filterLeiste;
        private DokumentListe _dokumentListe;
        private MetadatenAnzeige _metadatenAnzeige;
        private DokumentVorschau _vorschau;
        /// <summary>
        /// One cached view per step of the add flow. SetHinzuContent picks one of them according to
        /// HinzuVM.Stufe and UnterStufe.
        /// </summary>
        private DokumentHinzuAuswahlView _auswahlView;
        private DokumentHinzuPfadeView _pfadeView;
        private DokumentHinzuMetadatenView _metadatenView;
        private DokumentHinzuScanView _scanView;
        private DokumentHinzuVideoView _videoView;
        private MainStructure _structure;
        /// <summary>
        /// The tab control in FullRightArea and the views hosted in its tabs. These are separate
        /// instances from _metadatenAnzeige and _vorschau because one element can only have one
        /// parent, and here both pairs are bound to _detailVM.
        /// </summary>
        private PreviewAndFilterTabControl _tabControl;
        private DokumentVorschau _listeVorschau;
        private RightClickMenuContent _rightClickMenuContent;
        private MetadatenAnzeige _listeMetadatenAnzeige;

        /// <summary>
        /// Created in SetupCollectionsTab after the document list has loaded. The drag-and-drop
        /// handlers use it without a check, so they expect that setup to have run.
        /// </summary>
        private CollectionView _collectionView;

        /// <summary>
        /// Invoked from MainStructure_Loaded on a thread-pool thread, not on the UI thread.
        /// </summary>
        public Action OnMainStructureLoaded { get; set; }

        /// <summary>
        /// Saved splitter ratios. SetLeftGridSize looks up the entry named "DvLeft" and ignores all
        /// others.
        /// </summary>
        public List<GridSize> StartingGridSizes { get; set; }

        /// <summary>
        /// Raised from DokumentListe_Loaded once the list layout has finished loading and the
        /// loading window is closed.
        /// </summary>
        public event EventHandler ListeUiLoaded;

        public ILogger Logger { get; set; }

        private DokumentListeVM _listeVM;
        /// <summary>
        /// Assigning this property does not rebind the sidebar. SetupSidebar has to be called after
        /// the view models are set so the buttons get the current instances.
        /// </summary>
        public DokumentListeVM ListeVM
        {
            get => _listeVM;
            set => _listeVM = value;
        }

        private DokumentHinzuVM _hinzuVM;
        public DokumentHinzuVM HinzuVM
        {
            get => _hinzuVM;
            // Subscribes to StufeChangedEvent on each assigned view model, so every step change
            // rebuilds the add-flow content. The value must not be null.
            set
            {
                _hinzuVM = value;
                value.StufeChangedEvent += HinzuVM_StufeChangedEvent;
            }
        }

        private DokumentDetailVM _detailVM;
        public DokumentDetailVM DetailVM
        {
            get => _detailVM;
            set => _detailVM = value;
        }

        public DokumentVerwaltungVM VerwaltungVm { get; set; }


        /// <summary>
        /// Binds the collapse buttons and the settings indicator to VerwaltungVm. Requires the main
        /// structure to exist.
        /// </summary>
        public void InitSidebarCollapses()
        {
            _structure.Sidebar.CollapseButtons.DataContext = VerwaltungVm;
            _structure.Sidebar.SettingsIndicator.DataContext = VerwaltungVm;
        }

        /// <summary>
        /// False while no structure exists: the null-propagated int? compared with 0 gives false.
        /// </summary>
        public bool BusyToastIsRunning => _structure?.Status.BusyCount > 0;

        private LoadingWindow _fullLoadingWindow;


        private DokumentVerwaltungView _mainView;

        public DokumentVerwaltungView MainView
        {
            get => _mainView;
            // Removing the handlers before adding them means assigning the same view twice still
            // leaves exactly one subscription per event.
            set
            {
                _mainView = value;
                value.DataContextChanged -= Value_DataContextChanged;
                value.DataContextChanged += Value_DataContextChanged;
                value.Closed -= OnMainViewClosed;
                value.Closed += OnMainViewClosed;
            }
        }

        /// <summary>
        /// Shows the busy overlay while the new data context is applied; SetupMainStructure
        /// collapses it again. Expects _structure to exist already.
        /// </summary>
        private void Value_DataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            Logger?.Info("ViewManager Value_DataContextChanged() gestartet");
            _structure.BusyWrapper.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Removes the structure and everything under it from the closed window's grid.
        /// </summary>
        private void OnMainViewClosed(object sender, EventArgs e)
        {
            Logger?.Info("ViewManager OnMainViewClosed() gestartet");
            MainView.MainContentGrid.Children.Clear();
        }

        /// <summary>
        /// Returns an empty list when GetLeftSize finds no visible left area, for example in the
        /// full-width add layout. Otherwise it returns one "DvLeft" entry.
        /// </summary>
        public List<GridSize> GetGridSplitterRatios()
        {
            Logger?.Info("ViewManager GetGridSplitterRatios() gestartet");
            var result = new List<GridSize>();
            var leftSize = GetLeftSize();
            if (leftSize != null)
            {
                result.Add(leftSize);
            }

            return result;
        }

        /// <summary>
        /// Binds each sidebar button group to the view model it acts on. The EPA indicator uses the
        /// list view model as well.
        /// </summary>
        public void SetupSidebar()
        {
            Logger?.Info("ViewManager SetupSidebar() gestartet");
            _structure.Sidebar.ListeButtons.DataContext = _listeVM;
            _structure.Sidebar.HinzuButtons.DataContext = _hinzuVM;
            _structure.Sidebar.DetailsButtons.DataContext = _detailVM;
            _structure.Sidebar.EpaIndicator.DataContext = _listeVM;
        }

        /// <summary>
        /// Does nothing without saved sizes, without a structure, or when the saved value is 0 or
        /// less.
        /// </summary>
        public void SetLeftGridSize()
        {
            Logger?.Info("ViewManager SetLeftGridSize() gestartet");
            if (StartingGridSizes == null ||
                _structure == null) return;

            // GetLeftSize measured the left width against the right width, so giving column 3 a
            // weight of 100 and column 1 the saved value restores the same proportion. Example: a
            // saved 200 gives star weights 200 and 100, a 2:1 split.
            var leftSize = StartingGridSizes.FirstOrDefault(x => x.Name == "DvLeft");
            if (leftSize != null &&
                leftSize.WidthPercent > 0)
            {
                _structure.ContentGrid.ColumnDefinitions[3].Width
                    = new GridLength(100, GridUnitType.Star);
                _structure.ContentGrid.ColumnDefinitions[1].Width
                    = new GridLength(leftSize.WidthPercent, GridUnitType.Star);
            }
        }

        public void SetupMainStructure(
            StartPositionTyp startPosition)
        {
            Logger?.Info("ViewManager SetupMainStructure() gestartet");
            // InvokeAsync only queues the lambda, so the closing log line below is written before
            // the structure is actually built.
            MainView.Dispatcher.InvokeAsync(() =>
            {
                // The structure is created once and reused on later calls. Only its content areas
                // are cleared each time.
                if (_structure == null)
                {
                    _structure = new MainStructure();
                    _structure.CloseButton.Click -= CloseButton_Click;
                    _structure.CloseButton.Click += CloseButton_Click;
                    _structure.Loaded -= MainStructure_Loaded;
                    _structure.Loaded += MainStructure_Loaded;
                }

                Logger?.Info("Start clearing Children");
                // Clearing detaches cached child views from their old parent, so the Setup methods
                // can add them again without a "visual already has a parent" error.
                _structure.LeftContentArea.Children.Clear();
                _structure.RightContentArea.Children.Clear();
                _structure.FullContentArea.Children.Clear();
                _structure.FullRightArea.Children.Clear();

                Logger?.Info("Start Adding Structure");
                MainView.MainContentGrid.Children.Add(_structure);

                Logger?.Info("Start Setting Visibilities");
                // The start position picks one of three layouts. Any other value leaves the
                // visibilities as they were.
                switch (startPosition)
                {
                    case StartPositionTyp.Liste:
                        SetLeftFullRightAreaVisibility();
                        break;
                    case StartPositionTyp.Details:
                        SetLeftRightAreaVisibility();
                        break;
                    case StartPositionTyp.Hinzu:
                        SetFullAreaVisibility();
                        break;
                }

                Logger?.Info("Start Setting Heading-Texts");
                switch (startPosition)
                {
                    case StartPositionTyp.Liste:
                        _structure.LeftBlockHeading.Text = "Dokumentenliste";
                        _structure.RightBlockHeading.Text = "Filter";
                        break;
                    case StartPositionTyp.Details:
                        _structure.LeftBlockHeading.Text = "Vorschau";
                        _structure.RightBlockHeading.Text = "Details";
                        break;
                    case StartPositionTyp.Hinzu:
                        _structure.FullBlockHeading.Text = "Quelle auswählen";
                        break;
                }

                // Hidden, not Collapsed, so the sidebar keeps its layout space until SetzeVm shows
                // it.
                _structure.Sidebar.Visibility = Visibility.Hidden;
                _structure.BusyWrapper.Visibility = Visibility.Collapsed;
            });
            Logger?.Info("ViewManager SetupMainStructure() beendet");
        }

        /// <summary>
        /// Switches the whole content to the layout that matches the runtime type of e. For a type
        /// other than the three view models, the areas end up empty and only the sidebar is made
        /// visible.
        /// </summary>
        public void SetzeVm(object e)
        {
            Logger?.Info("ViewManager SetzeVm() gestartet");
            _structure.LeftContentArea.Children.Clear();
            _structure.RightContentArea.Children.Clear();
            _structure.FullContentArea.Children.Clear();
            _structure.FullRightArea.Children.Clear();
            _structure.Sidebar.Visibility = Visibility.Visible;
            // Leaving for the list or the detail view discards the add flow's documents, current
            // document and AltesTeDokument. Entering the add flow keeps that state.
            if (e is DokumentListeVM)
            {
                ResetHinzuVm();
                SetupListeView();
                SetupListeSidebar();
            }
            else if (e is DokumentDetailVM)
            {
                ResetHinzuVm();
                SetupDetailView();
                SetupDetailSidebar();
            }
            else if (e is DokumentHinzuVM)
            {
                SetupHinzuView();
                SetupHinzuSidebar();
            }
        }


        /// <summary>
        /// Sends toasts to the status bar by type: Error and Info show a plain toast, Busy starts a
        /// busy entry, and BusyError, BusyEnd and BusyWarning end it. The busy types need an ID and
        /// are only logged without one. Any other type is only logged.
        /// </summary>
        public void OnToastEvent(object sender,
            ToastEventArgs e)
        {
            Logger?.Info("ViewManager OnToastEvent() gestartet");
            if (e.Exc != null)
            {
                // The exception is logged on its own, before the message text, which is logged in
                // every case.
                Logger?.Error(e.Exc);
            }

            Logger?.Info($"{e.MainMessage}; {e.SubMessage}");
            if (e.Typ == ToastType.Error ||
                e.Typ == ToastType.Info)
            {
                _structure.Status.Toast(
                    e.SubMessage,
                    e.ToastTime, e.MainMessage, e.Typ);
            }

            if (e.Typ == ToastType.Busy)
            {
                if (e.ID != null)
                {
                    _structure.Status.ToastBusy(e.ID.Value, e.SubMessage,
                        e.ToastTime, e.MainMessage, e.Typ);
                }
            }

            if (e.Typ == ToastType.BusyError ||
                e.Typ == ToastType.BusyEnd ||
                e.Typ == ToastType.BusyWarning)
            {
                if (e.ID != null)
                {
                    _structure.Status.EndBusy(e.ID.Value, e.SubMessage,
                        e.ToastTime, e.MainMessage, e.Typ);
                }
            }
        }

        /// <summary>
        /// Creates at most one loading window. Repeated calls while one is open do nothing until
        /// StopLoadingWindow clears the field.
        /// </summary>
        public void StartLoadingWindow()
        {
            Logger?.Info("ViewManager StartLoadingWindow() gestartet");
            if (_fullLoadingWindow == null)
                _fullLoadingWindow = new LoadingWindow().CreatAsync(MainView.MainContentGrid);
        }

        /// <summary>
        /// Shuts down the loading window's dispatcher and forgets the window. Calling it with no
        /// window open only logs.
        /// </summary>
        public void StopLoadingWindow()
        {
            Logger?.Info("ViewManager StopLoadingWindow() gestartet");
            _fullLoadingWindow?.Dispatcher.InvokeShutdown();
            _fullLoadingWindow = null;
        }

        /// <summary>
        /// Returns null when there is no structure or the left area is not visible, so callers skip
        /// saving a ratio.
        /// </summary>
        private GridSize GetLeftSize()
        {
            Logger?.Info("ViewManager GetLeftSize() gestartet");
            if (_structure == null ||
                _structure.LeftContentArea == null ||
                _structure.LeftContentArea.Visibility != Visibility.Visible)
                return null;

            var name = "DvLeft";
            // The divisor is the right area's width, or FullRightArea's width when the right area
            // has width 0 (the list layout). Example: left 600 and right 300 give (600 / 300) *
            // 100 = 200, not a share of the total.
            var leftWidth = _structure.LeftContentArea.ActualWidth;
            var totalWidth = _structure.RightContentArea.ActualWidth == 0
                ? _structure.FullRightArea.ActualWidth
                : _structure.RightContentArea.ActualWidth;
            var widthPercent = (leftWidth / totalWidth) * 100;
            return new GridSize { Name = name, WidthPercent = widthPercent };
        }

        /// <summary>
        /// Runs the callback on a thread-pool thread, so any UI work in it has to be marshalled
        /// back to the dispatcher.
        /// </summary>
        private async void MainStructure_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager MainStructure_Loaded() gestartet");
            await Task.Run(OnMainStructureLoaded);
        }

        private void CloseButton_Click(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager CloseButton_Click() gestartet");
            MainView.Close();
        }

        /// <summary>
        /// Gives the add view model a new empty document collection and clears its current and
        /// previous document.
        /// </summary>
        private void ResetHinzuVm()
        {
            Logger?.Info("ViewManager ResetHinzuVm() gestartet");
            _hinzuVM.Dokumente = new ObservableCollection<DokumentVM>();
            _hinzuVM.SetzeDokument(null, false);
            _hinzuVM.AltesTeDokument = null;
        }

        /// <summary>
        /// Detail layout: left and right areas with their headings and the splitter. The full area
        /// and the full-right tab area are collapsed.
        /// </summary>
        private void SetLeftRightAreaVisibility()
        {
            Logger?.Info("ViewManager SetLeftRightAreaVisibility() gestartet");
            _structure.FullContentArea.Visibility = Visibility.Collapsed;
            _structure.LeftContentArea.Visibility = Visibility.Visible;
            _structure.RightContentArea.Visibility = Visibility.Visible;
            _structure.LeftBlockHeading.SubText.Visibility = Visibility.Collapsed;
            _structure.FullBlockHeading.Visibility = Visibility.Collapsed;
            _structure.LeftBlockHeading.Visibility = Visibility.Visible;
            _structure.RightBlockHeading.Visibility = Visibility.Visible;
            _structure.FullRightArea.Visibility = Visibility.Collapsed;
            _structure.Splitti.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// List layout: the left area next to FullRightArea, which hosts the tab control. The right
        /// block heading is collapsed and the splitter stays.
        /// </summary>
        private void SetLeftFullRightAreaVisibility()
        {
            Logger?.Info("ViewManager SetLeftFullRightAreaVisibility() gestartet");
            _structure.FullContentArea.Visibility = Visibility.Collapsed;
            _structure.LeftContentArea.Visibility = Visibility.Visible;
            _structure.RightContentArea.Visibility = Visibility.Collapsed;
            _structure.LeftBlockHeading.SubText.Visibility = Visibility.Collapsed;
            _structure.FullBlockHeading.Visibility = Visibility.Collapsed;
            _structure.LeftBlockHeading.Visibility = Visibility.Visible;
            _structure.RightBlockHeading.Visibility = Visibility.Collapsed;
            _structure.FullRightArea.Visibility = Visibility.Visible;
            _structure.Splitti.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Add layout: only the full-width area and its heading. The splitter is hidden because
        /// there are no columns to resize.
        /// </summary>
        private void SetFullAreaVisibility()
        {
            Logger?.Info("ViewManager SetFullAreaVisibility() gestartet");
            _structure.FullContentArea.Visibility = Visibility.Visible;
            _structure.LeftContentArea.Visibility = Visibility.Collapsed;
            _structure.RightContentArea.Visibility = Visibility.Collapsed;
            _structure.LeftBlockHeading.SubText.Visibility = Visibility.Collapsed;
            _structure.FullRightArea.Visibility = Visibility.Collapsed;
            _structure.FullBlockHeading.Visibility = Visibility.Visible;
            _structure.LeftBlockHeading.Visibility = Visibility.Collapsed;
            _structure.RightBlockHeading.Visibility = Visibility.Collapsed;
            _structure.Splitti.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The list sidebar is the only one that shows the three EPA buttons.
        /// </summary>
        private void SetupListeSidebar()
        {
            Logger?.Info("ViewManager SetupListeSidebar() gestartet");
            _structure.Sidebar.EpaAbrufenButton.Visibility = Visibility.Visible;
            _structure.Sidebar.EpaProtokollButton.Visibility = Visibility.Visible;
            _structure.Sidebar.EpaEinstellungenButton.Visibility = Visibility.Visible;
            _structure.Sidebar.DokumentHinzuButton.Visibility = Visibility.Visible;
            _structure.Sidebar.DetailsButtons.Visibility = Visibility.Collapsed;
            _structure.Sidebar.HinzuButtons.Visibility = Visibility.Collapsed;
            _structure.Sidebar.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The detail sidebar keeps the add button next to the detail buttons and hides the EPA
        /// buttons.
        /// </summary>
        private void SetupDetailSidebar()
        {
            Logger?.Info("ViewManager SetupDetailSidebar() gestartet");
            _structure.Sidebar.EpaAbrufenButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.EpaProtokollButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.EpaEinstellungenButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.DokumentHinzuButton.Visibility = Visibility.Visible;
            _structure.Sidebar.DetailsButtons.Visibility = Visibility.Visible;
            _structure.Sidebar.HinzuButtons.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// In the add flow only the add-specific buttons remain. SetHinzuContent also hides the
        /// whole sidebar during steps 1 and 2.
        /// </summary>
        private void SetupHinzuSidebar()
        {
            Logger?.Info("ViewManager SetupHinzuSidebar() gestartet");
            _structure.Sidebar.EpaAbrufenButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.EpaProtokollButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.EpaEinstellungenButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.DokumentHinzuButton.Visibility = Visibility.Collapsed;
            _structure.Sidebar.DetailsButtons.Visibility = Visibility.Collapsed;
            _structure.Sidebar.HinzuButtons.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The tuple argument is not used. Any step change rebuilds the content from HinzuVM.Stufe
        /// and UnterStufe.
        /// </summary>
        private void HinzuVM_StufeChangedEvent(object sender,
            Tuple<int, int> e)
        {
            Logger?.Info("ViewManager HinzuVM_StufeChangedEvent() gestartet");
            SetHinzuContent();
        }

        private void SetupHinzuView()
        {
            Logger?.Info("ViewManager SetupHinzuView() gestartet");
            _structure.FullBlockHeading.Text = "Dokument hinzufügen";
            SetHinzuContent();
        }

        /// <summary>
        /// Rebuilds the full area for the current step. FullRightArea is not cleared here but is
        /// collapsed by SetFullAreaVisibility. A Stufe outside 1 to 3 leaves the area empty. The
        /// loading window is closed at the end in every case.
        /// </summary>
        private void SetHinzuContent()
        {
            Logger?.Info("ViewManager SetHinzuContent() gestartet");
            _structure.LeftContentArea.Children.Clear();
            _structure.RightContentArea.Children.Clear();
            _structure.FullContentArea.Children.Clear();
            SetFullAreaVisibility();

            if (HinzuVM.Stufe == 1)
            {
                _structure.Sidebar.Visibility = Visibility.Collapsed;
                _structure.FullBlockHeading.Text = "Quelle auswählen";
                // The handler is attached only when the view is created, because the view is
                // cached and its Loaded event fires again each time it is added.
                if (_auswahlView == null)
                {
                    _auswahlView = new DokumentHinzuAuswahlView();
                    _auswahlView.Loaded -= AuswahlView_Loaded;
                    _auswahlView.Loaded += AuswahlView_Loaded;
                }

                _auswahlView.DataContext = HinzuVM;
                _structure.FullContentArea.Children.Add(_auswahlView);
            }

            if (HinzuVM.Stufe == 2)
            {
                _structure.Sidebar.Visibility = Visibility.Collapsed;
                // Step 2 chooses its view by UnterStufe compared with the integer value of
                // HinzuVmEnumUnter. Any other sub-step adds nothing.
                if (HinzuVM.UnterStufe == (int)HinzuVmEnumUnter.Oeffnen)
                {
                    _structure.FullBlockHeading.Text = "Dokument von PC wählen";
                    if (_pfadeView == null)
                    {
                        _pfadeView = new DokumentHinzuPfadeView();
                    }

                    _pfadeView.DataContext = HinzuVM;
                    _structure.FullContentArea.Children.Add(_pfadeView);
                }
                else if (HinzuVM.UnterStufe == (int)HinzuVmEnumUnter.Scanner)
                {
                    _structure.FullBlockHeading.Text = "Dokument scannen";
                    if (_scanView == null)
                    {
                        _scanView = new DokumentHinzuScanView();
                    }

                    _scanView.DataContext = HinzuVM;
                    _structure.FullContentArea.Children.Add(_scanView);
                }
                else if (HinzuVM.UnterStufe == (int)HinzuVmEnumUnter.Videoquelle)
                {
                    _structure.FullBlockHeading.Text = "Dokument scannen";
                    if (_videoView == null)
                    {
                        _videoView = new DokumentHinzuVideoView();
                    }

                    _videoView.DataContext = HinzuVM;
                    _structure.FullContentArea.Children.Add(_videoView);
                }
            }

            // Step 3 is the only add step that shows the sidebar, where the add buttons sit.
            if (HinzuVM.Stufe == 3)
            {
                _structure.FullBlockHeading.Text = "Details zum Dokument angeben";
                _structure.Sidebar.Visibility = Visibility.Visible;
                _structure.FullBlockHeading.Visibility = Visibility.Visible;
                _structure.LeftBlockHeading.Visibility = Visibility.Collapsed;
                _structure.RightBlockHeading.Visibility = Visibility.Collapsed;
                _structure.Splitti.Visibility = Visibility.Collapsed;
                // Loaded and Unloaded are attached only once because the metadata view is created
                // once and reused.
                if (_metadatenView == null)
                {
                    _metadatenView = new DokumentHinzuMetadatenView();
                    _metadatenView.Loaded -= MetadatenView_Loaded;
                    _metadatenView.Loaded += MetadatenView_Loaded;
                    _metadatenView.Unloaded -= MetadatenView_Unloaded;
                    _metadatenView.Unloaded += MetadatenView_Unloaded;
                }

                _metadatenView.DataContext = HinzuVM;
                _structure.FullContentArea.Children.Add(_metadatenView);
            }

            StopLoadingWindow();
        }

        /// <summary>
        /// Clears the active preset in the view model and resets the toggle and combo box, so the
        /// next visit to step 3 starts with no preset selected.
        /// </summary>
        private void MetadatenView_Unloaded(object sender,
            RoutedEventArgs e)
        {
            HinzuVM.AktivierteVorgabe = null;
            _metadatenView.ActivateVorgabeButton.IsChecked = false;
            _metadatenView.VorgabenCombo.SelectedIndex = -1;
        }

        /// <summary>
        /// Going back to source selection cancels any pending validation, so MetadatenView_Loaded
        /// will not validate on the next visit.
        /// </summary>
        private void AuswahlView_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager AuswahlView_Loaded() gestartet");
            _hinzuVM.ValidateOnLoaded = false;
        }

        /// <summary>
        /// Validates only once per set flag, then clears it, so later reloads of the view do not
        /// validate again unless the flag is set again.
        /// </summary>
        private void MetadatenView_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager MetadatenView_Loaded() gestartet");
            if (_hinzuVM.ValidateOnLoaded)
            {
                _hinzuVM.Validiere();
                _hinzuVM.ValidateOnLoaded = false;
            }
        }

        /// <summary>
        /// Starts the detail chain: loading window, then the metadata display, then the preview
        /// after the metadata display has loaded. The preview's Loaded event closes the loading
        /// window.
        /// </summary>
        private void SetupDetailView()
        {
            Logger?.Info("ViewManager SetupDetailView() gestartet");
            StartLoadingWindow();
            SetLeftRightAreaVisibility();
            _structure.LeftBlockHeading.Text = "Details";
            _structure.RightBlockHeading.Text = "Vorschau";
            MainView.Dispatcher.InvokeAsync(AddMetadatenAnzeige);
        }

        /// <summary>
        /// The Loaded handler is re-attached on every call with -= before +=, so it stays attached
        /// exactly once even though the view is re-added on each visit.
        /// </summary>
        private void AddMetadatenAnzeige()
        {
            Logger?.Info("ViewManager AddMetadatenAnzeige() gestartet");
            if (_metadatenAnzeige == null)
            {
                _metadatenAnzeige = new MetadatenAnzeige { Margin = new Thickness(15, 10, 0, 0) };
            }

            _metadatenAnzeige.Loaded -= MetadatenAnzeige_Loaded;
            _metadatenAnzeige.Loaded += MetadatenAnzeige_Loaded;

            _metadatenAnzeige.DataContext = DetailVM;
            _structure.LeftContentArea.Children.Add(_metadatenAnzeige);
        }

        /// <summary>
        /// Adds the preview only after the metadata display has loaded, which keeps the two
        /// additions in a fixed order.
        /// </summary>
        private void MetadatenAnzeige_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager MetadatenAnzeige_Loaded() gestartet");
            MainView.Dispatcher.InvokeAsync(AddDokumentVorschau);
        }

        /// <summary>
        /// Binds to DetailVM, the same view model as the metadata display, so both show the same
        /// document.
        /// </summary>
        private void AddDokumentVorschau()
        {
            Logger?.Info("ViewManager AddDokumentVorschau() gestartet");
            if (_vorschau == null)
            {
                _vorschau = new DokumentVorschau { Margin = new Thickness(0, 15, 15, 0) };
            }

            _vorschau.Loaded -= Vorschau_Loaded;
            _vorschau.Loaded += Vorschau_Loaded;

            _vorschau.DataContext = DetailVM;
            _structure.RightContentArea.Children.Add(_vorschau);
        }

        /// <summary>
        /// Last step of the detail chain.
        /// </summary>
        private void Vorschau_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager Vorschau_Loaded() gestartet");
            StopLoadingWindow();
        }

        /// <summary>
        /// Sets up the list layout by hand, like SetLeftFullRightAreaVisibility but with the
        /// subtitle shown. Then it starts the chain: filter bar, document list, then the tab
        /// contents.
        /// </summary>
        private void SetupListeView()
        {
            Logger?.Info("ViewManager SetupListeView() gestartet");
            _structure.FullContentArea.Visibility = Visibility.Collapsed;
            _structure.LeftContentArea.Visibility = Visibility.Visible;
            _structure.RightContentArea.Visibility = Visibility.Collapsed;
            _structure.FullBlockHeading.Visibility = Visibility.Collapsed;
            _structure.LeftBlockHeading.DataContext = _listeVM;
            _structure.LeftBlockHeading.SubText.Visibility = Visibility.Visible;
            // With no patient both null-propagated parts become empty, which leaves "von" followed
            // by two spaces.
            _structure.LeftBlockHeading.SubText.Text =
                $"von {_listeVM.Patient?.pvVorn} {_listeVM.Patient?.pvName}";
            _structure.LeftBlockHeading.Visibility = Visibility.Visible;
            _structure.RightBlockHeading.Visibility = Visibility.Collapsed;
            _structure.FullRightArea.Visibility = Visibility.Visible;
            _structure.Splitti.Visibility = Visibility.Visible;

            StartLoadingWindow();
            _structure.LeftBlockHeading.Text = "Dokumentenliste";
            _structure.RightBlockHeading.Text = "Filter";
            MainView.Dispatcher.InvokeAsync(AddFilterLeiste);
        }

        /// <summary>
        /// Second step of the list chain. Loaded fires again whenever the tab control re-enters the
        /// tree, so the list is added again on each return to the list layout.
        /// </summary>
        private void FilterLeiste_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager FilterLeiste_Loaded() gestartet");
            MainView.Dispatcher.InvokeAsync(AddDokumentListe);
        }

        /// <summary>
        /// The tab control is re-added to FullRightArea on every call and reset to the filter tab.
        /// The filter bar is created and placed inside it only once.
        /// </summary>
        private void AddFilterLeiste()
        {
            Logger?.Info("ViewManager AddFilterLeiste() gestartet");
            if (_tabControl == null)
            {
                _tabControl = new PreviewAndFilterTabControl();
            }

            _structure.FullRightArea.Children.Add(_tabControl);
            _tabControl.ShowFilter();
            _tabControl.ToggleButtonViewToFilterActive();
            if (_filterLeiste == null)
            {
                _filterLeiste = new FilterLeiste { Margin = new Thickness(0, 0, 0, 0) };

                _filterLeiste.Loaded -= FilterLeiste_Loaded;
                _filterLeiste.Loaded += FilterLeiste_Loaded;
                _tabControl.FilterArea.Children.Add(_filterLeiste);
            }

            _filterLeiste.DataContext = ListeVM;
        }

        /// <summary>
        /// The Loaded handler is attached only at creation. The drag-drop handlers are re-attached
        /// on every call with -= before +=.
        /// </summary>
        private void AddDokumentListe()
        {
            Logger?.Info("ViewManager AddDokumentListe() gestartet");
            if (_dokumentListe == null)
            {
                _dokumentListe = new DokumentListe();
                _dokumentListe.Loaded -= DokumentListe_Loaded;
                _dokumentListe.Loaded += DokumentListe_Loaded;
            }

            _dokumentListe.DragDropStartedEvent -= DokumentListe_DragDropStartedEvent;
            _dokumentListe.DragDropStartedEvent += DokumentListe_DragDropStartedEvent;

            _dokumentListe.DragDropEndedEvent -= DokumentListe_DragDropEndedEvent;
            _dokumentListe.DragDropEndedEvent += DokumentListe_DragDropEndedEvent;

            _dokumentListe.DataContext = ListeVM;
            _structure.LeftContentArea.Children.Add(_dokumentListe);
        }

        /// <summary>
        /// Restores full opacity on everything that DokumentListe_DragDropStartedEvent dimmed.
        /// </summary>
        private void DokumentListe_DragDropEndedEvent(object sender,
            EventArgs e)
        {
            _dokumentListe.Opacity = 1;
            _structure.Sidebar.Opacity = 1;
            _structure.LeftBlockHeading.Opacity = 1;
            _tabControl.CollectionTabButton.Opacity = 1;
            _tabControl.DetailsTabButton.Opacity = 1;
            _tabControl.FilterTabButton.Opacity = 1;
            _tabControl.PreviewTabButton.Opacity = 1;
            _structure.CloseButton.Opacity = 1;
            _structure.Status.Opacity = 1;
            _structure.Splitti.Opacity = 1;
            _collectionView.AddCollectionButton.Opacity = 1;
        }

        /// <summary>
        /// Dims the surrounding controls to 0.4 and switches the tab control to the collections tab
        /// for the duration of the drag. Requires the tab control and the collection view to exist.
        /// </summary>
        private void DokumentListe_DragDropStartedEvent(object sender,
            EventArgs e)
        {
            _dokumentListe.Opacity = .4;
            _structure.Sidebar.Opacity = .4;
            _structure.LeftBlockHeading.Opacity = .4;
            _structure.CloseButton.Opacity = .4;
            _structure.Splitti.Opacity = .4;
            _structure.Status.Opacity = .4;
            _tabControl.CollectionTabButton.Opacity = .4;
            _tabControl.DetailsTabButton.Opacity = .4;
            _tabControl.FilterTabButton.Opacity = .4;
            _tabControl.PreviewTabButton.Opacity = .4;
            _collectionView.AddCollectionButton.Opacity = .4;

            _tabControl.ShowCollections();
            _tabControl.ToggleButtonViewToCollectionsActive();
        }

        /// <summary>
        /// Last step of the list chain: closes the loading window, tells listeners the list is
        /// ready, and attaches the selection handler only once. The three tab views are then set up
        /// in a later dispatcher pass.
        /// </summary>
        private void DokumentListe_Loaded(object sender,
            RoutedEventArgs e)
        {
            Logger?.Info("ViewManager DokumentListe_Loaded() gestartet");
            StopLoadingWindow();
            ListeUiLoaded?.Invoke(this, EventArgs.Empty);
            _dokumentListe.DokumentGrid.SelectionChanged -= DokumentGrid_SelectionChanged;
            _dokumentListe.DokumentGrid.SelectionChanged += DokumentGrid_SelectionChanged;
            MainView.Dispatcher.InvokeAsync(() =>
            {
                SetupVorschauTab();
                SetupDetailsTab();
                SetupCollectionsTab();
            });
        }

        /// <summary>
        /// The details tab view is created and added once. Only its DataContext and the tab event
        /// subscription are renewed on each call.
        /// </summary>
        private void SetupDetailsTab()
        {
            Logger?.Info("ViewManager SetupDetailsTab() gestartet");
            if (_listeMetadatenAnzeige == null)
            {
                _listeMetadatenAnzeige = new MetadatenAnzeige
                { Margin = new Thickness(0), Padding = new Thickness(0) };
                _tabControl.DetailsArea.Children.Add(_listeMetadatenAnzeige);
            }

            _listeMetadatenAnzeige.DataContext = _detailVM;
            _tabControl.DetailsSelectedEvent -= TabControl_DetailsSelectedEvent;
            _tabControl.DetailsSelectedEvent += TabControl_DetailsSelectedEvent;
        }

        /// <summary>
        /// Binds the collection view to the list view model. This is the point from which the
        /// drag-and-drop handlers can use _collectionView.
        /// </summary>
        private void SetupCollectionsTab()
        {
            if (_collectionView == null)
            {
                _collectionView = new CollectionView();
                _tabControl.CollectionArea.Children.Add(_collectionView);
            }

            _collectionView.DataContext = ListeVM;
        }

        /// <summary>
        /// The preview tab hides the EPA download button, and the right-click menu goes into row 1
        /// of ButtonArea. Both are bound again on each call. The list view model's events are
        /// re-attached with -= before +=.
        /// </summary>
        private void SetupVorschauTab()
        {
            Logger?.Info("ViewManager SetupVorschauTab() gestartet");
            if (_listeVorschau == null)
            {
                _listeVorschau = new DokumentVorschau
                { Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(0) };
                _tabControl.VorschauArea.Children.Add(_listeVorschau);
            }

            _listeVorschau.DataContext = _detailVM;
            _listeVorschau.EpaDownloadButton.Visibility = Visibility.Collapsed;

            if (_rightClickMenuContent == null)
            {
                _rightClickMenuContent = new RightClickMenuContent
                {
                    Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(0),
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                _rightClickMenuContent.SetValue(System.Windows.Controls.Grid.RowProperty, 1);
                _tabControl.ButtonArea.Children.Add(_rightClickMenuContent);
            }

            _rightClickMenuContent.DataContext = _listeVM;
            _listeVM.LinkEvent -= ListeVM_LinkEvent;
            _listeVM.LinkEvent += ListeVM_LinkEvent;

            _listeVM.RemoveFromCollectionEvent -= RightClickMenuContent_RemoveFromCollectionEvent;
            _listeVM.RemoveFromCollectionEvent += RightClickMenuContent_RemoveFromCollectionEvent;

            _tabControl.PreviewSelectedEvent -= TabControl_PreviewSelectedEvent;
            _tabControl.PreviewSelectedEvent += TabControl_PreviewSelectedEvent;
        }

        /// <summary>
        /// When e is true, the button area, hint text and context menu are hidden. When e is false,
        /// the hint and menu come back, and the button area is shown again only if a row is
        /// selected, through the preview handler.
        /// </summary>
        private void ListeVM_LinkEvent(object sender,
            bool e)
        {
            Logger?.Info("ViewManager ListeVM_LinkEvent() gestartet");
            if (e)
            {
                _tabControl.ButtonArea.Visibility = Visibility.Collapsed;
                _tabControl.HintText.Visibility = Visibility.Collapsed;
                _dokumentListe.RightclickMenu.Visibility = Visibility.Collapsed;
            }
            else
            {
                _tabControl.HintText.Visibility = Visibility.Visible;
                _dokumentListe.RightclickMenu.Visibility = Visibility.Visible;
                TabControl_PreviewSelectedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hides the preview, details, buttons and context menu until a new row is selected,
        /// because the removed document may no longer be shown.
        /// </summary>
        private void RightClickMenuContent_RemoveFromCollectionEvent(object sender,
            EventArgs e)
        {
            _tabControl.ButtonArea.Visibility = Visibility.Collapsed;
            _tabControl.VorschauArea.Visibility = Visibility.Collapsed;
            _tabControl.DetailsArea.Visibility = Visibility.Collapsed;
            _dokumentListe.RightclickMenu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Also called directly by ListeVM_LinkEvent. The preview and its buttons are visible only
        /// while a grid row is selected.
        /// </summary>
        private void TabControl_PreviewSelectedEvent(object sender,
            EventArgs e)
        {
            Logger?.Info("ViewManager TabControl_PreviewSelectedEvent() gestartet");
            if (_dokumentListe.DokumentGrid.SelectedItem == null)
            {
                _tabControl.VorschauArea.Visibility = Visibility.Collapsed;
                _tabControl.ButtonArea.Visibility = Visibility.Collapsed;
            }
            else
            {
                _tabControl.ButtonArea.Visibility = Visibility.Visible;
                _tabControl.VorschauArea.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Details are visible only while a grid row is selected.
        /// </summary>
        private void TabControl_DetailsSelectedEvent(object sender,
            EventArgs e)
        {
            Logger?.Info("ViewManager TabControl_DetailsSelectedEvent() gestartet");
            if (_dokumentListe.DokumentGrid.SelectedItem == null)
            {
                _tabControl.DetailsArea.Visibility = Visibility.Collapsed;
            }
            else
            {
                _tabControl.DetailsArea.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reacts only when exactly one item was added and the selected item is a Dokument.
        /// Deselecting, or adding several items at once, changes nothing.
        /// </summary>
        private void DokumentGrid_SelectionChanged(object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Logger?.Info("ViewManager DokumentGrid_SelectionChanged() gestartet");
            var selectedDokument = _dokumentListe.DokumentGrid.SelectedItem as Dokument;
            if (selectedDokument != null && e.AddedItems.Count == 1)
            {
                // The action buttons stay hidden while the list view model is in LinkModus.
                if (!_listeVM.LinkModus) _tabControl.ButtonArea.Visibility = Visibility.Visible;
                _tabControl.VorschauArea.Visibility = Visibility.Visible;
                _tabControl.FilterArea.Visibility = Visibility.Collapsed;
                _tabControl.DetailsArea.Visibility = Visibility.Collapsed;
                _tabControl.CollectionArea.Visibility = Visibility.Collapsed;
                _tabControl.ToggleButtonViewToPreviewActive();

                // The preview and details tabs are both bound to _detailVM, so setting
                // SelectedDokument updates both.
                _detailVM.SelectedDokument = selectedDokument;
            }
        }
    }
}
