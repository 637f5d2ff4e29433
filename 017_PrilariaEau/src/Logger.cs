/*
 * Holds a process-wide ILogger. The static constructor installs a default NLogger, and Init
 * replaces it with one configured for a path and station.
 */
using Prilaria.Logger;
using System.Windows;
using Prilaria.Eau.Helper;
using Prilaria.Logger.Enum;

namespace Prilaria.Eau
{
    public class Logger
    {
        public static ILogger Instance;

        static Logger()
        {
            Instance = new NLogger();
        }

        public static void Init(string elPfad, string station)
        {
            // Any code that copied Instance before this call keeps the old logger.
            Instance = new NLogger(elPfad, station, ProjektTyp.EArztBrief);
        }
    }
}
