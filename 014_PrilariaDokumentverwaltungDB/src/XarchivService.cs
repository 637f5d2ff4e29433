/*
 * Reads a patient's rows from the xarchiv table and maps each one into a Dokument of entry type
 * Xarchiv stored in Elga with status true. The creation date comes from xar_unt as a yyyyMMdd
 * string, the title from xar_bes, and the document entry unique id from the text of the row's
 * second column.
 */
using System;
using System.Collections.Generic;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Common.Database;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using System.Data;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class XarchivService : IXarchivService
    {
        /// <summary>
        /// Returns an empty list when the patient has no xarchiv rows. Errors are rethrown
        /// unchanged.
        /// </summary>
        public List<Dokument> GetXarchivDoks(IDbConnection connection, string elNr)
        {
            var xarchivDokumente = new List<Dokument>();
            try
            {
                var query = $"SELECT * FROM xarchiv WHERE xar_pat = ?";
                var reader = Prilaria.Common.Database.DbUtils.ExecuteQueryWithParameters(connection, query, elNr);
                while (reader.Read())
                {
                    // NOTE: Vorlage Xarchiv-Mapping aus elara64
                    var dokument = new Dokument
                    {
                        ContainerEpaDokument = new Prilaria.TI.Konnektor.ContainerEpaDokument(),
                        DokBed = Prilaria.Dokumentverwaltung.DataClasses.EintragTyp.Xarchiv,
                        ElNr = elNr
                    };
                    // Datummapping xarchiv.xar_Unt analog te_import
                    var datok = reader.GetFpDate("xar_unt");
                    // e.g. xar_unt 2020-11-03 gives "20201103".
                    dokument.ContainerEpaDokument.CreationTime = new VarDateTime(datok.Year.ToString() + datok.Month.ToString("d2") + datok.Day.ToString("d2"));
                    // fixen Status übernehmen (taucht ansonsten nirgends auf, ist aber erlaubter Wert)
                    dokument.ContainerEpaDokument.Status = true;
                    // GUID (Textform)
                    var guid = reader.GetValue(1).ToString();
                    // Taken by column position (index 1) rather than by name, so it depends on the
                    // column order of xarchiv.
                    dokument.ContainerEpaDokument.DocumentEntryUniqueId = guid;
                    dokument.ContainerEpaDokument.Titel = reader.GetFpString("xar_bes");
                    dokument.Speicherort = new List<SpeicherortTyp>{SpeicherortTyp.Elga};
                    xarchivDokumente.Add(dokument);
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception)
            {
                throw;
            }

            return xarchivDokumente;
        }
    }
}
