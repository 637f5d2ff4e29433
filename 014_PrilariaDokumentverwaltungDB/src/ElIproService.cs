/*
 * Loads the treating persons of the current Mandant from el_ibs, keeps number, title, surname and
 * first name of each row, and returns them sorted.
 */
using System.Collections.Generic;
using System.Data;
using Prilaria.Common;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Epa.DbModels;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class ElIproService : IElIproService
    {
        public List<ElIbs> besorgeAerzteMandant(Kontext epaKontext, IDbConnection connection)
        {
            var returnBehandelnde = new List<ElIbs>();

            using (var reader = DbUtils.ExecuteQueryWithParameters(connection, "SELECT * FROM el_ibs WHERE bs_mand = ?", epaKontext.Mandant))
            {
                while (reader.Read())
                {
                    // bs_lanr goes through SlUtils.FilterBsnrLanr, and the other fields are copied
                    // as read.
                    var behandelnde = new ElIbs
                    {
                        bs_lanr = SlUtils.FilterBsnrLanr(reader.GetFpString("bs_lanr")),
                        bs__tit = reader.GetFpString("bs__tit"),
                        bs_name = reader.GetFpString("bs_name"),
                        bs_vorn = reader.GetFpString("bs_vorn"),
                    };
                    returnBehandelnde.Add(behandelnde);
                }
            }
            // Sort uses the default comparer of ElIbs, so that type defines the order.
            returnBehandelnde.Sort();

            return returnBehandelnde;
        }
    }
}
