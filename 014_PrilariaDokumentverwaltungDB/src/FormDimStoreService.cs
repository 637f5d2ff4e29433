/*
 * Stores window positions and sizes, and creates local tables, in a Visual FoxPro database reached
 * through the VFPOLEDB provider at Kontext.ElWinLocPfad. Each method opens its own connection from
 * GetLocalConnection and disposes it when done. Errors are logged and swallowed, so callers get
 * default values or no change instead of an exception.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using Prilaria.Common.Database;
using Prilaria.Common.Wpf;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class FormDimStoreService : IFormDimStore
    {
        private Kontext _kontext;
        private ILogger _logger;

        public FormDimStoreService(Kontext kontext, ILogger logger)
        {
            _kontext = kontext;
            _logger = logger;
        }

        /// <summary>
        /// An empty Rect is not stored. LoadDim, run on a second connection, decides between insert
        /// and update. If it returns Rect.Empty there is no row for formName yet, so a row is
        /// inserted; otherwise the existing row is updated. Parameters follow the order of the ?
        /// placeholders in each statement, which is why formName comes first in the insert and last
        /// in the update.
        /// </summary>
        public void SaveDim(string formName, Rect dimension, bool maximized)
        {
            if (dimension.IsEmpty)
                return;

            try
            {
                using (var connection = GetLocalConnection())
                {
                    connection.Open();
                    var olddim = LoadDim(formName);
                    if (olddim.Item1.IsEmpty)
                        DbUtils.ExecuteNonQueryWithParameters(connection,
                            "INSERT INTO hzvformdim (formname, height, width, top, left, max) VALUES (?, ?, ?, ?, ?, ?)",
                                    formName, dimension.Height, dimension.Width, dimension.Top, dimension.Left, maximized);
                    else
                        DbUtils.ExecuteNonQueryWithParameters(connection,
                            "UPDATE hzvformdim SET hzvformdim.height = ?, hzvformdim.width = ?, hzvformdim.top = ?, hzvformdim.left = ?, hzvformdim.max = ? WHERE hzvformdim.formname = ?",
                                    dimension.Height, dimension.Width, dimension.Top, dimension.Left, maximized, formName);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Returns Rect.Empty and false when no row matches or reading fails. With several matching
        /// rows the last one wins. Stored values are read as int and rebuilt in the order left,
        /// top, width, height.
        /// </summary>
        public Tuple<Rect, bool> LoadDim(string formName)
        {
            Rect dimension = Rect.Empty;
            bool maximized = false;
            try
            {
                using (var connection = GetLocalConnection())
                {
                    connection.Open();
                    IDataReader reader =
                       DbUtils.ExecuteQueryWithParameters(connection, "SELECT * FROM hzvformdim WHERE formname = ?", formName);
                    while (reader.Read())
                    {
                        var heigth = reader.GetSafeValue<int>("height");
                        var width = reader.GetSafeValue<int>("width");
                        var top = reader.GetSafeValue<int>("top");
                        var left = reader.GetSafeValue<int>("left");
                        dimension = new Rect(left, top, width, heigth);
                        maximized = reader.GetSafeValue<bool>("max");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
            return new Tuple<Rect, bool>(dimension, maximized);
        }

        /// <summary>
        /// Runs a FoxPro script through the provider's ExecScript procedure. It creates the free
        /// table hzvformdim with a 16-character form name, integer size and position columns and a
        /// logical max flag, indexed on formname. SET NULL OFF makes the new columns reject null.
        /// </summary>
        public void CreateLeistungHzVFormDimTabelle()
        {
            try
            {
                using (var connection = GetLocalConnection())
                {
                    connection.Open();
                    var cmd = new OleDbCommand
                    {
                        Connection = connection
                    };
                    var myScript =
                        "SET NULL OFF\r\n                                        CREATE TABLE hzvformdim FREE ;\r\n                                        (formname C(16), height I, width I, top I, left I, max L)\r\n                                        INDEX ON formname TAG FORMNAME";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "ExecScript";
                    cmd.Parameters.Add("myScript", OleDbType.Char).Value = myScript;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Creates a free table grids in the same way, with a 20-character name and numeric hoch
        /// and breit columns, indexed on name. These are the columns GridDataService reads and
        /// writes.
        /// </summary>
        public void CreateGridTabelle()
        {
            try
            {
                using (var connection = GetLocalConnection())
                {
                    connection.Open();
                    var cmd = new OleDbCommand
                    {
                        Connection = connection
                    };
                    var myScript =
                        "SET NULL OFF\r\n                                        CREATE TABLE grids FREE ;\r\n                                        (name C(20), hoch N, breit N)\r\n                                        INDEX ON name TAG NAME";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "ExecScript";
                    cmd.Parameters.Add("myScript", OleDbType.Char).Value = myScript;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Erstellen der Grids-Tabelle");
            }
        }

        /// <summary>
        /// The connection is returned unopened, and the caller must open and dispose it.
        /// </summary>
        public OleDbConnection GetLocalConnection()
        {
            return new OleDbConnection(
                "Provider=VFPOLEDB.1;" +
                $"Data Source={_kontext.ElWinLocPfad};" +
                "Collating Sequence=GENERAL;");
        }
    }
}
