/*
 * Shows a live picture from a DirectShow video device, lets the user take stills that are saved as
 * JPEG files in a temp folder, and lets them browse, crop and delete those stills before passing
 * their paths on through WeiterAction. InitializeCam lists the devices. On Loaded,
 * TryStartStandardCam picks the device named in the INI file for the station, and the
 * SelectedIndex setter builds that device and starts it through StartCamCommand. Cam_NewFrame
 * turns each frame into a frozen BitmapImage and hands it to the UI thread. OnTakePicture stores
 * the shown frame as a new ImageCapture, and SelectedCaptureIndex loads the chosen capture's file
 * into _scanControl. A serial footswitch listener is started once IniPfad, Station, ToastAction
 * and Logger are all set, and each press takes a picture.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using Prilaria.Common.Wpf.Command;
using Prilaria.Dokumentscan.WinForms;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Forms.Integration;
using Prilaria.Common.Wpf;

namespace Prilaria.VideoCapture
{
    /// <summary>
    /// Interaction logic for VideoCaptureControl.xaml.
    /// </summary>
    public partial class VideoCaptureControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled by InitializeCam from the video input category; SelectedIndex and
        /// TryStartStandardCam index into it, so its positions match those of WebCamNames.
        /// </summary>
        private FilterInfoCollection? _webCamCollection;
        private List<string>? _webCamNames;
        /// <summary>
        /// Null until SelectedIndex is first set, and replaced by a new device each time it is;
        /// StartStopCam and the Unloaded handler check it for null.
        /// </summary>
        private VideoCaptureDevice _cam;
        /// <summary>
        /// Set by StartStopCam and cleared by StopCam; CanTakePicture returns only this, so it
        /// enables both picture taking and the settings page.
        /// </summary>
        private bool _camIsRunning;
        private IniHelfer? _iniHelfer;
        /// <summary>
        /// Device name read from the INI file; StartStopCam compares it with the started device so
        /// the INI is written only when the camera changed.
        /// </summary>
        private string _iniCam;
        /// <summary>
        /// Holds the Index value of an ImageCapture, not a list position; indices start at 1 and
        /// can leave gaps after deletions.
        /// </summary>
        private int _selectedCaptureIndex;
        private int? _selectedIndex;
        /// <summary>
        /// One delegate instance is kept so that each -= in StartStopCam and StopCam removes
        /// exactly the handler that += attached.
        /// </summary>
        private NewFrameEventHandler _newFrameEventHandler;
        public BitmapImage TakenPicture { get; private set; }
        public ICommand StartCamCommand { get; }
        public ICommand TakePictureCommand { get; }
        public ICommand ReloadCommand { get; }
        public ICommand NextImageCommand { get; }
        public ICommand PreviousImageCommand { get; }
        public ICommand WeiterCommand { get; }
        public ICommand SettingsCommand { get; }
        public ICommand DeleteCaptureCommand { get; }

        /// <summary>
        /// Setting this, Station, ToastAction or Logger re-runs EnableFootswitch, which proceeds
        /// only once all four hold values.
        /// </summary>
        public static readonly DependencyProperty IniPfadProperty =
            DependencyProperty.Register(nameof(IniPfad), typeof(string), typeof(VideoCaptureControl), new PropertyMetadata(OnFootswitchRelevantPropertiesSet));

        public string? IniPfad
        {
            get { return (string)GetValue(IniPfadProperty); }
            set { SetValue(IniPfadProperty, value); }
        }

        /// <summary>
        /// Receives the temp file paths of the captures when WeiterCommand runs.
        /// </summary>
        public static readonly DependencyProperty WeiterActionProperty =
            DependencyProperty.Register(nameof(WeiterAction), typeof(Action<IEnumerable<string>>), typeof(VideoCaptureControl));

        public Action<IEnumerable<string>>? WeiterAction
        {
            get { return (Action<IEnumerable<string>>)GetValue(WeiterActionProperty); }
            set { SetValue(WeiterActionProperty, value); }
        }

        /// <summary>
        /// When true, WeiterCommand passes on only the selected capture's path instead of all of
        /// them.
        /// </summary>
        public static readonly DependencyProperty NurEinzelBildProperty =
            DependencyProperty.Register(nameof(NurEinzelBild), typeof(bool), typeof(VideoCaptureControl));

        public bool NurEinzelBild
        {
            get { return (bool)GetValue(NurEinzelBildProperty); }
            set { SetValue(NurEinzelBildProperty, value); }
        }

        public static readonly DependencyProperty StationProperty =
            DependencyProperty.Register(nameof(Station), typeof(string), typeof(VideoCaptureControl), new PropertyMetadata(OnFootswitchRelevantPropertiesSet));

        public string Station
        {
            get { return (string)GetValue(StationProperty); }
            set { SetValue(StationProperty, value); }
        }

        public static readonly DependencyProperty ToastActionProperty =
            DependencyProperty.Register(nameof(ToastAction), typeof(Action<ToastEventArgs>), typeof(VideoCaptureControl), new PropertyMetadata(OnFootswitchRelevantPropertiesSet));

        public Action<ToastEventArgs> ToastAction
        {
            get { return (Action<ToastEventArgs>)GetValue(ToastActionProperty); }
            set { SetValue(ToastActionProperty, value); }
        }

        public static readonly DependencyProperty LoggerProperty =
            DependencyProperty.Register(nameof(Logger), typeof(ILogger), typeof(VideoCaptureControl), new PropertyMetadata(OnFootswitchRelevantPropertiesSet));

        public ILogger Logger
        {
            get { return (ILogger)GetValue(LoggerProperty); }
            set { SetValue(LoggerProperty, value); }
        }

        public static readonly DependencyProperty CapturesProperty =
            DependencyProperty.Register(nameof(Captures), typeof(ObservableCollection<ImageCapture>), typeof(VideoCaptureControl), new PropertyMetadata(OnCapturesPropertySet));

        public ObservableCollection<ImageCapture> Captures
        {
            get { return (ObservableCollection<ImageCapture>)GetValue(CapturesProperty); }
            set { SetValue(CapturesProperty, value); }
        }

        /// <summary>
        /// Selects Captures.Count as the Index, e.g. captures 1, 2, 3 select 3; if no capture has
        /// that Index, the setter stores it but loads no picture. The layout hooks retry the
        /// selection later.
        /// </summary>
        private static void OnCapturesPropertySet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VideoCaptureControl vcc)
            {
                if (vcc.Captures != null && vcc.Captures.Count > 0)
                {
                    vcc.SelectedCaptureIndex = vcc.Captures.Count;
                }
                vcc.SetLayoutUpdatet();
            }
        }

        /// <summary>
        /// Both events lead to the same handler, which unsubscribes itself from both after its
        /// first run with captures present.
        /// </summary>
        private void SetLayoutUpdatet()
        {
            LayoutUpdated += VideoCaptureControl_LayoutUpdated;
            _scanControl.SizeChanged += VideoCaptureControl_LayoutUpdated;
        }

        /// <summary>
        /// Repeats the selection after layout or resizing, so the picture is loaded again once
        /// _scanControl has a size; with no captures it stays subscribed.
        /// </summary>
        private void VideoCaptureControl_LayoutUpdated(object? sender, EventArgs e)
        {
            if (Captures != null && Captures.Count > 0)
            {
                SelectedCaptureIndex = Captures.Count;
                LayoutUpdated -= VideoCaptureControl_LayoutUpdated;
                _scanControl.SizeChanged -= VideoCaptureControl_LayoutUpdated;
            }
        }

        public int SelectedCaptureIndex
        {
            get { return _selectedCaptureIndex; }
            set
            {
                // With no captures the value is not stored, so the getter keeps returning the
                // previous index while the combo is disabled.
                if (Captures == null || Captures.Count < 1)
                {
                    CaptureCombo.IsEnabled = false;
                    return;
                }
                CaptureCombo.IsEnabled = true;
                _selectedCaptureIndex = value;
                // Matched by the Index property, not by position in the collection.
                var selected = Captures.FirstOrDefault(x => x.Index == value);
                if (selected != null)
                {
                    try
                    {
                        // Loads the capture's temp file into the scan control and fits it; load
                        // errors surface as an error toast rather than an exception.
                        _scanControl.LoadPic(selected.TempPfad, 0, 0, 1);
                        _scanControl.FitDoc(false);
                    }
                    catch (Exception ex)
                    {
                        ToastAction?.Invoke(new ToastEventArgs() { Exc = ex, Typ = ToastType.Error, MainMessage = "Fehler beim Laden des Bildes", SubMessage = DvRes.Error_Betreuer, ToastTime = 0 });
                    }
                    // Notified only when a capture was found, since ComboSelect is looked up from
                    // this index.
                    OnPropertyChanged(nameof(ComboSelect));
                }
            }
        }

        public FilterInfoCollection? WebCamCollection
        {
            get { return _webCamCollection; }
            set
            {
                _webCamCollection = value;
                OnPropertyChanged(nameof(WebCamCollection));
            }
        }

        public List<string>? WebCamNames
        {
            get { return _webCamNames; }
            set
            {
                _webCamNames = value;
                OnPropertyChanged(nameof(WebCamNames));
            }
        }

        public int? SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                // Each non-null value builds a new device from the moniker string, checks
                // SwitchButton and runs StartCamCommand, so selecting a camera starts it at once;
                // any exception here is caught and dropped.
                if (WebCamCollection != null && value != null)
                {
                    try
                    {
                        _cam = new VideoCaptureDevice(WebCamCollection[value.Value].MonikerString);
                        _cam.NewFrame += _newFrameEventHandler;
                        SwitchButton.IsChecked = true;
                        StartCamCommand.Execute(null);
                    }
                    catch { }
                }
                OnPropertyChanged(nameof(SelectedIndex));
            }
        }

        /// <summary>
        /// Bound to the capture combo: the getter finds the capture with the current Index, and the
        /// setter ignores null and the capture already shown, so the picture is not loaded again.
        /// </summary>
        public ImageCapture? ComboSelect
        {
            get
            {
                if (Captures != null)
                {
                    return Captures.FirstOrDefault(x => x.Index == SelectedCaptureIndex);
                }
                return null;
            }
            set
            {
                if (value != null && value.Index != SelectedCaptureIndex)
                {
                    SelectedCaptureIndex = value.Index;
                }
            }
        }

        private WfScanControl _scanControl;

        public VideoCaptureControl()
        {
            InitializeComponent();
            // The scan control is a Windows Forms control, so it is hosted in a WindowsFormsHost
            // inside LeadToolsGrid.
            var host = new WindowsFormsHost();
            _scanControl = new WfScanControl();
            host.Child = _scanControl;
            _scanControl.Init();
            _scanControl.CroppedEvent += OnCropped;
            LeadToolsGrid.Children.Add(host);

            // Setting Captures runs OnCapturesPropertySet; the collection is empty, so only the
            // layout hooks are attached.
            Captures = new ObservableCollection<ImageCapture>();
            // Created before InitializeCam and before any SelectedIndex change that attaches it to
            // a device.
            _newFrameEventHandler = new NewFrameEventHandler(Cam_NewFrame);
            InitializeCam();
            StartCamCommand = new RelayCommand(StartStopCam, CanStartCam);
            TakePictureCommand = new RelayCommand(OnTakePicture, CanTakePicture);
            ReloadCommand = new RelayCommand(InitializeCam);
            // Next and previous are enabled only when some capture has a higher, respectively
            // lower, Index than the selected one.
            NextImageCommand = new RelayCommand(
                () => IncrementCaptureIndex(),
                () => Captures != null && Captures.Count(x => x.Index > SelectedCaptureIndex) > 0);
            PreviousImageCommand = new RelayCommand(
                () => DecrementCaptureIndex(),
                () => Captures != null && Captures.Count(x => x.Index < SelectedCaptureIndex) > 0);

            SwitchButton.Command = StartCamCommand;
            CaptureButton.Command = TakePictureCommand;
            WeiterCommand = new RelayCommand(
                () =>
                {
                    // Stops the camera and the footswitch listener before the paths are passed on;
                    // in single-image mode with no matching capture, WeiterAction is not called.
                    VideoCaptureControl_Unloaded(this, null);
                    if (NurEinzelBild)
                    {
                        if (Captures != null && Captures.Count > 0)
                        {
                            var selected = Captures.FirstOrDefault(y => y.Index == SelectedCaptureIndex);
                            if (selected != null)
                            {
                                var lst = new List<string>() { selected.TempPfad };
                                WeiterAction?.Invoke(lst);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // The Select is deferred, so the paths are read from Captures when
                        // WeiterAction enumerates them.
                        var lst = Captures.Select(x => x.TempPfad);
                        WeiterAction?.Invoke(lst);
                    }

                });
            // Opens the device's own property page; enabled only while the camera runs, through
            // CanTakePicture.
            SettingsCommand = new Prilaria.Common.Wpf.Command.RelayCommand(
                () => _cam.DisplayPropertyPage(IntPtr.Zero),
                CanTakePicture);
            DeleteCaptureCommand = new RelayCommand(DeleteCapture, CanDeleteCapture);

            Loaded += VideoCaptureControl_Loaded;
            Unloaded += VideoCaptureControl_Unloaded;
            webcamImageView.SizeChanged += WebcamImageView_SizeChanged;
        }


        /// <summary>
        /// Converts the WPF size to control pixels using the hosting WindowBase's ScaleValue, or
        /// 1.0 otherwise; e.g. a 400×300 view at scale 1.25 gives 500×375.
        /// </summary>
        private void WebcamImageView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var scale = 1.0;

            if (Window.GetWindow(this) is WindowBase wb)
            {
                scale = wb.ScaleValue;
            }
            _scanControl.Height = (int)(webcamImageView.ActualHeight * scale);
            _scanControl.Width = (int)(webcamImageView.ActualWidth * scale);
            _scanControl.FitDoc(true);
        }

        #region Footswitch
        private static void OnFootswitchRelevantPropertiesSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is VideoCaptureControl vcc)
            {
                vcc.EnableFootswitch();
            }
        }

        private void EnableFootswitch()
        {
            // Leaves the footswitch off until all four values are set.
            if (string.IsNullOrWhiteSpace(IniPfad) || string.IsNullOrWhiteSpace(Station) || ToastAction == null || Logger == null)
            {
                return;
            }
            // A new listener is built on each call; removing before adding keeps exactly one
            // subscription on it.
            _portListener = new SerialPortListener(IniPfad, Station, Logger, ToastAction);
            _portListener.TriggeredEvent -= FootswitchPressed;
            _portListener.TriggeredEvent += FootswitchPressed;
            _portListener.Start();
        }

        private void FootswitchPressed(object? sender, EventArgs e)
        {
            // Presses are ignored unless a picture can be taken and a frame is on screen; StopCam
            // clears the frame.
            if (TakePictureCommand != null && TakePictureCommand.CanExecute(null) && webcamImageView.Source != null)
            {
                TakePictureCommand.Execute(null);
            }
        }
        #endregion

        /// <summary>
        /// Also called directly by WeiterCommand with null arguments.
        /// </summary>
        private void VideoCaptureControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_cam != null)
            {
                StopCam();
            }
            _portListener?.Stop();
            if (_portListener != null)
            {
                _portListener.TriggeredEvent -= FootswitchPressed;
            }
            Logger?.Info("VideoCaptureControl unloaded");
        }

        private void VideoCaptureControl_Loaded(object sender, RoutedEventArgs e)
        {
            Logger?.Info("VideoCaptureControl loading");
            // _iniHelfer is created here from IniPfad; TryStartStandardCam and StartStopCam read
            // and write the INI through it.
            _iniHelfer = new IniHelfer(IniPfad);
            TryStartStandardCam();
        }

        private void OnCropped(object? sender, EventArgs e)
        {
            // Stores the cropped result at the selected capture's temp path with its extension
            // removed.
            var current = Captures.FirstOrDefault(x => x.Index == SelectedCaptureIndex);
            _scanControl.Save(Path.Combine(Path.GetDirectoryName(current.TempPfad), Path.GetFileNameWithoutExtension(current.TempPfad)), false);
            Logger?.Info("Bildausschnitt wurde gespeichert");
        }

        private SerialPortListener _portListener;

        private void InitializeCam()
        {
            try
            {
                WebCamCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
                if (WebCamCollection.Count == 0)
                {
                    // With no devices only the no-camera panel is shown, and WebCamNames keeps its
                    // previous value.
                    NoCamGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    NoCamGrid.Visibility = Visibility.Hidden;
                    var collection = new List<string>();
                    for (int i = 0; i < WebCamCollection.Count; i++)
                    {
                        collection.Add(WebCamCollection[i].Name);
                    }
                    WebCamNames = collection;
                }
                Logger?.Info("Kamera wurde initialisiert");
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, "Fehler beim Initialisieren der Kamera");
            }
        }

        private void TryStartStandardCam()
        {
            if (WebCamCollection == null)
            {
                return;
            }
            // Reads the key VideoSource from the section "<Station>-SysOptions"; an empty value
            // leaves no camera selected.
            _iniCam = _iniHelfer.ReadValue($"{Station}-SysOptions", "VideoSource");
            if (string.IsNullOrWhiteSpace(_iniCam))
            {
                return;
            }
            // Names must match exactly; the loop does not stop at a match, so with duplicate names
            // each match creates a device and the last one stays selected.
            for (int i = 0; i < WebCamCollection.Count; i++)
            {
                if (WebCamCollection[i].Name == _iniCam)
                {
                    SelectedIndex = i;
                }
            }
        }

        private void StartStopCam()
        {
            try
            {
                if (_cam == null)
                {
                    return;
                }
                // Follows SwitchButton's checked state: checked starts the device, unchecked stops
                // it.
                if (SwitchButton.IsChecked.HasValue && SwitchButton.IsChecked.Value)
                {
                    // Removing before adding keeps one handler when start runs repeatedly on the
                    // same device.
                    _cam.NewFrame -= _newFrameEventHandler;
                    _cam.NewFrame += _newFrameEventHandler;
                    _cam.Start();
                    _camIsRunning = true;
                    TakenPicture = null;
                    // The camera choice is locked while the device runs; StopCam unlocks it.
                    SelectCamCombo.IsEnabled = false;
                    if (SelectedIndex.HasValue)
                    {
                        var cam = WebCamCollection[SelectedIndex.Value];
                        if (_iniCam != cam.Name)
                        {
                            _iniHelfer.WriteValue($"{Station}-SysOptions", "VideoSource", cam.Name);
                        }
                        Logger?.Info($"Kamera {cam.Name} wurde gestartet");
                    }
                }
                else
                {
                    StopCam();
                }
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, "Fehler beim Starten oder Stoppen der Kamera");
            }
        }

        /// <summary>
        /// Detaches the frame handler before signalling the device to stop, then clears the view,
        /// which also makes FootswitchPressed ignore presses.
        /// </summary>
        private void StopCam()
        {
            _cam.NewFrame -= _newFrameEventHandler;
            _camIsRunning = false;
            _cam.SignalToStop();
            SelectCamCombo.IsEnabled = true;
            webcamImageView.Source = null;
            Logger?.Info("Kamera wurde gestoppt");
        }

        /// <summary>
        /// Nimmt ein Bild auf.
        /// </summary>
        private void OnTakePicture()
        {
            var tempDir = Path.Combine(Path.GetTempPath(), "elVideoCapture");
            Directory.CreateDirectory(tempDir);

            // The next Index is one more than the highest, or 1 with no captures; e.g. indices 1
            // and 4 give 5 and the file videoCapture5.jpg.
            var newValue = Captures == null || Captures.Count < 1 ? 1 : Captures.Select(x => x.Index).Max() + 1;
            var tempPfad = Path.Combine(tempDir, "videoCapture" + newValue + ".jpg");
            var newCapture = new ImageCapture()
            {
                Image = webcamImageView.Source as BitmapImage,
                TempPfad = tempPfad,
                Beschreibung = "Aufnahme " + newValue.ToString(),
                Index = newValue
            };
            Captures.Add(newCapture);
            OnPropertyChanged(nameof(Captures));
            Save(newCapture.Image, tempPfad);
            // The highest Index is the new capture's, so the new picture is selected and loaded.
            SelectedCaptureIndex = Captures.Select(x => x.Index).Max();
            Logger?.Info("Aufnahme aus Videoquelle wurde gemacht");
        }

        /// <summary>
        /// Encodes the image as JPEG, replacing any existing file; failures become an error toast
        /// and are not thrown.
        /// </summary>
        public void Save(BitmapImage image, string filePath)
        {
            try
            {
                var imageEncoder = new JpegBitmapEncoder();
                imageEncoder.Frames.Add(BitmapFrame.Create(image));
                using (Stream fileStream = new FileStream(filePath, FileMode.Create))
                    imageEncoder.Save(fileStream);
            }
            catch (Exception ex)
            {
                ToastAction?.Invoke(new ToastEventArgs() { Exc = ex, ToastTime = 0, MainMessage = "Fehler beim Speichern des Bildes", SubMessage = DvRes.Error_Betreuer, Typ = ToastType.Error });
            }
        }

        private bool CanTakePicture()
        {
            return _camIsRunning;
        }

        private bool CanStartCam()
        {
            return _selectedIndex.HasValue;
        }

        /// <summary>
        /// Runs on the device's thread: the frame is cloned and written as BMP into a memory stream
        /// for a BitmapImage.
        /// </summary>
        private void Cam_NewFrame(object sender, NewFrameEventArgs eventArgs)
        {
            BitmapImage bi;
            // get new frame
            try
            {
                using (var bitmap = (Bitmap)eventArgs.Frame.Clone())
                {
                    bi = new BitmapImage();
                    bi.BeginInit();
                    MemoryStream ms = new MemoryStream();
                    bitmap.Save(ms, ImageFormat.Bmp);
                    bi.StreamSource = ms;
                    // OnLoad decodes the image during EndInit, so it does not read from the stream
                    // later.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }

                // Frozen so the image created on this thread can be used by the UI thread.
                bi.Freeze();
                // update image control
                Dispatcher.BeginInvoke(new ThreadStart(delegate {
                    webcamImageView.Source = bi;
                }));
            }
            catch
            {
                Console.WriteLine("Oh, oh..");
            }
        }

        private void ZoomPlusButton_Click(object sender, RoutedEventArgs e)
        {
            // Zoom steps are ±25 in the units _scanControl.Zoom takes.
            _scanControl.Zoom(25);
            Logger?.Info("Herangezoomed im VideoCaptureControl");
        }

        private void ZoomMinusButton_Click(object sender, RoutedEventArgs e)
        {
            _scanControl.Zoom(-25);
            Logger?.Info("Herausgezoomed im VideoCaptureControl");
        }

        private void FitButton_Click(object sender, RoutedEventArgs e)
        {
            _scanControl.FitDoc(false);
            Logger?.Info("Dokument eingepasst im VideoCaptureControl");
        }

        private void CropButton_Click(object sender, RoutedEventArgs e)
        {
            // Crop mode follows CropButton's checked state; a finished crop comes back through
            // CroppedEvent to OnCropped.
            if (CropButton.IsChecked.HasValue && CropButton.IsChecked.Value)
            {
                _scanControl.Crop(true);
                Logger?.Info("Ausschnittsmodus im VideoCaptureControl aktiviert");
            }
            else
            {
                _scanControl.Crop(false);
                Logger?.Info("Ausschnittsmodus im VideoCaptureControl deaktiviert");
            }
        }

        private void ReloadCams_Click(object sender, RoutedEventArgs e)
        {
            // Fades the no-camera panel in over one second, then lists the devices again.
            var storyboard = new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                AutoReverse = false
            };
            NoCamStack.BeginAnimation(UIElement.OpacityProperty, storyboard);
            InitializeCam();
        }

        private bool CanDeleteCapture()
        {
            return Captures != null && Captures.Count > 0;
        }

        private void DeleteCapture()
        {
            try
            {
                // Removes the capture with the selected Index; Remove returns false when no
                // capture has it, and then the selection is left unchanged.
                if (Captures != null &&
                    Captures.Count > 0 &&
                    SelectedCaptureIndex >= 0 &&
                    Captures.Remove(Captures.FirstOrDefault(x => x.Index == SelectedCaptureIndex)))
                {
                    OnPropertyChanged(nameof(Captures));
                    OnPropertyChanged(nameof(ComboSelect));
                    // Moves to the next lower Index, otherwise to the lowest remaining; e.g. with
                    // 1, 2, 3 and 1 deleted, 2 is selected. With none left, 0 is not stored
                    // because the setter returns early.
                    if (!DecrementCaptureIndex())
                    {
                        if (Captures.Count > 0)
                        {
                            SelectedCaptureIndex = Captures.Select(x => x.Index).Min();
                        }
                        else
                        {
                            SelectedCaptureIndex = 0;
                        }
                    }
                }
                Logger?.Info("Aufnahme wurde gelöscht im VideoCaptureControl");
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, "Fehler beim Löschen einer Aufnahme im VideoCaptureControl");
            }
        }

        private void IncrementCaptureIndex()
        {
            // Picks the smallest Index above the selected one; NextImageCommand runs it only when
            // such an Index exists.
            var newValue = Captures?.Select(x => x.Index)?.Where(y => y > SelectedCaptureIndex)?.Min();
            if (newValue != null)
            {
                SelectedCaptureIndex = newValue.Value;
                Logger?.Info("Im VideoCaptureControl wurde zur nächsten Aufnahme geblättert");
            }
        }

        /// <summary>
        /// Returns false when the selected Index is at most 0 or no lower Index exists;
        /// DeleteCapture relies on this result to choose a fallback.
        /// </summary>
        private bool DecrementCaptureIndex()
        {
            if (SelectedCaptureIndex > 0)
            {
                var newValue = Captures?.Select(x => x.Index)?.Where(y => y < SelectedCaptureIndex);
                if (newValue != null && newValue.Count() > 0)
                {
                    var value = newValue.Max();
                    SelectedCaptureIndex = value;
                    Logger?.Info("Im VideoCaptureControl wurde zur vorherigen Aufnahme geblättert");
                    return true;
                }
            }
            return false;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is given.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
