/*
 * Connects a document management layer to a patient's electronic health record (ePA) through an
 * EpaClient. It re-raises the client's authorization-date event, uploads, deletes and downloads
 * documents, and lists the record's documents and folders. Before upload, each document's
 * container is filled with patient, home community, path and content data, and its creation time
 * is shifted to UTC; after the upload and after every query, times are shifted back to local. When
 * one document with older versions is uploaded, the record is queried first: versions already
 * stored are referenced by their entry UUID, and missing ones are added if they pass the metadata
 * check. Folder queries log and throw errors, while delete and the full-record query return them
 * as an ErfolgsFehlermeldung.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using Prilaria.Epa;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Prilaria.Logger.Enum;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.Logic
{
    public class EpaAbfrage : IEpaAbfrage
    {
        private readonly EpaClient _epaClient;
        private readonly ElPv _patient;
        private readonly IPfadHelfer _pfadHelfer;
        
        public event EventHandler<DateTime> AuthDateChangedEvent;
        public EpaAbfrage(EpaClient epaClient, ElPv patient, IPfadHelfer pfadHelfer)
        {
            _epaClient = epaClient;
            _patient = patient;
            _pfadHelfer = pfadHelfer;
            // Every AuthDateEvent of the client is re-raised as AuthDateChangedEvent with this
            // instance as sender, so listeners only need to subscribe here.
            _epaClient.AuthDateEvent += VmAuthorisierung_AuthDateEvent;
        }

        private void VmAuthorisierung_AuthDateEvent(object sender, DateTime e)
        {
            AuthDateChangedEvent?.Invoke(this, e);
        }

        public void ShowEpaManagement()
        {
            // Only this method checks for a missing client; the other methods use _epaClient
            // directly.
            if (_epaClient == null)
            {
                return;
            }
            _epaClient.OeffneEpaManagement();
        }

        public ErfolgsFehlermeldung DeleteDokument(Dokument dokument)
        {          
            // A search with Status false lists the record's entries, and the record's EntryUuid
            // for the same DocumentEntryUniqueId replaces the one on the document.
            var suche = new Suchmodell();
            suche.Status = false;
            var dokumente = new List<ContainerEpaDokument>();
            _epaClient.SucheAlleContainerEpaDokument(suche, ref dokumente);
            foreach (var d in dokumente)
            {
                // The first match wins; if none matches, EntryUuid keeps whatever value it had
                // before the search.
                if (d.DocumentEntryUniqueId == dokument.ContainerEpaDokument.DocumentEntryUniqueId)
                {
                    dokument.ContainerEpaDokument.EntryUuid = d.EntryUuid;
                    break;
                }
            }
            // A blank EntryUuid here means no match and no earlier value, so nothing is sent to
            // the client.
            if (string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.EntryUuid))
            {
                return new ErfolgsFehlermeldung { Fehler = "Das Dokument wurde in der ePA nicht gefunden" };
            }
            return _epaClient.LoescheDokument(dokument.ContainerEpaDokument);
        }
        /// <summary>
        /// Prepares a document's container in place for upload; it must run before the container
        /// reaches UploadDokumente. The finally block of UploadEpaDokumente undoes the path and
        /// time changes for the main documents.
        /// </summary>
        private void AddDataForUpload(Dokument dokument)
        {
            dokument.ContainerEpaDokument.Status = true;
            dokument.ContainerEpaDokument.HomeCommunityId = _epaClient.HomeCommunityId;
            dokument.ContainerEpaDokument.KVNR = _patient.pvVnr;
            dokument.ContainerEpaDokument.Dateipfad = _pfadHelfer.GibDateiPfad(dokument);
            if (string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.URI))
            {
                dokument.ContainerEpaDokument.URI = Path.GetFileName(dokument.ContainerEpaDokument.Dateipfad);
            }
            // A year of 0 marks an unset date, so such Start or Stop values are cleared rather
            // than sent.
            if (dokument.ContainerEpaDokument.Start != null && dokument.ContainerEpaDokument.Start.Value.Jahr == 0)
            {
                dokument.ContainerEpaDokument.Start = null;
            }
            if (dokument.ContainerEpaDokument.Stop != null && dokument.ContainerEpaDokument.Stop.Value.Jahr == 0)
            {
                dokument.ContainerEpaDokument.Stop = null;
            }
            // Findings and text entry types are sent as their text, not as a file: the URI becomes
            // .txt, the path set above is cleared, and DokText is encoded as ISO-8859-15 bytes.
            if (dokument.DokBed == EintragTyp.Befund || EintragTyp.TextTypen.Contains(dokument.DokBed))
            {
                dokument.ContainerEpaDokument.URI = ".txt";
                dokument.ContainerEpaDokument.Dateipfad = string.Empty;
                dokument.ContainerEpaDokument.ByteInhalt = System.Text.Encoding.GetEncoding("ISO-8859-15").GetBytes(dokument.DokText);
            }
            // Converted to UTC here; the caller's document gets a local value back only through
            // the finally block of UploadEpaDokumente.
            if (dokument.ContainerEpaDokument.CreationTime != null)
            {
                dokument.ContainerEpaDokument.CreationTime = dokument.ContainerEpaDokument.CreationTime.Value.ToUniversalTime();
            }
        }

        /// <summary>
        /// Order of steps: prepare every document, optionally query the record for older versions,
        /// upload on the thread pool, then restore paths and times.
        /// </summary>
        public async Task<ErfolgsFehlermeldung> UploadEpaDokumente(List<Dokument> dokumente)
        {          
            foreach (var dok in dokumente)
            {
                AddDataForUpload(dok);
            }
            var toAdd = new List<Dokument>();
            var existing = new List<Dokument>();
            // A failed record search is thrown again inside the upload's try below, so that its
            // finally still turns the documents back.
            ExceptionDispatchInfo suchFehler = null;
            //check if alte versionen of the document were already added
            if (dokumente != null && dokumente.Count == 1 && dokumente[0].AlteVersionen != null && dokumente[0].AlteVersionen.Count > 0)
            {
                // Older versions are checked only when exactly one document is uploaded and it has
                // at least one; otherwise toAdd and existing stay empty and the plain upload
                // overload is used.
                var ids = new Alles();
                ErfolgsFehlermeldung meldung = new ErfolgsFehlermeldung();
                try
                {
                    (ids, meldung) = await RufeEpaAb();
                    // A query that returns an error text is turned into an exception, so both
                    // kinds of failure end up in suchFehler.
                    if (!string.IsNullOrWhiteSpace(meldung.Fehler)) { throw new Exception(meldung.Fehler); }
                }
                catch (Exception e)
                {
                    suchFehler = ExceptionDispatchInfo.Capture(e);
                }
                foreach (var alteVersion in dokumente[0].AlteVersionen)
                {
                    // After a failed query no version is classified; the captured error is thrown
                    // inside the try below.
                    if (suchFehler != null) break;
                    // An empty record means every older version is new, and those passing IsValid
                    // go to toAdd.
                    if (ids.Dokumente == null || ids.Dokumente.Count < 1)
                    {
                        if (IsValid(alteVersion))
                        {
                            toAdd.Add(alteVersion);
                        }
                    }
                    else if (!ids.Dokumente.Any(x => x.DocumentEntryUniqueId == alteVersion.ContainerEpaDokument.DocumentEntryUniqueId))
                    {
                        if (IsValid(alteVersion))
                        {
                            toAdd.Add(alteVersion);
                        }
                    }
                    else
                    {
                        // A version already in the record is referenced by the record's EntryUuid,
                        // which must start with urn:uuid: and be longer than that prefix; if not,
                        // the version is dropped from both lists.
                        var uuid = ids.Dokumente.FirstOrDefault(x => x.DocumentEntryUniqueId == alteVersion.ContainerEpaDokument.DocumentEntryUniqueId)?.EntryUuid;
                        if (!string.IsNullOrWhiteSpace(uuid) && uuid.Length > "urn:uuid:".Length && uuid.StartsWith("urn:uuid:"))
                        {
                            alteVersion.ContainerEpaDokument.EntryUuid = uuid;
                            existing.Add(alteVersion);
                        }
                    }
                }
                // Only new versions are prepared; versions in existing keep their data and only
                // gain the EntryUuid.
                foreach (var dok in toAdd)
                {
                    AddDataForUpload(dok);
                }                
            }
            ErfolgsFehlermeldung ergebnis = new ErfolgsFehlermeldung();
            try
            {
                // Rethrows the query error with its original stack trace; since this is inside
                // try, the finally block still restores the documents.
                suchFehler?.Throw();
                var doks = dokumente.Select(x => x.ContainerEpaDokument).ToList();

                if (toAdd.Count > 0 || existing.Count > 0)
                {
                    // The upload runs on the thread pool; ergebnis is assigned inside the lambda
                    // and read after the await.
                    await Task.Run(() => ergebnis = _epaClient.UploadDokumente(doks, null, toAdd.Select(x => x.ContainerEpaDokument).ToList(), existing.Select(x => x.ContainerEpaDokument).ToList()));
                }
                else
                {
                    await Task.Run(() => ergebnis = _epaClient.UploadDokumente(doks, null));
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                foreach (var dok in dokumente)
                {
                    // Only locally stored documents have their full path cut back to the file
                    // name; text entries have an empty path and are skipped.
                    if (!string.IsNullOrWhiteSpace(dok.ContainerEpaDokument.Dateipfad) && dok.Speicherort != null && dok.Speicherort.Contains(SpeicherortTyp.Lokal))
                    {
                        dok.ContainerEpaDokument.Dateipfad = Path.GetFileName(dok.ContainerEpaDokument.Dateipfad);
                    }
                    if (dok.ContainerEpaDokument.CreationTime.HasValue)
                    {
                        dok.ContainerEpaDokument.CreationTime = dok.ContainerEpaDokument.CreationTime.Value.FromUniversalTime();
                    }
                }
                // Added older versions only get their creation time restored; their Dateipfad
                // keeps the full path set by AddDataForUpload.
                foreach (var dok in toAdd)
                {
                    if (dok.ContainerEpaDokument.CreationTime.HasValue)
                    {
                        dok.ContainerEpaDokument.CreationTime = dok.ContainerEpaDokument.CreationTime.Value.FromUniversalTime();
                    }
                }
            }
            return ergebnis;
        }

        /// <summary>
        /// Checks the metadata a new older version needs before it may be added: a creation time, a
        /// non-blank title, type, kind, language, facility kind, specialty, format code, at least
        /// one confidentiality code and at least one author.
        /// </summary>
        private bool IsValid(Dokument dok)
        {
            if (dok.ContainerEpaDokument.CreationTime == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(dok.ContainerEpaDokument.Titel))
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Typ == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Art == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Sprache == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Einrichtungsart == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Fachrichtung == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.FormatCode == null)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.ConfidentialityCode == null || dok.ContainerEpaDokument.ConfidentialityCode.Count < 1)
            {
                return false;
            }
            if (dok.ContainerEpaDokument.Autor == null || dok.ContainerEpaDokument.Autor.Count < 1)
            {
                return false;
            }
            // check if one of the Autors has at lease a lastname and firstname or a Inst
            foreach (var autor in dok.ContainerEpaDokument.Autor)
            {
                // Every author is checked: an author with a blank first or last name passes only
                // with an institution. For example, an author with Nachname set but Vorname blank
                // and no Institution makes the whole document invalid.
                if (string.IsNullOrWhiteSpace(autor.Vorname) || string.IsNullOrWhiteSpace(autor.Nachname))
                {
                    if (string.IsNullOrWhiteSpace(autor.Institution))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Frage die uploaded Dokumente an Datum und id aus dem Epaclient an
        /// </summary>
        /// <returns> returned die Fells und doe Fehlermeldung</returns>
        public async Task<Tuple<Alles, ErfolgsFehlermeldung>> RufeEpaAb()
        {
            // Status false with QueryName GetAll asks the client for the whole record content.
            var suche = new Suchmodell();
            suche.Status = false;
            suche.QueryName = "GetAll";
            var ergebnis = new ErfolgsFehlermeldung();
            var alles = new Alles();
            // The client's error is returned, not thrown; UploadEpaDokumente checks it.
            await Task.Run(() => ergebnis = _epaClient.SucheAlles(suche, ref alles));
            if (alles != null)
            {
                //stores a temporey unique id which is needed for identification when deleting a set of documents out of the ui
                foreach (var dok in alles.Dokumente)
                {
                    foreach (var autor in dok.Autor)
                    {
                        // An empty format gives the default hyphenated GUID form; the ids are new
                        // on every call, so they only match within one result.
                        autor.AutorGuid = Guid.NewGuid().ToString("");
                    }
                    if (dok.CreationTime.HasValue)
                    {
                        // Shifts times back from UTC to local, the reverse of the upload step.
                        dok.CreationTime = dok.CreationTime.Value.FromUniversalTime();
                    }
                }
            }
            return new Tuple<Alles, ErfolgsFehlermeldung>(alles, ergebnis);
        }
        /// <summary>
        /// gets the folder out of an epa formated for usage in the ui
        /// </summary>
        /// <param name="logger"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<List<Ordner>> GetEpaOrdnerAsync(ILogger logger)
        {
            var ordnerList = new List<Ordner>();
            var suche = new Suchmodell();
            ErfolgsFehlermeldung meldung = null;
            // An empty search model is passed; on a returned error the text is logged and thrown,
            // so callers get either the folder list or an exception.
            await Task.Run(() => meldung = _epaClient.StarteOrdnerSuche(suche, ref ordnerList));
            if (meldung != null && !string.IsNullOrWhiteSpace(meldung.Fehler))
            {
                logger.Log(LogStufe.Fehler, meldung.Fehler);
                throw new Exception(meldung.Fehler);
            }
            return ordnerList;
        }
        /// <summary>
        /// Gets data out of the directrory in the application needed by the ui
        /// </summary>
        /// <param name="ordnerID"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<List<Prilaria.TI.Konnektor.ContainerEpaDokument>> GetEpaOrdnerDokumenteAsync(string ordnerID, ILogger logger)
        {
            var ordnerContent = new List<Prilaria.TI.Konnektor.ContainerEpaDokument>();
            var suche = new Suchmodell();
            ErfolgsFehlermeldung meldung = null;
            // Same pattern as the folder query, restricted to the folder ordnerID; creation times
            // are shifted back from UTC to local before returning.
            await Task.Run(() => meldung = _epaClient.StarteOrdnerInhaltSuche(suche, ordnerID, ref ordnerContent));
            if (meldung != null && !string.IsNullOrWhiteSpace(meldung.Fehler))
            {
                logger.Log(LogStufe.Fehler, meldung.Fehler);
                throw new Exception(meldung.Fehler);
            }
            foreach (var dok in ordnerContent)
            {
                if (dok.CreationTime.HasValue)
                {
                    dok.CreationTime = dok.CreationTime.Value.FromUniversalTime();
                }
            }
            return ordnerContent;
        }

        public Tuple<ErfolgsFehlermeldung, ePADownload> DownloadDokument(ContainerEpaDokument dokument)
        {
            // Runs synchronously on the caller's thread; the client's return value fills Item1 and
            // the ePADownload out value fills Item2.
            var ergebnis = _epaClient.DownloadEpaDokument(dokument, out var meldung);
            return new Tuple<ErfolgsFehlermeldung, ePADownload>(ergebnis, meldung);
        }

        
    }
}
