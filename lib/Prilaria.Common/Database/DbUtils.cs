using System;
using System.Data;

namespace Prilaria.Common.Database
{
    /// <summary>
    /// Hilfen für die Visual-FoxPro-Tabellen von Elwin über OleDb. Parameter sind positionell ("?").
    /// Die Verbindung öffnet der Aufrufer.
    /// </summary>
    public static class DbUtils
    {
        public static IDataReader ExecuteQuery(this IDbConnection connection, string sql)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            return cmd.ExecuteReader();
        }

        public static IDataReader ExecuteQueryWithParameters(this IDbConnection connection, string sql, params object[] werte)
        {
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
    }
}
