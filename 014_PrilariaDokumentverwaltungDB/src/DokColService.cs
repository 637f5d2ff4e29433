/*
 * Reads and writes document collections in the dok_col table, scoping every query and insert to
 * the ElNr of the injected Kontext. Every method expects a connection the caller has already
 * opened. Reads and deletes go through DbUtils with parameterized SQL. Inserts and updates pass a
 * column-to-value dictionary to IQryHelper. The NST methods change no existing row: each appends a
 * row to dokcol, tagged in col_nird with I, R then W, or D.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DataClasses.Enum;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Common.Database;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class DokColService : IDokColService
    {
        /// <summary>
        /// Supplies ElNr, the value every query here filters on and every insert stores in
        /// col_elnr.
        /// </summary>
        private readonly Kontext _kontext;
        private readonly IQryHelper _qryHelper;

        public DokColService(Kontext kontext, IQryHelper qryHelper)
        {
            _kontext = kontext;
            _qryHelper = qryHelper;
        }
        
        /// <summary>
        /// Aufruf um Liste von Collections zu holen
        /// </summary>
        /// <param name="connection">bereist geöffnete Verbindung</param>
        /// <returns>collections</returns>
        public List<Collection> GetCollections(IDbConnection connection)
        {
            var collections = new List<Collection>();
            const string query = "SELECT * FROM dok_col WHERE col_elnr = ?";
            try
            {
                using (IDataReader reader = DbUtils.ExecuteQueryWithParameters(connection, query, _kontext.ElNr))
                {
                    while (reader.Read())
                    {
                        var idx = new CollectionSymbol();
                        // Enum.TryParse sets idx to the default CollectionSymbol when col_symb
                        // holds no matching member name or number, so an unknown stored value
                        // loads as the default instead of throwing; valid values are the names
                        // written by Symbol.ToString() in the insert methods.
                        Enum.TryParse(reader.GetFpString("col_symb"), out idx);

                        // IsSelected always starts as false here, because selection is not stored
                        // in dok_col.
                        collections.Add(new Collection()
                        {
                            Id = reader.GetFpString("col___id"),
                            Name = reader.GetFpString("col_name"),
                            Symbol = idx,
                            IsSelected = false

                        });
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return collections;
        }
        
        /// <summary>
        /// Aufruf um eine Collection zu speichern
        /// </summary>
        /// <param name="connection">bereist geöffnete Verbindung</param>
        /// /// <param name="collection"> zu speicherende Collection</param>
        public void InsertCollection(IDbConnection connection, Collection collection)
        {
            // Symbol is stored by its enum name, which GetCollections parses back, and the row is
            // bound to the context's ElNr rather than to any value carried by the collection.
            var colData = new Dictionary<string, Object>
            {
                {"col___id", collection.Id},
                {"col_name", collection.Name},
                {"col_symb", collection.Symbol.ToString()},
                {"col_elnr", _kontext.ElNr},
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dok_col", connection, colData); 
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aufruf um eine bestehende Collection zu ändern
        /// </summary>
        /// <param name="connection">bereist geöffnete Verbindung</param>
        /// <param name="collection">zu ändernde Collection</param>
        public void UpdateCollection(IDbConnection connection, Collection collection)
        {
            try
            {
                // Only name and symbol change; Id and ElNr serve as the row's key and stay as they
                // are.
                var colData = new Dictionary<string, Object>
                {
                    {"col_name", collection.Name},
                    {"col_symb", collection.Symbol.ToString()},
                };
                
                // The trailing arguments fill the ? placeholders in order, Id then ElNr, so a
                // collection with the same Id under another ElNr is not touched.
                _qryHelper.ExecuteUpdateQry("dok_col", connection, colData, "col___id = ? AND col_elnr = ?", collection.Id, _kontext.ElNr);
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        public void DeleteCollection(IDbConnection connection, Collection collection)
        {
            try
            {
                // Filtering on ElNr as well as Id limits the delete to the current context's row;
                // this method removes no dok_czd rows that link documents to the collection.
                const string delete = "DELETE FROM dok_col WHERE col___id = ? AND col_elnr = ?";
                DbUtils.ExecuteNonQueryWithParameters(connection, delete, collection.Id, _kontext.ElNr);
            }
            catch (Exception)
            {
                throw;
            }
        }


        #region NST Methoden

        public void InsertCollectionNst(IDbConnection connection, Collection collection)
        {
            // Same values as InsertCollection plus col_nird I, but written to dokcol instead of
            // dok_col.
            var colData = new Dictionary<string, Object>
            {
                {"col___id", collection.Id},
                {"col_name", collection.Name},
                {"col_symb", collection.Symbol.ToString()},
                {"col_elnr", _kontext.ElNr},
                {"col_nird", "I"},
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dokcol", connection, colData); 
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void UpdateCollectionNst(IDbConnection connection, Collection collection)
        {
            try
            {
                // The R row carries only the key columns, while the W row inserted after it
                // carries the new name and symbol; both are appended in this order and dok_col
                // itself is left unchanged.
                var oldColData = new Dictionary<string, Object>
                {
                    {"col___id", collection.Id},
                    {"col_elnr", _kontext.ElNr},
                    {"col_nird", "R"}
                };

                var newColData = new Dictionary<string, Object>
                {
                    {"col___id", collection.Id},
                    {"col_elnr", _kontext.ElNr},
                    {"col_name", collection.Name},
                    {"col_symb", collection.Symbol.ToString()},
                    {"col_nird", "W"}
                };
                
                _qryHelper.ExecuteInsertQry("dokcol", connection, oldColData);
                _qryHelper.ExecuteInsertQry("dokcol", connection, newColData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeleteCollectionNst(IDbConnection connection, Collection collection)
        {
            // Deletion is recorded as a D row holding only the key columns; nothing is removed
            // from dok_col or dokcol.
            var colData = new Dictionary<string, Object>
            {
                {"col___id", collection.Id},
                {"col_elnr", _kontext.ElNr},
                {"col_nird", "D"}
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dokcol", connection, colData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
