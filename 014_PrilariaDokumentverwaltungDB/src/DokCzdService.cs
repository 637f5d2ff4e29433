using System;
using System.Collections.Generic;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class DokCzdService : IDokCzdService
    {
        private readonly Kontext _kontext;
        private readonly IQryHelper _qryHelper;
        public DokCzdService(Kontext kontext, IQryHelper qryHelper)
        {
            _kontext = kontext;
            _qryHelper = qryHelper;
        }

        /// <summary>
        /// Reads every dok_czd row whose col___id equals the collection's Id and collects its
        /// col__dok value, so a collection with no rows yields an empty list. The query does not
        /// filter on ElNr.
        /// </summary>
        public List<string> GetCollectionContent(IDbConnection connection, Collection collection)
        {
            const string query = "SELECT * FROM dok_czd WHERE col___id = ?";
            var dokIds = new List<string>();
            try
            {
                using (IDataReader reader = DbUtils.ExecuteQueryWithParameters(connection, query, collection.Id))
                {
                    while (reader.Read())
                    {
                        dokIds.Add(reader.GetFpString("col__dok"));
                    }
                }

                return dokIds;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        /// <summary>
        /// Aufruf um ein Dokument einem Ordner hinzuzufügen
        /// </summary>
        /// <param name="connection">bereist geöffnete Verbindung</param>
        /// <param name="collection"> gewählter Container</param>
        /// <param name="dok"> zu speicherndes Dokument</param>
        public void InsertDokToCollection(IDbConnection connection, Collection collection, Dokument dok)
        {
            try
            {
                // The document is referenced by its DocumentEntryUniqueId, the same value
                // GetCollectionContent returns and DeleteDokFromCollection matches on.
                var czdData = new Dictionary<string, Object>
                {
                    {"col___id", collection.Id},
                    {"col__dok", dok.ContainerEpaDokument.DocumentEntryUniqueId },
                };
                _qryHelper.ExecuteInsertQry("dok_czd", connection, czdData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Aufruf um die Zuordnung eines Dokuments zu einem Ordner zu löschen
        /// </summary>
        /// <param name="connection">bereits geöffnete Verbindung</param>
        /// <param name="collection"> gewählter Container</param>
        /// <param name="dok"> zu löschendes Dokument</param>
        public void DeleteDokFromCollection(IDbConnection connection, Collection collection, Dokument dok)
        {
            try
            {
                var delete = "DELETE FROM dok_czd WHERE col___id = ? AND col__dok = ?";

                // Both the collection Id and the document key must match, so only rows for this
                // one pair are removed and the document's links to other collections remain.
                DbUtils.ExecuteNonQueryWithParameters(connection, delete, collection.Id, dok.ContainerEpaDokument.DocumentEntryUniqueId);
            }
            catch (Exception)
            {
                throw;
            }
        }


        #region NST Methoden

        public void InsertDokToCollectionNst(IDbConnection connection, Collection collection, Dokument dok)
        {
            try
            {
                var czdData = new Dictionary<string, Object>
                {
                    {"col___id", collection.Id},
                    {"col__dok", dok.ContainerEpaDokument.DocumentEntryUniqueId },
                    {"col_nird", "I"},
                };
                _qryHelper.ExecuteInsertQry("dokczd", connection, czdData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DeleteDokFromCollectionNst(IDbConnection connection, Collection collection, Dokument dok)
        {
            try
            {
                // Removal is recorded as an appended D row with the same key pair; no row is
                // deleted from either table.
                var czdData = new Dictionary<string, Object>
                {
                    {"col___id", collection.Id},
                    {"col__dok", dok.ContainerEpaDokument.DocumentEntryUniqueId },
                    {"col_nird", "D"},
                };
                _qryHelper.ExecuteInsertQry("dokczd", connection, czdData);
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
