/*
 * Static facade over the Prilaria NLogger that the connector client writes through. Init must run
 * first; until it has run, every Write call is silently dropped. Each Write maps the local
 * LogLevel onto the logger, sending Fehler to Error and the other levels to Log with the matching
 * LogStufe.
 */
using System;
using Prilaria.Logger;
using Prilaria.Logger.Enum;

namespace Prilaria.TI.Konnektor
{
    public static class Logger
    {
        /// <summary>
        /// Null until Init runs; a later Init replaces the instance.
        /// </summary>
        private static ILogger _logger;


        /// <summary>
        /// Path and station are used only when both are non-blank; otherwise the parameterless
        /// NLogger is created.
        /// </summary>
        public static void Init(string elPfad, string station)
        {
            if (!String.IsNullOrWhiteSpace(elPfad) && !String.IsNullOrWhiteSpace(station))
            {
                _logger = new Prilaria.Logger.NLogger(elPfad, station, ProjektTyp.KonnektorClient);
            }
            else
            {
                _logger = new Prilaria.Logger.NLogger();
            }
        }

        /// <summary>
        /// LogLevel.None, and any value the switch does not list, writes nothing. Exceptions from
        /// the underlying logger reach the caller, unlike in the overload that takes an exception.
        /// </summary>
        public static void Write(string Message, LogLevel errLevel)
        {
            if (_logger != null)
            {
                switch (errLevel)
                {
                    case LogLevel.None:
                        break;
                    case LogLevel.Fehler:
                        {
                            _logger.Error(Message);
                            break;
                        }
                    case LogLevel.Warnung:
                        {
                            _logger.Log(LogStufe.Warnung, Message);
                            break;
                        }
                    case LogLevel.Info:
                        {
                            _logger.Log(LogStufe.Info, Message);
                            break;
                        }
                    case LogLevel.Debug:
                        {
                            _logger.Log(LogStufe.Debug, Message);
                            break;
                        }
                }                
            }
        }

        /// <summary>
        /// Uses the same level mapping as the overload above and passes the exception along. A
        /// failure inside the logger is caught and only its message is printed to the console, so
        /// it does not reach the caller.
        /// </summary>
        public static void Write(string Message, Exception e, LogLevel errLevel)
        {
            if (_logger != null)
            {
                try
                {
                    switch (errLevel)
                    {
                        case LogLevel.None:
                            break;
                        case LogLevel.Fehler:
                            {
                                _logger.Error(e, Message);
                                break;
                            }
                        case LogLevel.Warnung:
                            {
                                _logger.Log(LogStufe.Warnung, e, Message);
                                break;
                            }
                        case LogLevel.Info:
                            {
                                _logger.Log(LogStufe.Info, e, Message);
                                break;
                            }
                        case LogLevel.Debug:
                            {
                                _logger.Log(LogStufe.Debug, e, Message);
                                break;
                            }
                    }
                }
                catch (Exception logEx)
                {
                    Console.WriteLine(logEx.Message);
                }
            }

        }
    }
}
