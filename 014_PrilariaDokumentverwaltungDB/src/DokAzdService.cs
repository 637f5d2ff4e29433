using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class DokAzdService : IDokAzdService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public DokAzdService(ILogger logger, IQryHelper qryHelper)
        {
            _logger = logger;
            _qryHelper = qryHelper;
        }

        public void InsertDokAzd(string autorId, IHEXDSauthorRole rolle, string dokId, IDbConnection conn)
        {
            _logger.Info("InsertDokAzd(). AutorId: " + autorId + " Rolle: " + rolle + " DokId: " + dokId);
            // A null role is stored as an empty code and code system rather than being rejected,
            // and the IDs are passed on unchecked.
            var whereValuePairs = new Dictionary<string, object>
            {
                { "azd__dok", dokId }, { "azd__aut", autorId }, { "azd_roll", rolle != null ? rolle.Code : string.Empty },
                { "azd_rolo", rolle != null ? rolle.CodeSystem : string.Empty }
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dok_azd", conn, whereValuePairs);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Speichern in dok_azd");
                // Rethrowing leaves it to the caller to react to a failed link.
                throw;
            }
        }

        public void InsertNstDokAzd(string autorId, IHEXDSauthorRole rolle, string dokId, IDbConnection conn)
        {
            _logger.Info("InsertNstDokAzd(). AutorId: " + autorId + " Rolle: " + rolle + " DokId: " + dokId);
            var whereValuePairs = new Dictionary<string, object>
            {
                { "azd__dok", dokId }, { "azd__aut", autorId }, { "azd_roll", rolle != null ? rolle.Code : string.Empty },
                { "azd_rolo", rolle != null ? rolle.CodeSystem : string.Empty }, { "azd_nird", "I" }
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dokazd", conn, whereValuePairs);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Speichern in azd");
                throw;
            }
        }
    }
}
