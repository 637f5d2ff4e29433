/*
 * String keys for the Eau account, station, interval and Abruf settings, kept as constants so
 * every caller uses the same spelling.
 */
namespace Prilaria.Connect.Data
{
    public static class ConfigConstants
    {
        public const string EauAccountKey = "eauAccount";
        public const string EauAbrufStationKey = "eauStation";
        public const string EauIntervallAbrufKey = "eauIntervall";
        public const string EauAbrufKey = "eauAbruf";
    }
}
