/*
 * Logging calls used by the managers; Fehler also takes the exception and a fatal flag.
 */
using System;

namespace Prilaria.Konfigurationsdialog.Logging
{
    public interface IKonfigurationLogger
    {
        void Info(string nachricht);
        void Warnung(string nachrichtt);
        void Fehler(Exception ex, string nachricht, bool istFatal);
    }
}
