/*
 * Shows one document file inside a WPF user control, in one of three surfaces: a WebView2 browser,
 * a FlowDocumentReader (Flower) or an image (Img). The caller sets dependency properties, and
 * their change callbacks drive the display. Setting DateiPfad triggers ZeigeDokumentAn, setting
 * MioBundle triggers ZeigeMioAn, and once all three WebView properties are set, InitWebView
 * prepares the browser and then calls ZeigeDokumentAn itself. Because of this, a path that arrives
 * before the browser is ready is still shown later. A TIFF file stream is shared state: it stays
 * open between loads and is released when the control unloads.
 */
using DateiTypChecker;
using DateiTypChecker.Interface;

using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;

using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;
using Prilaria.MioStylesheet;
using Prilaria.WebView2;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Interaction logic for DokumentViewer.xaml
    /// </summary>
    public partial class DokumentViewer : UserControl
    {
        /// <summary>
        /// Any change of this property runs OnThumbnailChanged, which switches the visible surface.
        /// </summary>
        public static readonly DependencyProperty ThumbnailProperty =
            DependencyProperty.Register(nameof(Thumbnail), typeof(BitmapImage), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnThumbnailChanged)));

        /// <summary>
        /// Any change of this property runs OnDateiPfadChanged, which routes the file through
        /// ZeigeDokumentAn.
        /// </summary>
        public static readonly DependencyProperty DateiPfadProperty =
            DependencyProperty.Register(nameof(DateiPfad), typeof(string), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnDateiPfadChanged)));

        public static readonly DependencyProperty LoggerProperty =
            DependencyProperty.Register(nameof(Logger), typeof(ILogger), typeof(DokumentViewer));

        public static readonly DependencyProperty MioBundleProperty =
            DependencyProperty.Register(nameof(MioBundle), typeof(string), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnMioBundleChanged)));

        /// <summary>
        /// WebViewHelper, WebView2Environment and WebView2ControllerOptions share one callback, so
        /// browser setup waits until the last of the three is set, whatever their order.
        /// </summary>
        public static readonly DependencyProperty WebViewHelperProperty =
            DependencyProperty.Register(nameof(WebViewHelper), typeof(IWebViewHelper), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnWebViewStuffPropertiesChanged)));

        public static readonly DependencyProperty WebView2EnvironmentProperty =
            DependencyProperty.Register(nameof(WebView2Environment), typeof(CoreWebView2Environment), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnWebViewStuffPropertiesChanged)));

        public static readonly DependencyProperty WebView2ControllerOptionsProperty =
            DependencyProperty.Register(nameof(WebView2ControllerOptions), typeof(CoreWebView2ControllerOptions), typeof(DokumentViewer), new PropertyMetadata(new PropertyChangedCallback(OnWebViewStuffPropertiesChanged)));

        public static readonly DependencyProperty TypProperty =
            DependencyProperty.Register(nameof(Typ), typeof(string), typeof(DokumentViewer));

        public static readonly DependencyProperty MioAnzeigeProperty =
            DependencyProperty.Register(nameof(MioAnzeige), typeof(MioAnzeigeHelfer), typeof(DokumentViewer));

        public static readonly DependencyProperty ElWinLocProperty =
            DependencyProperty.Register(nameof(ElWinLoc), typeof(string), typeof(DokumentViewer));

        public static readonly DependencyProperty ElWinPfadProperty =
            DependencyProperty.Register(nameof(ElWinPfad), typeof(string), typeof(DokumentViewer));
        public static readonly DependencyProperty CheckerProperty =
            DependencyProperty.Register(nameof(Checker), typeof(DateiTypCheck), typeof(DokumentViewer));


        /// <summary>
        /// Holds the open TIFF file stream so the decoder can still read frames after LadeTiff
        /// returns. It is null when no TIFF is loaded.
        /// </summary>
        private Stream _imageStreamSource;
        /// <summary>
        /// All three must be non-null before the browser can be created. ZeigeDokumentAn and
        /// ZeigeMioAn both do nothing until this is true.
        /// </summary>
        private bool WebViewPropertiesAreSet => WebViewHelper != null && WebView2Environment != null && WebView2ControllerOptions != null;
        /// <summary>
        /// Set only after EnsureCoreWebView2Async and the security settings have finished. Until
        /// then ZeigeDokumentAn stops before choosing a loader.
        /// </summary>
        private bool _browserLoaded;

        public Guid TestGuid { get; set; }
        public DokumentViewer()
        {
            // Gives each instance its own id, which is written to the console in InitWebView and
            // ZeigeDokumentAn so calls can be matched to a viewer.
            TestGuid = Guid.NewGuid();
            _browserLoaded = false;
            InitializeComponent();
            // The Unloaded handler releases the TIFF stream held in _imageStreamSource.
            Unloaded += DokumentViewer_Unloaded;
        }

        /// <summary>
        /// Maps each decoded ZIP image to the Image element that displays it. LadeVideoBilder
        /// replaces the whole dictionary on every load.
        /// </summary>
        private Dictionary<BitmapSource, Image> _zipContent;

        private void Browser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (e.Uri.ToLowerInvariant().StartsWith("http"))
            {
                   e.Cancel = true;
            }
        }

        private void DokumentViewer_Unloaded(object sender, RoutedEventArgs e)
        {
            // The field is set to null afterwards, so a second unload or the next LadeTiff call
            // does not touch a stream that is already closed.
            _imageStreamSource?.Close();
            _imageStreamSource?.Dispose();
            _imageStreamSource = null;
        }

        #region  DependencyProperties

        public BitmapImage Thumbnail
        {
            get => (BitmapImage)GetValue(ThumbnailProperty);
            set => SetValue(ThumbnailProperty, value);
        }

        private static void OnThumbnailChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DokumentViewer dv)
            {
                // A new bitmap gives the image sole visibility and also hides the type warning.
                if (e.NewValue is BitmapImage)
                {
                    dv.Img.Visibility = Visibility.Visible;
                    dv.Browser.Visibility = Visibility.Collapsed;
                    dv.Flower.Visibility = Visibility.Collapsed;
                    dv.CheckerWarnung.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // A null thumbnail only hides the image. Browser and reader keep whatever
                    // visibility they had.
                    dv.Img.Visibility = Visibility.Collapsed;
                }
            }
        }
         
        public string DateiPfad
        {
            get => (string)GetValue(DateiPfadProperty);
            set => SetValue(DateiPfadProperty, value);
        }

        public ILogger Logger
        {
            get => (ILogger)GetValue(LoggerProperty);
            set => SetValue(LoggerProperty, value);
        }

        public string MioBundle
        {
            get => (string)GetValue(MioBundleProperty);
            set => SetValue(MioBundleProperty, value);
        }

        static private void OnMioBundleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DokumentViewer dv)
            {
                dv.ZeigeMioAn();
            }
        }

        public IWebViewHelper WebViewHelper
        {
            get => (IWebViewHelper)GetValue(WebViewHelperProperty);
            set => SetValue(WebViewHelperProperty, value);
        }

        public CoreWebView2Environment WebView2Environment
        {
            get => (CoreWebView2Environment)GetValue(WebView2EnvironmentProperty);
            set => SetValue(WebView2EnvironmentProperty, value);
        }

        public CoreWebView2ControllerOptions WebView2ControllerOptions
        {
            get => (CoreWebView2ControllerOptions)GetValue(WebView2ControllerOptionsProperty);
            set => SetValue(WebView2ControllerOptionsProperty, value);
        }

        static private void OnWebViewStuffPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each later change to any of the three properties, while all are set, runs
            // InitWebView again. The returned task is not awaited, and InitWebView logs its own
            // exceptions.
            if (d is DokumentViewer dv && dv.WebViewPropertiesAreSet)
            {
                dv.InitWebView();
            }
        }

        private async Task InitWebView()
        {
            try
            {
                Console.WriteLine("DokumentViewer Init: " + TestGuid.ToString());

                // CoreWebView2 exists only after this await, so the security settings must come
                // after it.
                await Browser.EnsureCoreWebView2Async(WebView2Environment, WebView2ControllerOptions);
                WebViewHelper.SetSecuritySettings(Browser, true);
                // This must be set before ZeigeDokumentAn runs, otherwise that method's last guard
                // returns without displaying anything.
                _browserLoaded = true;
 
                // Displays any DateiPfad that was set while the browser was still being created.
                ZeigeDokumentAn();
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, "Fehler im DokumentViewer");
            }
        }

        private void ZeigeMioAn()
        {
            if (!WebViewPropertiesAreSet)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(MioBundle))
            {
                return;
            }

            // Asks the helper for an HTML file to show for the bundle. A blank result leaves the
            // current view unchanged.
            var file = MioAnzeige.GibMioHtmlPfad(MioBundle, Quelle.MioMetadaten);
            if (!string.IsNullOrWhiteSpace(file)) 
            {
                Flower.Visibility = Visibility.Collapsed;
                Browser.Visibility = Visibility.Visible;
                Browser.Source = new Uri(file);
            }
        }

        public string Typ
        {
            get => (string)GetValue(TypProperty);
            set => SetValue(TypProperty, value);
        }

        public MioAnzeigeHelfer MioAnzeige
        {
            get => (MioAnzeigeHelfer)GetValue(MioAnzeigeProperty);
            set => SetValue(MioAnzeigeProperty, value);
        }

        public string ElWinLoc
        {
            get => (string)GetValue(ElWinLocProperty);
            set => SetValue(ElWinLocProperty, value);
        }

        public string ElWinPfad
        {
            get => (string)GetValue(ElWinPfadProperty);
            set => SetValue(ElWinPfadProperty, value);
        }

        public IDateiTypCheck Checker
        {
            get => (DateiTypCheck)GetValue(CheckerProperty);
            set => SetValue(CheckerProperty, value);
        }

        #endregion

        #region Anzeige

        static private void OnDateiPfadChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DokumentViewer dv)
            {
                dv.ZeigeDokumentAn();
            }
        }

        private void ZeigeDokumentAn()
        {
            Console.WriteLine("ZeigeDokumentAn: " + TestGuid.ToString() );

            // The guards run in this order. The file-type check therefore shows its warning as
            // soon as a path is set, even before the browser is ready, and runs again when
            // InitWebView calls this method.
            if (string.IsNullOrWhiteSpace(DateiPfad))
            {
                return;
            }
            if (!WebViewPropertiesAreSet)
            {
                return;
            }
            if (!DateiTypCheck())
            {
                return;
            }

            if (!_browserLoaded)
            {
                return;
            }

            // The extension is matched in lower case, so "Scan.TIF" yields ".tif" and goes to
            // LadeTiff. A path without an extension yields "" and falls to the default browser
            // load.
            switch (Path.GetExtension(DateiPfad).ToLower())
            {
                case ".rtf":
                    LadeRtf();
                    break;
                case ".xml":
                    LadeXml();
                    break;
                case ".tiff":
                case ".tif":
                    LadeTiff();
                    break;
                case ".zip":
                    // For a ".zip" file, LadeVideoBilder displays nothing unless Typ equals
                    // EintragTyp.Videobild.
                    LadeVideoBilder();
                    break;
                default:
                    LadeIrgendwas();
                    break;
            }
        }

        private bool DateiTypCheck()
        {
            if (Checker != null) //Prüfe, ob Dateiendung und Datei übereinstimmen
            {
                // The result is a nullable bool. Only an explicit false stops the display. Null
                // (undecided) and true both pass, as does having no Checker at all.
                var ergebnis = Checker.DateiEndungEntsprichtDateiTyp(DateiPfad);
                if (ergebnis.HasValue && ergebnis.Value == false)//false wenn nicht übereinstimmen
                {
                    CheckerWarnung.Visibility = Visibility.Visible;
                    return false;
                }
            }
            CheckerWarnung.Visibility = Visibility.Collapsed;
            return true;
        }

        private void LadeIrgendwas()
        {
            // Any file type without its own loader goes straight to the browser by file URI.
            Browser.Visibility = Visibility.Visible;
            Flower.Visibility = Visibility.Collapsed;
            Browser.Source = new Uri(DateiPfad);
        }

        private void LadeXml()
        {
            // Uses the same helper as ZeigeMioAn, but with Quelle.XmlInhalt and the XML file path
            // as input.
            var file = MioAnzeige.GibMioHtmlPfad(DateiPfad, Quelle.XmlInhalt);
            if (!string.IsNullOrWhiteSpace(file))
            {
                Flower.Visibility = Visibility.Collapsed;
                Browser.Visibility = Visibility.Visible;
                Browser.Source = new Uri(file);
            }
            else
            {
                // When no HTML file comes back, the raw XML file is shown in the browser instead.
                LadeIrgendwas();
            }
        }

        private void LadeTiff()
        {
            // When the file does not exist, nothing is changed and the previous view stays.
            if (File.Exists(DateiPfad))
            {
                try
                {
                    // The file stream stays open after this method returns. With
                    // BitmapCacheOption.Default the decoder may read frames from it lazily while they
                    // are displayed. It is closed when the next TIFF is loaded or in DokumentViewer_Unloaded.
                    _imageStreamSource?.Dispose();
                    _imageStreamSource = new FileStream(DateiPfad, FileMode.Open, FileAccess.Read, FileShare.Read);

                    var decoder = new TiffBitmapDecoder(_imageStreamSource, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                    var flowDoc = new FlowDocument();
                    foreach (var frame in decoder.Frames)
                    {
                        var img = new Image
                        {
                            Source = frame,
                            Stretch = Stretch.Uniform,
                            Margin = new Thickness(0)
                        };
                        var bdc = new BlockUIContainer
                        {
                            Child = img
                        };
                        flowDoc.Blocks.Add(bdc);

                    }
                    // A single-frame TIFF scrolls. A file with two or more frames, such as a
                    // three-page scan, is shown in page mode, one frame per page.
                    if(decoder.Frames.Count < 2)
                    {
                        Flower.ViewingMode = FlowDocumentReaderViewingMode.Scroll;
                    }
                    else
                    {
                        Flower.ViewingMode = FlowDocumentReaderViewingMode.Page;
                    }
                    Browser.Visibility = Visibility.Collapsed;
                    Flower.Visibility = Visibility.Visible;
                    Flower.Document = flowDoc;
                }
                catch (Exception e)
                {
                    Logger?.Error(e);
                    // Only the document is cleared on failure. The visibility of browser and
                    // reader is not switched.
                    Flower.Document = null;
                }
            }
        }

        private void LadeVideoBilder()
        {
            if (Typ!= EintragTyp.Videobild )
            {
                return;
            }

            if (File.Exists(DateiPfad))
            {
                try
                {
                    // Each ZIP entry is decoded as an image. An entry that cannot be decoded
                    // throws, the catch block clears the whole document, and images read before it
                    // are not shown.
                    _zipContent = new Dictionary<BitmapSource, Image>();
                    var flowDoc = new FlowDocument();
                    using (var zipToOpen = ZipFile.OpenRead(DateiPfad))
                    {
                        foreach (var entry in zipToOpen.Entries)
                        {
                            using (var stream = entry.Open())
                            {
                                using (var ms = new MemoryStream())
                                {
                                    stream.CopyTo(ms);
                                    ms.Seek(0, SeekOrigin.Begin);
                                    var bmi = new BitmapImage();
                                    bmi.BeginInit();
                                    // OnLoad decodes the whole bitmap during EndInit, so the
                                    // memory stream can be disposed right after the using block
                                    // ends.
                                    bmi.CacheOption = BitmapCacheOption.OnLoad;
                                    bmi.StreamSource = ms;
                                    bmi.EndInit();

                                    var img = new Image
                                    {
                                        Source = new TransformedBitmap(bmi, new ScaleTransform(bmi.DpiX * 0.1, bmi.DpiY * 0.1)),
                                        Stretch = Stretch.Uniform,
                                        Margin = new Thickness(0, 0, 0, 10)
                                    };
                                    var bdc = new BlockUIContainer
                                    {
                                        Child = img
                                    };
                                    flowDoc.Blocks.Add(bdc);
                                    // Each BitmapImage is a new instance, so the key is never
                                    // already present in the dictionary.
                                    _zipContent.Add(bmi, img);
                                }
                            }
                        }
                    }

                    Flower.Document = flowDoc;
                }
                catch (Exception e)
                {
                    Logger?.Error(e);
                    Flower.Document = null;
                }
                // The view is switched even after an exception. In that case Flower.Document is
                // cleared, so the previous document does not stay visible.
                Flower.ViewingMode = FlowDocumentReaderViewingMode.Scroll;
                Browser.Visibility = Visibility.Collapsed;
                Flower.Visibility = Visibility.Visible;
            }
        }

        private void LadeRtf()
        {
            // Switches to the FlowDocumentReader before the file is read. If reading fails, the
            // error is logged and the reader is left empty, as for a zip.
            Flower.ViewingMode = FlowDocumentReaderViewingMode.Scroll;
            Flower.Visibility = Visibility.Visible;
            Browser.Visibility = Visibility.Collapsed;
            try
            {
                // File.ReadAllText detects the encoding from a byte order mark and otherwise reads
                // the file as UTF-8.
                var text = File.ReadAllText(DateiPfad);
                var doc = new FlowDocument();
                var range = new TextRange(doc.ContentStart, doc.ContentEnd);
                if (range.CanLoad(DataFormats.Rtf))
                {
                    // An empty file is not parsed, so an empty document is shown.
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Encoding.ASCII writes a '?' for every character above 127 before the RTF
                        // parser sees the bytes.
                        using (var ms = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text)))
                        {
                            range.Load(ms, DataFormats.Rtf);
                        }
                    }
                }

                Flower.Document = doc;
            }
            catch (Exception e)
            {
                Logger?.Error(e);
                Flower.Document = null;
            }
        }
        #endregion
    }
}
