/*
 * Holds one process run's outcome; defaults of exit code -1, empty texts and PID 0 let callers
 * treat any non-empty Ausnahme as failure.
 */
using System;
using Prilaria.AccountManager.Interface.Logging;
using System.Security.AccessControl;

namespace Prilaria.AccountManager.Daten
{
    internal class ProzessErgebnis
    {
        public ProzessErgebnis()
        {
            ExitCode = -1;
            Ausgabe = "";
            Fehler = "";
            Ausnahme = "";
            ProzessId = 0;
        }

        public Int32 ExitCode { get; set; }
        public string Ausgabe { get; set; }
        public string Fehler { get; set; }
        public string Ausnahme { get; set; }
        public Int32 ProzessId { get; set; }
    }
}
