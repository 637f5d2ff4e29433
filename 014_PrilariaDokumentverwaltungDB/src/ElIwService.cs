/*
 * Tells whether the workstation given at construction is marked for TI in el_iw, by reading iw_ti
 * for the row whose iw_comp equals that station name.
 */
using System;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class ElIwService : IElIwService
    {
        private readonly ILogger _logger;
        private readonly string _station;

        public ElIwService(ILogger logger, string station)
        {
            _logger = logger;
            _station = station;
        }

        public bool IsStationInTi(IDbConnection sysConnection)
        {
            _logger.Debug($"Frage ab ob Station {_station} in TI eingebunden ist");

            var returnVal = false;
            try
            {
                var qry = "SELECT iw_ti FROM el_iw WHERE iw_comp = ?";
                // No matching row leaves the result false, and with several rows the last one read
                // decides. Errors are logged with the station name and rethrown.
                using (var reader = DbUtils.ExecuteQueryWithParameters(sysConnection, qry, _station))
                    while (reader.Read())
                        returnVal = reader.GetSafeValue<bool>("iw_ti");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Fehler bei der Abfrage ob Station {_station} in TI eingebunden ist");
                throw;
            }
            return returnVal;
        }
    }
}
