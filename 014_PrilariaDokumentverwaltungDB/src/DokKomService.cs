/*
 * Stores a contact entry (e-mail or phone) under a given id. The entry goes either to dok_kom, or
 * to dokkom with kom_nird set to "I". Both inserts turn the contact type into a one-letter code
 * via GibKomTyp and pass the column map to the query helper on the caller's connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB;

public class DokKomService : IDokKomService {
    private readonly ILogger _logger;
    private readonly IQryHelper _qryHelper;

    public DokKomService(ILogger logger, IQryHelper qryHelper) {
        _logger = logger;
        _qryHelper = qryHelper;
    }

    public void InsertDokKom(Kontakt kontakt, string uuid, IDbConnection conn) {
        _logger.Info($"InsertDokKom() gestartet. Autor: {uuid} Kontakt: {kontakt}" + (kontakt != null ? kontakt.Wert : ""));
        // A null contact is logged and then ignored without an insert.
        if (kontakt == null) return;
        try {
            // Building the map inside the try means an unsupported contact type from GibKomTyp is
            // also logged before being rethrown.
            var parameters = new Dictionary<string, object> {
                { "kom_uuid", uuid },
                { "kom__typ", GibKomTyp(kontakt.Typ) },
                { "kom_komm", kontakt.Wert }
            };
            _qryHelper.ExecuteInsertQry("dok_kom", conn, parameters);
        }
        catch (Exception ex) {
            _logger.Error(ex, "Fehler beim Speichern in dok_kom");
            throw;
        }
    }

    public void InsertNstDokKom(Kontakt kontakt, string uuid, IDbConnection conn) {
        _logger.Info($"InsertNstDokKom() gestartet. Autor: {uuid} Kontakt: {kontakt}" + (kontakt != null ? kontakt.Wert : ""));
        if (kontakt == null) return;

        try {
            var parameters = new Dictionary<string, object> {
                { "kom_uuid", uuid },
                { "kom__typ", GibKomTyp(kontakt.Typ) },
                { "kom_komm", kontakt.Wert },
                { "kom_nird", "I" }
            };
            _qryHelper.ExecuteInsertQry("dokkom", conn, parameters);
        }
        catch (Exception ex) {
            _logger.Error(ex, "Fehler beim Speichern in kom");
            throw;
        }
    }

    /// <summary>
    /// Email maps to "E" and Telefon to "T". Any other KontaktTyp throws, so only these two types
    /// can be stored.
    /// </summary>
    private string GibKomTyp(KontaktTyp typ) {
        return
            typ == KontaktTyp.Email ? "E" :
            typ == KontaktTyp.Telefon ? "T" :
            throw new Exception("Art der Telekommunikation konnte nicht gespeichert werden");
    }
}
