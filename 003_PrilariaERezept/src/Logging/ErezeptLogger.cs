/*
 * Implements ILogger by forwarding messages to a Prilaria NLogger and mapping each LoggingStufe to
 * an NLogger call. The one-argument overload uses StandardLevel, which the chosen constructor
 * sets: Fehler for the parameterless logger and Info for the path-and-place logger. The public
 * overload that takes an exception logs at Fehler. The method-tracing helpers build their text
 * from the calling member's name.
 */
using Prilaria.Logger.Enum;
using System;
using System.Runtime.CompilerServices;

namespace Prilaria.ERezept.Logging
{
    /// <summary>
    /// Logger-Klasse, die für das WPF-Projekt genutzt wird.
    /// </summary>
    internal class ErezeptLogger : ILogger
    {
        /// <summary>
        /// Created by both constructors; every entry is written through it.
        /// </summary>
        private Prilaria.Logger.NLogger _nLogger;

        public ErezeptLogger()
        {
            // Without arguments, the NLogger is built with its own defaults, and plain entries
            // count as errors.
            StandardLevel = LoggingStufe.Fehler;
            _nLogger = new Prilaria.Logger.NLogger();
        }
        public ErezeptLogger(string elPfad, string platz)
        {
            StandardLevel = LoggingStufe.Info;
            // elPfad and platz are passed unchanged to NLogger together with
            // ProjektTyp.AdapterXml; plain entries here are logged as Info.
            _nLogger = new Prilaria.Logger.NLogger(elPfad, platz, ProjektTyp.AdapterXml);
        }

        /// <summary>
        /// Der Standardlevel-Eintrag.
        /// </summary>
        public LoggingStufe StandardLevel { get; set; }

        /// <summary>
        /// Erzeugt einen Logeintrag mit Standardlevel.
        /// </summary>
        /// <param name="nachricht">Log-Nachricht.</param>
        public void Logeintrag(string nachricht)
        {
            // StandardLevel has a public setter, so it is read anew on each call.
            Logeintrag(nachricht, StandardLevel);
        }

        /// <summary>
        /// Erzeugt einen Fehler-Eintrag.
        /// </summary>
        /// <param name="nachricht">Log-Nachricht.</param>
        /// <param name="ex">Exception.</param>
        public void Logeintrag(string nachricht, Exception ex)
        {
            // An entry that carries an exception is logged as an error.
            Logeintrag(nachricht, ex, LoggingStufe.Fehler);
        }

        /// <summary>
        /// Erzeugt einen Logeintrag mit der angegeben Logging-Stufe.
        /// </summary>
        /// <param name="nachricht">Log-Nachricht.</param>
        /// <param name="stufe">Stufe des Logeintrags.</param>
        public void Logeintrag(string nachricht, LoggingStufe stufe)
        {
            if (_nLogger != null)
            {
                // Info and Warnung go to NLogger.Log with the matching LogStufe and no exception,
                // while Fehler goes to NLogger.Error. Any other LoggingStufe value writes nothing.
                switch(stufe)
                {
                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, null, nachricht);
                        break;
                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warnung, null, nachricht);
                        break;
                    case LoggingStufe.Fehler:
                        _nLogger.Error(nachricht);
                        break;
                }               
            }
        }

        /// <summary>
        /// Lorgiert einen Eintrag mit der angegebene Schwere.
        /// </summary>
        /// <param name="nachricht">Log-Nachricht.</param>
        /// <param name="ex">Exception.</param>
        /// <param name="stufe">Gewünschte Logging-Stufe.</param>
        private void Logeintrag(string nachricht, Exception ex, LoggingStufe stufe)
        {
            if (_nLogger != null)
            {
                // Same mapping as the overload without an exception, but the exception is passed
                // on to NLogger.
                switch (stufe)
                {
                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, ex, nachricht);
                        break;
                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warnung, ex, nachricht);
                        break;
                    case LoggingStufe.Fehler:
                        _nLogger.Error(ex, nachricht);
                        break;
                }                
            }
        }

        /// <summary>
        /// The compiler fills methodenName with the caller's member name. For example, a call from
        /// Laden with istStart true gives "Start von 'Laden'", and with false gives "'Laden'
        /// beendet". These entries are always logged at Info, regardless of StandardLevel.
        /// </summary>
        public void LogeintragMethode(bool istStart, [CallerMemberName] string methodenName = null)
        {
            var nachricht = istStart ? $"Start von '{methodenName}'" : $"'{methodenName}' beendet";
            Logeintrag(nachricht, LoggingStufe.Info);
        }

        public void LogeintragMethodeFehler(string meldung, [CallerMemberName] string methodenName = null)
        {
            // For example, meldung "Timeout" from Laden gives "Fehler in Methode Laden : Timeout",
            // logged as an error with no exception object.
            var nachricht = $"Fehler in Methode {methodenName} : {meldung}";
            Logeintrag(nachricht, LoggingStufe.Fehler);
        }
    }
}
