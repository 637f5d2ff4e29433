/*
 * Four public logging levels, Fehler through Debug, without CmLoggingSufe's Fatal and Trace.
 */
namespace Prilaria.AccountManager.Interface.Logging
{
    public enum LoggingStufe
    {
        Fehler,
        Warnung,
        Info,
        Debug
    }
}
