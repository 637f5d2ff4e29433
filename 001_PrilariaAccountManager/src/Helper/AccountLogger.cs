/*
 * Wraps one NLogger, created per instance for the ELWIN path and workplace, and turns the
 * program's LoggingStufe values into its calls. Fehler goes to Error; Warnung, Info and Debug go
 * to the matching LogStufe; any other value goes to Trace. Messages without a level use
 * StandardLevel, and messages with an exception always use Fehler.
 */
using Prilaria.AccountManager.Interface.Logging;
using Prilaria.Logger;
using System;
using System.Runtime.CompilerServices;
using Prilaria.Logger.Enum;

namespace Prilaria.AccountManager.Helper
{
    internal class AccountLogger : IAccountLogger
    {
        private readonly NLogger _nLogger;

        public AccountLogger(string elPfad, string platz)
        {
            // Plain messages are logged at Info unless a caller changes StandardLevel.
            StandardLevel = LoggingStufe.Info;
            _nLogger = new NLogger(elPfad, platz, ProjektTyp.AccountManager);
        }

        public LoggingStufe StandardLevel { get; set; }

        public void Logeintrag(string nachricht)
        {
            Logeintrag(nachricht, StandardLevel);
        }

        public void Logeintrag(string nachricht, Exception ex)
        {
            Logeintrag(nachricht, ex, LoggingStufe.Fehler);
        }

        public void Logeintrag(string nachricht, LoggingStufe stufe)
        {
            if (_nLogger != null)
            {
                switch (stufe)
                {
                    case LoggingStufe.Fehler:
                        _nLogger.Error(nachricht);
                        break;

                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warn, nachricht);
                        break;

                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, nachricht);
                        break;

                    case LoggingStufe.Debug:
                        _nLogger.Log(LogStufe.Debug, nachricht);
                        break;

                    default:
                        _nLogger.Log(LogStufe.Trace, nachricht);
                        break;
                }
            }
        }

        /// <summary>
        /// Private, so exception entries reach it only through the public overload, which fixes the
        /// level to Fehler.
        /// </summary>
        private void Logeintrag(string nachricht, Exception ex, LoggingStufe stufe)
        {
            if (_nLogger != null)
            {
                switch (stufe)
                {
                    case LoggingStufe.Fehler:
                        _nLogger.Error(ex, nachricht);
                        break;

                    case LoggingStufe.Warnung:
                        _nLogger.Log(LogStufe.Warn, ex, nachricht);
                        break;

                    case LoggingStufe.Info:
                        _nLogger.Log(LogStufe.Info, ex, nachricht);
                        break;

                    case LoggingStufe.Debug:
                        _nLogger.Log(LogStufe.Debug, ex, nachricht);
                        break;

                    default:
                        _nLogger.Log(LogStufe.Trace, ex, nachricht);
                        break;
                }
            }
        }

        /// <summary>
        /// The compiler fills methodenName with the calling member. ErstellenKimAccount calling
        /// LogeintragMethode(true) logs "Start von 'ErstellenKimAccount'", and the call with false
        /// logs "'ErstellenKimAccount' beendet", both at Info.
        /// </summary>
        public void LogeintragMethode(bool istStart, [CallerMemberName] string methodenName = null)
        {
            string nachricht = istStart ? "Start von '" + methodenName + "'" : "'" + methodenName + "' beendet";
            Logeintrag(nachricht, LoggingStufe.Info);
        }

        /// <summary>
        /// Uses the same caller-name mechanism, giving for example "Fehler in Methode SetztenRouten
        /// : text", logged at Fehler.
        /// </summary>
        public void LogeintragMethodeFehler(string meldung, [CallerMemberName] string methodenName = null)
        {
            var nachricht = "Fehler in Methode " + methodenName + " : " + meldung;
            Logeintrag(nachricht, LoggingStufe.Fehler);
        }
    }
}
