/*
 * Log levels for IAmtsLogger: error, warning and information.
 */
namespace Prilaria.Amts.Interface.Logging {
  public enum LoggingStufe {
    Fehler,
    Warnung,
    Info
  }
}
