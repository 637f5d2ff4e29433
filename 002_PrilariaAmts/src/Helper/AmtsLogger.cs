/*
 * Adapts IAmtsLogger onto an NLogger created for the given path and workstation as an AMTS
 * project. All public overloads end in one of two private switch methods, which map LoggingStufe
 * to NLogger calls. Levels other than Info, Warnung and Fehler are dropped without output. Plain
 * messages use StandardLevel, which starts at Info.
 */
using System;
using System.Collections.Generic;

using Prilaria.Amts.Interface.Fehler;
using Prilaria.Amts.Interface.Logging;

namespace Prilaria.Amts.Helper {
  public class AmtsLogger : IAmtsLogger {
    private Logger.NLogger _nLogger;

    public AmtsLogger(string elPfad, string platz) {
      StandardLevel = LoggingStufe.Info;
      _nLogger = new Logger.NLogger(elPfad, platz, Logger.Enum.ProjektTyp.AMTS);
    }

    public LoggingStufe StandardLevel { get; set; }

    public void Logeintrag(string nachricht) {
      Logeintrag(nachricht, StandardLevel);
    }

    /// <summary>
    /// Entries with an exception are always written at level Fehler.
    /// </summary>
    public void Logeintrag(string nachricht, Exception ex) {
      Logeintrag(nachricht, ex, LoggingStufe.Fehler);
    }

    public void Logeintrag(string nachricht, LoggingStufe stufe) {
      if (_nLogger != null) {
        switch (stufe) {
          case LoggingStufe.Info:
            _nLogger.Log(Logger.Enum.LogStufe.Info, null, nachricht);
            break;
          case LoggingStufe.Warnung:
            _nLogger.Log(Logger.Enum.LogStufe.Warn, null, nachricht);
            break;
          case LoggingStufe.Fehler:
            _nLogger.Error(nachricht);
            break;
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Puts each error's ToString on its own line, indented by three spaces, under vorspann; a
    /// header with two items gives three lines. fehler must not be null.
    /// </summary>
    public void Logeintrag(string vorspann, IList<IFehlerItem> fehler, LoggingStufe stufe) {
      string logText = vorspann;
      foreach (var fehlerItem in fehler) {
        logText = logText + "\n   " + fehlerItem.ToString();
      }
      Logeintrag(logText, stufe);

    }


    /// <summary>
    /// Same mapping as the public level overload, but hands the exception to NLogger along with the
    /// text.
    /// </summary>
    private void Logeintrag(string nachricht, Exception ex, LoggingStufe stufe) {
      if (_nLogger != null) {
        switch (stufe) {
          case LoggingStufe.Info:
            _nLogger.Log(Logger.Enum.LogStufe.Info, ex, nachricht);
            break;
          case LoggingStufe.Warnung:
            _nLogger.Log(Logger.Enum.LogStufe.Warn, ex, nachricht);
            break;
          case LoggingStufe.Fehler:
            _nLogger.Error(ex, nachricht);
            break;
          default:
            break;
        }
      }

    }
  }
}
