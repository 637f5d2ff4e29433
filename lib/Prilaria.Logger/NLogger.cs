using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using Prilaria.Logger.Enum;

namespace Prilaria.Logger
{
    /// <summary>
    /// ILogger auf NLog. Mit ElPfad schreibt er in eine Tagesdatei unter ElPfad (Logs\&lt;Projekt&gt;\...),
    /// ohne ElPfad über die NLog-Konfiguration der Anwendung (NLog.config).
    /// </summary>
    public class NLogger : ILogger
    {
        private const string Layout = "${longdate}|${level:uppercase=true}|${event-properties:station}|${message}${onexception:|${exception:format=tostring}}";

        private readonly NLog.Logger _logger;
        private readonly string _station;

        /// <summary>
        /// Logger mit den Vorgaben von NLog (Konfiguration der Anwendung).
        /// </summary>
        public NLogger()
        {
            _logger = LogManager.GetLogger("Prilaria");
        }

        /// <summary>
        /// Logger für ein Projekt: ElPfad\Logs\&lt;ProjektTyp&gt;\&lt;ProjektTyp&gt;_${shortdate}.log.
        /// </summary>
        public NLogger(string elPfad, string station, ProjektTyp projektTyp)
            : this(elPfad, station, @"Logs\" + projektTyp + @"\" + projektTyp + "_${shortdate}.log")
        {
        }

        /// <summary>
        /// Logger mit eigenem Dateimuster relativ zu ElPfad (NLog-Layout, z.B. Logs\MessageBox\mbox_${shortdate}.log).
        /// </summary>
        public NLogger(string elPfad, string station, string logPath)
        {
            _station = station;
            string pfad = Path.Combine(elPfad ?? "", logPath.Replace('\\', Path.DirectorySeparatorChar));
            var config = new LoggingConfiguration();
            // Mehrere Instanzen und Arbeitsplätze schreiben in dieselbe Datei unter ElPfad: die Datei
            // wird je Eintrag geöffnet und wieder geschlossen.
            var datei = new FileTarget("datei") { FileName = pfad, Layout = Layout, Encoding = System.Text.Encoding.UTF8, KeepFileOpen = false };
            config.AddRule(NLog.LogLevel.Trace, NLog.LogLevel.Fatal, datei);
            var factory = new LogFactory { Configuration = config };
            _logger = factory.GetLogger(station ?? "Prilaria");
        }

        public void Error(string nachricht)
        {
            Log(LogStufe.Error, null, nachricht);
        }

        public void Error(Exception ex)
        {
            Log(LogStufe.Error, ex, ex?.Message);
        }

        public void Error(Exception ex, string nachricht)
        {
            Log(LogStufe.Error, ex, nachricht);
        }

        public void Info(string nachricht)
        {
            Log(LogStufe.Info, null, nachricht);
        }

        public void Debug(string nachricht)
        {
            Log(LogStufe.Debug, null, nachricht);
        }

        public void Log(LogStufe stufe, string nachricht)
        {
            Log(stufe, null, nachricht);
        }

        public void Log(LogStufe stufe, Exception ex, string nachricht)
        {
            var eintrag = LogEventInfo.Create(ZuNLog(stufe), _logger.Name, ex, null, nachricht);
            eintrag.Properties["station"] = _station;
            _logger.Log(eintrag);
        }

        private static NLog.LogLevel ZuNLog(LogStufe stufe)
        {
            switch (stufe)
            {
                case LogStufe.Trace: return NLog.LogLevel.Trace;
                case LogStufe.Debug: return NLog.LogLevel.Debug;
                case LogStufe.Info: return NLog.LogLevel.Info;
                case LogStufe.Warn: return NLog.LogLevel.Warn;
                default: return NLog.LogLevel.Error;
            }
        }
    }
}
