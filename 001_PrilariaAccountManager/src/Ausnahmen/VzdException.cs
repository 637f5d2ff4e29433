using System;

namespace Prilaria.AccountManager.Ausnahmen
{
    /// <summary>
    /// Fehler bei der Abfrage des Verzeichnisdienstes (VZD)
    /// </summary>
    [Serializable]
    class VzdException : AccountManagerException
    {
        public VzdException(string message, Exception inner) : base(message, inner)
        {
            KimAdresse = "";
        }

        /// <summary>
        /// Die KIM-Adresse, nach der gesucht wurde
        /// </summary>
        public string KimAdresse { get; set; }
    }
}
