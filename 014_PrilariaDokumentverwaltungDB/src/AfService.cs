/*
 * Loads every row of the el_af table into ElAf objects, one per row, copying fourteen string
 * columns into matching properties. ReadAllInstitution runs the query over the caller's open
 * connection and hands each row to MapElAf, which logs and swallows any read error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Epa.DbModels;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class AfService : IAfService
    {
        /// <summary>
        /// May be null; MapElAf reaches it only through a null-conditional call.
        /// </summary>
        private readonly ILogger _logger;

        public AfService(ILogger logger)
        {
            _logger = logger;
        }

        public List<ElAf> ReadAllInstitution(IDbConnection connection)
        {
            var results = new List<ElAf>();

            var sql = "SELECT * FROM el_af";
            // The using block disposes the reader once every row has been read; the connection
            // itself stays open and belongs to the caller.
            using (var dataReader = DbUtils.ExecuteQueryWithParameters(connection, sql))
            {
                while (dataReader.Read())
                {
                    var elAf = new ElAf();
                    // A row whose columns fail to map is still added, holding whatever properties
                    // were set before the failure.
                    MapElAf(elAf, dataReader);
                    results.Add(elAf);
                }
            }

            return results;
        }

        private void MapElAf(ElAf elAf, IDataReader dataReader)
        {
            try
            {
                elAf.Id = dataReader.GetFpString("af_afnr");
                elAf.Name = dataReader.GetFpString("af_name");
                elAf.Vorname = dataReader.GetFpString("af_vorn");
                elAf.Titel = dataReader.GetFpString("af__tit");
                elAf.Institution = dataReader.GetFpString("af_firm");
                elAf.Telefon = dataReader.GetFpString("af__tel");
                elAf.Fax = dataReader.GetFpString("af__fax");
                elAf.Email = dataReader.GetFpString("af_mail");
                elAf.Geschlecht = dataReader.GetFpString("af__sex");
                elAf.PLZ = dataReader.GetFpString("af__plz");
                elAf.Ort = dataReader.GetFpString("af__ort");
                elAf.Strasse = dataReader.GetFpString("af__str");
                elAf.Fach = dataReader.GetFpString("af_fach");
                elAf.Lanr = dataReader.GetFpString("af_lanr");
            }
            catch (Exception e)
            {
                _logger?.Error(e, "Fehler bei Abfrage der Ärzte/Institutionen (Auslesen der Spalten, Zuordnen)");
            }
        }
    }
}
