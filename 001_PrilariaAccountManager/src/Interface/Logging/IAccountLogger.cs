/*
 * Defines the logging contract: messages with or without an explicit level, exceptions, and method
 * start, end and error entries.
 */
using System.Runtime.CompilerServices;

namespace Prilaria.AccountManager.Interface.Logging
{
    public interface IAccountLogger
    {
        LoggingStufe StandardLevel { get; set; }
        void Logeintrag(string nachricht);
        void Logeintrag(string nachricht, LoggingStufe stufe);
        void Logeintrag(string nachricht, System.Exception ex);
        /// <summary>
        /// If methodenName is omitted, the compiler supplies the name of the calling member.
        /// </summary>
        void LogeintragMethode(bool istStart, [CallerMemberName] string methodenName = null);
        void LogeintragMethodeFehler(string meldung, [CallerMemberName] string methodenName = null);
    }
}
