/*
 * Contract for writing log entries: a plain message, a message with an exception, one with an
 * explicit level, or a lead text followed by error items.
 */
using System;
using System.Collections.Generic;
using Prilaria.Amts.Interface.Fehler;

namespace Prilaria.Amts.Interface.Logging {
  /// <summary>
  /// Schreibt Einträge in die Logdatei des AMTS-Moduls.
  /// </summary>
  public interface IAmtsLogger {
    LoggingStufe StandardLevel { get; set; }
    void Logeintrag(string nachricht);
    void Logeintrag(string nachricht, Exception ex);
    void Logeintrag(string nachricht, LoggingStufe stufe);
    void Logeintrag(string vorspann, IList<IFehlerItem> fehler, LoggingStufe stufe);
  }
}
