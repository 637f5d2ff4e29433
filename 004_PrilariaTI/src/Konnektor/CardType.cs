/*
 * Holds the card type names as string constants.
 */
namespace Prilaria.TI.Konnektor
{
    /// <summary>
    /// Unterstützte Kartentypen
    /// </summary>
    public static class CardType
    {
        public const string EGK = "EGK";
        /// <summary>
        /// Values such as HBA-qSig and HSM-B differ from their identifiers, so compare against the
        /// constant values, not the member names.
        /// </summary>
        public const string HBAqSig = "HBA-qSig";
        public const string HBA = "HBA";
        public const string SMCB = "SMCB";
        public const string HSMB = "HSM-B";
        public const string SMCKT = "SMC-KT";
        public const string KVK = "KVK";
        public const string ZOD_20 = "ZOD_2.0";
        public const string UNKNOWN = "UNKNOWN";
        public const string HBAx = "HBAx";
        public const string SMB = "SM-B";
    }
}
