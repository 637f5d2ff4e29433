/*
 * Log severity levels, numbered in declaration order: Fehler 0, Warnung 1, Info 2.
 */
namespace Prilaria.TiAdapter.Logging
{
    public enum LoggingStufe
    {
        Fehler,
        Warnung,
        Info,
    }
}
