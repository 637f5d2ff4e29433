using System;
using System.Data;

namespace Prilaria.Common.Database
{
    /// <summary>
    /// Lesen von Visual-FoxPro-Feldern: Zeichenfelder sind rechts mit Leerzeichen aufgefüllt,
    /// Zahlen kommen als decimal, leere Felder als DBNull.
    /// </summary>
    public static class DataReaderExtensions
    {
        /// <summary>
        /// Text ohne die Auffüllung; "" für DBNull.
        /// </summary>
        public static string GetFpString(this IDataReader reader, string spalte)
        {
            object wert = reader[spalte];
            return wert == DBNull.Value ? "" : Convert.ToString(wert).TrimEnd();
        }

        /// <summary>
        /// Datum; DateTime.MinValue für DBNull.
        /// </summary>
        public static DateTime GetFpDate(this IDataReader reader, string spalte)
        {
            return GetSafeValue<DateTime>(reader, spalte);
        }

        public static int GetFpInt(this IDataReader reader, string spalte)
        {
            return GetSafeValue<int>(reader, spalte);
        }

        public static double GetFpDouble(this IDataReader reader, string spalte)
        {
            return GetSafeValue<double>(reader, spalte);
        }

        /// <summary>
        /// Wert in den Typ T gewandelt; default(T) für DBNull.
        /// </summary>
        public static T GetSafeValue<T>(this IDataReader reader, string spalte)
        {
            object wert = reader[spalte];
            if (wert == null || wert == DBNull.Value)
            {
                return default(T);
            }

            if (wert is T passend)
            {
                return passend;
            }

            return (T)Convert.ChangeType(wert, typeof(T));
        }
    }
}
