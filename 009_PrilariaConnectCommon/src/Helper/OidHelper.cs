/*
 * Holds dotted object identifier strings as public constants for other code to reference by name;
 * the class has no state or methods.
 */
namespace Prilaria.Connect.Common.Helper
{
    public class OidHelper
    {
        public const string PRILARIA = "1.2.276.0.76.3.1.210";
        public const string LOINC = "2.16.840.1.113883.6.1";
        public const string KVK = "1.2.276.0.76.4.1";
        public const string VSNR = "1.2.276.0.76.4.8";
        public const string IKZ = "1.2.276.0.76.4.5";
        public const string LANR = "1.2.276.0.76.4.16";
        public const string BSNR = "1.2.276.0.76.4.17";
    }
}
