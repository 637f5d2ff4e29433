/*
 * Sends the dialog's info, warning and error messages to one NLogger, which the constructor builds
 * from the EL path and the workstation.
 */
using System;
using Prilaria.Logger;
using Prilaria.Logger.Enum;

namespace Prilaria.Konfigurationsdialog.Logging
{
    /// <summary>
    /// IKonfigurationLogger on Prilaria.Logger: one file a day under ElPfad\Logs\Konfigurationsdialog.
    /// </summary>
    public class KonfigurationLogger : IKonfigurationLogger
    {
        private readonly ILogger _logger;

        public KonfigurationLogger(string elPfad, string arbeitsplatz)
        {
            // ${shortdate} is an NLog layout that is filled in at each write, so entries go to a
            // new file when the date changes.
            _logger = new NLogger(elPfad, arbeitsplatz, @"Logs\Konfigurationsdialog\Konfigurationsdialog_${shortdate}.log");
        }

        public void Info(string nachricht)
        {
            _logger.Info(nachricht);
        }

        public void Warnung(string nachrichtt)
        {
            _logger.Log(LogStufe.Warnung, nachrichtt);
        }

        public void Fehler(Exception ex, string nachricht, bool istFatal)
        {
            _logger.Error(ex, nachricht);
        }
    }
}
