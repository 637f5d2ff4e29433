using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    /// <summary>
    /// Service for the author specialities dok_spe (spe_uuid = author GUID, spe_spez/spe_speo =
    /// code and code system), read back by DokAutService.GibAutoren.
    /// </summary>
    public class DokSpeService : IDokSpeService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public DokSpeService(ILogger logger, IQryHelper qryHelper)
        {
            _logger = logger;
            _qryHelper = qryHelper;
        }

        public void InsertSpezi(IHEXDSauthorSpeciality spezi, string autorGuid, IDbConnection conn)
        {
            Insert("dok_spe", spezi, autorGuid, conn, null);
        }

        /// <summary>
        /// Same row as InsertSpezi, written to the transfer table dokspe with spe_nird "I".
        /// </summary>
        public void InsertNstSpezi(IHEXDSauthorSpeciality spezi, string autorGuid, IDbConnection conn)
        {
            Insert("dokspe", spezi, autorGuid, conn, "I");
        }

        private void Insert(string tabelle, IHEXDSauthorSpeciality spezi, string autorGuid, IDbConnection conn, string nird)
        {
            _logger.Info($"Insert {tabelle} gestartet. Autor: {autorGuid}");
            if (spezi == null) return;
            try
            {
                var parameters = new Dictionary<string, object>
                {
                    { "spe_uuid", autorGuid },
                    { "spe_spez", spezi.Code ?? string.Empty },
                    { "spe_speo", spezi.CodeSystem ?? string.Empty }
                };
                if (nird != null) parameters.Add("spe_nird", nird);
                _qryHelper.ExecuteInsertQry(tabelle, conn, parameters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in " + tabelle);
                throw;
            }
        }
    }
}
