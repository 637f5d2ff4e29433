/*
 * Reads the current patient's treatment period from el_pkb as raw strings, keyed by Kontext.ElNr.
 * GibBehandlungszeitraum uses the te__1st and te_last columns, and GibBehandlungszeitraumBefunde
 * uses be__1st and be_last. Callers must parse the values themselves, as EabService does with
 * int.TryParse.
 */
using System;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;
using Prilaria.Logger.Enum;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class PkbService : IPkbService
    {
        private readonly Kontext _kontext;
        private readonly ILogger _logger;

        public PkbService(Kontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
        }

        public Tuple<string, string> GibBehandlungszeitraum(IDbConnection dataConnection)
        {
            var behandelnJahrVon = "";
            var behandelnJahrBis = "";

            try
            {
                using (var pkbReader = DbUtils.ExecuteQueryWithParameters(dataConnection, "SELECT * FROM el_pkb WHERE pat = ?", _kontext.ElNr))
                {
                    // Each row overwrites both values, so the last row read wins. With no row both
                    // stay empty strings.
                    while (pkbReader.Read())
                    {
                        behandelnJahrVon = pkbReader.GetFpString("te__1st");
                        behandelnJahrBis = pkbReader.GetFpString("te_last");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // A missing or blank value only produces a warning. The tuple is still returned, so
            // the caller has to handle empty strings.
            if (string.IsNullOrWhiteSpace(behandelnJahrVon) || string.IsNullOrWhiteSpace(behandelnJahrBis))
            {
                _logger.Log(LogStufe.Warnung, "Kein (vollständiger) Behandlungszeitraum in el_pkb hinterlegt.");
            }

            return new Tuple<string, string>(behandelnJahrVon, behandelnJahrBis);
        }

        public Tuple<string, string> GibBehandlungszeitraumBefunde(IDbConnection dataConnection)
        {
            var behandelnJahrVon = "";
            var behandelnJahrBis = "";

            try
            {
                using (var pkbReader = DbUtils.ExecuteQueryWithParameters(dataConnection, "SELECT * FROM el_pkb WHERE pat = ?", _kontext.ElNr))
                {
                    while (pkbReader.Read())
                    {
                        behandelnJahrVon = pkbReader.GetFpString("be__1st");
                        behandelnJahrBis = pkbReader.GetFpString("be_last");
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Logs the same warning text as GibBehandlungszeitraum, so the log does not show which
            // pair of columns was incomplete.
            if (string.IsNullOrWhiteSpace(behandelnJahrVon) || string.IsNullOrWhiteSpace(behandelnJahrBis))
            {
                _logger.Log(LogStufe.Warnung, "Kein (vollständiger) Behandlungszeitraum in el_pkb hinterlegt.");
            }

            return new Tuple<string, string>(behandelnJahrVon, behandelnJahrBis);
        }
    }
}
