/*
 * Saves and loads grid sizes, given as height and width percentages, in the grids table on the
 * passed connection, with one row per grid name. Saving tries an update through IQryHelper and
 * falls back to an insert. Loading runs one parameterised select per requested name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class GridDataService : IGridDataService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public GridDataService(ILogger logger, IQryHelper qryHelper)
        {
            _logger = logger;
            _qryHelper = qryHelper;
        }

        public void SaveGridDimension(List<GridSize> sizes, IDbConnection elWinLocConnection)
        {
            _logger.Info("SaveGridDimension() gestartet");

            // A null list does nothing, and entries with a blank name are skipped.
            if (sizes == null) return;
            try
            {
                foreach (var size in sizes)
                    if (!string.IsNullOrWhiteSpace(size.Name))
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, object>
                        {
                            { "name", size.Name },
                            { "hoch", size.HeightPercent },
                            { "breit", size.WidthPercent }
                        };

                        // Rows with this name are updated first. When none changed, the name is
                        // new and a row is inserted, so repeated saves do not duplicate a name.
                        // The dictionary also sets name to its own value.
                        var changedRows = _qryHelper.ExecuteUpdateQry("grids", elWinLocConnection, dictionary, $"name = ?", size.Name);

                        if (changedRows < 1)
                            _qryHelper.ExecuteInsertQry("grids", elWinLocConnection, dictionary);
                    }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern der Grid-Groessen.");
                throw;
            }
        }

        /// <summary>
        /// Returns sizes only for names that have rows, in the order of names. A name with several
        /// rows gives several entries. Each entry's Name comes from the argument, not from the row.
        /// Errors are logged and rethrown.
        /// </summary>
        public List<GridSize> GetGridDimensions(IDbConnection elWinLocConnection, params string[] names)
        {
            _logger.Info("GetGridDimensions() gestartet");

            var returnSizes = new List<GridSize>();
            try
            {
                var qry = $"SELECT * FROM grids WHERE name = ?";
                foreach (var name in names)
                {
                    using (var reader = DbUtils.ExecuteQueryWithParameters(elWinLocConnection, qry, name))
                    {
                        while (reader.Read())
                        {
                            var heigthPercent = reader.GetFpDouble("hoch");
                            var widthPercent = reader.GetFpDouble("breit");
                            returnSizes.Add(new GridSize { Name = name, HeightPercent = heigthPercent, WidthPercent = widthPercent });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Laden der Grid-Groessen aus der Datenbank.");
                throw;
            }
            return returnSizes;
        }
    }
}
