/*
 * Stores document metadata as rows of the dok_dok table and reads them back as Dokument or
 * ElDokument objects. Insert methods first write default values into the passed Dokument, then
 * build a column-to-value dictionary for IQryHelper.ExecuteInsertQry; simple changes run
 * parameterized UPDATE statements through DbUtils. The Nst variants do not update anything: each
 * change adds two rows to the "dok" table, the old value marked "R" and the new value marked "W".
 * Read methods run SELECTs and turn each row into an object through MapDokument or
 * MapElDokumenteAusDokumente. Storage location and relation type are stored as single letters, so
 * the encoders (GibOrt, RelationToString and the if-chains) must stay in step with the decoders in
 * the two mappers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    /// <summary>
    /// Has no state of its own beyond the injected logger, query helper and Kontext. Every database
    /// method takes the connection from the caller and never opens or closes it.
    /// </summary>
    public class DokDokService : IDokDokService
    {
        /// <summary>
        /// Used for a start message in most public methods and for an error entry before an
        /// exception is rethrown.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// Runs every dictionary-based insert: the dictionary keys are the column names and the
        /// first argument is the table name.
        /// </summary>
        private readonly IQryHelper _qryHelper;
        /// <summary>
        /// Supplies ElNr, which is written into new rows and used to filter reads, and Profil, the
        /// fallback for DokPro.
        /// </summary>
        private readonly Kontext _kontext;

        public DokDokService(ILogger logger, IQryHelper qryHelper, Kontext kontext)
        {
            _logger = logger;
            _qryHelper = qryHelper;
            _kontext = kontext;
        }

        /// <summary>
        /// Inserts one row into dok_dok. With an empty muster, the row holds all metadata for the
        /// current ElNr. With a muster name, it stores a pattern row under a new OID with a reduced
        /// set of columns. The defaults and the new OID are written back into the passed Dokument,
        /// so the caller sees them after the call.
        /// </summary>
        public void InsertDokDok(Dokument dokument, IDbConnection conn, string muster)
        {
            _logger.Info("InsertDokDok() gestartet");
            // DokText falls back to the ePA title. This step reads ContainerEpaDokument, which
            // must therefore be set.
            if (string.IsNullOrWhiteSpace(dokument.DokText))
                dokument.DokText = dokument.ContainerEpaDokument.Titel;
            // DateTime.MinValue, the default of an unassigned DateTime, counts as "no date" and is
            // replaced with the current local time.
            if (dokument.DokDat == DateTime.MinValue)
                dokument.DokDat = DateTime.Now;
            if (string.IsNullOrWhiteSpace(dokument.DokPro))
                dokument.DokPro = _kontext.Profil;
            if (string.IsNullOrWhiteSpace(dokument.DokBed))
                dokument.DokBed = "Dokument";

            // The muster branch below decides which of the two column sets is built.
            Dictionary<string, object> queryValues;
            if (string.IsNullOrWhiteSpace(muster))
            {
                // Kein Musterdokument --> alle Daten ok
                string cTime = string.Empty;
                // The creation time is shifted to universal time before it is turned into a
                // string. MapDokument reverses this with FromUniversalTime, so the two conversions
                // must stay paired.
                if (dokument.ContainerEpaDokument.CreationTime.HasValue)
                {
                    var vz = dokument.ContainerEpaDokument.CreationTime.Value;
                    vz = vz.ToUniversalTime();
                    cTime = vz.ToString();
                }
                // Missing optional codes become empty strings rather than nulls. dok_stat stores
                // "A" for Status true and "D" otherwise, and dok_bezi stores the relation letter
                // from RelationToString. MapDokument decodes both columns with the same letters.
                queryValues = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId ?? string.Empty},
                    {"dok_elnr", _kontext.ElNr},
                    {"dok__art", dokument.ContainerEpaDokument.Art?.Code ?? string.Empty},
                    {"dok_arto", dokument.ContainerEpaDokument.Art?.CodeSystem ?? string.Empty},
                    {"dok__typ", dokument.ContainerEpaDokument.Typ?.Code ?? string.Empty},
                    {"dok_typo", dokument.ContainerEpaDokument.Typ?.CodeSystem ?? string.Empty},
                    {"dok_tite", dokument.ContainerEpaDokument.Titel ?? string.Empty},
                    {"dok_mime", dokument.ContainerEpaDokument.MimeType ?? string.Empty},
                    {"dok_form", dokument.ContainerEpaDokument.FormatCode?.Code ?? string.Empty},
                    {"dok_foro", dokument.ContainerEpaDokument.FormatCode?.CodeSystem ?? string.Empty},
                    {"dok_fach", dokument.ContainerEpaDokument.Fachrichtung?.Code ?? string.Empty},
                    {"dok_faco", dokument.ContainerEpaDokument.Fachrichtung?.CodeSystem ?? string.Empty},
                    {"dok_einr", dokument.ContainerEpaDokument.Einrichtungsart?.Code ?? string.Empty},
                    {"dok_eino", dokument.ContainerEpaDokument.Einrichtungsart?.CodeSystem ?? string.Empty},
                    {"dok_crdt", cTime},
                    {"dok__ort", GibOrt(dokument.Speicherort) ?? string.Empty},
                    {"dok_cont", dokument.ContainerEpaDokument.ContentTypeCode?.Code ?? string.Empty},
                    {"dok_cono", dokument.ContainerEpaDokument.ContentTypeCode?.CodeSystem ?? string.Empty},
                    {"dok_komm", dokument.ContainerEpaDokument.Kommentare ?? string.Empty},
                    {
                        "dok_spra",
                        dokument.ContainerEpaDokument.Sprache.HasValue
                            ? dokument.ContainerEpaDokument.Sprache.Value.ToCodeString()
                            : string.Empty
                    },
                    {"dok_star", dokument.ContainerEpaDokument.Start.ToString() ?? string.Empty},
                    {"dok_stop", dokument.ContainerEpaDokument.Stop.ToString() ?? string.Empty},
                    {"dok_spec", dokument.ContainerEpaDokument.Dateipfad},
                    {"dok__dat", dokument.DokDat},
                    {"dok_text", dokument.DokText},
                    {"dok__bed", dokument.DokBed},
                    {"dok__gyr", dokument.DokGyr},
                    {"dok__pro", dokument.DokPro},
                    {"dok_dtim", dokument.DokDtim},
                    {"dok_save", dokument.DokSave},
                    {"dok_stat", dokument.ContainerEpaDokument.Status ? "A" : "D"},
                    {"dok_ziel", dokument.ContainerEpaDokument.Relation?.RelationTarget ?? string.Empty},
                    {"dok_bezi", dokument.ContainerEpaDokument.Relation != null ? RelationToString(dokument.ContainerEpaDokument.Relation.RelationTyp) : string.Empty},
                    {"dok_mios", dokument.MioID}
                };

                // Dateipfad kommt nur mit, wenn die Datei lokal liegt
                if (dokument.Speicherort != null && !dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                {
                    // The path is dropped when a location list exists but has no Lokal entry. For
                    // example, [Epa] removes dok_spec, while [Epa, Lokal] and a null list keep it.
                    queryValues.Remove("dok_spec");
                }
            }
            else
            {
                // A pattern row always gets a fresh OID, which overwrites any id already on the
                // object. It has no dok_elnr, dok__ort, dok_spec or date columns. GibAlleDokumente
                // excludes it through its empty dok_must filter, and GibAlleMuster selects it.
                dokument.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();

                queryValues = new Dictionary<string, object>
                {
                    {"dok_must", muster},
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId ?? string.Empty},
                    {"dok__art", dokument.ContainerEpaDokument.Art?.Code ?? string.Empty},
                    {"dok_arto", dokument.ContainerEpaDokument.Art?.CodeSystem ?? string.Empty},
                    {"dok__typ", dokument.ContainerEpaDokument.Typ?.Code ?? string.Empty},
                    {"dok_typo", dokument.ContainerEpaDokument.Typ?.CodeSystem ?? string.Empty},
                    {"dok_tite", dokument.ContainerEpaDokument.Titel ?? string.Empty},
                    {"dok_mime", dokument.ContainerEpaDokument.MimeType ?? string.Empty},
                    {"dok_form", dokument.ContainerEpaDokument.FormatCode?.Code ?? string.Empty},
                    {"dok_foro", dokument.ContainerEpaDokument.FormatCode?.CodeSystem ?? string.Empty},
                    {"dok_fach", dokument.ContainerEpaDokument.Fachrichtung?.Code ?? string.Empty},
                    {"dok_faco", dokument.ContainerEpaDokument.Fachrichtung?.CodeSystem ?? string.Empty},
                    {"dok_einr", dokument.ContainerEpaDokument.Einrichtungsart?.Code ?? string.Empty},
                    {"dok_eino", dokument.ContainerEpaDokument.Einrichtungsart?.CodeSystem ?? string.Empty},
                    {"dok_cont", dokument.ContainerEpaDokument.ContentTypeCode?.Code ?? string.Empty},
                    {"dok_cono", dokument.ContainerEpaDokument.ContentTypeCode?.CodeSystem ?? string.Empty},
                    {"dok_komm", dokument.ContainerEpaDokument.Kommentare ?? string.Empty},
                    {
                        "dok_spra",
                        dokument.ContainerEpaDokument.Sprache.HasValue
                            ? dokument.ContainerEpaDokument.Sprache.Value.ToCodeString()
                            : string.Empty
                    },
                    {"dok_star", dokument.ContainerEpaDokument.Start.ToString() ?? string.Empty},
                    {"dok_stop", dokument.ContainerEpaDokument.Stop.ToString() ?? string.Empty},
                    {"dok__pro", dokument.DokPro}
                };
            }

            // Failures are logged with context and rethrown unchanged, so the caller still sees
            // the original exception.
            try
            {
                // dok_dok is the same table that every UPDATE and SELECT in this class works on.
                _qryHelper.ExecuteInsertQry("dok_dok", conn, queryValues);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in dok_dok");
                throw;
            }
        }

        /// <summary>
        /// Builds the same two column sets as InsertDokDok and adds dok_nird "I" to both. It writes
        /// to the "dokdok" table instead. Unlike InsertDokDok, it keeps dok_spec whatever the
        /// storage location.
        /// </summary>
        public void InsertNstDokDok(Dokument dokument, IDbConnection conn, string muster)
        {
            _logger.Info("InsertNstDokDok() gestartet");
            // These are the same defaults as in InsertDokDok, and they are also written back into
            // the passed Dokument.
            if (string.IsNullOrWhiteSpace(dokument.DokText))
                dokument.DokText = dokument.ContainerEpaDokument.Titel;
            if (dokument.DokDat == DateTime.MinValue)
                dokument.DokDat = DateTime.Now;
            if (string.IsNullOrWhiteSpace(dokument.DokPro))
                dokument.DokPro = _kontext.Profil;
            if (string.IsNullOrWhiteSpace(dokument.DokBed))
                dokument.DokBed = "Dokument";

            Dictionary<string, object> queryValues;
            if (string.IsNullOrWhiteSpace(muster))
            {
                // Kein Musterdokument --> alle Daten ok
                string cTime = string.Empty;
                // The time is converted to universal time for the same reason as in InsertDokDok.
                if (dokument.ContainerEpaDokument.CreationTime.HasValue)
                {
                    var vz = dokument.ContainerEpaDokument.CreationTime.Value;
                    vz = vz.ToUniversalTime();
                    cTime = vz.ToString();
                }
                // Apart from the extra dok_nird "I" entry, this dictionary matches the non-pattern
                // set in InsertDokDok.
                queryValues = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId ?? string.Empty},
                    {"dok_elnr", _kontext.ElNr},
                    {"dok__art", dokument.ContainerEpaDokument.Art?.Code ?? string.Empty},
                    {"dok_arto", dokument.ContainerEpaDokument.Art?.CodeSystem ?? string.Empty},
                    {"dok__typ", dokument.ContainerEpaDokument.Typ?.Code ?? string.Empty},
                    {"dok_typo", dokument.ContainerEpaDokument.Typ?.CodeSystem ?? string.Empty},
                    {"dok_tite", dokument.ContainerEpaDokument.Titel ?? string.Empty},
                    {"dok_mime", dokument.ContainerEpaDokument.MimeType ?? string.Empty},
                    {"dok_form", dokument.ContainerEpaDokument.FormatCode?.Code ?? string.Empty},
                    {"dok_foro", dokument.ContainerEpaDokument.FormatCode?.CodeSystem ?? string.Empty},
                    {"dok_fach", dokument.ContainerEpaDokument.Fachrichtung?.Code ?? string.Empty},
                    {"dok_faco", dokument.ContainerEpaDokument.Fachrichtung?.CodeSystem ?? string.Empty},
                    {"dok_einr", dokument.ContainerEpaDokument.Einrichtungsart?.Code ?? string.Empty},
                    {"dok_eino", dokument.ContainerEpaDokument.Einrichtungsart?.CodeSystem ?? string.Empty},
                    {"dok_crdt", cTime},
                    {"dok__ort", GibOrt(dokument.Speicherort) ?? string.Empty},
                    {"dok_cont", dokument.ContainerEpaDokument.ContentTypeCode?.Code ?? string.Empty},
                    {"dok_cono", dokument.ContainerEpaDokument.ContentTypeCode?.CodeSystem ?? string.Empty},
                    {"dok_komm", dokument.ContainerEpaDokument.Kommentare ?? string.Empty},
                    {
                        "dok_spra",
                        dokument.ContainerEpaDokument.Sprache.HasValue
                            ? dokument.ContainerEpaDokument.Sprache.Value.ToCodeString()
                            : string.Empty
                    },
                    {"dok_star", dokument.ContainerEpaDokument.Start.ToString() ?? string.Empty},
                    {"dok_stop", dokument.ContainerEpaDokument.Stop.ToString() ?? string.Empty},
                    {"dok_spec", dokument.ContainerEpaDokument.Dateipfad},
                    {"dok__dat", dokument.DokDat},
                    {"dok_text", dokument.DokText},
                    {"dok__bed", dokument.DokBed},
                    {"dok__gyr", dokument.DokGyr},
                    {"dok__pro", dokument.DokPro},
                    {"dok_dtim", dokument.DokDtim},
                    {"dok_save", dokument.DokSave},
                    {"dok_stat", dokument.ContainerEpaDokument.Status ? "A" : "D"},
                    {"dok_ziel", dokument.ContainerEpaDokument.Relation?.RelationTarget ?? string.Empty},
                    {"dok_bezi", dokument.ContainerEpaDokument.Relation != null ? RelationToString(dokument.ContainerEpaDokument.Relation.RelationTyp) : string.Empty},
                    {"dok_mios", dokument.MioID},
                    {"dok_nird", "I"}
                };
            }
            else
            {
                // Even on this path the pattern row gets a new OID on the passed object.
                dokument.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();

                queryValues = new Dictionary<string, object>
                {
                    {"dok_must", muster},
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId ?? string.Empty},
                    {"dok__art", dokument.ContainerEpaDokument.Art?.Code ?? string.Empty},
                    {"dok_arto", dokument.ContainerEpaDokument.Art?.CodeSystem ?? string.Empty},
                    {"dok__typ", dokument.ContainerEpaDokument.Typ?.Code ?? string.Empty},
                    {"dok_typo", dokument.ContainerEpaDokument.Typ?.CodeSystem ?? string.Empty},
                    {"dok_tite", dokument.ContainerEpaDokument.Titel ?? string.Empty},
                    {"dok_mime", dokument.ContainerEpaDokument.MimeType ?? string.Empty},
                    {"dok_form", dokument.ContainerEpaDokument.FormatCode?.Code ?? string.Empty},
                    {"dok_foro", dokument.ContainerEpaDokument.FormatCode?.CodeSystem ?? string.Empty},
                    {"dok_fach", dokument.ContainerEpaDokument.Fachrichtung?.Code ?? string.Empty},
                    {"dok_faco", dokument.ContainerEpaDokument.Fachrichtung?.CodeSystem ?? string.Empty},
                    {"dok_einr", dokument.ContainerEpaDokument.Einrichtungsart?.Code ?? string.Empty},
                    {"dok_eino", dokument.ContainerEpaDokument.Einrichtungsart?.CodeSystem ?? string.Empty},
                    {"dok_cont", dokument.ContainerEpaDokument.ContentTypeCode?.Code ?? string.Empty},
                    {"dok_cono", dokument.ContainerEpaDokument.ContentTypeCode?.CodeSystem ?? string.Empty},
                    {"dok_komm", dokument.ContainerEpaDokument.Kommentare ?? string.Empty},
                    {
                        "dok_spra",
                        dokument.ContainerEpaDokument.Sprache.HasValue
                            ? dokument.ContainerEpaDokument.Sprache.Value.ToCodeString()
                            : string.Empty
                    },
                    {"dok_star", dokument.ContainerEpaDokument.Start.ToString() ?? string.Empty},
                    {"dok_stop", dokument.ContainerEpaDokument.Stop.ToString() ?? string.Empty},
                    {"dok__pro", dokument.DokPro},
                    {"dok_nird", "I"}
                };
            }

            // The exception is logged and rethrown, as in InsertDokDok.
            try
            {
                // The table name here is "dokdok", not dok_dok.
                _qryHelper.ExecuteInsertQry("dokdok", conn, queryValues);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in dok");
                throw;
            }
        }

        /// <summary>
        /// Rewrites dok__ort for the row whose dok_uuid matches the document's id. A null document
        /// does nothing. Speicherort must not be null, because Contains is called on it directly.
        /// </summary>
        public void AktualisiereSpeicherort(Dokument dokument, IDbConnection conn)
        {
            _logger.Info("AktualisiereSpeicherort() gestartet");
            try
            {
                if (dokument != null)
                {
                    // The ? placeholders are filled in order, first the location and then the
                    // uuid.
                    string query = "UPDATE dok_dok SET dok__ort = ? WHERE dok_uuid = ?";

                    string speicherOrt = "";
                    // The combined check comes first so that a list with both entries gives "B".
                    // An empty list writes "". The letters match the private GibOrt and the
                    // decoding in MapDokument.
                    if (dokument.Speicherort.Contains(SpeicherortTyp.Epa) && dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                        speicherOrt = "B";
                    else if (dokument.Speicherort.Contains(SpeicherortTyp.Epa))
                        speicherOrt = "E";
                    else if (dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                        speicherOrt = "L";

                    // The returned row count is discarded, so an unknown uuid is not reported.
                    DbUtils.ExecuteNonQueryWithParameters(conn, query,
                        speicherOrt,
                        dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                }
            }
            catch (Exception)
            {
                // The catch only rethrows; nothing is logged here.
                throw;
            }
        }

        /// <summary>
        /// Records a location change as two rows in "dok", without updating dok_dok. The old value
        /// comes from alterOrt, which the caller supplies; the method does not read it. A null
        /// document does nothing.
        /// </summary>
        public void AktualisiereNstSpeicherort(Dokument dokument, IDbConnection conn, string alterOrt)
        {
            _logger.Info("AktualisiereNstSpeicherort() gestartet");
            try
            {
                if (dokument != null)
                {
                    // The location is computed from the list with the same if-chain as in
                    // AktualisiereSpeicherort.
                    string speicherOrt = "";
                    if (dokument.Speicherort.Contains(SpeicherortTyp.Epa) && dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                        speicherOrt = "B";
                    else if (dokument.Speicherort.Contains(SpeicherortTyp.Epa))
                        speicherOrt = "E";
                    else if (dokument.Speicherort.Contains(SpeicherortTyp.Lokal))
                        speicherOrt = "L";

                    // This is the "before" row: the old location marked "R".
                    Dictionary<string, object> vorher = new Dictionary<string, object>
                    {
                        {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                        {"dok__ort", alterOrt},
                        {"dok_nird", "R"}
                    };

                    // This is the "after" row: the newly computed location marked "W".
                    Dictionary<string, object> nachher = new Dictionary<string, object>
                    {
                        {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                        {"dok__ort", speicherOrt},
                        {"dok_nird", "W"}
                    };

                    // The "R" row is always inserted before the "W" row. If the first insert
                    // throws, the second is not attempted.
                    _qryHelper.ExecuteInsertQry("dok", conn, vorher);
                    _qryHelper.ExecuteInsertQry("dok", conn, nachher);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the document's current Dateipfad into dok_spec for its uuid. Unlike the location
        /// update, there is no null check on dokument.
        /// </summary>
        public void AktualisiereDateiPfad(IDbConnection conn, Dokument dokument)
        {
            _logger.Info("AktualisiereDateiPfad() gestartet");
            try
            {
                // The placeholders are filled in order, first the path and then the uuid.
                string query = "UPDATE dok_dok SET dok_spec = ? WHERE dok_uuid = ?";
                DbUtils.ExecuteNonQueryWithParameters(conn, query, dokument.ContainerEpaDokument.Dateipfad, dokument.ContainerEpaDokument.DocumentEntryUniqueId);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Records a path change as an "R" row holding alterPfad, followed by a "W" row holding the
        /// current Dateipfad, both in "dok".
        /// </summary>
        public void AktualisiereDateiPfadNst(IDbConnection conn, Dokument dokument, string alterPfad)
        {
            _logger.Info("AktualisiereDateiPfadNst() gestartet");
            try
            {
                Dictionary<string, object> vorher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                    {"dok_spec", alterPfad},
                    {"dok_nird", "R"}
                };
                Dictionary<string, object> nachher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                    {"dok_spec", dokument.ContainerEpaDokument.Dateipfad},
                    {"dok_nird", "W"}
                };

                // Same order as the other Nst methods: the old-value row first, then the new-value
                // row.
                _qryHelper.ExecuteInsertQry("dok", conn, vorher);
                _qryHelper.ExecuteInsertQry("dok", conn, nachher);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a document as deprecated by setting dok_stat to "D". MapDokument then reads Status
        /// as false, and GibDokElDokumente(seit) skips the row because it asks for "A".
        /// </summary>
        public void VeralteDokument(string dokumentGuid, IDbConnection dataConnection)
        {
            _logger.Info("VeralteDokument() gestartet. ID: " + dokumentGuid);
            // A null, empty or blank id is rejected before the database is touched.
            if (string.IsNullOrWhiteSpace(dokumentGuid))
            {
                throw new ArgumentException("Keine GUID des Dokuments übergeben");
            }
            try
            {
                string query = "UPDATE dok_dok SET dok_stat = ? WHERE dok_uuid = ?";
                // The fixed "D" is the same letter InsertDokDok writes for Status false.
                DbUtils.ExecuteNonQueryWithParameters(dataConnection, query, "D", dokumentGuid);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Setzen des Dokumentstatus auf Deprecated");
                throw;
            }
        }

        /// <summary>
        /// Records the status change as a pair of rows in "dok". The "before" row always stores
        /// "A", because the current status is not read from the database.
        /// </summary>
        public void VeralteDokumentNst(string dokumentGuid, IDbConnection connection)
        {
            _logger.Info("VeralteDokumentNst() gestartet. ID: " + dokumentGuid);
            // As in VeralteDokument, a blank id throws before any row is written.
            if (string.IsNullOrWhiteSpace(dokumentGuid))
            {
                throw new ArgumentException("Keine GUID des Dokuments übergeben");
            }
            try
            {
                Dictionary<string, object> vorher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokumentGuid},
                    {"dok_stat", "A"},
                    {"dok_nird", "R"}
                };
                Dictionary<string, object> nachher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokumentGuid},
                    {"dok_stat", "D"},
                    {"dok_nird", "W"}
                };

                // The "R"/"A" row is written before the "W"/"D" row.
                _qryHelper.ExecuteInsertQry("dok", connection, vorher);
                _qryHelper.ExecuteInsertQry("dok", connection, nachher);

            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Setzen des Dokumentstatus auf Deprecated an NST");
                throw;
            }
        }

        /// <summary>
        /// Sets a deletion timestamp and returns the number of rows the UPDATE touched, or 0 for a
        /// null document. When AlteTeDaten exists, the document is first turned into a revision
        /// through the updateDokument callback, and the timestamp is then written for the new id.
        /// </summary>
        public int SetDeleted(Dokument dokument, IDbConnection dataConnection, Action<Dokument> updateDokument)
        {
            _logger.Info("SetDeleted() gestartet");
            if (dokument == null)
                return 0;

            int anz = 0;
            // done becomes true only after the callback returns. A throwing callback leaves the
            // method before the deletion step.
            bool done = false;
            // Schauen ob alte Daten da sind
            if (dokument.AlteTeDaten != null)
            {
                // Dokument als-Revision speichern und das alte löschen
                if (string.IsNullOrWhiteSpace(dokument.ContainerEpaDokument.DocumentEntryUniqueId))
                    dokument.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();
                // The relation points at the id the object holds at this moment: X from the
                // existing comment, or the OID just created.
                dokument.ContainerEpaDokument.Relation = new Relationship
                {
                    RelationTarget = dokument.ContainerEpaDokument.DocumentEntryUniqueId,
                    RelationTyp = RelationshipTyp.RevisionOf
                };
                // From here the object carries the new id Y. The delete update below therefore
                // targets Y, not X: the deleted Y, revising X, takes the TE, BE or eArztbrief entry
                // out of the list.
                dokument.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();

                try
                {
                    // The callback receives the object with the new id Y and the RevisionOf
                    // relation already set.
                    updateDokument(dokument);
                    done = true;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Dokument als gelöscht setzen
            if (done || dokument.AlteTeDaten == null)
            {
                // The UPDATE runs when the revision step succeeded or was not needed.
                try
                {
                    string query = "UPDATE dok_dok SET dok__del = ? WHERE dok_uuid = ?";
                    // dok__del holds the current time. MapDokument marks a row as deleted when
                    // this value is neither DateTime.MinValue nor in the year 1899.
                    // MapElDokumenteAusDokumente drops rows dated after 1901.
                    anz = DbUtils.ExecuteNonQueryWithParameters(dataConnection, query, DateTime.Now,
                                                                              dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Fehler beim Setzen des Dokumentes auf gelöscht");
                    throw;
                }
            }
            // The result is the row count from DbUtils; 0 means no row matched the id.
            return anz;
        }

        /// <summary>
        /// Records a deletion as two rows in "dok". It returns 0 on every path, because anz is not
        /// changed after it is set.
        /// </summary>
        public int SetNstDeleted(Dokument dokument, IDbConnection dataConnection)
        {
            _logger.Info("SetNstDeleted() gestartet");
            if (dokument == null)
                return 0;

            int anz = 0;
            // Dokument als gelöscht setzen
            try
            {
                // The "before" value is 1899-12-30, a date that MapDokument and GibAlleMuster
                // treat as "not deleted".
                Dictionary<string, object> vorher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                    {"dok__del", new DateTime(1899, 12, 30)},
                    {"dok_nird", "R"}
                };
                // The "after" value is the current time, the same kind of value SetDeleted writes
                // into dok_dok.
                Dictionary<string, object> nachher = new Dictionary<string, object>
                {
                    {"dok_uuid", dokument.ContainerEpaDokument.DocumentEntryUniqueId},
                    {"dok__del", DateTime.Now},
                    {"dok_nird", "W"}
                };

                // The "R" row comes first, then the "W" row, as in the other Nst methods.
                _qryHelper.ExecuteInsertQry("dok", dataConnection, vorher);
                _qryHelper.ExecuteInsertQry("dok", dataConnection, nachher);

            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Setzen des Dokumentes in NST auf gelöscht");
                throw;
            }
            return anz;
        }

        /// <summary>
        /// Appends every non-pattern row of the current ElNr to the list the caller passes in; the
        /// list is not cleared. Deleted and deprecated rows are included, and their state shows in
        /// Deleted and Status.
        /// </summary>
        public void GibAlleDokumente(IDbConnection connection, List<Dokument> dokumente)
        {
            // The empty dok_must filter leaves out the pattern rows created by the muster branch
            // of InsertDokDok.
            string query = "SELECT * FROM dok_dok WHERE dok_dok.dok_elnr = ? AND dok_must = ?";
            IDataReader myReader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr, string.Empty);
            // Dokumente aus der Query mappen
            while (myReader.Read())
            {
                // MapDokument appends exactly one Dokument per row read.
                MapDokument(dokumente, myReader);
            }

            myReader.Close();
            myReader.Dispose();
        }

        /// <summary>
        /// Returns the stored location letter for a uuid. It returns "" when there is no row, and
        /// the value from the last row read when there are several.
        /// </summary>
        public string GibOrt(IDbConnection connection, string dokumentGuid)
        {
            string query = "SELECT dok__ort FROM dok_dok WHERE dok_dok.dok_uuid = ?";
            IDataReader myReader = DbUtils.ExecuteQueryWithParameters(connection, query, dokumentGuid);
            // Ort aus der Query mappen
            string pfad = "";
            while (myReader.Read())
            {
                // The loop overwrites pfad on each row, so only the final row counts.
                pfad = myReader.GetFpString("dok__ort");
            }

            myReader.Close();
            myReader.Dispose();
            return pfad;
        }

        /// <summary>
        /// Returns dok_spec for a uuid, with the same behaviour as GibOrt for no rows ("") and for
        /// several rows (the last one).
        /// </summary>
        public string GibPfad(IDbConnection connection, string dokumentGuid)
        {
            string query = "SELECT dok_spec FROM dok_dok WHERE dok_dok.dok_uuid = ?";
            IDataReader myReader = DbUtils.ExecuteQueryWithParameters(connection, query, dokumentGuid);
            // Pfad aus der Query mappen
            string pfad = "";
            while (myReader.Read())
            {
                pfad = myReader.GetFpString("dok_spec");
            }

            myReader.Close();
            myReader.Dispose();
            return pfad;
        }

        /// <summary>
        /// Loads every pattern row that is not deleted, for any ElNr, and appends them to
        /// dokumente. It returns a dictionary from pattern name to the first Dokument mapped under
        /// that name. Later rows with the same name stay in the list but are not in the dictionary.
        /// </summary>
        public Dictionary<string, Dokument> GibAlleMuster(IDbConnection connection, List<Dokument> dokumente)
        {
            var retVal = new Dictionary<string, Dokument>();
            // A row counts as not deleted when dok__del equals DateTime.MinValue or 1899-12-30.
            // These are the same two values MapDokument treats as "not deleted".
            string query = "SELECT * FROM dok_dok WHERE dok_must <> ? AND (dok__del = ? OR dok__del = ?)";
            // The parameters fill the three placeholders in order: the empty pattern name, then
            // the two "not deleted" dates.
            IDataReader myReader = DbUtils.ExecuteQueryWithParameters(connection, query, string.Empty, DateTime.MinValue, new DateTime(1899, 12, 30));
            List<string> musterNamen = new List<string>();
            // Entries the caller already had in the list are left in place, so the new rows start
            // at this index.
            int start = dokumente.Count;

            // Dokumente aus der Query mappen
            while (myReader.Read())
            {
                MapDokument(dokumente, myReader);

                string musterName = myReader.GetFpString("dok_must");
                // Names are collected in reader order, one per mapped row, so the two lists stay
                // aligned.
                musterNamen.Add(musterName);
            }

            // Row i was appended at position start + i of dokumente.
            for (int i = 0; i < musterNamen.Count; i++)
            {
                if (!retVal.ContainsKey(musterNamen[i]))
                {
                    // Example: with 3 entries already in the list and rows named "A" and "A", the
                    // rows land at dokumente[3] and dokumente[4]. The dictionary then holds only
                    // "A" mapped to dokumente[3].
                    retVal.Add(musterNamen[i], dokumente[start + i]);
                }
            }

            // The reader is closed only after the loop finishes. An exception while reading leaves
            // this point unreached.
            myReader.Close();
            myReader.Dispose();

            return retVal;
        }

        /// <summary>
        /// Builds a new Dokument with a new ContainerEpaDokument from the current reader row and
        /// appends it to dokumente. It always appends exactly one element, which GibAlleMuster
        /// relies on for its index arithmetic.
        /// </summary>
        private void MapDokument(List<Dokument> dokumente, IDataReader myReader)
        {
            string uUid = myReader.GetFpString("dok_uuid");
            Dokument dokument = new Dokument();
            string dokArt = myReader.GetFpString("dok__art");
            string dokArtO = myReader.GetFpString("dok_arto");
            string dokTyp = myReader.GetFpString("dok__typ");
            string dokTypO = myReader.GetFpString("dok_typo");
            string dokFormat = myReader.GetFpString("dok_form");
            string dokFormatO = myReader.GetFpString("dok_foro");
            string speicherort = myReader.GetFpString("dok__ort");
            string dokContentType = myReader.GetFpString("dok_cont");
            string dokContentTypeO = myReader.GetFpString("dok_cono");
            var container = new ContainerEpaDokument();
            dokument.ContainerEpaDokument = container;
            dokument.Speicherort = new List<SpeicherortTyp>();
            // The letter is compared case-insensitively. "b" adds Epa and then Lokal, "e" adds
            // only Epa, "l" adds only Lokal, and any other value, including "", leaves the list
            // empty.
            if (speicherort.ToLower() == "e" || speicherort.ToLower() == "b")
                dokument.Speicherort.Add(SpeicherortTyp.Epa);
            if (speicherort.ToLower() == "l" || speicherort.ToLower() == "b")
                dokument.Speicherort.Add(SpeicherortTyp.Lokal);
            dokument.DokBed = myReader.GetFpString("dok__bed");
            dokument.ContainerEpaDokument.Dateipfad = myReader.GetFpString("dok_spec");
            dokument.DokDat = myReader.GetFpDate("dok__dat");
            dokument.DokGyr = myReader.GetFpString("dok__gyr");
            dokument.DokPro = myReader.GetFpString("dok__pro");
            dokument.DokDtim = myReader.GetFpString("dok_dtim");
            dokument.DokSave = myReader.GetFpString("dok_save");
            dokument.DokText = myReader.GetFpString("dok_text");
            dokument.MioID = myReader.GetFpString("dok_mios");
            // Each code is looked up in the matching Alle list by both code and code system. A
            // pair that is not in the list leaves FirstOrDefault's default value.
            dokument.ContainerEpaDokument.Art =
                IHEXDStypeCode.Alle.FirstOrDefault(x => x.Code == dokArt &&
                                                                       x.CodeSystem == dokArtO);
            dokument.ContainerEpaDokument.Typ =
                IHEXDSclassCode.Alle.FirstOrDefault(x => x.Code == dokTyp &&
                                                                    x.CodeSystem == dokTypO);
            // The stored string is parsed as VarDateTime and shifted back from universal time, the
            // reverse of the insert path.
            dokument.ContainerEpaDokument.CreationTime = new VarDateTime(myReader.GetFpString("dok_crdt")).FromUniversalTime();
            // DokumentTitel
            dokument.ContainerEpaDokument.Titel = myReader.GetFpString("dok_tite");
            // Fachrichtung
            string dokFach = myReader.GetFpString("dok_fach");
            string dokFachO = myReader.GetFpString("dok_faco");
            dokument.ContainerEpaDokument.Fachrichtung =
                IHEXDSpracticeSettingCode.Alle.FirstOrDefault(x => x.Code == dokFach && x.CodeSystem == dokFachO);
            // Einrichtung
            string dokEinr = myReader.GetFpString("dok_einr");
            string dokEinrO = myReader.GetFpString("dok_einO");
            dokument.ContainerEpaDokument.Einrichtungsart =
                IHEXDShealthcareFacilityTypeCode.Alle.FirstOrDefault(x => x.Code == dokEinr && x.CodeSystem == dokEinrO);
            // Mimetype
            dokument.ContainerEpaDokument.MimeType = myReader.GetFpString("dok_mime");
            dokument.ContainerEpaDokument.FormatCode =
                IHEXDSformatCodeDE.Alle.FirstOrDefault(x => x.Code == dokFormat && x.CodeSystem == dokFormatO);
            dokument.ContainerEpaDokument.ContentTypeCode =
                IHEXDScontentTypeCode.Alle.FirstOrDefault(x => x.Code == dokContentType && x.CodeSystem == dokContentTypeO);
            dokument.ContainerEpaDokument.Kommentare = myReader.GetFpString("dok_komm");
            string sprache = myReader.GetFpString("dok_spra");
            // Sprache is set only when the stored text parses as a LanguageCode; otherwise it
            // stays null.
            dokument.ContainerEpaDokument.Sprache = sprache.ToLanguageCode(out LanguageCode tmp) ? (LanguageCode?) tmp : null;
            dokument.ContainerEpaDokument.Start = new VarDateTime(myReader.GetFpString("dok_star"));
            dokument.ContainerEpaDokument.Stop = new VarDateTime(myReader.GetFpString("dok_stop"));
            // The id is set last, from the value read at the start of the method.
            dokument.ContainerEpaDokument.DocumentEntryUniqueId = uUid;
            // Dokument Status
            string status = myReader.GetFpString("dok_stat");
            // Only "A" and "D" set Status; any other stored value leaves Status at the default of
            // a new container.
            if (status == "A")
                dokument.ContainerEpaDokument.Status = true;
            if (status == "D")
                dokument.ContainerEpaDokument.Status = false;
            // Relation holen, wenn vorhanden
            string rel = myReader.GetFpString("dok_bezi");
            RelationshipTyp? relation = null;
            // The letters here are the reverse of RelationToString. An unknown letter or an empty
            // value leaves relation null.
            switch (rel)
            {
                case "R":
                    relation = RelationshipTyp.RevisionOf;
                    break;
                case "A":
                    relation = RelationshipTyp.AlternativeTo;
                    break;
                case "T":
                    relation = RelationshipTyp.TeilVon;
                    break;
                case "X":
                    relation = RelationshipTyp.SetzeEinMit;
                    break;
                case "S":
                    relation = RelationshipTyp.SetzeAuf;
                    break;
                case "P":
                    relation = RelationshipTyp.CopyOf;
                    break;
            }

            string relZiel = myReader.GetFpString("dok_ziel");
            // A relation is attached only when both the letter is known and the target is not
            // empty.
            if (relation != null && !String.IsNullOrEmpty(relZiel))
            {
                Relationship relationship = new Relationship
                {
                    RelationTarget = relZiel,
                    RelationTyp = relation.Value
                };
                dokument.ContainerEpaDokument.Relation = (relationship);
            }
            var dokDel = myReader.GetFpDate("dok__del");
            // Only a date that is neither DateTime.MinValue nor in 1899 counts as deleted. For
            // example, 1899-12-30 leaves Deleted unset, while any later timestamp sets it.
            if (dokDel != DateTime.MinValue && dokDel.Year != 1899)
            {
                dokument.Deleted = true;
            }
            dokumente.Add(dokument);
        }

        /// <summary>
        /// Returns the active ("A") non-pattern rows of the current ElNr that have an empty
        /// dok_mios and a dok__dat on or after seit. Rows deleted after 1901 are dropped by the
        /// mapper. Errors are logged and rethrown.
        /// </summary>
        public List<ElDokument> GibDokElDokumente(DateTime seit, IDbConnection connection)
        {
            var retVal = new List<ElDokument>();
            var query = "SELECT * FROM dok_dok WHERE dok_elnr = ? AND dok__dat >= ? AND dok_must = ? AND dok_mios = ? AND dok_stat = ?";

            try
            {
                // The parameters follow the placeholders in order: ElNr, seit, an empty dok_must,
                // an empty dok_mios and "A".
                var myReader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr, seit, string.Empty, string.Empty, "A");

                while(myReader.Read())
                {
                    MapElDokumenteAusDokumente(retVal, myReader);
                }
                myReader.Close();
                myReader.Dispose();
            }
            catch(Exception e)
            {
                _logger.Error(e, "Fehler beim Auslesen von dok_dok");
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Returns non-pattern rows of the current ElNr dated from seit to bis inclusive, without
        /// filtering on status or dok_mios. Errors are logged but not rethrown, so the caller gets
        /// a partial or empty list.
        /// </summary>
        public List<ElDokument> GibDokElDokumente(DateTime seit, DateTime bis, IDbConnection connection)
        {
            var retVal = new List<ElDokument>();
            var query = "SELECT * FROM dok_dok WHERE dok_elnr = ? AND dok__dat >= ? AND dok__dat <= ? AND dok_must = ?";

            try
            {
                // The parameters follow the placeholders in order: ElNr, seit, bis and an empty
                // dok_must.
                var myReader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr, seit, bis, string.Empty);

                while (myReader.Read())
                {
                    MapElDokumenteAusDokumente(retVal, myReader);
                }
                myReader.Close();
                myReader.Dispose();


            }
            catch(Exception e)
            {
                // Because the exception is swallowed here, the method still returns whatever
                // retVal holds at this point.
                _logger.Error(e, "Fehler beim Auslesen von dok_dok");
            }

            return retVal;
        }

        /// <summary>
        /// Turns a dok_dok row into an ElDokument and appends it, or appends nothing for a deleted
        /// row. The Te_ fields take the matching dok_ columns, and Te__pat takes dok_elnr.
        /// </summary>
        private void MapElDokumenteAusDokumente(List<ElDokument> dokumente, IDataReader reader)
        {
            // Wenn das Dokument als gelöscht markiert war wird es nicht in die ElDokumente aufgenommen
            DateTime delDate = reader.GetFpDate("dok__del");
            // A year of 1901 or earlier counts as not deleted. This covers DateTime.MinValue (year
            // 1) and 1899-12-30, the two values the writers use for "not deleted".
            if(delDate.Year > 1901)
            {
                return;
            }

            ElDokument dokument = new ElDokument();
            dokument.Te_dtim = reader.GetFpString("dok_dtim");
            dokument.Te_save = reader.GetFpString("dok_save");
            dokument.Te_spec = reader.GetFpString("dok_spec");
            dokument.Te_text = reader.GetFpString("dok_text");
            dokument.Te__bed = reader.GetFpString("dok__bed");
            dokument.Te__dat = reader.GetFpDate("dok__dat");
            dokument.Te__gyr = reader.GetFpString("dok__gyr");
            dokument.Te__pat = reader.GetFpString("dok_elnr");
            dokument.Te__pro = reader.GetFpString("dok__pro");
            dokument.GUID = reader.GetFpString("dok_uuid");
            string typ = reader.GetFpString("dok__typ");

            if(!string.IsNullOrWhiteSpace(typ))
            {
                // Here the display name is found by code alone, ignoring the code system, and the
                // first match in IHEXDSclassCode.Alle wins. A blank typ leaves Typ unset.
                var anzeigeNameTyp = IHEXDSclassCode.Alle.FirstOrDefault(x => x.Code == typ);
                dokument.Typ = anzeigeNameTyp.DisplayName;
            }

            string ort = reader.GetFpString("dok__ort");
            // Epa is true for "e" or "b" in any case. "l" and an empty value give false.
            if(string.Equals(ort, "e", StringComparison.OrdinalIgnoreCase) || string.Equals(ort, "b", StringComparison.OrdinalIgnoreCase))
            {
                dokument.Epa = true;
            }
            else
            {
                dokument.Epa = false;
            }

            dokumente.Add(dokument);
        }

        /// <summary>
        /// Turns a location list into the letter stored in dok__ort. Each later check overrides the
        /// earlier one, so [Lokal] gives "L", [Epa] gives "E", and both give "B". A null or empty
        /// list gives "".
        /// </summary>
        private string GibOrt(List<SpeicherortTyp> ortListe)
        {
            string o = "";
            if (ortListe != null)
            {
                if(ortListe.Contains(SpeicherortTyp.Lokal))
                    o = "L";
                if (ortListe.Contains(SpeicherortTyp.Epa))
                    o = "E";
                if (ortListe.Contains(SpeicherortTyp.Lokal) && ortListe.Contains(SpeicherortTyp.Epa))
                    o = "B";
            }
            return o;
        }

        /// <summary>
        /// Encodes a relation type as the single letter stored in dok_bezi; MapDokument decodes it
        /// with the reverse switch. Any type not listed gives "", which reads back as "no
        /// relation".
        /// </summary>
        private string RelationToString(RelationshipTyp relation)
        {
            switch (relation)
            {
                case RelationshipTyp.AlternativeTo:
                    return "A";
                case RelationshipTyp.RevisionOf:
                    return "R";
                case RelationshipTyp.TeilVon:
                    return "T";
                case RelationshipTyp.CopyOf:
                    return "P";
                case RelationshipTyp.SetzeAuf:
                    return "S";
                case RelationshipTyp.SetzeEinMit:
                    return "X";
                default:
                    return "";
            }
        }

    }
}
