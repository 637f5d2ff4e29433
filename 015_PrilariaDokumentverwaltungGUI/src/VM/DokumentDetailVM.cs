/*
 * Backs a WPF detail view that previews one selected document and offers commands on it. Setting
 * SelectedDokument, or changing that document's selected older version, runs ChangePreview, which
 * picks a preview from the document's type, storage location and content. The preview fills Text,
 * Pfad, MioBundle, ErrorText and Thumbnail, which the view binds to. The commands hand the work to
 * IKommandoZentrale and report results through toasts, events or a new selection. All of them read
 * DokToShow, which is the chosen older version when there is one and otherwise the selected
 * document.
 */
using System.IO;
using System.Windows.Input;
using DateiTypChecker.Interface;
using Prilaria.WebView2;
using Microsoft.Web.WebView2.Core;
using Prilaria.Common;
using Prilaria.Common.Wpf.Command;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Logger.Enum;
using Prilaria.MioViewer;
using Prilaria.Logger;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    public class DokumentDetailVM : BindableBase
    {
        private readonly Kontext _kontext;
        private readonly IKommandoZentrale _kommandoZentrale;
        private readonly IPfadHelfer _pfadHelfer;
        private readonly IDateiSpeicherung _dateiSpeicherung;
        public IDateiTypCheck Checker { get; set; }
        public IMioAnzeigeHelfer MioAnzeige { get; set; }
        public string ElWinLoc { get; set; }
        public string ElPfad { get; set; }
        public ILogger Logger { get; set; }

        private DateTime _authAblauf;
        public DateTime AuthAblauf { get => _authAblauf; set => SetProperty(ref _authAblauf, value); }

        private bool _epaAllowed;
        /// <summary>
        /// The setter writes the field directly, so unlike the neighbouring properties it raises no
        /// change notification.
        /// </summary>
        public bool EpaAllowed { get => _epaAllowed; set => _epaAllowed = value; }

        public event MetadatenEventHandler DatenBearbeitenEvent;
        public event EventHandler<Dokument> ZeigeAktuelleVersionEvent;
        public event ToastEventHandler ToastEvent;
        public event EventHandler<Dokument> DokumentDeletedEvent;
        public ICommand BearbeitenCommand { get; }
        public ICommand DeleteCommand { get; }
        public ICommand DownloadOrdnerCommand { get; }
        public ICommand DownloadKrankenblattCommand { get; }
        public ICommand ZeigeAktuelleVersionCommand { get; }
        public ICommand OpenDokumentCommand { get; }
        /// <summary>
        /// Shown to the user, and also checked by the preview steps: they write their not-found
        /// message only when ErrorText does not already hold this text, so the ePA hint wins.
        /// </summary>
        public string EpaVorschauError { get; } = "Vorschau von ePA-Dokumenten ist erst nach dem Download ins Krankenblatt möglich";
        private const string PFAD_NICHT_GEFUNDEN = "Vorschau nicht möglich, da kein Dokument unter dem gespeicherten Pfad gefunden wurde";
        private CoreWebView2Environment _webView2Environment;
        public CoreWebView2Environment WebView2Environment
        {
            get
            {
                return _webView2Environment;
            }
            set
            {
                SetProperty(ref _webView2Environment, value);
            }
        }
        private CoreWebView2ControllerOptions _webView2ControllerOptions;
        public CoreWebView2ControllerOptions WebView2ControllerOptions
        {
            get => _webView2ControllerOptions;
            set => SetProperty(ref _webView2ControllerOptions, value);
        }
        private IWebViewHelper _webViewHelper;
        public IWebViewHelper WebViewHelperInstance { get => _webViewHelper; set => SetProperty(ref _webViewHelper, value); }

        /// <summary>
        /// Leaves the context, logger, services and commands unset.
        /// </summary>
        public DokumentDetailVM()
        {
        }

        public DokumentDetailVM(Kontext kontext, ILogger logger, IKommandoZentrale kommandoZentrale, IDateiTypCheck dateiTypChecker, IMioAnzeigeHelfer mioAnzeigeHelfer, IPfadHelfer pfadHelfer, CoreWebView2Environment environment, IWebViewHelper webViewHelper, CoreWebView2ControllerOptions webView2ControllerOptions, IDateiSpeicherung dateiSpeicherung)
        {
            this._kontext = kontext;
            Logger = logger;
            this._kommandoZentrale = kommandoZentrale;
            Checker = dateiTypChecker;
            MioAnzeige = mioAnzeigeHelfer;
            _pfadHelfer = pfadHelfer;
            // The context paths are copied once here, so later changes to the context are not seen
            // by this instance.
            ElWinLoc = _kontext.ElWinLocPfad;
            ElPfad = _kontext.ElPfad;
            WebViewHelperInstance = webViewHelper;
            WebView2Environment = environment;
            WebView2ControllerOptions = webView2ControllerOptions;
            _dateiSpeicherung = dateiSpeicherung;
            // CanExecute allows the command only when a document is shown and it is not a
            // Videobild. The Execute body also raises the edit event only when
            // ContainerEpaDokument.Status is true, so an allowed command can still do nothing.
            BearbeitenCommand = new RelayCommand(() =>
            {
                if (DokToShow.ContainerEpaDokument.Status)
                {
                    Logger.Info("Dokument-Bearbeiten aus DokumentDetailVM gestartet");
                    DatenBearbeitenEvent?.Invoke(this, new MetadatenEventArgs {Dokument = DokToShow, Funktion = HinzuVmEnum.Bearbeiten});
                }
            }, () =>
                DokToShow != null && DokToShow.DokBed != EintragTyp.Videobild
            );
            // Download results are shown only when a message object comes back. The success flag
            // then picks an info toast that closes after 3 or an error toast with ToastTime 0. A
            // null message means no toast, even on success.
            DownloadOrdnerCommand = new RelayCommand(async () =>
            {
                Logger.Info("Ordner-Download aus DokumentDetailVM gestartet");
                var (erfolg, erfolgsFehlermeldung) = await _kommandoZentrale.DownloadDokumentInOrdner(DokToShow);
                if (erfolgsFehlermeldung != null)
                {
                    if (erfolg)
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs {MainMessage = "Dokument wurde heruntergeladen", Typ = ToastType.Info, ToastTime = 3});
                        Logger.Info("Dokument wurde in Ordner heruntergeladen");
                    }
                    else
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs {MainMessage = "Fehler beim Herunterladen des Dokument", SubMessage = erfolgsFehlermeldung.Fehler, Typ = ToastType.Error, ToastTime = 0});
                    }
                }
            });
            DownloadKrankenblattCommand = new RelayCommand(async () =>
            {
                Logger.Info("Krankenblatt-Download aus DokumentDetailVM gestartet");
                var (dok, erfolgsFehlermeldung) = await _kommandoZentrale.DownloadDokumentInKrankenblatt(DokToShow);
                // Nothing happens when both results are null. The error toast is shown when no
                // document came back, or when the returned document has neither a file path nor
                // MIO content; its sub message may then be null.
                if (dok != null || erfolgsFehlermeldung != null)
                {
                    if (dok != null && (!string.IsNullOrWhiteSpace(dok.ContainerEpaDokument.Dateipfad) || !string.IsNullOrWhiteSpace(dok.MioContent)))
                    {
                        // Assigning through the property runs its setter, so the downloaded
                        // document becomes the shown one and its preview is rebuilt.
                        SelectedDokument = dok;
                    }
                    else
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs {MainMessage = "Fehler beim Herunterladen des Dokument", SubMessage = erfolgsFehlermeldung?.Fehler, Typ = ToastType.Error, ToastTime = 0});
                    }
                }
            });
            // DokumentDeletedEvent is raised only when DeleteDokument reports true. DokToShow is
            // read again after the await.
            DeleteCommand = new RelayCommand(async () =>
            {
                Logger.Info("Dokument-Löschen aus DokumentDetailVM gestartet");
                bool result = await _kommandoZentrale.DeleteDokument(DokToShow);
                if (result)
                {
                    DokumentDeletedEvent?.Invoke(this, DokToShow);
                }
            });
            // The event carries DokToShow, which may be an older version rather than the selected
            // document.
            ZeigeAktuelleVersionCommand = new RelayCommand(() =>
            {
                ZeigeAktuelleVersionEvent?.Invoke(this, DokToShow);
            });
            // Uses the same CanExecute rule as BearbeitenCommand: a document must be shown and it
            // must not be a Videobild.
            OpenDokumentCommand = new RelayCommand(() =>
            {
                _kommandoZentrale.OpenDokument(DokToShow, false);
            }, () =>
                DokToShow != null && DokToShow.DokBed != EintragTyp.Videobild);
        }
        /// <summary>
        /// Example: a document A whose SelectedAlteVersion is B gives B. When SelectedAlteVersion
        /// is null it gives A, and when nothing is selected it gives null.
        /// </summary>
        private Dokument DokToShow => SelectedDokument?.SelectedAlteVersion ?? SelectedDokument;

        private Dokument _selectedDokument;
        public Dokument SelectedDokument
        {
            get => _selectedDokument;
            set
            {
                // Setting null stores the value but keeps the old preview. For a non-null value
                // the handler is removed before it is added, so setting the same document again
                // leaves one subscription, not two.
                SetProperty(ref _selectedDokument, value);
                if (value != null)
                {
                    value.SelectedAlteVersionChanged -= Value_SelectedAlteVersionChanged;
                    value.SelectedAlteVersionChanged += Value_SelectedAlteVersionChanged;
                    ChangePreview();
                }
            }
        }

        /// <summary>
        /// Requires a non-null DokToShow. The order matters: the ePA hint is set before the
        /// type-specific steps so they keep it, and MIO content returns early so no file or text
        /// preview follows.
        /// </summary>
        private void ChangePreview()
        {
            Logger.Info($"Dokument {DokToShow.ContainerEpaDokument.Titel} wird in DokumentDetailVM gesetzt");

            // Cleared first so a message from the previously shown document does not carry over.
            ErrorText = null;
            Thumbnail = DokToShow.Thumbnail;

            // Xarchiv entries get only the thumbnail. Text, path and MIO bundle are all emptied
            // and the rest is skipped.
            if (DokToShow.DokBed == EintragTyp.Xarchiv)
            {
                Text = string.Empty;
                Pfad = string.Empty;
                MioBundle = "";
                return;
            }

            // Applies only to documents stored in ePA and not stored locally. Stored in both
            // places means no hint.
            if (DokToShow.Speicherort.Contains(SpeicherortTyp.Epa) && !DokToShow.Speicherort.Contains(SpeicherortTyp.Lokal))
            {
                ErrorText = EpaVorschauError;
            }

            // AktiviereMioBundleAnzeige clears ErrorText, so a MIO document never shows the ePA
            // hint.
            if (!string.IsNullOrWhiteSpace(DokToShow.MioContent))
            {
                AktiviereMioBundleAnzeige();
                return;
            }
            // Reset here so a bundle from the previous document is not rendered next to a text or
            // file preview.
            MioBundle = "";

            // The text branch also sets Pfad to null. Any other type clears Text, so old text does
            // not stay visible.
            if (EintragTyp.TextTypen.Contains(DokToShow.DokBed) || DokToShow.DokBed == EintragTyp.Befund)
            {
                AktiviereTextOderBefundAnzeige();
            }
            else
            {
                Text = null;
            }

            // Only clears the path. The type-specific steps below can still set Pfad from the
            // resolved file location.
            if (string.IsNullOrWhiteSpace(DokToShow.ContainerEpaDokument.Dateipfad))
            {
                Pfad = null;
            }

            // Dokument, LabDok and Brief get a file preview. The two eArztbrief types and
            // Videobild each have their own step, and any other type keeps only what was set
            // above.
            if (DokToShow.DokBed == EintragTyp.Dokument || DokToShow.DokBed == EintragTyp.LabDok ||
                DokToShow.DokBed == EintragTyp.Brief)
            {
                AktiviereDokumentAnzeige();
            }

            if (DokToShow.DokBed == EintragTyp.EArztA || DokToShow.DokBed == EintragTyp.EArztE)
            {
                AktiviereEabAnzeige();
            }

            if (DokToShow.DokBed == EintragTyp.Videobild)
            {
                AktiviereVideoBilderAnzeige();
            }
        }

        /// <summary>
        /// The property is raised again so bindings that depend on the selected version refresh.
        /// The preview is rebuilt here whenever the selected version changes.
        /// </summary>
        private void Value_SelectedAlteVersionChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("SelectedDokument");
            ChangePreview();
        }

        /// <summary>
        /// Resolves the file through the path helper and sets Pfad only when the file exists.
        /// Otherwise it clears Pfad, sets the not-found message unless the ePA hint is showing, and
        /// logs an error.
        /// </summary>
        private void AktiviereVideoBilderAnzeige()
        {
            var fileName = _pfadHelfer.GibDateiPfad(DokToShow);
            if (File.Exists(fileName))
            {
                Pfad = fileName;
            }
            else
            {
                Pfad = null;
                if (ErrorText != EpaVorschauError)
                {
                    ErrorText = PFAD_NICHT_GEFUNDEN;
                }
                Logger.Log(LogStufe.Fehler, $"VideoBilder Pfad {fileName} nicht gefunden");
            }
        }

        /// <summary>
        /// Takes the stored file path directly. When that path ends in ".eml", the PDF path from
        /// the file storage is used instead, so the view is given a PDF to show.
        /// </summary>
        private void AktiviereEabAnzeige()
        {
            Logger.Info("eArztBrief-Vorschau in DokumentDetailVM gestartet");
            var fileName = DokToShow.ContainerEpaDokument.Dateipfad;
            // Path.GetExtension keeps the leading dot and the comparison is case-sensitive, so
            // "brief.eml" matches and "brief.EML" does not.
            if (Path.GetExtension(DokToShow.ContainerEpaDokument.Dateipfad) == ".eml")
                fileName = _dateiSpeicherung.GibPdfPfad(DokToShow);
            if (File.Exists(fileName))
            {
                Pfad = fileName;
            }
            else
            {
                Pfad = null;
                if (ErrorText != EpaVorschauError)
                {
                    ErrorText = PFAD_NICHT_GEFUNDEN;
                }
                Logger.Log(LogStufe.Fehler, $"eArztBrief Pfad {DokToShow.ContainerEpaDokument.Dateipfad} nicht gefunden");
            }
        }

        private void AktiviereDokumentAnzeige()
        {
            // File previews show no text, so text left from an earlier step is cleared.
            Text = null;
            try
            {
                // Unlike the e-letter step, this lookup is guarded. A failing path resolution logs,
                // clears Pfad and sets the not-found message.
                var fileName = _pfadHelfer.GibDateiPfad(DokToShow);

                if (File.Exists(fileName))
                {
                    Pfad = fileName;
                }
                else
                {
                    Pfad = null;
                    if (ErrorText != EpaVorschauError)
                    {
                        ErrorText = PFAD_NICHT_GEFUNDEN;
                        Logger.Info($"Datei unter wurde nicht gefunden unter dem Pfad: {fileName}");
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Fehler beim Öffnen des Dokuments");
                Pfad = null;
                if (ErrorText != EpaVorschauError)
                {
                    ErrorText = PFAD_NICHT_GEFUNDEN;
                }
            }
        }
        

        /// <summary>
        /// Clears Text and ErrorText before it sets the bundle, so a MIO preview shows no text and
        /// no error message.
        /// </summary>
        private void AktiviereMioBundleAnzeige()
        {
            Text = null;
            ErrorText = null;

            if (!string.IsNullOrWhiteSpace(DokToShow.MioContent))
            {
                MioBundle = DokToShow.MioContent;
            }
        }

        private void AktiviereTextOderBefundAnzeige()
        {
            Logger.Info("Text- oder Befund-Anzeige wird in DokumentDetailVM aktiviert");

            Pfad = null;
            // Only DokSave "Radio" is parsed. Every other value shows DokText unchanged.
            if (DokToShow.DokSave != "Radio")
            {
                Text = DokToShow.DokText;
                return;
            }

            Text = "";

            // The stored text is loaded as properties, and eight keys are read from it.
            var docprop = new SlProperties();
            docprop.Load(DokToShow.DokText);
            var typ = docprop.GetProperty("USTyp");
            var beschreibung = docprop.GetProperty("US");
            var filmformat = docprop.GetProperty("Film");
            var ae = docprop.GetProperty("AE");
            var kvMas = docprop.GetProperty("KVmAS");
            var dz = docprop.GetProperty("DZ");
            var kontrast = docprop.GetProperty("Kontrast");
            var menge = docprop.GetProperty("Menge");

            // Each key adds its own labelled line, and empty or blank values are left out.
            // Example: USTyp "Thorax" and Menge "20" with the rest blank give "Typ: Thorax\r\nml:
            // 20\r\n".
            this.Text += (!string.IsNullOrWhiteSpace(typ) ? "Typ: " + typ + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(beschreibung) ? "Beschreibung: " + beschreibung + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(filmformat) ? "Filmformat: " + filmformat + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(ae) ? "A/E: " + ae + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(kvMas) ? "KV/mAS: " + kvMas + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(dz) ? "DZ: " + dz + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(kontrast) ? "Kontrastmittel: " + kontrast + "\r\n" : "");
            this.Text += (!string.IsNullOrWhiteSpace(menge) ? "ml: " + menge + "\r\n" : "");

            try
            {
                // Whatever follows the Menge line is appended as it stands. Example:
                // "…Menge=20\r\nRest" adds "\r\nRest" after the labelled lines.
                if (DokToShow.DokText.IndexOf("Menge=") != -1)
                {
                    var abMenge = DokToShow.DokText.Substring(DokToShow.DokText.IndexOf("Menge="));
                    // When no "\r\n" follows "Menge=", IndexOf returns -1 and Substring throws.
                    // The catch then leaves the labelled lines as the whole text.
                    var nachMenge = abMenge.Substring(abMenge.IndexOf("\r\n"));
                    this.Text += nachMenge;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These four properties and Thumbnail are what the view binds to. SetProperty raises a
        /// change notification whenever ChangePreview or a command assigns them.
        /// </summary>
        public string ErrorText { get => _errorText; set => SetProperty(ref _errorText, value); }
        private string _errorText;
        public string Text { get => _text; set => SetProperty(ref _text, value); }
        private string _text;
        public string Pfad { get => _pfad; set => SetProperty(ref _pfad, value); }
        private string _pfad;
        public string MioBundle { get => _mioBundle; set => SetProperty(ref _mioBundle, value); }
        private string _mioBundle;

        private BitmapImage _thumbnail;

        public BitmapImage Thumbnail
        {
            get => _thumbnail;
            set => SetProperty(ref _thumbnail, value);
        }

    }
}
