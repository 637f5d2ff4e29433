/*
 * Every lookup reads one static table that is filled when the type is first used.
 * GetBundeslandByOkv only reads from it.
 */
using System.Collections.Generic;
using x.common.Net.Enums;

namespace x.common.Net.DataHelpers
{
    /// <summary>
    /// Ordnet die OKV (Nummer des KV-Bereichs) ihrem Bundesland zu.
    /// </summary>
    public static class BundeslaenderOkvHelper
    {
        /// <summary>
        /// Two keys, 20 and 38, both map to NordrheinWestfalen, so a state cannot always be turned
        /// back into a single number. Each other state has exactly one key.
        /// </summary>
        private static readonly Dictionary<int, BundeslaenderEnum> _bundeslaender = new Dictionary<int, BundeslaenderEnum>
        {
            { 1, BundeslaenderEnum.SchleswigHolstein },
            { 2, BundeslaenderEnum.Hamburg },
            { 3, BundeslaenderEnum.Bremen },
            { 17, BundeslaenderEnum.Niedersachsen },
            { 20, BundeslaenderEnum.NordrheinWestfalen }, // Westfalen-Lippe
            { 38, BundeslaenderEnum.NordrheinWestfalen }, // Nordrhein
            { 46, BundeslaenderEnum.Hessen },
            { 51, BundeslaenderEnum.RheinlandPfalz },
            { 52, BundeslaenderEnum.BadenWuertenberg },
            { 71, BundeslaenderEnum.Bayern },
            { 72, BundeslaenderEnum.Berlin },
            { 73, BundeslaenderEnum.Saarland },
            { 78, BundeslaenderEnum.MecklenburgVorpommern },
            { 83, BundeslaenderEnum.Brandenburg },
            { 88, BundeslaenderEnum.SachsenAnhalt },
            { 93, BundeslaenderEnum.Thueringen },
            { 98, BundeslaenderEnum.Sachsen },
        };

        /// <summary>
        /// Liefert das Bundesland zur OKV; eine unbekannte OKV ergibt Bundesweit.
        /// </summary>
        public static BundeslaenderEnum GetBundeslandByOkv(int okv)
        {
            // TryGetValue avoids a KeyNotFoundException. For example, 38 gives NordrheinWestfalen,
            // while 0 or a negative number gives Bundesweit.
            return _bundeslaender.TryGetValue(okv, out var bundesland) ? bundesland : BundeslaenderEnum.Bundesweit;
        }
    }
}
