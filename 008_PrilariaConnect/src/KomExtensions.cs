/*
 * Derives folder paths below ElPfad from an IKontext; none of them creates a directory. Most paths
 * carry a mandant suffix that is empty for mandant "A" and the mandant text otherwise. For
 * example, "A" uses Data while "B" uses DataB.
 */
using System;
using System.IO;
using Prilaria.Connect.Common.Helper;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Data;
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect
{
    public static class KomExtensions
    {
        public static string GetSuffix(this IKontext kontext)
        {
            return kontext.Mandant == "A" ? "" : $"{kontext.Mandant}";
        }

        public static string GetDataPath(this IKontext kontext)
        {
            return Path.Combine(kontext.ElPfad, $"Data{kontext.GetSuffix()}");
        }

        public static string GetNstDataPath(this IKontext kontext)
        {
            return Path.Combine(kontext.ElPfad, $"NST{kontext.GetSuffix()}");
        }

        public static string GetConnectPath(this IKontext kontext)
        {
            return Path.Combine(kontext.ElPfad, "Connect");
        }

        public static string GetConnectDataPath(this IKontext kontext)
        {
            return Path.Combine(kontext.ElPfad, "Connect", $"Data{kontext.GetSuffix()}");
        }

        public static string GetConnectAccountPath(this IKontext kontext, string account)
        {
            return Path.Combine(kontext.GetConnectDataPath(), account);
        }


        /// <summary>
        /// Each Station gets its own temp subfolder under Connect\\temp, and the folder is not
        /// mandant-specific.
        /// </summary>
        public static string GetConnectTempPath(this IKontext kontext)
        {
            return Path.Combine(kontext.ElPfad, "Connect", $"temp", kontext.Station);
        }

        /// <summary>
        /// The quarter folder is the four-digit year, an underscore, and the TimeHelper.GetQuartal
        /// value. For mandant B with quarter value 2 this gives
        /// KVCFilesB\\eArztbrief\\&lt;year&gt;_2.
        /// </summary>
        public static string GetKVCFilesPath(this IKontext kontext, DateTime referenzdatum)
        {
            var quartalOrdnerName = $@"{referenzdatum.Year.ToString("0000")}_{TimeHelper.GetQuartal(referenzdatum).ToString()}";
            return Path.Combine(kontext.ElPfad, $"KVCFiles{kontext.GetSuffix()}", @"eArztbrief", quartalOrdnerName);

        }
    }
}
