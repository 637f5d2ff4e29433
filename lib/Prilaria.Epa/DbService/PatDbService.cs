/*
 * Opens the VFP OLE DB connection to a data folder and reads one patient's number, insurance
 * number and name from el_pv. AutDbService opens its connections through the same Oeffne.
 */
using System.Data.OleDb;
using Prilaria.Common.Database;

namespace Prilaria.Epa.DbService
{
    public static class PatDbService
    {
        /// <summary>The patient elNr from el_pv of the mandant's data folder; null if there is none.</summary>
        public static ElPv BesorgePatient(EpaKontext kontext, string elNr)
        {
            using (var con = Oeffne(kontext.DataPfad))
            using (var reader = con.ExecuteQueryWithParameters("SELECT pv__pat, pv__vnr, pv_name, pv_vorn FROM el_pv WHERE pv__pat = ?", elNr))
            {
                // No matching row gives null, and EpaClient.Init needs a patient here.
                if (!reader.Read())
                {
                    return null;
                }
                return new ElPv
                {
                    pvPat = reader.GetFpString("pv__pat"),
                    pvVnr = reader.GetFpString("pv__vnr"),
                    pvName = reader.GetFpString("pv_name"),
                    pvVorn = reader.GetFpString("pv_vorn")
                };
            }
        }

        /// <summary>
        /// Returns an already opened connection with SetNullsOff applied, and the caller must
        /// dispose it. The folder is inserted into the connection string as it is.
        /// </summary>
        internal static OleDbConnection Oeffne(string ordner)
        {
            var con = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + ordner + ";Collating Sequence=GENERAL;");
            con.Open();
            con.SetNullsOff();
            return con;
        }
    }
}
