/*
 * Stores and reads back the event codes (code plus code system) attached to a document, keyed by
 * the document's unique id. The two insert methods build a column-to-value map and hand it to the
 * query helper, which writes it on the caller's connection. GibEreignisse queries dok_er by the
 * document entry's unique id and merges matching known event codes into the document's event list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;
using Prilaria.TI.Ihe;

namespace Prilaria.Dokumentverwaltung.DB;

public class DokErService : IDokErService {
    private readonly ILogger _logger;
    private readonly IQryHelper _qryHelper;


    public DokErService(ILogger logger, IQryHelper qryHelper) {
        _logger = logger;
        _qryHelper = qryHelper;
    }

    public void InsertDokEr(IHEXDSeventCodeList ereignis, string dokUuid, IDbConnection conn) {
        _logger.Info($"InsertDokEr() gestartet. Dokument: {dokUuid} Ereignis: {ereignis}");
        // A null event writes nothing; the call is still logged first.
        if (ereignis == null) return;

        var parameters = new Dictionary<string, object> {
            { "er_uuid", dokUuid },
            { "er_erei", ereignis?.Code ?? string.Empty },
            { "er_ereo", ereignis?.CodeSystem ?? string.Empty }
        };

        try {
            _qryHelper.ExecuteInsertQry("dok_er", conn, parameters);
        }
        catch (Exception ex) {
            _logger.Error(ex, "Fehler beim Speichern in dok_er");
            // The failure is logged here and rethrown, so the caller still sees the exception.
            throw;
        }
    }

    public void InsertNstDokEr(IHEXDSeventCodeList ereignis, string dokUuid, IDbConnection conn) {
        _logger.Info($"InsertNstDokEr() gestartet. Dokument: {dokUuid} Ereignis: {ereignis}");
        if (ereignis == null) return;

        // Same columns as InsertDokEr, plus er_nird set to "I", written to the doker table instead
        // of dok_er.
        var parameters = new Dictionary<string, object> {
            { "er_uuid", dokUuid },
            { "er_erei", ereignis?.Code ?? string.Empty },
            { "er_ereo", ereignis?.CodeSystem ?? string.Empty },
            { "er_nird", "I" }
        };

        try {
            _qryHelper.ExecuteInsertQry("doker", conn, parameters);
        }
        catch (Exception ex) {
            _logger.Error(ex, "Fehler beim Speichern in er");
            throw;
        }
    }


    public void GibEreignisse(IDbConnection fileConn, Dokument dokument) {
        // Only dok_er is read here, so rows written by InsertNstDokEr into doker are not picked
        // up.
        using var reader = DbUtils.ExecuteQueryWithParameters(fileConn, "SELECT * FROM dok_er WHERE er_uuid = ?", dokument.ContainerEpaDokument.DocumentEntryUniqueId);

        while (reader.Read()) {
            // A row maps back only to an entry of IHEXDSeventCodeList.Alle whose code and code
            // system both match; rows with an unknown pair are skipped.
            var ereignis = IHEXDSeventCodeList.Alle.FirstOrDefault(x => x.Code == reader.GetFpString("er_erei") && x.CodeSystem == reader.GetFpString("er_ereo"));
            // The Contains check keeps the list free of duplicates when a pair is stored twice or
            // is already in the list.
            if (ereignis != null && !dokument.ContainerEpaDokument.Ereignis.Contains(ereignis)) {
                dokument.ContainerEpaDokument.Ereignis.Add(ereignis);
            }
        }
    }
}
