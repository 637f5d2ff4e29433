/*
 * Lists the supported systems as an enum, with None = 0 meaning "not set", and converts between
 * enum values and their upper-case display names in both directions. PvsNames holds the same five
 * names as the two switch statements, in enum order and without None. Adding a member therefore
 * means updating all three places together.
 */
using System;

namespace ServiceProvider.Common.Enums
{
    public enum PVS
    {
        None = 0,
        Concept,
        Comfort,
        Isynet,
        Easymed,
        EL
    }

    public static class PVSExtensions
    {
        public static readonly string[] PvsNames =
        {
            "X.CONCEPT",
            "X.COMFORT",
            "X.ISYNET",
            "EASYMED",
            "EL"
        };

        public static string GetPvsString(this PVS pvs)
        {
            switch (pvs)
            {
                case PVS.Concept:
                    return "X.CONCEPT";
                case PVS.Comfort:
                    return "X.COMFORT";
                case PVS.Isynet:
                    return "X.ISYNET";
                case PVS.Easymed:
                    return "EASYMED";
                case PVS.EL:
                    return "EL";
                default:
                    // None and any undefined value give "Unknown", which TryParsePvsString does
                    // not accept back.
                    return "Unknown";
            }
        }

        public static bool TryParsePvsString(string pvsName, out PVS pvs)
        {
            // ToUpper makes the match case-insensitive, so "x.concept" parses to Concept.
            switch (pvsName.ToUpper())
            {
                case "X.CONCEPT":
                    pvs = PVS.Concept;
                    break;
                case "X.COMFORT":
                    pvs = PVS.Comfort;
                    break;
                case "X.ISYNET":
                    pvs = PVS.Isynet;
                    break;
                case "EASYMED":
                    pvs = PVS.Easymed;
                    break;
                case "EL":
                    pvs = PVS.EL;
                    break;
                default:
                    pvs = PVS.None;
                    break;
            }
            // Success is judged only by the result differing from None, which is also the out
            // value on failure.
            return pvs != PVS.None;
        }
    }
}
