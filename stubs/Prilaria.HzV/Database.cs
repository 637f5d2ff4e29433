// Stand-in for the HzV module's database access (Prilaria.HzV.Database), which is not in this tree. Written from
// its caller in 017 (EauViewModel.ValidateEaus): the doctors of a Mandant, read from el_ibs in ElPfad\Sys as the
// other parts read them. The module's own HzV data (BSNR per doctor, HÄVG member id) is not here, so Bsnr and
// HaevgId stay empty and the eAU check through the HPM is skipped.
using Prilaria.Common.Database;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;

namespace Prilaria.HzV.Database
{
    public class ElHzVKontext
    {
        public string ElPfad { get; set; }
        public string Station { get; set; }
    }

    public class Arzt
    {
        public string Lanr { get; set; }
        public string Bsnr { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string HaevgId { get; set; }
    }

    public class Mandant
    {
        public List<Arzt> Aerzte { get; set; } = new List<Arzt>();
    }

    public static class MandantDB
    {
        public static Mandant GetMandant(ElHzVKontext kontext, string mandant)
        {
            var result = new Mandant();
            using (var con = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + Path.Combine(kontext.ElPfad, "Sys") + ";Collating Sequence=GENERAL;"))
            {
                con.Open();
                var reader = DbUtils.ExecuteQueryWithParameters(con, "SELECT bs_lanr, bs_name, bs_vorn FROM el_ibs WHERE bs_mand = ?", mandant);
                while (reader.Read())
                {
                    result.Aerzte.Add(new Arzt { Lanr = reader.GetFpString("bs_lanr"), Nachname = reader.GetFpString("bs_name"), Vorname = reader.GetFpString("bs_vorn") });
                }
                reader.Close();
            }
            return result;
        }
    }
}
