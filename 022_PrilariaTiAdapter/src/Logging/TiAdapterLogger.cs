using Prilaria.Logger;
using Prilaria.Logger.Enum;
using System;
using System.Runtime.CompilerServices;

namespace Prilaria.TiAdapter.Logging
{
    /// <summary>
    /// Data of a single logged connector call. Every string starts as "" so that no property is
    /// null on a new instance.
    /// </summary>
    internal class Logeintrag
    {
        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public Logeintrag()
        {
            Id = 0;
            KonnektorId = 0;
            Ergebnis = "";
            MessageId = "";
            Methode ="";
            Parameter = "";
            // DateTime.MinValue marks that no server time has been set.
            ServerZeit = DateTime.MinValue;
            Trace = "";
        }

        /// <summary>
        /// Nummerischer Schlüssel des Reignisses
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Kennzeichen, mit welchem Konnektor gearbeitet wurde
        /// </summary>
        public int KonnektorId { get; set; }

        /// <summary>
        /// Ergebnis der Operation
        /// </summary>
        public string Ergebnis { get; set; }

        /// <summary>
        /// ID des Ereignisses
        /// </summary>
        public string MessageId { get; set; }

        /// <summary>
        /// Name der aufgerufenen Methode des Konnektors.
        /// </summary>
        public string Methode { get; set; }

        /// <summary>
        /// Parameter des Aufrufs vom Konnektors.
        /// </summary>
        public string Parameter { get; set; }

        /// <summary>
        /// Zeitpunkt des Ereignisses
        /// </summary>
        public DateTime ServerZeit { get; set; }

        /// <summary>
        /// Trace im Fehlerfall
        /// </summary>
        public string Trace { get; set; }
    }

    /// <summary>
    /// Verwendung eines Logging-Modules
    /// </summary>
    internal class TiAdapterLogger : IAdapterLogger
    {
        private NLogger _nLogger;

        /// <summary>
        /// Initialisierung des Logers
        /// </summary>
        /// <param name="elPfad">Verzeichnis, in dem die LogDaten gespeichert werden sollen.</param>
        /// <param name="platz">Name des Arbeitsplatz</param>
        public TiAdapterLogger(string elPfad, string platz)
        {
            // Info applies until a caller changes StandardLevel. The level is read on each call,
            // so a change affects later entries.
            StandardLevel = LoggingStufe.Info;
            _nLogger = new NLogger(elPfad, platz, ProjektTyp.LogundLP);
        }

        /// <summary>
        /// Standardstufe des Eintrag.
        /// </summary>
        public LoggingStufe StandardLevel { get; set; }

        /// <summary>
        /// Logeintrag mit Standardschwere schreiben.
        /// </summary>
        /// <param name="nachricht"></param>
        public void Logeintrag(string nachricht)
        {
            // Uses the level that is current at the time of the call.
            Logeintrag(nachricht, StandardLevel);
        }

        /// <summary>
        /// Logeintrag mit Fehlerstufe wegen einer Ausnahme
        /// </summary>
        /// <param name="nachricht"></param>
        public void Logeintrag(string nachricht, Exception ex)
        {
            // Entries with an exception are always written at the Fehler level.
            Logeintrag(nachricht, ex, LoggingStufe.Fehler);
        }

        /// <summary>
        /// Logeintrag schreiben.
        /// </summary>
        /// <param name="nachricht"></param>
        /// <param name="stufe"></param>
        public void Logeintrag(string nachricht, LoggingStufe stufe)
        {
            // Without a logger instance, the entry is dropped without an error.
            if (_nLogger != null)
            {
                // Levels other than the three listed write nothing.
                switch (stufe)
                {
                    case LoggingStufe.Fehler:
                        _nLogger.Error(nachricht);
                        break;
                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warning, null, nachricht);
                        break;
                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, null, nachricht);
                        break;
                }
            }
        }

        /// <summary>
        /// Logeintrag mit Ausnnahme schreiben.
        /// </summary>
        /// <param name="nachricht"></param>
        /// <param name="stufe"></param>
        private void Logeintrag(string nachricht, Exception ex, LoggingStufe stufe)
        {
            if (_nLogger != null)
            {
                switch (stufe)
                {
                    case LoggingStufe.Fehler:
                        // The Fehler level uses Error, passing both the exception and the message.
                        _nLogger.Error(ex, nachricht);
                        break;
                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warning, ex, nachricht);
                        break;
                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, ex, nachricht);
                        break;
                }
            }
        }

        /// <summary>
        /// Logeintrag für den Start oder Ende einer Methode
        /// </summary>
        /// <param name="istStart"></param>
        /// <param name="methodenName"></param>
        public void LogeintragMethode(bool istStart, [CallerMemberName]string methodenName = null)
        {
            string msg;
            if (istStart)
                msg = "Start von '" + methodenName + "'";
            else
                msg = "'" + methodenName + "' beendet";

            // Method start and end are always logged at Info, regardless of StandardLevel.
            Logeintrag(msg, LoggingStufe.Info);
        }

        /// <summary>
        /// Logeintrag für die Ausnahme in einer Methode
        /// </summary>
        /// <param name="methodenName"></param>
        public void LogeintragMethodeFehler(string meldung, [CallerMemberName]string methodenName = null)
        {
            string msg;

            // Example: "Fehler in Methode Laden : Timeout".
            msg = "Fehler in Methode " + methodenName + " : " + meldung;

            // Only the text is logged here, with no exception object attached.
            Logeintrag(msg, LoggingStufe.Fehler);
        }
    }
}
