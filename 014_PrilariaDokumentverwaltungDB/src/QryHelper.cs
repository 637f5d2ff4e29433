/*
 * Turns a column-to-value dictionary into parameterised INSERT and UPDATE statements and runs them
 * through DbUtils on the given connection, returning the affected row count. The placeholders are
 * positional ? marks, so the value array is built in the same dictionary order as the column text.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DB.Contract;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class QryHelper : IQryHelper
    {
        /// <summary>
        /// For keys ver_uuid and ver_vert on table dok_ver the text is INSERT INTO dok_ver
        /// (ver_uuid, ver_vert) VALUES (?, ?), with the two values in that order.
        /// </summary>
        private KeyValuePair<string, object[]> GetInsertQry(string table, System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            var cmdTxt = "INSERT INTO " + table + " (";
            var objectList = new List<object>();

            for (var i = 0; i < dictionary.Count; i++)
                if (i != dictionary.Count - 1)
                    cmdTxt += dictionary.ElementAt(i).Key + ", ";
                else
                    cmdTxt += dictionary.ElementAt(i).Key + ") VALUES (";

            for (var i = 0; i < dictionary.Count; i++)
                if (i != dictionary.Count - 1)
                    cmdTxt += "?, ";
                else
                    cmdTxt += "?)";

            for (var i = 0; i < dictionary.Count; i++) objectList.Add(dictionary.ElementAt(i).Value);

            return new KeyValuePair<string, object[]>(cmdTxt, objectList.ToArray());
        }

        public int ExecuteInsertQry(string table, IDbConnection connection,
            System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            var queryObject = GetInsertQry(table, dictionary);
            return DbUtils.ExecuteNonQueryWithParameters(connection, queryObject.Key, queryObject.Value);
        }

        /// <summary>
        /// Column placeholders come first and whereParams follow, matching the ? marks from left to
        /// right. For grids with keys name, hoch and breit and where name = ?, the text is UPDATE
        /// grids SET name = ?, hoch = ?, breit = ? WHERE name = ?, with four values.
        /// </summary>
        private KeyValuePair<string, object[]> GetUpdateQry(string table, System.Collections.Generic.Dictionary<string, object> dictionary,
            string where, params object[] whereParams)
        {
            var cmdTxt = "UPDATE " + table + " SET ";
            var objectList = new List<object>();

            for (var i = 0; i < dictionary.Count; i++)
                if (i != dictionary.Count - 1)
                    cmdTxt += dictionary.ElementAt(i).Key + " = ?, ";
                else
                    cmdTxt += dictionary.ElementAt(i).Key + " = ? ";

            // where is appended as given, so any values it needs must come as ? placeholders with
            // matching whereParams.
            cmdTxt += "WHERE " + where;

            for (var i = 0; i < dictionary.Count; i++) objectList.Add(dictionary.ElementAt(i).Value);

            for (var i = 0; i < whereParams.Length; i++) objectList.Add(whereParams[i]);

            return new KeyValuePair<string, object[]>(cmdTxt, objectList.ToArray());
        }

        public int ExecuteUpdateQry(string table, IDbConnection connection,
            System.Collections.Generic.Dictionary<string, object> dictionary, string where, params object[] whereParams)
        {
            var queryObject = GetUpdateQry(table, dictionary, where, whereParams);
            return DbUtils.ExecuteNonQueryWithParameters(connection, queryObject.Key, queryObject.Value);
        }
    }
}
