/*
 * Reads findings for the current patient from per-year tables named be_ plus the year, and writes
 * a document entry ID back into them. GibBefunde asks IPkbService for the treatment period and
 * walks the year tables from the current year down to the start year. MapDokumenteAusBe turns each
 * row into a Dokument, fills a parallel AlteTeDaten snapshot and gives rows without an ID a fresh
 * OID. LinkBeDocument updates the ID in place, while LinkBeDocumentNst writes two rows through
 * IQryHelper instead. The patient number, data path and Mandant all come from the shared Kontext.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Prilaria.Common;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class BeService : IBeService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;
        private readonly IPkbService _pkbService;
        /// <summary>
        /// Supplies ElNr as the patient key for every query and update, plus ElPfad and Mandant for
        /// locating the table files.
        /// </summary>
        private readonly Kontext _kontext;

        public BeService(ILogger logger, IQryHelper qryHelper, Kontext kontext, IPkbService pkbService)
        {
            _kontext = kontext;
            _logger = logger;
            _qryHelper = qryHelper;
            _pkbService = pkbService;
        }


        public void LinkBeDocument(Dokument beDok, IDbConnection connection)
        {
            _logger.Info("LinkBeDocument() gestartet");
            if (beDok == null)
            {
                return;
            }

            _ = beDok.DokDat;
            // An unset date cannot select a year table, so the method leaves every row untouched.
            if (beDok.DokDat == DateTime.MinValue)
            {
                return;
            }

            // The year of the document date picks the table; for example, a DokDat in 2021 updates
            // be_2021.
            string tablename = "be_" + beDok.DokDat.Year.ToString();
            string sqlqry = "UPDATE " + tablename +
                            " SET be__dok = ? WHERE be__pat = ? AND be__dat = ? AND be__bed = ? AND be___nr = ?";
            try
            {
                // Parameters are positional and bind in the order of the question marks: the new
                // ID first, then patient, date, be__bed and be___nr as the row key. Errors are
                // logged and rethrown to the caller.
                DbUtils.ExecuteNonQueryWithParameters(connection, sqlqry,
                    beDok.ContainerEpaDokument.DocumentEntryUniqueId, _kontext.ElNr,
                    beDok.DokDat, beDok.DokSave, beDok.DokNr);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Aktualisieren von be__dok in " + tablename);
                throw;
            }
        }

        public void LinkBeDocumentNst(Dokument beDok, IDbConnection connection)
        {
            _logger.Info("LinkBeDocumentNst() gestartet");
            if (beDok == null)
            {
                return;
            }

            _ = beDok.DokDat;
            if (beDok.DokDat == DateTime.MinValue)
            {
                return;
            }


            // Both rows carry the same key columns. The first holds the marker R and no ID, and
            // the second holds the marker W with the new be__dok value. Both go to the table named
            // be, not to a year table.
            var whereValuePairs = new Dictionary<string, object>
            {
                { "be__pat", _kontext.ElNr }, { "be__dat", beDok.DokDat }, { "be__bed", beDok.DokSave },
                { "be___nr", beDok.DokNr }, { "be_nird", "R" }
            };
            var insertValuePairs = new Dictionary<string, object>
            {
                { "be__dok", beDok.ContainerEpaDokument.DocumentEntryUniqueId },
                { "be__pat", _kontext.ElNr }, { "be__dat", beDok.DokDat }, { "be__bed", beDok.DokSave },
                { "be___nr", beDok.DokNr }, { "be_nird", "W" }
            };
            try
            {
                _qryHelper.ExecuteInsertQry("be", connection, whereValuePairs);
                _qryHelper.ExecuteInsertQry("be", connection, insertValuePairs);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Aktualisiern von be__dok in Nebenstellen-Tabelle");
                throw;
            }
        }

        public List<Dokument> GibBefunde(IDbConnection connection)
        {
            _logger.Info("GibBefunde() gestartet");
            var dokumente = new List<Dokument>();
            try
            {
                var (von, bis) = _pkbService.GibBehandlungszeitraumBefunde(connection);
                bool yearFromSuccess = int.TryParse(von, out var yearFrom);
                bool yearToSuccess = int.TryParse(bis, out var yearTo);
                // Only when neither year parses does the method give up and return an empty list.
                if (!yearFromSuccess && !yearToSuccess)
                {
                    _logger.Info("Kein Behandlungszeitraum gefunden");
                    return dokumente;
                }

                // When only the end year is usable, it serves as the start year. Otherwise the end
                // year is not used, because the loop always runs up to the current year.
                if (!yearFromSuccess)
                {
                    yearFrom = yearTo;
                }
      

                // Counts down from the current year, so newer tables come first. For a start year
                // of 2019 read in 2022, it visits be_2022, be_2021, be_2020 and be_2019. A start
                // year after the current year reads nothing.
                for (int i = DateTime.Now.Year; i >= yearFrom; i--)
                {
                    string tablename = "be_" + i.ToString();
                    // Tables live under ElPfad in a Data folder suffixed with the Mandant, except
                    // Mandant A, which uses plain Data. For example, Mandant B gives
                    // ElPfad\DataB\be_2021.dbf. Year files that do not exist are skipped.
                    var tableEpaPath = System.IO.Path.Combine(_kontext.ElPfad, "Data" + (_kontext.Mandant != "A" ? _kontext.Mandant : ""), tablename + ".dbf");
                    if (File.Exists(tableEpaPath))
                    {
                        // Each table is filtered on the patient and on dates from January 1 of the
                        // start year.
                        var query = "SELECT * FROM " + tablename + " WHERE be__pat = ? AND be__dat >= ?";
                        var reader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr,
                            new DateTime(yearFrom, 1, 1));
                        while (reader.Read())
                        {
                            MapDokumenteAusBe(dokumente, reader);
                        }

                        reader.Close();
                        reader.Dispose();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return dokumente;
        }

        private void MapDokumenteAusBe(List<Dokument> dokumente, IDataReader reader)
        {
            var dok = new Dokument();
            dok.ContainerEpaDokument = new ContainerEpaDokument();
            dok.Speicherort = new List<SpeicherortTyp>();
            dok.ElNr = reader.GetFpString("be__pat");
            dok.DokDat = reader.GetFpDate("be__dat");
            dok.DokNr = reader.GetFpString("be___nr");
            dok.DokText = reader.GetFpString("be_befd");

            dok.DokGyr = reader.GetFpString("be__gyr");
            dok.DokPro = reader.GetFpString("be__pro");
            dok.DokDtim = reader.GetFpString("be_dtim");
            dok.DokSfk = reader.GetFpString("be__sfk");
            dok.BeDok = reader.GetFpString("be__dok");
            dok.ContainerEpaDokument.DocumentEntryUniqueId = dok.BeDok;
            // CreationTime starts as the finding date in yyyyMMdd form, so 5 March 2021 becomes
            // 20210305. It is replaced by the latest date from be_dtim when one can be parsed.
            dok.ContainerEpaDokument.CreationTime = new VarDateTime(
                dok.DokDat.Year.ToString() + dok.DokDat.Month.ToString("d2") + dok.DokDat.Day.ToString("d2"));

            var lastUpdateDate = GetLastUpdatedDate(dok.DokDtim);
            if (lastUpdateDate != null)
            {
                dok.ContainerEpaDokument.CreationTime = lastUpdateDate;
            }

            dok.DokBed = EintragTyp.Befund;
            dok.DokSave = reader.GetFpString("be__bed");
            // Radio findings keep their text as SlProperties data and take the title from its US
            // entry. All other findings use the text itself, cut to 70 characters plus three dots
            // when longer, so a 100-character text gives a 73-character title.
            if (dok.DokSave != "Radio")
            {
                dok.ContainerEpaDokument.Titel = dok.DokText == null
                    ? ""
                    : (dok.DokText.Length > 70 ? dok.DokText.Substring(0, 70) + "..." : dok.DokText);
            }
            else
            {
                var slp = new SlProperties();
                slp.Load(dok.DokText);
                dok.ContainerEpaDokument.Titel = slp.GetProperty("US");
            }

            dok.Speicherort.Add(SpeicherortTyp.Lokal);

            // AlteTeDaten keeps the values as read, set field by field, and receives the final
            // entry ID below.
            dok.AlteTeDaten = new Dokument();
            dok.AlteTeDaten.ContainerEpaDokument = new ContainerEpaDokument();
            dok.AlteTeDaten.ElNr = dok.ElNr;
            dok.AlteTeDaten.DokDat = dok.DokDat;
            dok.AlteTeDaten.DokNr = dok.DokNr;
            dok.AlteTeDaten.DokText = dok.DokText;

            dok.AlteTeDaten.DokGyr = dok.DokGyr;
            dok.AlteTeDaten.DokPro = dok.DokPro;
            dok.AlteTeDaten.DokDtim = dok.DokDtim;
            dok.AlteTeDaten.ContainerEpaDokument.CreationTime = dok.ContainerEpaDokument.CreationTime;
            dok.AlteTeDaten.DokBed = EintragTyp.Befund;
            dok.AlteTeDaten.DokSave = dok.DokSave;
            dok.AlteTeDaten.BeDok = dok.BeDok;
            dok.AlteTeDaten.ContainerEpaDokument.DocumentEntryUniqueId =
                dok.ContainerEpaDokument.DocumentEntryUniqueId;


            // A stored be__dok marks the finding as already linked and sets Status to false.
            // Otherwise a new OID is made and Status is set to true. The OID is written into the
            // snapshot too, because the snapshot's ID was set before the OID existed.
            if (!string.IsNullOrEmpty(dok.ContainerEpaDokument.DocumentEntryUniqueId))
            {
                dok.ContainerEpaDokument.Status = false;
                dok.AlteTeDaten.ContainerEpaDokument.Status = false;
            }
            else
            {
                dok.ContainerEpaDokument.DocumentEntryUniqueId = Oid.NeueDokumentOid();
                dok.AlteTeDaten.ContainerEpaDokument.DocumentEntryUniqueId =
                    dok.ContainerEpaDokument.DocumentEntryUniqueId;
                dok.ContainerEpaDokument.Status = true;
            }

            dokumente.Add(dok);
        }

        /// <summary>
        /// Loads dtim as SlProperties and keeps the values whose key contains Date, compared
        /// case-sensitively. Each value is parsed as a German short date such as 05.03.2021, and
        /// the latest one is returned as yyyyMMdd, so 05.03.2021 and 12.11.2020 give 20210305.
        /// Blank input, no matching key or no parseable value yields null, and unparseable values
        /// are skipped silently.
        /// </summary>
        private VarDateTime? GetLastUpdatedDate(string dtim)
        {
            if (!string.IsNullOrWhiteSpace(dtim))
            {
                var slp = new SlProperties();
                slp.Load(dtim);
                var dtimValues = slp.GetDictionary();
                if (dtimValues != null && dtimValues.Count > 0)
                {
                    var dates = new List<string>();
                    foreach (var key in dtimValues.Keys)
                    {
                        if (key.Contains("Date"))
                        {
                            dates.Add(dtimValues[key]);
                        }
                    }

                    if (dates.Count > 0)
                    {
                        var dateParsed = new List<DateTime>();
                        foreach (var date in dates)
                        {
                            bool success = DateTime.TryParseExact(date, "d",
                                CultureInfo.GetCultureInfoByIetfLanguageTag("de-DE"), DateTimeStyles.None,
                                out DateTime result);

                            if (success)
                            {
                                dateParsed.Add(result);
                            }
                        }

                        if (dateParsed.Count > 0)
                        {
                            var recentDate = dateParsed.Max();
                            return new VarDateTime(recentDate.Year.ToString() + recentDate.Month.ToString("d2") +
                                                   recentDate.Day.ToString("d2"));
                        }
                    }
                }
            }

            return null;
        }
    }
}
