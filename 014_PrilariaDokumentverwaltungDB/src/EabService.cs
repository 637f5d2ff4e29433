/*
 * Collects the current patient's letter entries from yearly tables named eab_ plus the year, and
 * turns each row into a Dokument stored locally. GibEabs asks IPkbService for the treatment
 * period, walks the years from now back to the start year, and hands each row to
 * MapDokumenteAusEab. That method fills the document and its AlteTeDaten copy. Kontext supplies
 * the base path, the Mandant suffix and the patient number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Prilaria.Common;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class EabService : IEabService
    {
        private readonly ILogger _logger;
        private readonly Kontext _kontext;
        private readonly IPkbService _pkbService;

        public EabService(ILogger logger, Kontext kontext, IPkbService pkbService)
        {
            _kontext = kontext;
            _logger = logger;
            _pkbService = pkbService;
        }

        public List<Dokument> GibEabs(IDbConnection connection)
        {
            var dokumente = new List<Dokument>();
            try
            {
                var (behVon, behBis) = _pkbService.GibBehandlungszeitraum(connection);

                // The non-short-circuit & runs both parses, so both out variables are set. Nothing
                // is read only when neither year parses. If only the start year fails to parse,
                // the end year serves as start, so an empty von with a bis of 2022 reads from
                // 2022.
                if (!int.TryParse(behVon, out var behandlungsJahrVon) & !int.TryParse(behBis, out var behandlungsJahrBis))
                    return dokumente;
                if (!int.TryParse(behVon, out behandlungsJahrVon))
                    behandlungsJahrVon = behandlungsJahrBis;

                // Counts down from the current year. With a start year of 2021 in 2024 it tries
                // eab_2024, eab_2023, eab_2022 and eab_2021, and a start year after the current
                // year reads nothing. A year is skipped when no .dbf file exists in the Data
                // folder, which carries the Mandant as suffix unless the Mandant is "A".
                for (int i = DateTime.Now.Year; i >= behandlungsJahrVon; i--)
                {
                    var eabTabellenName = $"eab_{i}";
                    if (!File.Exists(Path.Combine(_kontext.ElPfad, $"Data{(_kontext.Mandant != "A" ? _kontext.Mandant : "")}", $"{eabTabellenName}.dbf")))
                        continue;
                    // Rows dated before 1 January of the start year are left out, even inside a
                    // table that exists.
                    var commandText = $"SELECT * FROM {eabTabellenName} WHERE eab__pat = ? AND eab__dat >= ?";

                    var reader = DbUtils.ExecuteQueryWithParameters(connection, commandText, _kontext.ElNr, new DateTime(behandlungsJahrVon, 1, 1));

                    while (reader.Read())
                        MapDokumenteAusEab(dokumente, reader);

                    reader.Close();
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Lesen in eab_9999");
                throw;
            }

            return dokumente;
        }



        private void MapDokumenteAusEab(List<Dokument> dokumente, IDataReader reader)
        {
            var dok = new Dokument();
            dok.ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument();
            dok.Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Lokal };
            dok.ElNr = reader.GetFpString("eab__pat");
            dok.DokPro = reader.GetFpString("eab__pro");
            dok.DokDat = reader.GetFpDate("eab__dat");
            // Builds the creation time as the year followed by two-digit month and day, so month 3
            // and day 7 give the suffix 0307.
            dok.ContainerEpaDokument.CreationTime = new Prilaria.TI.Konnektor.VarDateTime(dok.DokDat.Year.ToString() + dok.DokDat.Month.ToString("d2") + dok.DokDat.Day.ToString("d2"));
            var dokBed = reader.GetFpString("eab__typ");
            dok.DokBed = EintragTyp.EArztE;
            // Any eab__typ other than a or A maps to EArztE.
            if (dokBed.ToLower() == "a")
                dok.DokBed = EintragTyp.EArztA;
            var dateiname = reader.GetFpString("eab_file");
            // A blank file name leaves the path empty. Otherwise the file sits under KVCFiles plus
            // the Mandant suffix, then eArztBrief, then a year_quarter folder derived from the
            // document date.
            dok.ContainerEpaDokument.Dateipfad = string.IsNullOrWhiteSpace(dateiname) ? "" :
                Path.Combine(_kontext.ElPfad, "KVCFiles" + (_kontext.Mandant != "A" ? _kontext.Mandant : ""), "eArztBrief", dok.DokDat.Year + "_" + new SlQuartal(dok.DokDat).Quartal, dateiname);

            var eabInfo = reader.GetFpString("eab_info");
            var properties = new SlProperties();
            properties.Load(eabInfo);

            var titel = properties.GetProperty("Titel");
            dok.ContainerEpaDokument.Titel = titel;
            dok.DokGyr = reader.GetFpString("eab__gyr");
            dok.ContainerEpaDokument.DocumentEntryUniqueId = reader.GetFpString("eab___id");
            dok.ContainerEpaDokument.Typ = Prilaria.TI.Ihe.IHEXDSclassCode.GetValue("BRI", "1.3.6.1.4.1.19376.3.276.1.5.8");
            // AlteTeDaten gets the same field values in its own Dokument, ContainerEpaDokument and
            // Speicherort list, so later assignments to dok's fields do not change it.
            dok.AlteTeDaten = new Dokument();
            dok.AlteTeDaten.ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument();
            dok.AlteTeDaten.Speicherort = new List<SpeicherortTyp> { SpeicherortTyp.Lokal };
            dok.AlteTeDaten.ElNr = dok.ElNr;
            dok.AlteTeDaten.DokPro = dok.DokPro;
            dok.AlteTeDaten.DokDat = dok.DokDat;
            dok.AlteTeDaten.DokBed = dok.DokBed;
            dok.AlteTeDaten.ContainerEpaDokument.Dateipfad = dok.ContainerEpaDokument.Dateipfad;
            dok.AlteTeDaten.ContainerEpaDokument.Titel = dok.ContainerEpaDokument.Titel;
            dok.AlteTeDaten.ContainerEpaDokument.DocumentEntryUniqueId = dok.ContainerEpaDokument.DocumentEntryUniqueId;
            dok.AlteTeDaten.ContainerEpaDokument.Typ = dok.ContainerEpaDokument.Typ;
            dokumente.Add(dok);
        }
    }
}
