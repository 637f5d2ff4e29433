/*
 * Opens, deletes, downloads and uploads documents, moving them between local storage, the data
 * service and the ePA, and checks file type, file size and required metadata. Every ePA operation
 * first awaits an IEpaAbfrage from the injected factory; local records go through
 * IDokumentDataService, and stored file names are turned into full paths by IPfadHelfer. The user
 * sees results only through ToastEvent, BusyEvent and TextViewerEvent, and the two caller-set
 * AreYouSure functions answer confirmation prompts. Both download entry points share the private
 * Download helper: it fetches on a worker thread, checks the content against its MIME type, then
 * runs a caller-supplied action on it. Changed documents are passed to the declareChanges action,
 * with true after a download or upload and false after a deletion.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Microsoft.Win32;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DataClasses.Exceptions;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using DateiTypChecker.Interface;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Prilaria.Logger;
using Prilaria.MioViewer;
using Prilaria.xArchiv;
using ToastEventArgs = Prilaria.Dokumentverwaltung.DataClasses.ToastEventArgs;
using ToastEventHandler = Prilaria.Dokumentverwaltung.DataClasses.ToastEventHandler;

namespace Prilaria.Dokumentverwaltung.Logic
{
    /// <summary>
    /// Implements IKommandoZentrale. Beyond the injected services, the two confirmation functions
    /// and the event subscribers it keeps no state, so each public method works only on the
    /// Dokument it is given.
    /// </summary>
    public class KommandoZentrale : IKommandoZentrale
    {
        /// <summary>
        /// Called with a file extension or MIME type when a file's content does not match it;
        /// returning true lets the file be used anyway. When it is unset, DateiCheck treats a
        /// mismatch as a refusal.
        /// </summary>
        public Func<string, bool> AreYouSureFunc { private get; set; }

        /// <summary>
        /// Called before each deletion with a title and the question built by ErstelleNachfrage.
        /// DeleteDokument calls it directly, so it must be set before any deletion.
        /// </summary>
        public Func<string, string, bool> AreYouSureDeleteFunc { private get; set; }

        /// <summary>
        /// Busy, BusyEnd, BusyError and BusyWarning toasts of one operation share an ID from
        /// IdGenerator, so the closing toast refers to the same ID as the busy toast that opened
        /// the operation.
        /// </summary>
        public event ToastEventHandler? ToastEvent;

        /// <summary>
        /// Raised with Busy true before long-running ePA work and with Busy false once that work is
        /// done.
        /// </summary>
        public event DataClasses.BusyEventHandler? BusyEvent;

        /// <summary>
        /// Receives the DokText of text and Befund entries; for these entries no file is opened.
        /// </summary>
        public event EventHandler<string>? TextViewerEvent;

        private readonly IDateiSpeicherung _dateiSpeicherung;

        private readonly IDokumentDataService _dokumentDataService;

        private readonly IDateiTypCheck _dateiTypChecker;

        private readonly ILogger _logger;

        /// <summary>
        /// Awaited at the start of each ePA operation to get the query object; the result is not
        /// cached in this class.
        /// </summary>
        private readonly Func<Task<IEpaAbfrage>> _gibEpaAbfrage;

        /// <summary>
        /// Called with true and the document after a download or upload changed it, and with false
        /// after a deletion.
        /// </summary>
        private readonly Action<bool, Dokument> _declareChangesAction;

        private readonly Kontext _kontext;

        /// <summary>
        /// Nullable, but the MIO paths use it with the null-forgiving operator, so a caller that
        /// opens MIOs or .xml files must supply one.
        /// </summary>
        private readonly IMioAnzeigeHelfer? _mioAnzeigeHelfer;

        private readonly IPfadHelfer _pfadHelfer;

        /// <summary>
        /// Optional; when it is null, CreateBundleDokument sets MioContent to null, and OpenMio
        /// then shows nothing.
        /// </summary>
        private readonly IBundler? _bundler;

        /// <summary>
        /// Used only to open entries of type Xarchiv, which OpenDokument passes to it with the
        /// null-forgiving operator.
        /// </summary>
        private readonly XArchivClient? _xArchivClient;

        /// <summary>
        /// Only stores the dependencies and calls none of them, so the ePA factory is first invoked
        /// by an operation.
        /// </summary>
        public KommandoZentrale(Func<Task<IEpaAbfrage>> gibEpaAbfrage, IDateiSpeicherung dateiSpeicherung, IDokumentDataService dokumentDataService, IDateiTypCheck dateiTypChecker, ILogger logger, Action<bool, Dokument> declareChangesAction, Kontext kontext, IMioAnzeigeHelfer? mioAnzeigeHelfer, IPfadHelfer pfadHelfer, IBundler? bundler, XArchivClient? xArchivClient)
        {
            _gibEpaAbfrage = gibEpaAbfrage;
            _dateiSpeicherung = dateiSpeicherung;
            _dokumentDataService = dokumentDataService;
            _dateiTypChecker = dateiTypChecker;
            _logger = logger;
            _declareChangesAction = declareChangesAction;
            _kontext = kontext;
            _mioAnzeigeHelfer = mioAnzeigeHelfer;
            _pfadHelfer = pfadHelfer;
            _bundler = bundler;
            _xArchivClient = xArchivClient;
        }

        /// <summary>
        /// Wraps a file path in a new Dokument marked Lokal with DokBed Dokument, and opens it;
        /// this method does not save that Dokument. With vollerPfad false, OpenDokument resolves
        /// the location through IPfadHelfer instead of using path as given.
        /// </summary>
        public void OpenDokumentFromPath(string path, bool vollerPfad)
        {
            _logger.Info("OpenDokumentFromPath() + Pfad: " + path);
            // Checked here first, so a missing file gets its own toast before any Dokument is
            // built.
            if (!File.Exists(path))
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokument wurde nicht gefunden", ToastTime = 0, Typ = ToastType.Error });
                return;
            }

            var dokument = new Dokument
            {
                Speicherort = new List<SpeicherortTyp>() { SpeicherortTyp.Lokal },
                DokBed = EintragTyp.Dokument,
                ContainerEpaDokument = new ContainerEpaDokument
                {
                    Dateipfad = path,
                },
            };
            // OpenDokument is async void, so this method returns before the opening has finished.
            OpenDokument(dokument, vollerPfad);
        }
        /// <summary>
        /// Takes the content embedded in a CMS signed-data container, such as a .p7m file, and
        /// writes it to disk as XML. Bytes that BouncyCastle cannot parse as CMS signed data make
        /// the constructor throw, and that exception passes up to the caller.
        /// </summary>
        private string P7mToXml(string pfad)
        {
            var xmlSignedBytes = File.ReadAllBytes(pfad);
            var xadesSignedXML = new CmsSignedData(xmlSignedBytes);
            var content = xadesSignedXML.SignedContent;

            // The .xml file is written next to the signed file: only the extension is swapped, in
            // any spelling, so the signed original is never overwritten.
            var xmlPath = Path.ChangeExtension(pfad, ".xml");
            // File.Create truncates an existing file of that name, so a.p7m always yields a fresh
            // a.xml, replacing any earlier extraction.
            using (var xml = File.Create(xmlPath))
            {
                content.Write(xml);
            }
            return xmlPath;
        }

        /// <summary>
        /// This method is async void, so the caller cannot await it, and exceptions from the
        /// bundling do not reach OpenDokument: they are caught here and shown as an error toast.
        /// </summary>
        private async void OpenMio(Dokument dokument)
        {
            // Without MioContent the bundle is built from the MIO parts first; content that is
            // already present is shown directly.
            if (string.IsNullOrWhiteSpace(dokument.MioContent))
            {
                try
                {
                    await CreateBundleDokument(dokument);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Fehler beim Bündeln des MIO");
                    ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokument konnte nicht geöffnet werden", SubMessage = "Es ist eine Ausnahme im Programmablauf aufgetreten", Typ = ToastType.Error, ToastTime = 0, Exc = e });
                }
            }

            // Checked again because bundling may have thrown, found no .p7m parts or had no
            // bundler, which leaves MioContent empty; then nothing opens, and a toast appears only
            // after an exception.
            if (!string.IsNullOrWhiteSpace(dokument.MioContent))
            {
                // Passes the content itself rather than a path, with the Immu source and the Edge
                // viewer.
                _mioAnzeigeHelfer!.OeffneMio(dokument.MioContent!, Prilaria.MioStylesheet.Quelle.Immu, Prilaria.MioStylesheet.Viewer.Edge);
            }
        }

        /// <summary>
        /// Builds MioContent from the MioParts. A part not stored locally is downloaded first, each
        /// local .p7m part is unpacked to XML, and the XML texts are bundled into one. A document
        /// without parts, or whose parts yield no .p7m file, keeps its MioContent unchanged.
        /// Exceptions from unpacking, reading or bundling reach the caller.
        /// </summary>
        public async Task CreateBundleDokument(Dokument dokument)
        {
            if (dokument.MioParts != null && dokument.MioParts.Count > 0)
            {
                var xmlPfade = new List<string>();
                foreach (var doc in dokument.MioParts)
                {
                    var dok = doc;
                    // A part that is not local is fetched through DownloadDokumentInKrankenblatt,
                    // which writes the file, adds Lokal and updates the data service.
                    if (!doc.Speicherort.Contains(SpeicherortTyp.Lokal))
                    {
                        (dok, _) = await DownloadDokumentInKrankenblatt(doc);
                        // A part whose download failed or was declined is left out, as a part
                        // without a file is below.
                        if (dok == null) continue;
                    }

                    // The path is taken from the part as it is after the download, so a newly
                    // stored file is found by its new Dateipfad.
                    var pfad = _pfadHelfer.GibDateiPfad(dok);
                    // The extension test ignores case, so .p7m and .P7M both match. Parts of other
                    // types, and parts whose file is missing, are skipped without a message.
                    if (File.Exists(pfad) && Path.GetExtension(pfad).ToUpperInvariant() == ".P7M")
                    {
                        var xmlPath = "";
                        // Unpacking runs on the thread pool so the file work does not block the
                        // calling thread; the closure sets xmlPath, which is read only after the
                        // await.
                        await Task.Run(() =>
                        {
                            xmlPath = P7mToXml(pfad);
                        });

                        xmlPfade.Add(xmlPath);
                        // GarbagePaths is a static list shared beyond this class. It is created on
                        // first use and receives the path of each extracted .xml file.
                        if (Garbage.GarbagePaths == null)
                        {
                            Garbage.GarbagePaths = new List<string>();
                        }

                        Garbage.GarbagePaths.Add(xmlPath);
                    }
                }

                if (xmlPfade.Count > 0)
                {
                    var bundles = new List<string>();
                    // Reading and bundling also run off the calling thread; MioContent is set
                    // inside the task, before the await completes.
                    await Task.Run(() =>
                    {
                        foreach (var xmlPfad in xmlPfade)
                        {
                            // Texts are added in the order of MioParts, minus any skipped parts,
                            // so bundles keeps that order.
                            bundles.Add(File.ReadAllText(xmlPfad));
                        }
                        var imuBundle = _bundler?.BundleImmuBundles(bundles);
                        dokument.MioContent = imuBundle;
                    });
                    // erstellen des Bundle
                }
            }

        }

        /// <summary>
        /// Opens a document according to its kind. MIO entries go to the MIO viewer. ePA-only files
        /// are downloaded first, Xarchiv entries open through XArchivClient, and text and Befund
        /// entries go to TextViewerEvent. Files of type Dokument, EArztA or EArztE are started with
        /// Process.Start. After the MIO return the checks are separate if statements, each testing
        /// DokBed on its own. The file branches report failure through one error toast built from
        /// meldung. Being async void, the method cannot be awaited.
        /// </summary>
        public async void OpenDokument(Dokument dokument, bool vollerPfad = false)
        {
            _logger.Info("OpenDokument() gestartet. " + (dokument?.ContainerEpaDokument == null ? "" : dokument.ContainerEpaDokument.Dateipfad));

            // Any MioID sends the entry to OpenMio regardless of DokBed or storage location, and
            // OpenMio runs without being awaited.
            if (!string.IsNullOrWhiteSpace(dokument.MioID))
            {
                OpenMio(dokument);
                return;
            }

            // Laden, wenn Datei nicht da
            if (dokument.Speicherort != null && dokument.Speicherort.Contains(SpeicherortTyp.Epa) && !dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
            {
                // Only a document that is in the ePA and not local is fetched. The result is not
                // inspected: after a successful download the action has set Dateipfad and added
                // Lokal, and the path lookup below relies on both.
                await DownloadDokumentInKrankenblatt(dokument);
            }
            // An Xarchiv entry opens only when DocumentEntryUniqueId parses as an int, for example
            // "42"; any other value skips this branch without a message.
            if (dokument.DokBed == EintragTyp.Xarchiv && int.TryParse(dokument.ContainerEpaDokument.DocumentEntryUniqueId, out var id))
            {
                await _xArchivClient!.OpenDocumentAsync(id);
            } 
            
            // The text shown comes from DokText, not from a file, even if a download ran above.
            if (EintragTyp.TextTypen.Contains(dokument.DokBed) || dokument.DokBed == EintragTyp.Befund)
            {
                TextViewerEvent?.Invoke(this, dokument.DokText);
            }

            // Empty means no error; each failing file branch sets a text, and a single toast is
            // shown at the end.
            var meldung = string.Empty;
            if (dokument.DokBed == EintragTyp.Dokument)
            {
                try
                {
                    var pfad = "";
                    // With vollerPfad, Dateipfad is already a complete path, as from
                    // OpenDokumentFromPath; otherwise IPfadHelfer resolves the stored value, which
                    // after a download holds only a file name.
                    if (vollerPfad)
                    {
                        pfad = dokument.ContainerEpaDokument.Dateipfad;
                    }
                    else
                    {
                        pfad = _pfadHelfer.GibDateiPfad(dokument);
                    }

                    if (File.Exists(pfad))
                    {
                        // A mismatch between extension and content stops here only if the user
                        // declines; declining sets no meldung, so no error toast follows.
                        if (DateiCheck(pfad))
                        {
                            // The comparison is case-sensitive, so only a lower-case .xml tries
                            // the MIO viewer; if OeffneMio returns false, the file is started with
                            // Process.Start instead.
                            if (Path.GetExtension(pfad) == ".xml")
                            {
                                if(_mioAnzeigeHelfer!.OeffneMio(pfad, Prilaria.MioStylesheet.Quelle.Datei, Prilaria.MioStylesheet.Viewer.Edge))
                                {
                                    return;
                                }
                            }

                            Process.Start(pfad);
                        }
                    }
                    else
                    {
                        meldung = "Das Dokument existiert nicht unter dem gespeicherten Pfad";
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the path lookup, the type check, the MIO viewer and
                    // Process.Start are all reported with the same generic message.
                    _logger.Error(e, "Fehler beim Öffnen des Dokuments");
                    meldung = "Es ist eine Ausnahme im Programmablauf aufgetreten";
                }
            }

            if (dokument.DokBed == EintragTyp.EArztA || dokument.DokBed == EintragTyp.EArztE)
            {
                // For eArzt entries Dateipfad is used as stored, not resolved through IPfadHelfer.
                var pfad = dokument.ContainerEpaDokument.Dateipfad;
                // A stored .eml file is not started itself; the path returned by GibPdfPfad is
                // used instead.
                if (Path.GetExtension(dokument.ContainerEpaDokument.Dateipfad) == ".eml")
                {
                    pfad = _dateiSpeicherung.GibPdfPfad(dokument);
                }

                if (File.Exists(pfad))
                {
                    Process.Start(pfad);
                }
                else
                {
                    meldung = "Das Dokument existiert nicht unter dem gespeicherten Pfad";
                }
            }

            // Error toasts here use ToastTime 0 and carry no ID, so they are not tied to any busy
            // toast.
            if (!string.IsNullOrWhiteSpace(meldung))
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokument konnte nicht geöffnet werden", SubMessage = meldung, Typ = ToastType.Error, ToastTime = 0 });
            }
        }

        /// <summary>
        /// Deletes after confirmation, first from the ePA when the document is stored there, then
        /// by marking it deleted in the data service. The local step runs only if the ePA step
        /// reported no error, so an ePA failure leaves the local record untouched. Returns true
        /// only when no error occurred and SetDeleted returned a value above zero. A declined
        /// prompt or a null Speicherort returns false without a toast.
        /// </summary>
        public async Task<bool> DeleteDokument(Dokument dokument)
        {
            _logger.Info("DeleteDokument() gestartet. ID:" + (dokument?.ContainerEpaDokument == null ? "" : dokument.ContainerEpaDokument.DocumentEntryUniqueId));
            if (dokument.Speicherort != null)
            {
                var frage = ErstelleNachfrage(dokument);
                // The question text depends on where the document is stored; see
                // ErstelleNachfrage.
                var doLoeschen = AreYouSureDeleteFunc.Invoke("Dokument löschen?", frage);
                if (doLoeschen)
                {
                    var meldung = new ErfolgsFehlermeldung();
                    var fehler = false;
                    var toastId = IdGenerator.GibId();

                    // This busy toast opens under toastId. The success path closes it with
                    // BusyEnd. Every path into the else branch below, including an ePA exception,
                    // closes it with BusyError. A failure in SetDeleted shows a separate toast
                    // without this ID.
                    ToastEvent?.Invoke(this, new ToastEventArgs { Typ = ToastType.Busy, ID = toastId, MainMessage = "Dokument wird gelöscht" });
                    if (dokument.Speicherort.Contains(SpeicherortTyp.Epa))
                    {
                        var epaAbfrage = await _gibEpaAbfrage();
                        // Busy true is raised only in the ePA case, while Busy false is raised
                        // below for every confirmed deletion.
                        BusyEvent?.Invoke(this, new BusyEventArgs { Busy = true, Text = "Dokument wird gelöscht." });
                        meldung = new ErfolgsFehlermeldung();
                        // The ePA call runs on a worker thread. An exception there is logged,
                        // shown as a toast and stored in fehler, so it does not escape the task;
                        // that toast is raised from the worker thread.
                        await Task.Run(() =>
                        {
                            try
                            {
                                meldung = epaAbfrage.DeleteDokument(dokument);
                            }
                            catch (Exception e)
                            {
                                _logger.Error(e, "Fehler beim Löschen eines Dokuments in der ePA");
                                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Löschen des Dokuments.", ToastTime = 0, Typ = ToastType.Error, Exc = e });
                                fehler = true;
                            }
                        });
                    }

                    var deleteEL = 0;
                    // A reported ePA error and a caught exception both skip the local deletion.
                    // For a document not stored in the ePA, meldung is the empty one created
                    // above, so the local step runs.
                    if (string.IsNullOrWhiteSpace(meldung.Fehler) && !fehler)
                    {
                        try
                        {
                            deleteEL = _dokumentDataService.SetDeleted(dokument);
                            // The deletion is reported through the declareChanges action only
                            // after SetDeleted returned without throwing.
                            _declareChangesAction(false, dokument);
                        }
                        catch (Exception e)
                        {
                            ToastEvent?.Invoke(this, new ToastEventArgs { Typ = ToastType.Error, ToastTime = 0, MainMessage = "Fehler beim Löschen des Dokuments in EL", Exc = e, SubMessage = "Probieren Sie es erneut. Kontaktieren Sie Ihren Softwarebetreuer, wenn der Fehler häufiger auftritt." });
                            fehler = true;
                        }
                    }
                    else
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Löschen des Dokuments", SubMessage = meldung.Fehler, ToastTime = 0, Typ = ToastType.BusyError, ID = toastId });
                        fehler = true;
                    }

                    BusyEvent?.Invoke(this, new BusyEventArgs { Busy = false, Text = "Dokument wird gelöscht." });
                    if (!fehler)
                    {
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Das Dokument wurde erfolgreich gelöscht", ToastTime = 3, Typ = ToastType.BusyEnd, ID = toastId });
                        // The success toast can appear while the method still returns false,
                        // namely when SetDeleted returned zero or less.
                        if (deleteEL > 0) return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Downloads the document and lets the user choose where to save it. The flag is true
        /// whenever Download returned a document, which includes a cancelled dialog in which
        /// nothing was written.
        /// </summary>
        public async Task<Tuple<bool, ErfolgsFehlermeldung?>> DownloadDokumentInOrdner(Dokument dokument)
        {
            _logger.Info("DownloadDokumentInOrdner() gestartet. ID:" + (dokument?.ContainerEpaDokument == null ? "" : dokument.ContainerEpaDokument.DocumentEntryUniqueId));
            var (download, meldung) = await Download(download =>
            {
                // Download calls this action after its worker-thread fetch has been awaited, not
                // inside Task.Run.
                var sfd = new SaveFileDialog();

                if (sfd.ShowDialog() == true)
                {
                    // A dot and the extension from Dateiendung are appended to the chosen name;
                    // for example, "befund" and "pdf" give "befund.pdf".
                    var ext = MimeTypen.Dateiendung(download.mimeType);
                    download.SchreibeDatei(sfd.FileName + "." + ext);
                }
            }, dokument);
            return new Tuple<bool, ErfolgsFehlermeldung?>(download != null, meldung);
        }

        /// <summary>
        /// Downloads an ePA document into local storage and records it. The file gets a new path
        /// from IDateiSpeicherung, Dateipfad keeps only the file name, Lokal is added to
        /// Speicherort, and the data service is updated. Returns the document and message from
        /// Download, or, for a MIO entry with parts, the result of bundling.
        /// </summary>
        public async Task<Tuple<Dokument?, ErfolgsFehlermeldung?>> DownloadDokumentInKrankenblatt(Dokument dokument)
        {
            _logger.Info("DownloadDokumentInKrankenblatt() gestartet. ID:" + (dokument?.ContainerEpaDokument == null ? "" : dokument.ContainerEpaDokument.DocumentEntryUniqueId));

            // A MIO entry with parts is not downloaded as a whole. Its parts are fetched and
            // bundled instead, and the document is returned with no message. If bundling fails,
            // null and the error come back, as after a failed download.
            if (!string.IsNullOrWhiteSpace(dokument.MioID) && dokument.MioParts != null && dokument.MioParts.Count > 0)
            {
                 try
                 {
                     await CreateBundleDokument(dokument);
                 }
                 catch (Exception e)
                 {
                     _logger.Error(e, "Fehler beim Bündeln des MIO");
                     return new Tuple<Dokument?, ErfolgsFehlermeldung?>(null, new ErfolgsFehlermeldung { Fehler = e.Message });
                 }
                 return new Tuple<Dokument?, ErfolgsFehlermeldung?>(dokument, null);
            }
            var (download, meldung) = await Download(download =>
            {
                try
                {
                    // The target path is chosen from the MIME type. Only the file name is kept in
                    // Dateipfad, so OpenDokument and SizeCheck rebuild the full path through
                    // IPfadHelfer.
                    var pfad = _dateiSpeicherung.ErstelleDateiPfad(download.mimeType);
                    download.SchreibeDatei(pfad);
                    dokument.ContainerEpaDokument.Dateipfad = Path.GetFileName(pfad);
                }
                catch (Exception e)
                {
                    ToastEvent.Invoke(this, new ToastEventArgs { Exc = e, MainMessage = "Fehler beim Speichern des Dokuments.", Typ = ToastType.Error, SubMessage = DvRes.Error_Retry });
                }

                // Lokal and the data service are updated only when Dateipfad holds a value, so a
                // failed save on a document without a path changes neither.
                if (!string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.Dateipfad))
                {
                    if (!dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                    {
                        dokument.Speicherort.Add(SpeicherortTyp.Lokal);
                    }

                    try
                    {
                        // A failure here is only shown as a toast; the file stays written, and the
                        // document is still returned as downloaded.
                        _dokumentDataService.AktualisiereSpeicherortUndDateiPfad(dokument);
                    }
                    catch (Exception e)
                    {
                        ToastEvent.Invoke(this, new ToastEventArgs { MainMessage = "Fehler beim Aktualisieren des DateiPfades oder Speicherortes. Dies kann dazu führen, dass das Dokument nicht korrekt gefunden wird.", SubMessage = DvRes.Error_Betreuer, ToastTime = 0, Typ = ToastType.Error, Exc = e });
                    }
                }
            }, dokument);
            // From here on, the document is whatever Download returned: the same instance after a
            // completed download, or null after an error or a declined type check. Only a
            // downloaded document is reported as changed.
            dokument = download;
            if (dokument != null) _declareChangesAction(true, dokument);
            return new Tuple<Dokument?, ErfolgsFehlermeldung?>(dokument, meldung);
        }

        /// <summary>
        /// Decides by extension whether a document may go to the ePA. Text and Befund entries
        /// always pass, the listed extensions pass in any letter case, and .eml passes only for
        /// EArztA and EArztE. For example, "scan.PNG" passes because the extension is lower-cased
        /// first, while "brief.docx" fails with one error toast.
        /// </summary>
        public bool CheckFileType(Dokument dokument)
        {
            if (EintragTyp.TextTypen.Contains(dokument.DokBed) || dokument.DokBed == EintragTyp.Befund) return true;
            var valid = new List<string>
            {
                ".jpg",
                ".jpeg",
                ".pdf",
                ".rtf",
                ".tif",
                ".tiff",
                ".xml",
                ".png",
                ".txt",
            };
            // Path.GetExtension keeps the leading dot, matching entries such as ".pdf"; a file
            // name without an extension gives an empty string and fails this test.
            if (valid.Contains(Path.GetExtension(dokument.ContainerEpaDokument.Dateipfad).ToLower()))
            {
                return true;
            }

            if (dokument.DokBed == EintragTyp.EArztA || dokument.DokBed == EintragTyp.EArztE)
            {
                if (Path.GetExtension(dokument.ContainerEpaDokument.Dateipfad).ToLower() == ".eml")
                {
                    return true;
                }
            }

            // The toast text repeats the list above by hand, so the two must be changed together.
            ToastEvent?.Invoke(this, new ToastEventArgs
            {
                MainMessage = "Das Dokument hat einen Dateityp, der in der ePA nicht akzeptiert wird.",
                SubMessage = "Folgende Dateitypen sind zulässig:\r\n.jpg, .jpeg, .pdf, .rtf, .tif, .tiff, .xml, .png, .txt",
                ToastTime = 0,
                Typ = ToastType.Error
            });

            return false;
        }

        /// <summary>
        /// Uploads one document to the ePA without the type, size or author checks that
        /// SingleUploadEpa and MultiUploadEpa perform. On success, Epa is added to Speicherort and
        /// only the storage location is saved, and the declareChanges action is not called. A
        /// reported error or a thrown exception ends the busy toast with BusyError.
        /// </summary>
        public async Task UploadEpa(Dokument dokument)
        {
            _logger.Info("UploadEpa() gestartet. ID:" + (dokument?.ContainerEpaDokument == null ? "" : dokument.ContainerEpaDokument.DocumentEntryUniqueId));
            var meldung = new ErfolgsFehlermeldung();
            var toastID = IdGenerator.GibId();
            // Awaited before the try, so a failure to get the query object shows no busy toast and
            // reaches the caller.
            var epaAbfrage = await _gibEpaAbfrage();
            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokumenten-Upload in ePA begonnen", Typ = ToastType.Busy, ID = toastID, ToastTime = 5 });
            try
            {
                if (!string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.Dateipfad))
                {
                    // URI is set to the bare file name of Dateipfad; for example, x/y/a.pdf gives
                    // a.pdf.
                    dokument.ContainerEpaDokument.URI = Path.GetFileName(dokument.ContainerEpaDokument.Dateipfad);
                }

                // UploadEpaDokumente takes a list, so the single document is wrapped in one.
                meldung = await epaAbfrage.UploadEpaDokumente(new List<Dokument>() { dokument });

                if (string.IsNullOrWhiteSpace(meldung.Fehler))
                {
                    try
                    {
                        // A null Speicherort is replaced by a new list so that Epa can be
                        // recorded.
                        if (dokument.Speicherort == null)
                        {
                            dokument.Speicherort = new List<SpeicherortTyp>();
                        }

                        if (!dokument.Speicherort.Contains(SpeicherortTyp.Epa))
                        {
                            dokument.Speicherort.Add(SpeicherortTyp.Epa);
                        }

                        _dokumentDataService.AktualisiereSpeicherort(dokument);
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Das Dokument wurde in die ePA geladen", Typ = ToastType.BusyEnd, ID = toastID, ToastTime = 5 });
                    }
                    catch (Exception e)
                    {
                        // The upload itself succeeded here, so the toast is a warning, not an error, even
                        // though saving the storage location failed.
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Das Dokument wurde in die ePA geladen, aber die Information darüber konnte nicht korrekt in EL gespeichert werden.", SubMessage = "Dies hat keine negativen Auswirkungen, außer dass die Information über den Speicherort nicht korrekt dargestellt wird. " + DvRes.Error_Betreuer, Typ = ToastType.BusyWarning, ID = toastID, ToastTime = 0, Exc = e });
                    }

                    return;
                }

                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Upload gescheitert", Typ = ToastType.BusyError, ID = toastID, ToastTime = 0, SubMessage = meldung.Fehler });
            }
            catch (Exception e)
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Es ist ein Fehler beim Upload des Dokuments in die ePA aufgetreten.", SubMessage = e.Message, ToastTime = 0, Exc = e, Typ = ToastType.BusyError, ID = toastID });
            }
        }

        /// <summary>
        /// Uploads several documents in one request after checking all of them. The first document
        /// that fails CheckFileType stops the whole batch, with that check's toast, and SizeCheck
        /// enforces 25 MB per file and 250 MB in total. After a successful upload each document
        /// gets Epa in Speicherort. With uploadLokalFolgt false, the documents are also written
        /// through SchreibeDokumente here; otherwise the caller does it. Returns true whenever the
        /// ePA upload itself succeeded, even if saving the records failed.
        /// </summary>
        public async Task<bool> MultiUploadEpa(List<Dokument> dokumente, bool uploadLokalFolgt = false)
        {
            _logger.Info("MultiUploadEpa() gestartet.");
            foreach (var dokument in dokumente)
            {
                if (!CheckFileType(dokument))
                {
                    return false;
                }
            }

            if (!SizeCheck(dokumente))
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Um ein Dokument in die ePA laden zu können, darf dieses nicht größer als 25 MB sein. Alle Dateien die gemeinsam in die ePA geladen werden dürfen eine Gesamtgröße von 250 MB nicht überschreiten.", ToastTime = 0, Typ = ToastType.Error });
                return false;
            }

            // The query object and the busy toast are created only after both checks pass, so a
            // rejected batch opens no busy toast.
            var epaAbfrage = await _gibEpaAbfrage();
            var toastID = IdGenerator.GibId();

            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokumenten-Upload in ePA begonnen", Typ = ToastType.Busy, ID = toastID, ToastTime = 0 });
            var meldung = new ErfolgsFehlermeldung();
            try
            {
                // All documents go in a single request, and one error message covers the whole
                // batch.
                meldung = await epaAbfrage.UploadEpaDokumente(dokumente);
            }
            catch (Exception e)
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Es ist ein Fehler beim Upload des Dokuments in die ePA aufgetreten.", SubMessage = e.Message, ToastTime = 0, Exc = e, Typ = ToastType.BusyError, ID = toastID });
                return false;
            }

            if (string.IsNullOrWhiteSpace(meldung.Fehler))
            {
                foreach (var dok in dokumente)
                {
                    // Epa is added to the storage locations, so a document that is stored locally
                    // as well keeps Lokal.
                    dok.Speicherort ??= new List<SpeicherortTyp>();
                    if (!dok.Speicherort.Contains(SpeicherortTyp.Epa)) dok.Speicherort.Add(SpeicherortTyp.Epa);
                }

                if (!uploadLokalFolgt)
                {
                    try
                    {
                        _dokumentDataService.SchreibeDokumente("", dokumente.ToArray());
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokumenten-Upload in ePA erfolgreich", Typ = ToastType.BusyEnd, ID = toastID, ToastTime = 5 });
                        // Only documents without Lokal, which exist only in the ePA after this
                        // upload, are reported as changed.
                        foreach (var dok in dokumente)
                        {
                            if (!dok.Speicherort.Contains(SpeicherortTyp.Lokal))
                            {
                                _declareChangesAction(true, dok);
                            }
                        }

                        return true;
                    }
                    catch (IdExistsException e)
                    {
                        // Still returns true because the ePA upload succeeded; this toast carries
                        // no ID, so it is not tied to the busy toast.
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Die Informationen über ein Dokument konnten nicht korrekt in EL gespeichert werden, weil bereits ein Dokument mit dieser ID existiert. Rufen Sie die ePA-Dokumente des Patienten ab um das Problem zu beseitigen.", SubMessage = "Bitte wenden Sie sich an Ihren Softwarebetreuer.", Exc = e, Typ = ToastType.Error, ToastTime = 0 });

                        return true;
                    }
                    catch (Exception e)
                    {
                        // Any other storage error also returns true; unlike the IdExistsException
                        // case, this toast ends the busy toast with BusyError.
                        ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Die Informationen über manche Dokumente konnten in EL nicht korrekt gespeichert werden. Rufen Sie die ePA-Dokumente des Patienten ab um das Problem zu beseitigen.", Typ = ToastType.BusyError, ID = toastID, ToastTime = 0, SubMessage = meldung.Fehler, Exc = e });

                        return true;
                    }
                }
                else
                {
                    // With uploadLokalFolgt, the records are neither written nor reported as
                    // changed here; only the in-memory Speicherort has gained Epa.
                    ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokumenten-Upload ePA erfolgreich", Typ = ToastType.BusyEnd, ID = toastID, ToastTime = 5 });
                    return true;
                }
            }
            else
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Upload gescheitert", Typ = ToastType.BusyError, ID = toastID, ToastTime = 0, SubMessage = meldung.Fehler });
                return false;
            }
        }

        /// <summary>
        /// Uploads one document after the type and size checks, first replacing each null author
        /// Identifier with an empty string. On success Epa is added to Speicherort in memory only,
        /// and the data service is not written here. A document with no storage location gets a new
        /// list holding Epa and is reported as changed; otherwise Epa is appended without a report.
        /// </summary>
        public async Task<bool> SingleUploadEpa(Dokument dok)
        {
            _logger.Info("SingleUploadEpa() gestartet. ID:" + (dok?.ContainerEpaDokument == null ? "" : dok.ContainerEpaDokument.DocumentEntryUniqueId));
            if (!CheckFileType(dok))
            {
                return false;
            }

            if (!SizeCheck(new List<Dokument>() { dok }))
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Um ein Dokument in die ePA laden zu können, darf dieses nicht größer als 25 MB sein.", ToastTime = 0, Typ = ToastType.Error });
                return false;
            }
            //Dokument-Upload
            var meldung = new ErfolgsFehlermeldung();
            var epaAbfrage = await _gibEpaAbfrage();
            var toastID = IdGenerator.GibId();

            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokumenten-Upload in ePA begonnen", Typ = ToastType.Busy, ID = toastID, ToastTime = 5 });
            // Each author whose Identifier is null gets an empty string, so the upload receives an
            // empty string instead of null.
            foreach (var autor in dok.ContainerEpaDokument.Autor)
            {
                if (autor.Identifier == null)
                {
                    autor.Identifier = string.Empty;
                }
            }

            try
            {
                meldung = await epaAbfrage.UploadEpaDokumente(new List<Dokument> { dok });
            }
            catch (Exception e)
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Es ist ein Fehler beim Upload des Dokuments in die ePA aufgetreten.", SubMessage = e.Message, ToastTime = 0, Exc = e, Typ = ToastType.BusyError, ID = toastID });
                return false;
            }

            if (string.IsNullOrWhiteSpace(meldung.Fehler))
            {
                if (dok.Speicherort == null || dok.Speicherort.Count < 1)
                {
                    dok.Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Epa };
                    _declareChangesAction(true, dok);
                }
                else
                {
                    dok.Speicherort.Add(SpeicherortTyp.Epa);
                }

                ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Dokument wurde in die ePA geladen", Typ = ToastType.BusyEnd, ID = toastID, ToastTime = 5 });
                return true;
            }

            ToastEvent?.Invoke(this, new ToastEventArgs { MainMessage = "Upload gescheitert", Typ = ToastType.BusyError, ID = toastID, ToastTime = 0, SubMessage = meldung.Fehler });
            return false;
        }

        /// <summary>
        /// Returns false as soon as one file exceeds 26214400 bytes (25 × 1024 × 1024, the 25 MB
        /// named in the toasts) or the running total exceeds 262144000 bytes (250 × 1024 × 1024).
        /// For example, eleven files of 24 MB each pass one by one, but the total reaches 264 MB at
        /// the eleventh, and the check fails. Text and Befund entries are not counted, and a file
        /// whose size cannot be read is logged and skipped, so it never fails the check.
        /// </summary>
        public bool SizeCheck(List<Dokument> doks)
        {
            var summeBytes = 0L;
            foreach (var dok in doks)
            {
                if (!EintragTyp.TextTypen.Contains(dok.DokBed) && dok.DokBed != EintragTyp.Befund)
                {
                    try
                    {
                        var size = new FileInfo(_pfadHelfer.GibDateiPfad(dok)).Length;
                        if (size > 26214400) return false;
                        summeBytes += size;
                        if (summeBytes > 262144000) return false;
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Fehler beim Prüfen der Dateigröße");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when CreationTime, Titel, Typ, Art, Sprache, Einrichtungsart,
        /// Fachrichtung and FormatCode are set, and there is at least one ConfidentialityCode and
        /// at least one Autor. Each author needs both Vorname and Nachname, or, if either is
        /// missing, an Institution; for example, an author with only Nachname and Institution
        /// passes.
        /// </summary>
        public bool Validiere(Dokument dokument)
        {
            if (!dokument.ContainerEpaDokument.CreationTime.HasValue ||
                string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.Titel) ||
                dokument.ContainerEpaDokument.Typ == null ||
                dokument.ContainerEpaDokument.Art == null ||
                !dokument.ContainerEpaDokument.Sprache.HasValue ||
                dokument.ContainerEpaDokument.Einrichtungsart == null ||
                dokument.ContainerEpaDokument.Fachrichtung == null ||
                dokument.ContainerEpaDokument.FormatCode == null ||
                dokument.ContainerEpaDokument.ConfidentialityCode == null ||
                dokument.ContainerEpaDokument.ConfidentialityCode.Count < 1 ||
                dokument.ContainerEpaDokument.Autor == null ||
                dokument.ContainerEpaDokument.Autor.Count < 1)
                return false;
            foreach (var autor in dokument.ContainerEpaDokument.Autor)
            {
                if (string.IsNullOrWhiteSpace(autor.Vorname) || string.IsNullOrWhiteSpace(autor.Nachname))
                {
                    if (string.IsNullOrWhiteSpace(autor.Institution)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the deletion question from Speicherort. When both Lokal and Epa are present, the
        /// combined text is used and the single checks below are not reached; with neither, the
        /// text stays empty. Both texts that mention the ePA add the note about the insured
        /// person's consent.
        /// </summary>
        private string ErstelleNachfrage(Dokument dokument)
        {
            var nachfruf = string.Empty;
            if (dokument.Speicherort.Contains(SpeicherortTyp.Lokal) && dokument.Speicherort.Contains(SpeicherortTyp.Epa))
            {
                nachfruf = "Soll das Dokument '" + dokument.ContainerEpaDokument.Titel + "' wirklich aus der ePA und aus EL gelöscht werden?\r\nTun Sie dies nur mit Zustimmung des Versicherten.";
            }
            else
            {
                if (dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                {
                    nachfruf = "Soll das Dokument '" + dokument.ContainerEpaDokument.Titel + "' wirklich aus EL gelöscht werden?";
                }

                if (dokument.Speicherort.Contains(SpeicherortTyp.Epa))
                {
                    nachfruf = "Soll das Dokument '" + dokument.ContainerEpaDokument.Titel + "' wirklich aus der ePA gelöscht werden?\r\nTun Sie dies nur mit Zustimmung des Versicherten.";
                }
            }

            return nachfruf;
        }

        /// <summary>
        /// Compares a file's extension with its content through the type checker. A null result
        /// counts as a pass. Only an explicit false asks the user, passing the extension such as
        /// ".pdf", and an unset AreYouSureFunc counts as no. An empty path passes without any
        /// check.
        /// </summary>
        private bool DateiCheck(string pfad)
        {
            if (string.IsNullOrWhiteSpace(pfad)) return true;
            var dateiCheck = _dateiTypChecker.DateiEndungEntsprichtDateiTyp(pfad);
            if (dateiCheck != null && !dateiCheck.Value)
            {
                var result = false;
                if (AreYouSureFunc != null)
                {
                    result = AreYouSureFunc(Path.GetExtension(pfad));
                }

                return result;
            }

            return true;
        }

        /// <summary>
        /// Follows the same rule as the path overload, but checks the downloaded bytes against the
        /// reported MIME type and asks the user with that MIME type.
        /// </summary>
        private bool DateiCheck(ePADownload download)
        {
            var dateiCheck = _dateiTypChecker.DateiEntsprichtMimeType(download.inhaltBytes, download.mimeType);
            if (dateiCheck != null && !dateiCheck.Value)
            {
                var result = false;
                if (AreYouSureFunc != null)
                {
                    result = AreYouSureFunc(download.mimeType);
                }

                return result;
            }

            return true;
        }

        private async Task<Tuple<Dokument?, ErfolgsFehlermeldung?>> Download(Action<ePADownload> toDo, Dokument dokument)
        {
            ePADownload? download = null;
            var erfolgsMeldung = new ErfolgsFehlermeldung();
            var epaAbfrage = await _gibEpaAbfrage();
            var toastId = IdGenerator.GibId();

            BusyEvent?.Invoke(this, new BusyEventArgs { Busy = true, Text = "Dokument wird heruntergeladen" });
            ToastEvent?.Invoke(this, new ToastEventArgs { ID = toastId, MainMessage = "Dokument wird heruntergeladen", Typ = ToastType.Busy });

            try
            {
                // The deconstruction sets both captured locals inside the task; they are read only
                // after the await.
                await Task.Run(() => { (erfolgsMeldung, download) = epaAbfrage.DownloadDokument(dokument.ContainerEpaDokument); });
                if (download != null && string.IsNullOrEmpty(erfolgsMeldung.Fehler))
                {
                    if (DateiCheck(download))
                    {
                        toDo(download);
                    }
                    else
                    {
                        // Setting both to null tells callers that the user declined:
                        // DownloadDokumentInKrankenblatt then returns null, and
                        // DownloadDokumentInOrdner reports false.
                        dokument = null;
                        erfolgsMeldung = null;
                    }

                    ToastEvent?.Invoke(this, new ToastEventArgs { ID = toastId, MainMessage = "Dokument wurde heruntergeladen", Typ = ToastType.BusyEnd, ToastTime = 3 });
                }
                else
                {
                    ToastEvent?.Invoke(this, new ToastEventArgs { Typ = ToastType.BusyError, ID = toastId, MainMessage = "Fehler beim Download des ePA-Dokument: " + erfolgsMeldung.Fehler });
                    _logger.Error("Fehler beim Download eines ePA-Dokument " + erfolgsMeldung.Fehler);
                    dokument = null;
                }
            }
            catch (Exception e)
            {
                ToastEvent?.Invoke(this, new ToastEventArgs { Typ = ToastType.BusyError, ID = toastId, MainMessage = "Fehler beim Download des ePA-Dokument: " + erfolgsMeldung?.Fehler, Exc = e });
                dokument = null;
            }
            finally
            {
                BusyEvent?.Invoke(this, new BusyEventArgs { Busy = false, Text = "" });
            }

            return new Tuple<Dokument?, ErfolgsFehlermeldung?>(dokument, erfolgsMeldung);
        }
    }
}
