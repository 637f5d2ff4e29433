/*
 * Returns true when any row of el_fkt has fkt___nr equal to S96, and false for an empty table or
 * no match. Errors pass to the caller unchanged.
 */
using System;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DB.Contract;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class FktService : IFktService
    {
        public bool IsXArchiv(IDbConnection sysConnection)
        {
            var returnVal = false;
            try
            {
                var qry = "SELECT fkt___nr FROM el_fkt";
                using (var reader = DbUtils.ExecuteQuery(sysConnection, qry))
                    while (reader.Read())
                        if (reader.GetFpString("fkt___nr") == "S96")
                            returnVal = true;
            }
            catch (Exception) { throw; }
            return returnVal;
        }
    }
}
