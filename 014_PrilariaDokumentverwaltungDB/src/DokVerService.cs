/*
 * Writes and reads confidentiality codes of documents as rows keyed by document id, each row
 * holding a code and its code system. The two insert methods build a column dictionary and pass it
 * to the injected IQryHelper, which turns it into a parameterised INSERT on the given connection.
 * Failures there are logged and rethrown. GibVertraulichkeiten goes the other way and turns the
 * stored pairs back into known code objects on a Dokument.
 */
using System.Data;
using System.Linq;
using Prilaria.TI.Ihe;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class DokVerService : IDokVerService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public DokVerService(ILogger logger, IQryHelper qryHelper)
        {
            _logger = logger;
            _qryHelper = qryHelper;
        }

        public void InsertDokVer(IHEXDSconfidentialityCode confCode, string uuid, IDbConnection conn)
        {
            _logger.Info("InsertDokVer() gestartet. Dokument: " + uuid + " Vertraulichkeit: " + confCode);

            // A null code writes no row, and the call has already been logged at this point. A
            // present code with a null Code or CodeSystem is stored with an empty string in that
            // column.
            if (confCode == null) return;
            var dictionary = new System.Collections.Generic.Dictionary<string, object>
            {
                { "ver_uuid", uuid },
                { "ver_vert", confCode?.Code ?? string.Empty },
                { "ver_vero", confCode?.CodeSystem ?? string.Empty }
            };

            try
            {
                _qryHelper.ExecuteInsertQry("dok_ver", conn, dictionary);
            }
            catch(System.Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in dok_ver");
                throw;
            }
        }

        public void InsertNstDokVer(IHEXDSconfidentialityCode confCode, string uuid, IDbConnection conn)
        {
            _logger.Info("InsertNstDokVer() gestartet. Dokument: " + uuid + " Vertraulichkeit: " + confCode);

            if (confCode == null) return;
            // Uses the same columns as InsertDokVer plus ver_nird fixed to "I", and writes to the
            // table dokver.
            var dictionary = new System.Collections.Generic.Dictionary<string, object>
            {
                { "ver_uuid", uuid },
                { "ver_vert", confCode?.Code ?? string.Empty },
                { "ver_vero", confCode?.CodeSystem ?? string.Empty },
                { "ver_nird", "I" }
            };

            try
            {
                _qryHelper.ExecuteInsertQry("dokver", conn, dictionary);
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in ver");
                throw;
            }
        }

        /// <summary>
        /// Adds to the document's ConfidentialityCode list each stored pair that matches an entry
        /// of IHEXDSconfidentialityCode.Alle on both Code and CodeSystem. Pairs with no match are
        /// skipped. A code already in the list is not added again, so a second call leaves the list
        /// unchanged.
        /// </summary>
        public void GibVertraulichkeiten(IDbConnection fileConn, Dokument dokument)
        {
            using (var verReader =
                DbUtils.ExecuteQueryWithParameters(fileConn, "SELECT * FROM dok_ver WHERE ver_uuid = ?",
                    dokument.ContainerEpaDokument.DocumentEntryUniqueId))
            {
                while (verReader.Read())
                {
                    var code =
                        IHEXDSconfidentialityCode.Alle.FirstOrDefault(
                            x => x.Code == verReader.GetFpString("ver_vert") &&
                                 x.CodeSystem == verReader.GetFpString("ver_vero"));
                    if (code != null)
                        if (!dokument.ContainerEpaDokument.ConfidentialityCode.Contains(code))
                            dokument.ContainerEpaDokument.ConfidentialityCode.Add(code);
                }
            }
        }
    }
}
