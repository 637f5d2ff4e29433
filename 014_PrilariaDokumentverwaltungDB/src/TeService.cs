/*
 * Reads patient entries from per-year "te_<year>" tables, converts them into Dokument objects and
 * writes document entry unique ids back as links. The two GibTeElDokumente overloads walk the year
 * tables from the newest year back to the oldest. They skip any year whose .dbf file is missing
 * from the context's data folder and map each matching row into an ElDokument. GibTeDokumente
 * takes its start year from the treatment period that the PKB service reports, then converts the
 * rows. Each converted Dokument carries an AlteTeDaten copy of its values as read. Every query and
 * insert is keyed on the patient number from the shared Kontext.
 */
using System;
using System.Collections.Generic;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Common.Database;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using System.Data;
using System.IO;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class TeService : ITeService
    {
        #region private Felder

        // Abhängigkeiten
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;
        /// <summary>
        /// Supplies the patient number (ElNr), the base path (ElPfad) and the Mandant that select
        /// both the rows and the data folder.
        /// </summary>
        private readonly Kontext _kontext;
        /// <summary>
        /// Used only by GibTeDokumente to find the treatment period.
        /// </summary>
        private readonly IPkbService _pkbService;

        #endregion


        #region ctor

        public TeService(ILogger logger, IQryHelper qryHelper, Kontext kontext, IPkbService pkbService)
        {
            _kontext = kontext;
            _logger = logger;
            _qryHelper = qryHelper;
            _pkbService = pkbService;
        }

        #endregion


        #region Methoden

        /// <summary>
        /// Writes the document entry unique id into te__dok of the row matching patient, date,
        /// entry type and spec in the year table of DokDat. It does nothing when teDok is null or
        /// has no date.
        /// </summary>
        public void LinkTeDocument(Dokument teDok, IDbConnection dataConnection)
        {
            _logger.Info("LinkTeDocument() gestartet");
            if (teDok == null)
                return;

            // DateTime.MinValue means no date, and without this guard the table name would become
            // te_1.
            if (teDok.DokDat == DateTime.MinValue)
                return;

            // The table is chosen by the document year, e.g. DokDat 2023-05-04 gives te_2023.
            var table = $"te_{teDok.DokDat.Year}";
            var qry = $"UPDATE {table} SET te__dok = ? WHERE te__pat = ? AND te__dat = ? AND te__bed = ? AND te_spec = ?";
            try
            {
                // Values are positional and must follow the order of the ? placeholders. te_spec
                // is matched by the file name of the path when one is set, otherwise by DokNr.
                // This mirrors ElDokumentZuDokument, which stores te_spec in DokNr for entries
                // without a file.
                DbUtils.ExecuteNonQueryWithParameters(dataConnection, qry, teDok.ContainerEpaDokument.DocumentEntryUniqueId
                                                    , _kontext.ElNr, teDok.DokDat, teDok.DokBed
                                                    , !string.IsNullOrWhiteSpace(teDok.ContainerEpaDokument.Dateipfad) ?
                                                    Path.GetFileName(teDok.ContainerEpaDokument.Dateipfad) : teDok.DokNr);
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Inserts two rows into the "te" table rather than a year table: an "R" row without a
        /// document id and a "W" row carrying the id. Here te_spec always comes from the file name
        /// of the path.
        /// </summary>
        public void LinkNstTeDocument(Dokument teDok, IDbConnection connection)
        {
            _logger.Info("LinkNstTeDocument() gestartet");
            if (teDok == null)
                return;

            if (teDok.DokDat == DateTime.MinValue)
                return;

            var teParameter = new Dictionary<string, object>
            {
                {"te__pat", _kontext.ElNr},
                {"te__dat", teDok.DokDat},
                {"te__bed", teDok.DokBed},
                {"te_spec", Path.GetFileName(teDok.ContainerEpaDokument.Dateipfad)},
                {"te_nird", "R"}
            };

            var nstParameter = new Dictionary<string, object>
            {
                {"te__dok", teDok.ContainerEpaDokument.DocumentEntryUniqueId},
                {"te__pat", _kontext.ElNr},
                {"te__dat", teDok.DokDat},
                {"te__bed", teDok.DokBed},
                {"te_spec", Path.GetFileName(teDok.ContainerEpaDokument.Dateipfad)},
                {"te_nird", "W"}
            };
            try
            {
                // The "R" row is inserted first, so if the second insert throws, the exception
                // reaches the caller after the first insert has already run.
                _qryHelper.ExecuteInsertQry("te", connection, teParameter);
                _qryHelper.ExecuteInsertQry("te", connection, nstParameter);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Collects the patient's rows dated on or after seit from each existing year table, from
        /// the current year down to seit.Year. For example, with seit 2021-03-01 in 2024 it checks
        /// te_2024 to te_2021. On error it logs, then either rethrows or returns the rows gathered
        /// so far.
        /// </summary>
        public List<ElDokument> GibTeElDokumente(DateTime seit, IDbConnection connection, bool throwExc)
        {
            var result = new List<ElDokument>();
            try
            {
                // Immer aktuelles Jahr bis seit-Jahr
                for (var jahr = DateTime.Now.Year; jahr >= seit.Year; jahr--)
                {
                    // The file checked is ElPfad\Data\te_<year>.dbf for Mandant "A", otherwise
                    // ElPfad\Data<Mandant>\..., e.g. DataB for Mandant "B".
                    var teJahrestabelle = $"te_{jahr}";
                    // Existenz prüfen, weil Datenbank bereits besteht, auch wenn Jahrestabelle noch nicht angelegt wurde
                    if (!File.Exists(Path.Combine(_kontext.ElPfad, "Data" + (_kontext.Mandant != "A" ? _kontext.Mandant : ""), teJahrestabelle + ".dbf")))
                        continue;

                    // The te__dat filter is still needed because the table for seit's year also
                    // holds dates before seit.
                    var query = $"SELECT * FROM {teJahrestabelle} WHERE te__pat = ? AND te__dat >= ?";
                    var reader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr, seit);
                    while (reader.Read())
                    {
                        MapElDokumenteAusTE(result, reader);
                    }
                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Abfragen von te_Jahrestabellen");
                // Das darf nicht eintreten
                if (throwExc)
                    throw;
            }
            return result;
        }
        /// <summary>
        /// Same as the overload above, but it starts at bis.Year and also applies an inclusive
        /// upper bound bis. If bis lies in an earlier year than seit, no table is read and the list
        /// stays empty.
        /// </summary>
        public List<ElDokument> GibTeElDokumente(DateTime seit, DateTime bis, IDbConnection connection, bool throwExc)
        {
            var result = new List<ElDokument>();
            try
            {
                for (var jahr = bis.Year; jahr >= seit.Year; jahr--)
                {
                    var teJahrestabelle = $"te_{jahr}";
                    // Existenz prüfen, weil Datenbank bereits besteht, auch wenn Jahrestabelle noch nicht angelegt wurde
                    if (!File.Exists(Path.Combine(_kontext.ElPfad, "Data" + (_kontext.Mandant != "A" ? _kontext.Mandant : ""), teJahrestabelle + ".dbf")))
                        continue;
                    var query = $"SELECT * FROM {teJahrestabelle} WHERE te__pat = ? AND te__dat >= ? AND te__dat <= ?";
                    var reader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr, seit, bis);
                    while (reader.Read())
                    {
                        MapElDokumenteAusTE(result, reader);
                    }

                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Abfragen von te_Jahrestabellen");
                // Das darf nicht eintreten
                if (throwExc)
                    throw;
            }
            return result;
        }

        /// <summary>
        /// Maps the reader's current row into a new ElDokument with Epa false. An empty or
        /// whitespace te__dok becomes a null GUID, so ElDokumentZuDokument later assigns a new OID.
        /// </summary>
        private void MapElDokumenteAusTE(List<ElDokument> dokumente, IDataReader reader)
        {
            var eldok = new ElDokument();
            eldok.Epa = false;
            eldok.Te_dtim = reader.GetFpString("te_dtim");
            eldok.Te_save = reader.GetFpString("te_save");
            eldok.Te_spec = reader.GetFpString("te_spec");
            eldok.Te_text = reader.GetFpString("te_text");
            eldok.Te__bed = reader.GetFpString("te__bed");
            eldok.Te__dat = reader.GetFpDate("te__dat");
            eldok.Te__gyr = reader.GetFpString("te__gyr");
            eldok.Te__pat = reader.GetFpString("te__pat");
            eldok.Te__pro = reader.GetFpString("te__pro");
            var teDok = reader.GetFpString("te__dok");
            eldok.GUID = string.IsNullOrWhiteSpace(teDok) ? null : teDok;
            dokumente.Add(eldok);
        }

        /// <summary>
        /// Loads the patient's entries from 1 January of the treatment period's start year up to
        /// the current year and converts them. If neither von nor bis parses as a year, it returns
        /// an empty list. If only von fails, the bis year is used as the start, e.g. von "" and bis
        /// "2022" read from 2022-01-01. Errors are logged and rethrown.
        /// </summary>
        public List<Dokument> GibTeDokumente(IDbConnection dataConnection)
        {
            var teDokumente = new List<Dokument>();
            try
            {
                // TE Dokumente & Befund-/Ordnereinträge einlesen
                // Behandlungszeitraum ermitteln, Einträge zu Dokumenten auslesen, danach konvertieren
                (string von, string bis) = _pkbService.GibBehandlungszeitraum(dataConnection);
                var seitOk = int.TryParse(von, out var seitJahrInt);
                var bisOk = int.TryParse(bis, out var bisJahrInt);
                if (!seitOk && !bisOk)
                    return teDokumente;
                if (!seitOk) // Es gibt nur einen Eintrag bzw. aus der Eingabemaske wurde nur ein (gültiges) Jahr zurückgegeben
                    seitJahrInt = bisJahrInt;
                // Passing true makes errors from the year tables propagate into the catch below
                // instead of yielding a partial list.
                var teElDokumente = GibTeElDokumente(new DateTime(seitJahrInt, 1, 1), dataConnection, true);
                teDokumente = ElDokumentZuDokument(teElDokumente);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Lesen von Dokumenten aus te_Jahrestabellen");
                throw;
            }
            return teDokumente;
        }

        /// <summary>
        /// Converts each ElDokument into a Dokument plus an AlteTeDaten copy of its values as read.
        /// Archive and indexing entry types are skipped, as are Wichtig entries whose Te_save
        /// properties contain ERPStorno.
        /// </summary>
        private List<Dokument> ElDokumentZuDokument(List<ElDokument> elDokumente)
        {
            // Transformation ElDokument mit Extra-Status-Informationen wie Epa bzw. TE-Guid nach Dokument für BaseWindow
            var dokumente = new List<Dokument>();
            foreach (var elDokument in elDokumente)
            {
                // EL-archiviert verwalten wir gar nicht und Indizierung-Eintrag sollte nicht in Liste aufschein
                if (elDokument.Te__bed == EintragTyp.Okfe || elDokument.Te__bed == EintragTyp.MediDok 
                    || elDokument.Te__bed == EintragTyp.AdAkta || elDokument.Te__bed == EintragTyp.Archilino 
                    || elDokument.Te__bed == EintragTyp.Archifix || elDokument.Te__bed == EintragTyp.ElArchiv)
                    continue;

                // Stornierte Wichtig-Einträge aussortieren
                if (elDokument.Te__bed == EintragTyp.Wichtig && !string.IsNullOrWhiteSpace(elDokument.Te_save))
                {
                    // Te_save holds a property text, and the presence of the ERPStorno key alone
                    // marks the entry as cancelled.
                    var properties = new Prilaria.Common.SlProperties();
                    properties.Load(elDokument.Te_save);
                    if (properties.GetDictionary().ContainsKey("ERPStorno"))
                        continue;
                }

                var dokument = new Dokument
                {
                    ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument(),
                    ElNr = elDokument.Te__pat,
                    DokBed = elDokument.Te__bed,
                    DokDat = elDokument.Te__dat,
                    DokDtim = elDokument.Te_dtim,
                    DokGyr = elDokument.Te__gyr,
                    DokPro = elDokument.Te__pro,
                    DokSave = elDokument.Te_save
                };
                // The title is capped at 45 characters plus "...", e.g. a 50-character text
                // becomes 48 characters, and a null text becomes "". AlteTeDaten keeps the full
                // text.
                dokument.ContainerEpaDokument.Titel = elDokument.Te_text == null ? "" : elDokument.Te_text.Length > 45 ? elDokument.Te_text.Substring(0, 45) + "..." : elDokument.Te_text;
                // Builds a yyyyMMdd string, e.g. 2023-05-04 becomes "20230504".
                dokument.ContainerEpaDokument.CreationTime = new VarDateTime(elDokument.Te__dat.Year.ToString() + elDokument.Te__dat.Month.ToString("d2") + elDokument.Te__dat.Day.ToString("d2"));
                // Einbindung von Dokumenten -> Pfad ist entscheidend
                if (dokument.DokBed == EintragTyp.Dokument || dokument.DokBed == EintragTyp.Brief || dokument.DokBed == EintragTyp.Videobild || dokument.DokBed == EintragTyp.LabDok)
                {
                    dokument.ContainerEpaDokument.Dateipfad = elDokument.Te_spec;
                }
                else
                {
                    dokument.ContainerEpaDokument.Dateipfad = string.Empty;
                    // Entries without a file keep te_spec in DokNr, which LinkTeDocument falls
                    // back to when the path is empty.
                    dokument.DokNr = elDokument.Te_spec;
                }
                dokument.DokText = elDokument.Te_text;
                dokument.Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Elga };
                dokument.ContainerEpaDokument.Status = true;
                // A stored GUID is reused; otherwise a new OID is generated, which AlteTeDaten
                // then shares.
                dokument.ContainerEpaDokument.DocumentEntryUniqueId = string.IsNullOrWhiteSpace(elDokument.GUID) ? Oid.NeueDokumentOid() : elDokument.GUID;
                // Snapshot of the values as read from the table, kept alongside the editable
                // fields of the Dokument.
                dokument.AlteTeDaten = new Dokument();
                dokument.AlteTeDaten.ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument();
                dokument.AlteTeDaten.ElNr = elDokument.Te__pat;
                dokument.AlteTeDaten.ContainerEpaDokument.Titel = elDokument.Te_text;
                dokument.AlteTeDaten.ContainerEpaDokument.CreationTime = new VarDateTime(elDokument.Te__dat.Year.ToString() + elDokument.Te__dat.Month.ToString("d2") + elDokument.Te__dat.Day.ToString("d2"));
                dokument.AlteTeDaten.DokBed = elDokument.Te__bed;
                dokument.AlteTeDaten.DokDat = elDokument.Te__dat;
                dokument.AlteTeDaten.DokDtim = elDokument.Te_dtim;
                dokument.AlteTeDaten.DokGyr = elDokument.Te__gyr;
                dokument.AlteTeDaten.DokPro = elDokument.Te__pro;
                dokument.AlteTeDaten.DokSave = elDokument.Te_save;
                dokument.AlteTeDaten.ContainerEpaDokument.Dateipfad = dokument.ContainerEpaDokument.Dateipfad;
                dokument.AlteTeDaten.DokNr = dokument.DokNr;
                dokument.AlteTeDaten.DokText = elDokument.Te_text;
                dokument.AlteTeDaten.Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Elga };
                dokument.AlteTeDaten.ContainerEpaDokument.Status = true;
                dokument.AlteTeDaten.ContainerEpaDokument.DocumentEntryUniqueId = dokument.ContainerEpaDokument.DocumentEntryUniqueId;
                dokumente.Add(dokument);
            }

            return dokumente;
        }

        #endregion
    }
}
