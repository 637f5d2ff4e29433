/*
 * Reads two system-wide switches from el_is, one for ePA and one for TI, each through its own
 * unfiltered query on the passed connection.
 */
using System;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class ElisService : IElisService
    {
        private readonly ILogger _logger;

        public ElisService(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns is__epa of the last row read, or false when el_is has no rows. Errors are logged
        /// and rethrown.
        /// </summary>
        public bool IsEpaAllowed(IDbConnection sysConnection)
        {
            _logger.Debug("Frage Freischaltung der ePA ab");
            var returnVal = false;
            try
            {
                var qry = "SELECT is__epa FROM el_is";
                using (var reader = DbUtils.ExecuteQuery(sysConnection, qry))
                    while (reader.Read())
                        returnVal = reader.GetSafeValue<bool>("is__epa");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Auslesen der ePA-Freischaltung");
                throw;
            }
            return returnVal;
        }

        /// <summary>
        /// Works like IsEpaAllowed but reads is_ti, so an empty table also gives false here.
        /// </summary>
        public bool IsTi(IDbConnection sysConnection)
        {
            _logger.Debug("Frage Freischaltung der TI ab");
            var returnVal = false;
            try
            {
                var qry = "SELECT is_ti FROM el_is";
                using (var reader = DbUtils.ExecuteQuery(sysConnection, qry))
                    while (reader.Read())
                        returnVal = reader.GetSafeValue<bool>("is_ti");
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Auslesen der TI-Freischaltung");
                throw;
            }
            return returnVal;
        }
    }
}
