/*
 * Declares the adapter's logging contract: plain messages, messages with a LoggingStufe or an
 * exception, and entries marking a method's start, end or failure.
 */
using System.Runtime.CompilerServices;

namespace Prilaria.TiAdapter.Logging
{
    public interface IAdapterLogger
    {
        LoggingStufe StandardLevel { get; set; }

        void Logeintrag(string nachricht);
        void Logeintrag(string nachricht, LoggingStufe stufe);
        void Logeintrag(string nachricht, System.Exception ex);
        /// <summary>
        /// CallerMemberName lets the compiler fill in the calling member's name when methodenName
        /// is omitted.
        /// </summary>
        void LogeintragMethode(bool istStart, [CallerMemberName] string methodenName = null);
        void LogeintragMethodeFehler(string meldung, [CallerMemberName] string methodenName = null);
    }
}
