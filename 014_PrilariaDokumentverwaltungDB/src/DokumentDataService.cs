/*
 * Persists and reads documents and their related records through a set of per-table services, each
 * of which is given an OLE DB connection that this class opens over Visual FoxPro data folders.
 * Write operations first run against the client's main data folder; when the context marks the
 * station as a branch (Nebenstelle), the same change is then repeated through the matching "Nst"
 * service method on a separate branch connection. During document inserts, branch writes are not
 * run at once: they are queued as delegates in a shared list and replayed only after all main
 * inserts finish, after which the list is reset. Reads open a connection, let a service fill the
 * result, and close it again. Lookups and grid sizes use the "Sys", local and archive folders, and
 * the status checks turn any error into false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DataClasses.Exceptions;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Epa.DbModels;
using Prilaria.Logger;



namespace Prilaria.Dokumentverwaltung.DB
{
    /// <summary>
    /// Every public method opens its own short-lived connections, so no connection is kept between
    /// calls; the only state across calls is the deferred branch queue.
    /// </summary>
    public class DokumentDataService : IDokumentDataService
    {
        /// <summary>
        /// Supplies the base folder paths, the client code (Mandant), the branch flag and the
        /// number passed to the archive query; it is read on every connection and on every branch
        /// decision.
        /// </summary>
        private readonly Kontext _kontext;
        private readonly ILogger _logger;
        private readonly IDokAutService _autService;
        private readonly IDokAzdService _azdService;
        private readonly IDokDokService _dokService;
        private readonly IDokErService _erService;
        private readonly IDokKomService _komService;
        private readonly IDokVerService _verService;
        private readonly ITeService _teService;
        private readonly IDokSpeService _speService;
        private readonly IBeService _beService;
        private readonly IEabService _eabService;
        private readonly IProfilService _profilService;
        private readonly IDokRefService _refService;
        private readonly IGridDataService _gridService;
        private readonly IAfService _afService;
        private readonly IElIproService _elIproService;
        private readonly IDokColService _colService;
        private readonly IDokCzdService _czdService;
        private readonly IElisService _elisService;
        private readonly IXarchivService _xarchivService;
        private readonly IFktService _fktService;
        private readonly IElIwService _iwService;
        /// <summary>
        /// Branch writes queued by InsertDokument, each waiting for an open branch connection; it
        /// is filled and drained inside a single SchreibeDokumente call and is not safe to share
        /// between concurrent calls on one instance.
        /// </summary>
        private List<Action<OleDbConnection>> _nstAktionen;

        /// <summary>
        /// Only stores the injected services and context; no connection is opened here, and the
        /// branch queue starts empty.
        /// </summary>
        public DokumentDataService(Kontext kontext, ILogger logger,
            IDokAutService autService,
            IDokAzdService azdService,
            IDokDokService dokService,
            IDokErService erService,
            IDokKomService komService,
            IDokVerService verService,
            ITeService teService,
            IDokSpeService speService,
            IBeService beService,
            IEabService eabService,
            IProfilService profilService,
            IDokRefService refService,
            IGridDataService gridService,
            IDokColService colService,
            IDokCzdService czdService,
            IAfService afService,
            IElIproService elIproService,
            IElisService elisService,
            IXarchivService xarchivService,
            IFktService fktService,
            IElIwService iwService)
        {
            _autService = autService;
            _azdService = azdService;
            _dokService = dokService;
            _erService = erService;
            _komService = komService;
            _verService = verService;
            _teService = teService;
            _speService = speService;
            _beService = beService;
            _eabService = eabService;
            _profilService = profilService;
            _refService = refService;
            _gridService = gridService;
            _elisService = elisService;
            _afService = afService;
            _elIproService = elIproService;
            _colService = colService;
            _czdService = czdService;
            _xarchivService = xarchivService;
            _fktService = fktService;
            _iwService = iwService;
            _kontext = kontext;
            _logger = logger;
            _nstAktionen = new List<Action<OleDbConnection>>();
        }


        /// <summary>
        /// Inserts a batch of documents with all their detail rows, using one main connection for
        /// the whole batch and then, for a branch, one branch connection that replays the queued
        /// writes in the order they were queued. A null batch does nothing. The pattern string is
        /// passed unchanged to the main and branch document insert.
        /// </summary>
        public void SchreibeDokumente(string muster, params Dokument[] dokumente)
        {
            try
            {
                if (dokumente != null)
                {
                    // Loads every stored document (including events, confidentiality codes and
                    // authors) through a separate connection, only so the ids can be compared
                    // below.
                    List<Dokument> alleDokumente = GibAlleDokumente();
                    if (alleDokumente != null && alleDokumente.Count > 0)
                    {
                        foreach (Dokument dok in dokumente)
                        {
                            // Any incoming id that is already stored aborts the whole call before
                            // anything is written; ids inside the same batch are not compared with
                            // each other. When nothing is stored yet, or the load returns null,
                            // the check is skipped.
                            if (alleDokumente.Count(x => x.ContainerEpaDokument.DocumentEntryUniqueId == dok.ContainerEpaDokument.DocumentEntryUniqueId) > 0)
                            {
                                throw new IdExistsException();
                            }
                        }
                    }
                    // Main inserts run first; the branch writes they queue need the main insert to
                    // have finished, for example a replaced author GUID must already be set before
                    // the queued delegate reads it.
                    using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                    {
                        foreach (Dokument dokument in dokumente)
                        {
                            InsertDokument(dokument,connection,muster);
                        }
                    }
                    // The branch connection is opened only after the main connection is disposed,
                    // so the two are never open together in this method.
                    if (_kontext.IstNebenstelle)
                    {
                        using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                        {
                            foreach (Action<OleDbConnection> aktion in _nstAktionen)
                            {
                                aktion(connection);
                            }
                        }
                    }
                    // Resetting here and again in finally means a failure in a main or branch
                    // insert drops every write still queued, so a later call never replays stale
                    // entries.
                    _nstAktionen = new List<Action<OleDbConnection>>();
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                _nstAktionen = new List<Action<OleDbConnection>>();
            }
        }

        /// <summary>
        /// Writes one document and its detail rows on the given main connection and, for a branch,
        /// appends the matching branch write to the queue for each row. Order is document row,
        /// confidentiality codes, events, then authors with their specialisations, contacts and
        /// role links. It does not open the branch connection itself and relies on
        /// SchreibeDokumente to replay the queue.
        /// </summary>
        private void InsertDokument(Dokument dokument, IDbConnection conn,string muster)
        {
            _dokService.InsertDokDok(dokument, conn,muster);
            if (_kontext.IstNebenstelle)
            {
                // The delegate captures the document and reads its fields only when replayed, so
                // the branch row reflects the object's state at replay time.
                _nstAktionen.Add(connection =>
                {
                    _dokService.InsertNstDokDok(dokument, connection, muster);
                });
            }


            // One confidentiality row per code, each keyed by the document's entry id; a document
            // with no codes gets no rows here.
            foreach (var confCode in dokument.ContainerEpaDokument.ConfidentialityCode)
            {
                _verService.InsertDokVer(confCode,dokument.ContainerEpaDokument.DocumentEntryUniqueId, conn);
                if (_kontext.IstNebenstelle)
                {
                    _nstAktionen.Add(connection =>
                    {
                        // In C# each foreach iteration has its own loop variable, so each queued
                        // delegate keeps its own code, event, author or role rather than the last
                        // one of the loop.
                        _verService.InsertNstDokVer(confCode, dokument.ContainerEpaDokument.DocumentEntryUniqueId, connection);
                    });
                }
            }

            // Events are stored the same way as the codes, one row per event keyed by the entry
            // id.
            foreach (var ereignis in dokument.ContainerEpaDokument.Ereignis)
            {
                _erService.InsertDokEr(ereignis,dokument.ContainerEpaDokument.DocumentEntryUniqueId, conn);
                if (_kontext.IstNebenstelle)
                {
                    _nstAktionen.Add(connection =>
                    {
                        _erService.InsertNstDokEr(ereignis, dokument.ContainerEpaDokument.DocumentEntryUniqueId, connection);
                    });
                }
            }

            // All stored authors are read once per document on a separate connection and used for
            // every author of this document; the list is not updated with authors inserted in this
            // loop.
            ObservableCollection<IheAutor> alleAutoren = GibAlleAutoren();
            foreach (var autor in dokument.ContainerEpaDokument.Autor)
            {
                // Author rows are written only for authors not already present with identical
                // data; an identical stored author is reused and receives only the role links
                // below.
                if (!AutorIstExaktVorhanden(alleAutoren,autor))
                {
                    // The GUID is taken but by an author with different data, so this one gets a
                    // fresh GUID and is stored as a new author. Example: stored author "g1" named
                    // A, incoming author "g1" named B: no exact match, one GUID hit, so B is
                    // inserted under a new GUID.
                    if (alleAutoren.Count(x => x.AutorGuid == autor.AutorGuid) > 0)
                    {
                        // The new GUID is written onto the incoming author object itself, so the
                        // specialisation, contact and role rows below, and the queued branch
                        // writes, all use it.
                        autor.AutorGuid = Guid.NewGuid().ToString();
                    }
                    
                    
                    _autService.InsertDokAut(autor, conn);
                    if (_kontext.IstNebenstelle)
                    {
                        _nstAktionen.Add(connection =>
                        {
                            _autService.InsertNstDokAut(autor, connection);
                        });
                    }


                    // Specialisations and telecommunication contacts are optional; a null list
                    // skips them, and each entry is stored under the author's current GUID.
                    if (autor.Spezialisierung != null)
                    {
                        foreach (var spezi in autor.Spezialisierung)
                        {
                            _speService.InsertSpezi(spezi, autor.AutorGuid, conn);
                            if (_kontext.IstNebenstelle)
                            {
                                _nstAktionen.Add(connection =>
                                {
                                    _speService.InsertNstSpezi(spezi, autor.AutorGuid, connection);
                                });
                            }
                        }
                    }

                    if (autor.Telekommunikation != null)
                    {
                        foreach (var kontakt in autor.Telekommunikation)
                        {
                            _komService.InsertDokKom(kontakt, autor.AutorGuid, conn);
                            if (_kontext.IstNebenstelle)
                            {
                                _nstAktionen.Add(connection =>
                                {
                                    _komService.InsertNstDokKom(kontakt, autor.AutorGuid, connection);
                                });
                            }
                        }
                    }
                }

                //Mehrere Rollen pro Autor
                if (autor.Rolle != null && autor.Rolle.Count > 0)
                {
                    // One link row per role, tying author GUID, role and document entry id
                    // together.
                    foreach (var rolle in autor.Rolle)
                    {
                        _azdService.InsertDokAzd(autor.AutorGuid, rolle, dokument.ContainerEpaDokument.DocumentEntryUniqueId, conn);
                        if (_kontext.IstNebenstelle)
                        {
                            _nstAktionen.Add(connection =>
                            {
                                _azdService.InsertNstDokAzd(autor.AutorGuid, rolle, dokument.ContainerEpaDokument.DocumentEntryUniqueId, connection);
                            });
                        }
                    }
                }
                else
                {
                    // An author with a null or empty role list still gets one link row with a null
                    // role, so every author of the document is linked to it exactly once in that
                    // case.
                    _azdService.InsertDokAzd(autor.AutorGuid, null, dokument.ContainerEpaDokument.DocumentEntryUniqueId, conn);
                    if (_kontext.IstNebenstelle)
                    {
                        _nstAktionen.Add(connection =>
                        {
                            _azdService.InsertNstDokAzd(autor.AutorGuid, null, dokument.ContainerEpaDokument.DocumentEntryUniqueId, connection);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Marks each listed entry id as outdated, first for all ids on the main connection, then
        /// for all ids on the branch connection; a failure on the main side stops before any branch
        /// change.
        /// </summary>
        public void VeralteDokumente(List<string> documentEntryUniqueIds)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    foreach (string id in documentEntryUniqueIds)
                    {
                        _dokService.VeralteDokument(id,connection);
                    }
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        foreach (string id in documentEntryUniqueIds)
                        {
                            _dokService.VeralteDokumentNst(id, connection);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores the document as a new entry through SchreibeDokumente with an empty pattern, so
        /// its entry id must not already be stored, then saves its reference links and old-data
        /// link. For an append relation (APND) with a non-blank target, the target document is
        /// marked outdated. The main connection stays open while the branch connections below are
        /// opened.
        /// </summary>
        public void UpdateDokument(Dokument dokument)
        {
            Action<OleDbConnection> nstAction = null;
            try
            {
                SchreibeDokumente("", dokument);

                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _refService.SaveLinks(dokument.ContainerEpaDokument.ReferenceIdList, connection);
                    // Relation must be set, of type APND and have a non-blank target; any other
                    // relation type leaves the target untouched.
                    if (dokument.ContainerEpaDokument.Relation != null && dokument.ContainerEpaDokument.Relation.RelationTyp == RelationshipTyp.APND && !string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.Relation.RelationTarget))
                    {
                        _dokService.VeralteDokument(dokument.ContainerEpaDokument.Relation.RelationTarget,connection);
                        if (_kontext.IstNebenstelle)
                        {
                            // Deferred and run on a branch connection below, shared with the
                            // old-data link when there is one.
                            nstAction = (nstConnection =>
                            {
                                _dokService.VeralteDokumentNst(dokument.ContainerEpaDokument.Relation.RelationTarget, nstConnection);
                            });
                        }
                        
                    }
                    // Without old data no other branch connection is opened, so the deferred
                    // outdating runs on its own connection here; with old data it runs further
                    // down instead, so it never runs twice.
                    if (dokument.AlteTeDaten == null && nstAction != null)
                    {
                        using (OleDbConnection nstConnection = GetDbfNstConnection(_kontext))
                        {
                            nstAction(nstConnection);
                        }
                    }
                    if (dokument.AlteTeDaten != null)
                    {
                        // Befund entries are linked through the findings service and all other
                        // entry types through the Te service, on the main side and again on the
                        // branch side.
                        if (dokument.AlteTeDaten.DokBed == EintragTyp.Befund)
                        {
                            _beService.LinkBeDocument(dokument.AlteTeDaten, connection);
                            if (_kontext.IstNebenstelle)
                            {
                                using (OleDbConnection nstConnection = GetDbfNstConnection(_kontext))
                                {
                                    _beService.LinkBeDocumentNst(dokument.AlteTeDaten, nstConnection);
                                    if (nstAction != null)
                                    {
                                        nstAction(nstConnection);
                                    }
                                }
                            }
                        }
                        else
                        {
                            _teService.LinkTeDocument(dokument.AlteTeDaten, connection);
                            if (_kontext.IstNebenstelle)
                            {
                                using (OleDbConnection nstConnection = GetDbfNstConnection(_kontext))
                                {
                                    _teService.LinkNstTeDocument(dokument.AlteTeDaten, nstConnection);
                                    if (nstAction != null)
                                    {
                                        nstAction(nstConnection);
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Saves links for the given ids on the main connection and mirrors to the branch only the
        /// id pairs the main save returned; a null or empty result means nothing is sent to the
        /// branch.
        /// </summary>
        public void SaveLinks(List<string> doks)
        {
            List<Tuple<string, string>> linksGespeichert = new List<Tuple<string, string>>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    linksGespeichert = _refService.SaveLinks(doks, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }

            if (_kontext.IstNebenstelle && linksGespeichert != null && linksGespeichert.Count > 0)
            {
                try
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _refService.SaveLinksNst(linksGespeichert, connection);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Links each document's old entry, if it has one, through the findings or Te service
        /// depending on its type, then saves the reference links for all documents. The same
        /// sequence is repeated on a branch connection after the main connection is closed; an
        /// exception on the main side stops before any branch write.
        /// </summary>
        public void SaveLinks(List<Dokument> doks)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    foreach (Dokument dok in doks)
                    {
                        if (dok.AlteTeDaten != null)
                        {
                            if (dok.AlteTeDaten.DokBed == EintragTyp.Befund)
                            {
                                _beService.LinkBeDocument(dok, connection);
                            }
                            else
                            {
                                _teService.LinkTeDocument(dok, connection);
                            }
                        }
                    }

                    _refService.SaveLinks(doks, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            if (_kontext.IstNebenstelle)
            {
                try
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        foreach (Dokument dok in doks)
                        {
                            if (dok.AlteTeDaten != null)
                            {
                                if (dok.AlteTeDaten.DokBed == EintragTyp.Befund)
                                {
                                    _beService.LinkBeDocumentNst(dok, connection);
                                }
                                else
                                {
                                    _teService.LinkNstTeDocument(dok, connection);
                                }
                            }
                        }

                        _refService.SaveLinksNst(doks, connection);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }


        }
        
        /// <summary>
        /// Reads the stored link pairs from the main folder only; there is no branch read, and
        /// errors go straight to the caller.
        /// </summary>
        public List<Tuple<string, string>> GetLinks()
        {
            List<Tuple<string, string>> links = new List<Tuple<string, string>>();

            using (OleDbConnection connection = GetDbfDataConnection(_kontext))
            {
                links = _refService.GetLinks(connection);
            }
            return links;
        }

        /// <summary>
        /// Removes the document's links on the main side and then on the branch side; the branch is
        /// not touched if the main delete throws.
        /// </summary>
        public void DeleteLinks(Dokument dok)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _refService.DeleteLinks(dok, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            if (_kontext.IstNebenstelle)
            {
                try
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _refService.DeleteLinksNst(dok, connection);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Updates the stored file path and storage location of a document and mirrors both to the
        /// branch.
        /// </summary>
        public void AktualisiereSpeicherortUndDateiPfad(Dokument dokument)
        {
            try
            {
                
                string pfadFuerNebenstelle = "";
                string ortFuerNebenstelle = "";
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    // Path and location are read before the update so the branch methods receive
                    // the previous values; reading them after the two updates would return the new
                    // ones. They are read even when the station is not a branch.
                    pfadFuerNebenstelle = _dokService.GibPfad(connection, dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                    ortFuerNebenstelle = _dokService.GibOrt(connection, dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                    _dokService.AktualisiereDateiPfad(connection, dokument);
                    _dokService.AktualisiereSpeicherort(dokument, connection);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _dokService.AktualisiereDateiPfadNst(connection, dokument,pfadFuerNebenstelle);

                        _dokService.AktualisiereNstSpeicherort(dokument, connection, ortFuerNebenstelle);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as AktualisiereSpeicherortUndDateiPfad but for the storage location only; the
        /// previous location is read only when a branch will need it.
        /// </summary>
        public void AktualisiereSpeicherort(Dokument dokument)
        {
            try
            {
                
                string ortFuerNebenstelle = "";
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    if (_kontext.IstNebenstelle)
                    {
                        ortFuerNebenstelle = _dokService.GibOrt(connection, dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                    }
                    _dokService.AktualisiereSpeicherort(dokument,connection);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _dokService.AktualisiereNstSpeicherort(dokument, connection, ortFuerNebenstelle);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks the document deleted through the document service, which is handed UpdateDokument
        /// as a callback, and removes its links. The returned code is passed back to the caller
        /// unchanged.
        /// </summary>
        public int SetDeleted(Dokument dokument)
        {
            int resultCode;
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    resultCode = _dokService.SetDeleted(dokument, connection, UpdateDokument);
                    // Links are removed on the main side whatever result code the delete returned.
                    _refService.DeleteLinks(dokument, connection);
                }
                // The branch is changed only for a positive result code; zero or a negative code
                // leaves the branch unchanged.
                if (resultCode > 0 && _kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _dokService.SetNstDeleted(dokument, connection);
                        _refService.DeleteLinksNst(dokument, connection);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return resultCode;
        }

        /// <summary>
        /// Inserts the collection on the main side, then on the branch side for a branch station.
        /// </summary>
        public void InsertCollection(Collection collection)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _colService.InsertCollection(connection, collection);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _colService.InsertCollectionNst(connection, collection);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the collection on the main side, then on the branch side for a branch station.
        /// </summary>
        public void UpdateCollection(Collection collection)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _colService.UpdateCollection(connection, collection);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _colService.UpdateCollectionNst(connection, collection);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the collection on the main side, then on the branch side for a branch station.
        /// </summary>
        public void DeleteCollection(Collection collection)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _colService.DeleteCollection(connection, collection);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _colService.DeleteCollectionNst(connection, collection);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the document to the collection and links its old entry, if any, on the main and
        /// then the branch side.
        /// </summary>
        public void InsertDokToCollection(Collection collection, Dokument dok)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _czdService.InsertDokToCollection(connection, collection, dok);
                    if (dok.AlteTeDaten != null)
                    {
                        // Befund entries are linked through the findings service; EArztA and
                        // EArztE entries get no link at all; every other type is linked through
                        // the Te service.
                        if (dok.AlteTeDaten.DokBed == EintragTyp.Befund)
                        {
                            _beService.LinkBeDocument(dok.AlteTeDaten,connection);
                        }
                        else if (dok.AlteTeDaten.DokBed != EintragTyp.EArztA && dok.AlteTeDaten.DokBed != EintragTyp.EArztE)
                        {
                            _teService.LinkTeDocument(dok.AlteTeDaten, connection);
                        }
                    }
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _czdService.InsertDokToCollectionNst(connection, collection, dok);
                        if (dok.AlteTeDaten != null)
                        {
                            if (dok.AlteTeDaten.DokBed == EintragTyp.Befund)
                            {
                                _beService.LinkBeDocumentNst(dok.AlteTeDaten, connection);
                            }
                            else if (dok.AlteTeDaten.DokBed != EintragTyp.EArztA && dok.AlteTeDaten.DokBed != EintragTyp.EArztE)
                            {
                                _teService.LinkNstTeDocument(dok.AlteTeDaten, connection);
                            }
                        }
                    }    
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes only the collection membership row; old-data links made when the document was
        /// added are not touched here.
        /// </summary>
        public void DeleteDokFromCollection(Collection collection, Dokument dok)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _czdService.DeleteDokFromCollection(connection, collection, dok);
                }
                if (_kontext.IstNebenstelle)
                {
                    using (OleDbConnection connection = GetDbfNstConnection(_kontext))
                    {
                        _czdService.DeleteDokFromCollectionNst(connection, collection, dok);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Grid sizes are kept in the local folder, not per client and not mirrored to a branch.
        /// </summary>
        public void SaveGridDimensions(List<GridSize> sizes)
        {
            try
            {
                using (OleDbConnection connection = GetDbfLocConnection())
                {
                    _gridService.SaveGridDimension(sizes, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Reads archive documents for the context's number from the archive folder; connection
        /// errors are logged in GetXarchivConnection and rethrown.
        /// </summary>
        public List<Dokument> GetXarchivDokumente()
        {
            try
            {
                using (OleDbConnection connection = GetXarchivConnection())
                {
                    return _xarchivService.GetXarchivDoks(connection, _kontext.ElNr);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Any error is logged and answered with false, so callers cannot tell a failure from a
        /// missing archive.
        /// </summary>
        public bool IsXArchiv()
        {
            try
            {
                using (OleDbConnection connection = GetDbfSysConnection(_kontext))
                {
                    return _fktService.IsXArchiv(connection);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Auslesen, ob XArchiv vorhanden ist.");
                return false;
            }
        }

        /// <summary>
        /// Like IsXArchiv but without logging: any error, including a failed connection, yields
        /// false.
        /// </summary>
        public bool IsEpaAllowed()
        {
            try
            {
                using (OleDbConnection connection = GetDbfSysConnection(_kontext))
                {
                    return _elisService.IsEpaAllowed(connection);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True only when both flags read from the system folder are true; both are always queried,
        /// and any error yields false.
        /// </summary>
        public bool IsTiActive()
        {
            try
            {
                using (OleDbConnection connection = GetDbfSysConnection(_kontext))
                {
                    bool isTi = _elisService.IsTi(connection);
                    bool isStationInTi = _iwService.IsStationInTi(connection);
                    return (isTi && isStationInTi);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Names are passed through unchanged; which grids match is decided by the grid service.
        /// </summary>
        public List<GridSize> GetGridDimensions(params string[] names)
        {
            try
            {
                using (OleDbConnection connection = GetDbfLocConnection())
                {
                    return _gridService.GetGridDimensions(connection, names);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads every document from the main folder and then its events, confidentiality codes and
        /// document-only authors on the same connection, so N documents cost one list query plus
        /// three queries each. Errors are logged and rethrown.
        /// </summary>
        public List<Dokument> GibAlleDokumente()
        {
            List<Dokument> dokumente = new List<Dokument>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _dokService.GibAlleDokumente(connection,dokumente);
                    foreach (Dokument dokument in dokumente)
                    {
                        _erService.GibEreignisse(connection, dokument);
                        _verService.GibVertraulichkeiten(connection, dokument);
                        _autService.GibAutoren(connection, dokument, nurFuerDokument:true,nurDuplikate:false);
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Auslesen aller Dokumente");
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Uses a placeholder document with an empty author collection as a container and asks the
        /// author service to fill it without restricting to one document; that filled collection is
        /// returned.
        /// </summary>
        public ObservableCollection<IheAutor> GibAlleAutoren()
        {
            Dokument dummy = new Dokument();
            dummy.ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument();
            dummy.ContainerEpaDokument.Autor = new ObservableCollection<IheAutor>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    _autService.GibAutoren(connection,dummy,nurFuerDokument:false,nurDuplikate:false);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dummy.ContainerEpaDokument.Autor;
        }

        /// <summary>
        /// The service returns the pattern dictionary and fills the list alongside it; events,
        /// codes and authors are then loaded for each document in that list on the same connection.
        /// </summary>
        public Dictionary<string, Dokument> GibAlleMuster()
        {
            List<Dokument> dokumente = new List<Dokument>();
            Dictionary<string, Dokument> muster = new Dictionary<string, Dokument>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    muster = _dokService.GibAlleMuster(connection,dokumente);
                    foreach (Dokument dokument in dokumente)
                    {
                        _erService.GibEreignisse(connection, dokument);
                        _verService.GibVertraulichkeiten(connection, dokument);
                        _autService.GibAutoren(connection, dokument, nurFuerDokument:true,nurDuplikate: false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return muster;
        }

        /// <summary>
        /// Returns the service's list for the given start time; an exception leaves nothing
        /// returned and propagates.
        /// </summary>
        public List<ElDokument> GibDokElDokumente(DateTime seit)
        {
            List<ElDokument> dokumente = new List<ElDokument>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _dokService.GibDokElDokumente(seit, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }
        /// <summary>
        /// Same as the one-date overload but bounded on both ends, with both dates passed through
        /// unchanged.
        /// </summary>
        public List<ElDokument> GibDokElDokumente(DateTime seit, DateTime bis)
        {
            List<ElDokument> dokumente = new List<ElDokument>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _dokService.GibDokElDokumente(seit,bis, connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Reads Te documents through the Te service on the main connection.
        /// </summary>
        public List<Dokument> GibTeDokumente()
        {
            List<Dokument> dokumente;
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _teService.GibTeDokumente(connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Passes true as the last argument, unlike GibAlleDokumenteFuerEL, which passes false for
        /// the same service method.
        /// </summary>
        public List<ElDokument> GibTeDokumente(DateTime von, DateTime bis)
        {
            List<ElDokument> dokumente;
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _teService.GibTeElDokumente(von,bis,connection, true);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Returns whatever the findings service returns; the initial null is only seen if the call
        /// throws, and then the exception propagates instead.
        /// </summary>
        public List<Dokument> GibBeDokumente()
        {
            List<Dokument> dokumente = null;
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _beService.GibBefunde(connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Reads the Eab documents through their service on the main connection.
        /// </summary>
        public List<Dokument> GibEabDokumente()
        {
            List<Dokument> dokumente = null;
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _eabService.GibEabs(connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Document entries come first and Te entries are appended after them in one list, both
        /// read on the same connection from the same start time.
        /// </summary>
        public List<ElDokument> GibAlleDokumenteFuerEL(DateTime seit)
        {
            List<ElDokument> dokumente = new List<ElDokument>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    dokumente = _dokService.GibDokElDokumente(seit, connection);
                    dokumente.AddRange(_teService.GibTeElDokumente(seit, connection, false));
                }
            }
            catch (Exception)
            {
                throw;
            }
            return dokumente;
        }

        /// <summary>
        /// Reads from the system folder and passes the whole context to the service.
        /// </summary>
        public List<ElIbs> GibAerzteMandant()
        {
            List<ElIbs> aerzte = new List<ElIbs>();
            try
            {
                using (OleDbConnection connection = GetDbfSysConnection(_kontext))
                {
                    aerzte = _elIproService.besorgeAerzteMandant(_kontext,connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return aerzte;
        }

        /// <summary>
        /// Reads all institution records from the main folder.
        /// </summary>
        public List<ElAf> GibAlleElAf()
        {
            List<ElAf> result = new List<ElAf>();
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    result = _afService.ReadAllInstitution(connection);
                    
                }
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }
        
        /// <summary>
        /// The permanent profile filter comes from the system folder.
        /// </summary>
        public ProfilPermanentFilter GetProfilPermanentFilter()
        {
            ProfilPermanentFilter profilPermanent = null;
            try
            {
                using (OleDbConnection connection = GetDbfSysConnection(_kontext))
                {
                    profilPermanent = _profilService.GetPermanentFilter(connection);
                }
            }
            catch
            {
                throw;
            }
            return profilPermanent;
        }

        /// <summary>
        /// The collections are returned without contents; FillDocumentsInCollections adds them.
        /// </summary>
        public List<Collection> GetCollections()
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    return _colService.GetCollections(connection);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// For each collection the stored entry ids are read and every matching document from the
        /// given list is appended to its Content. Content is added to and never cleared, so filling
        /// the same collections twice lists each document twice. Example: ids {a, b} and documents
        /// a, c: only a is added.
        /// </summary>
        public void FillDocumentsInCollections(IEnumerable<Collection> collections, IEnumerable<Dokument> alleDokumente)
        {
            try
            {
                using (OleDbConnection connection = GetDbfDataConnection(_kontext))
                {
                    foreach (Collection collection in collections)
                    {
                        List<string> docsInCollection = _czdService.GetCollectionContent(connection, collection);
                        foreach (Dokument dok in alleDokumente)
                        {
                            if (docsInCollection.Contains(dok.ContainerEpaDokument.DocumentEntryUniqueId))
                            {
                                collection.Content.Add(dok);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Branch folder "Nst" under the context's base path; the caller owns and must dispose the
        /// opened connection.
        /// </summary>
        public OleDbConnection GetDbfNstConnection(Kontext kontext)
        {
            return GetDbfConnection(kontext,"Nst");
        }

        public OleDbConnection GetDbfDataConnection(Kontext kontext)
        {
            // The folder suffix comes from the service's own context while the base path comes
            // from the argument. Mandant "A" maps to "Data", any other code is appended, e.g. "B"
            // gives "DataB".
            return GetDbfConnection(kontext, "Data"+ (_kontext.Mandant!="A" ? _kontext.Mandant : ""));
        }

        /// <summary>
        /// Opens the local folder directly without the logging done for the other folders; a
        /// failure propagates as is.
        /// </summary>
        private OleDbConnection GetDbfLocConnection()
        {
            OleDbConnection connection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + _kontext.ElWinLocPfad + ";Collating Sequence=GENERAL;");
            connection.Open();
            // Every opened connection gets the same null setting before use, so all services see
            // one session configuration.
            DbUtils.SetNullsOff(connection);
            return connection;
        }

        /// <summary>
        /// System folder "Sys" under the context's base path, used for flags, doctors and profile
        /// data.
        /// </summary>
        public OleDbConnection GetDbfSysConnection(Kontext kontext)
        {
            return GetDbfConnection(kontext, "Sys");
        }

        /// <summary>
        /// Archive data lies under "SeP" with the same per-client "Data" folder naming as
        /// GetDbfDataConnection. Opening errors are logged and rethrown; on success the caller owns
        /// the open connection.
        /// </summary>
        public OleDbConnection GetXarchivConnection()
        {
            OleDbConnection connection = null;
            try
            {
                connection = new OleDbConnection("Provider=vfpoledb.1;Data Source=" + Path.Combine(_kontext.ElPfad,"SeP", "Data" +(_kontext.Mandant != "A" ? _kontext.Mandant : "")) + ";Collating Sequence=GENERAL;");
                connection.Open();
                DbUtils.SetNullsOff(connection);
            }
            catch (Exception e)
            {

                _logger.Error(e, "Fehler beim Erstellen der OleDbConnection zum Xarchiv-Ordner");
                throw;
            }
            return connection;
        }

        /// <summary>
        /// Shared opener for the Data, Nst and Sys folders: builds the provider string from base
        /// path plus suffix, opens it and applies the null setting. The suffix is written to the
        /// log when opening fails, and the exception is rethrown.
        /// </summary>
        private OleDbConnection GetDbfConnection(Kontext kontext, string tcPfadzusatz)
        {
            OleDbConnection connection = null;
            try
            {
                connection = new OleDbConnection("Provider=vfpoledb.1;Data Source=" + Path.Combine(kontext.ElPfad, tcPfadzusatz)+ ";Collating Sequence=GENERAL;");
                connection.Open();
                DbUtils.SetNullsOff(connection);
                
            }
            catch (Exception e)
            {

                _logger.Error(e,"Fehler beim Erstellen der OleDbConnection " + tcPfadzusatz);
                throw;
            }
            return connection;
        }

        /// <summary>
        /// Narrows the stored authors to those with the same GUID, then asks FindeGleichenAutor for
        /// one equal to the given author with the pattern flag off; a non-null result counts as an
        /// exact match, so a GUID alone never matches.
        /// </summary>
        private bool AutorIstExaktVorhanden(IEnumerable<IheAutor> alleAutoren, IheAutor autor)
        {
            return alleAutoren.Where(x => x.AutorGuid == autor.AutorGuid).FindeGleichenAutor(autor, istMuster:false) != null;
        }
    }
}
