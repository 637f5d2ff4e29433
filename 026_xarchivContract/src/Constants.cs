/*
 * Defines the shared default category value, XAR, as a compile-time constant.
 */
namespace x.archiv.Contract
{
    public class Constants
    {
        public const string DefaultCategory = "XAR";
    }
}
