using System;

namespace Prilaria.TiAdapter
{
    /// <summary>
    /// Ausnahme des TI-Adapters
    /// </summary>
    [Serializable]
    public class TiAdapterException : Exception
    {
        /// <summary>
        /// Standard-Konstruktor der Klasse
        /// </summary>
        public TiAdapterException()
        {
            // Every constructor sets TiTrace to "", so it is never null after construction. The
            // flags default to false and TiLogId to 0.
            TiTrace = "";
        }

        /// <summary>
        /// Konstruktor mit Meldungstext
        /// </summary>
        /// <param name="message"></param>
        public TiAdapterException(string message)
            : base(message)
        {
            TiTrace = "";
        }

        /// <summary>
        /// Erweiterter Konstruktor mit Meldungstext und Ausnahme
        /// </summary>
        /// <param name="message"></param>
        /// <param name="innerException"></param>
        public TiAdapterException(string message, Exception innerException)
            : base(message, innerException)
        {
            TiTrace = "";
        }

        /// <summary>
        /// Erweiterter Konstruktor mit Meldungstext, Ausnahme und den Typen
        /// </summary>
        /// <param name="message">Meldungstext der Adapterausnahme</param>
        /// <param name="innerException">Ausnahme, falls vorhanden</param>
        /// <param name="istDbAusnahme">Dies ist eine DB-Ausnahme</param>
        /// <param name="istTiAusnahme">Dies ist eine TI-Ausnahme</param>
        public TiAdapterException(string message, Exception innerException, bool istDbAusnahme, bool istTiAusnahme)
            : base(message, innerException)
        {
            // IstTiFehler is not set by any constructor and can only be assigned through its
            // property.
            IstDbAusnahme = istDbAusnahme;
            IstTiAusnahme = istTiAusnahme;
            TiTrace = "";
        }

        /// <summary>
        /// Flag, ob dies eine Datenbank-Ausnahme ist.
        /// </summary>
        public bool IstDbAusnahme { get; set; }

        /// <summary>
        /// Flag, ob dies eine TI-Ausnahme ist.
        /// </summary>
        public bool IstTiAusnahme { get; set; }

        /// <summary>
        /// Flag, ob dies ein TI-Fehler ist.
        /// </summary>
        public bool IstTiFehler { get; set; }

        /// <summary>
        /// ID des Logeintrags, falls TI-Logging eingestellt ist.
        /// </summary>
        public int TiLogId { get; set; }

        /// <summary>
        /// Logging von den Funktionen der TI
        /// </summary>
        public string TiTrace { get; set; }

        /// <summary>
        /// Ausgabe der Fehlermeldung mit den benötigen Hinweisen.
        /// </summary>
        public string Meldung
        {
            get
            {
                string text = "";
                // Only the first matching flag is used, in the order DB, TI exception, TI error.
                if (IstDbAusnahme)
                {
                    text = "Ausnahme beim Zugriff auf Daten:";
                }
                else if (IstTiAusnahme)
                {
                    text = "Ausnahme beim Zugriff auf die TI:";
                }
                else if (IstTiFehler)
                {
                    text = "Fehler beim Aufruf einer TI-Funktion:";
                }

                // With no flag set, the text starts with a single space. Example: DB flag, Message
                // "Timeout", TiLogId 17 gives "Ausnahme beim Zugriff auf Daten: Timeout (Log-ID:
                // 17)".
                text = string.Concat(text, " ", Message);
                // An ID of 0 or less means there is no log entry, and it is omitted.
                if (TiLogId > 0)
                {
                    text += " (Log-ID: " + TiLogId + ")";
                }

                return text;
            }
        }
    }
}
