using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace Prilaria.Common.Database
{
    /// <summary>
    /// Hilfen für die Visual-FoxPro-Tabellen von Elwin über OleDb. Parameter sind positionell ("?").
    /// Die Verbindung öffnet der Aufrufer. Ein Wert an der Stelle "FROM ?" ist ein Tabellenname (etwa egk_2023):
    /// er kommt in den Befehlstext, die übrigen Werte werden Parameter.
    /// </summary>
    public static class DbUtils
    {
        private static readonly Regex Platzhalter = new Regex(@"(\bFROM\s+)?\?", RegexOptions.IgnoreCase);
        private static readonly Regex Tabellenname = new Regex("^[A-Za-z0-9_]+$");

        public static IDataReader ExecuteQuery(this IDbConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        public static IDataReader ExecuteQueryWithParameters(this IDbConnection connection, string sql, params object[] werte)
        {
            sql = EinsetzenTabellennamen(sql, ref werte);
            var cmd = PrepareCommand(connection, sql, werte.Length);
            FillCommandParameters(cmd, werte);
            return cmd.ExecuteReader();
        }

        public static int ExecuteNonQuery(this IDbConnection connection, string sql)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                return cmd.ExecuteNonQuery();
            }
        }

        public static int ExecuteNonQueryWithParameters(this IDbConnection connection, string sql, params object[] werte)
        {
            sql = EinsetzenTabellennamen(sql, ref werte);
            using (var cmd = PrepareCommand(connection, sql, werte.Length))
            {
                FillCommandParameters(cmd, werte);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Die Tabellen sind mit SET NULL OFF angelegt: nicht genannte Felder bekommen Leerwerte statt NULL.
        /// </summary>
        public static void SetNullsOff(this IDbConnection connection)
        {
            ExecuteNonQuery(connection, "SET NULL OFF");
        }

        /// <summary>
        /// Befehl mit <paramref name="anzahlParameter"/> positionellen Parametern, die FillCommandParameters füllt.
        /// </summary>
        public static IDbCommand PrepareCommand(this IDbConnection connection, string sql, int anzahlParameter)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < anzahlParameter; i++)
            {
                var parameter = cmd.CreateParameter();
                parameter.ParameterName = "p" + i;
                cmd.Parameters.Add(parameter);
            }

            return cmd;
        }

        /// <summary>
        /// Setzt die Parameter des Befehls der Reihe nach; null wird DBNull.
        /// </summary>
        public static void FillCommandParameters(IDbCommand cmd, params object[] werte)
        {
            for (int i = 0; i < werte.Length; i++)
            {
                ((IDataParameter)cmd.Parameters[i]).Value = werte[i] ?? DBNull.Value;
            }
        }

        /// <summary>
        /// Setzt die Werte an den Stellen "FROM ?" als Tabellennamen in den Befehlstext (nur Buchstaben, Ziffern
        /// und "_", sonst ArgumentException) und lässt in <paramref name="werte"/> nur die übrigen Parameter.
        /// </summary>
        private static string EinsetzenTabellennamen(string sql, ref object[] werte)
        {
            var alle = werte;
            var parameter = new List<object>();
            int i = 0;
            string text = Platzhalter.Replace(sql, m =>
            {
                if (i >= alle.Length)
                {
                    return m.Value;
                }
                object wert = alle[i++];
                if (!m.Groups[1].Success)
                {
                    parameter.Add(wert);
                    return m.Value;
                }
                string name = Convert.ToString(wert);
                if (name == null || !Tabellenname.IsMatch(name))
                {
                    throw new ArgumentException("Ungültiger Tabellenname: " + name);
                }
                return m.Groups[1].Value + name;
            });
            for (; i < alle.Length; i++)
            {
                parameter.Add(alle[i]);
            }
            werte = parameter.ToArray();
            return text;
        }
    }
}
