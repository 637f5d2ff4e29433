/*
 * Declares six logging levels in order, Fatal as zero, Trace as five.
 */
using Prilaria.AccountManager.Daten;

namespace Prilaria.AccountManager.Bo
{
    internal enum CmLoggingSufe
    {
        Fatal, Fehler, Warnung, Info, Debug, Trace
    }
}
