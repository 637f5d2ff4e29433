using System;
using System.Runtime.CompilerServices;

namespace Prilaria.ERezept.Logging
{
    /// <summary>
    /// Interface Logfunktionalität
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// setzen/retournieren des Levels der Logempfindlichkeit
        /// </summary>
        LoggingStufe StandardLevel { get; set; }
        /// <summary>
        /// Log-Eintrag mit Standard-Loglevel
        /// </summary>
        /// <param name="nachricht"></param>
        void Logeintrag(string nachricht);
        /// <summary>
        /// Log-Eintrag mit gewünschten Loglevel
        /// </summary>
        /// <param name="nachricht"></param>
        /// <param name="stufe"></param>
        void Logeintrag(string nachricht, LoggingStufe stufe);
        /// <summary>
        /// Log-Eintrag für einen fehler
        /// </summary>
        /// <param name="nachricht"></param>
        /// <param name="ex"></param>
        void Logeintrag(string nachricht, Exception ex);
        /// <summary>
        /// Eintrag, an welcher stelle eine Methode aufgerufen oder beendet wurde.
        /// </summary>
        /// <param name="istStart"></param>
        /// <param name="methodenName"></param>
        void LogeintragMethode(bool istStart,[CallerMemberName] string methodenName=null);
        /// <summary>
        /// Fehlereinträge innerhalb einer Methode
        /// </summary>
        /// <param name="meldung"></param>
        /// <param name="methodenName"></param>
        void LogeintragMethodeFehler(string meldung,[CallerMemberName] string methodenName=null);
    }

    /// <summary>
    /// Selektionsgrade für loggen bestimmter LogLevel
    /// </summary>
    public enum LoggingStufe { Fehler, Warnung, Info}
}
