/*
 * Derives installation directories from a Kontext by combining ElPfad with per-Mandant folder
 * names. Mandant "A" adds no suffix and any other Mandant is appended, so with ElPfad "X" and
 * Mandant "B" GetDataPath returns "X\DataB". Connect and its temp folder are shared across
 * Mandanten.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Contexts;
using Prilaria.Eau.Helper;

namespace Prilaria.Eau
{
    public static class KomExtensions
    {
        public static string GetSuffix(this Kontext kontext)	    
        {
            // Kontext declares an instance GetSuffix with the same signature. C# prefers instance
            // methods over extensions, so kontext.GetSuffix() calls elsewhere in this class reach
            // the Kontext method.
            return kontext.Mandant == "A" ? "" : kontext.Mandant;
        }

        public static string GetDataPath(this Kontext kontext)
        {
            return Path.Combine(kontext.ElPfad,"Data" + kontext.GetSuffix());
        }

        public static string GetNstDataPath(this Kontext kontext)
        {
            return Path.Combine(kontext.ElPfad,"NST" + kontext.GetSuffix());
        }

        public static string GetConnectPath(this Kontext kontext)
        {
            return Path.Combine(kontext.ElPfad, "Connect");
        }

        public static string GetConnectDataPath(this Kontext kontext)
        {
            return Path.Combine(GetConnectPath(kontext), "Data" + kontext.GetSuffix());
        }

        public static string GetConnectAccountPath(this Kontext kontext, string account)
        {
            return Path.Combine(GetConnectDataPath(kontext), account);
        }

        public static string GetConnectTempPath(this Kontext kontext)
        {
            // The temp folder is split by Station, so different stations do not share temp files.
            return Path.Combine(GetConnectPath(kontext), "temp", kontext.Station); 
        }

        public static string GetKVCFilesPath(this Kontext kontext, DateTime referenzdatum)
        {
            var quartal = TimeHelper.GetQuartal(referenzdatum);
            // The year is zero-padded to four digits, giving folders such as "<jahr>_<quartal>"
            // grouped by the quarter that TimeHelper computes.
            var jahr = string.Format("{0:0000}", referenzdatum.Year);
            return Path.Combine(kontext.ElPfad, "KVCFiles" + kontext.GetSuffix(), "eArztbrief", $"{jahr}_{quartal}");
        }
        
    }
}
