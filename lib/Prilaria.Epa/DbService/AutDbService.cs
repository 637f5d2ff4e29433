/*
 * Reads and writes the end date of a patient's ePA authorisation in the free table epa_aut, one
 * row per patient number, inside the mandant's data folder. EpaClient writes the date after each
 * authorisation query, and BesorgeAutorisierung reads it back.
 */
using System;
using System.IO;
using Prilaria.Common.Database;

namespace Prilaria.Epa.DbService
{
    /// <summary>
    /// The end of the practice's ePA authorisation per patient, kept in epa_aut of the mandant's
    /// data folder (epa__pat, epa_ablf), as the Konnektor last reported it.
    /// </summary>
    public static class AutDbService
    {
        public static Auth BesorgeAutorisierung(EpaKontext kontext, string patNr)
        {
            var auth = new Auth();
            // Without the table file no query is made, and AutAblauf keeps the default DateTime
            // value.
            if (!File.Exists(Path.Combine(kontext.DataPfad, "epa_aut.dbf")))
            {
                return auth;
            }
            using (var con = PatDbService.Oeffne(kontext.DataPfad))
            using (var reader = con.ExecuteQueryWithParameters("SELECT epa_ablf FROM epa_aut WHERE epa__pat = ?", patNr))
            {
                // Only the first matching row is read, so a duplicate row for the same patient is
                // ignored.
                if (reader.Read())
                {
                    auth.AutAblauf = reader.GetFpDate("epa_ablf");
                }
            }
            return auth;
        }

        public static void SpeichereAutorisierung(EpaKontext kontext, string patNr, DateTime ablauf)
        {
            // Checked before the connection opens, so the table is created only when its file does
            // not yet exist.
            bool neu = !File.Exists(Path.Combine(kontext.DataPfad, "epa_aut.dbf"));
            using (var con = PatDbService.Oeffne(kontext.DataPfad))
            {
                if (neu)
                {
                    con.ExecuteNonQuery("CREATE TABLE epa_aut FREE (epa__pat C(6), epa_ablf D)");
                }
                // Update first, then insert when no row was affected. Only the date part of ablauf
                // is stored.
                if (con.ExecuteNonQueryWithParameters("UPDATE epa_aut SET epa_ablf = ? WHERE epa__pat = ?", ablauf.Date, patNr) == 0)
                {
                    con.ExecuteNonQueryWithParameters("INSERT INTO epa_aut (epa__pat, epa_ablf) VALUES (?, ?)", patNr, ablauf.Date);
                }
            }
        }
    }
}
