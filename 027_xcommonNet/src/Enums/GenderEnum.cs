/*
 * Undefined is 0, so it is the default of an unset value.
 */
namespace x.common.Net.Enums
{
    /// <summary>Geschlecht einer Person.</summary>
    public enum GenderEnum
    {
        Undefined,
        Male,
        Female,
        Diverse
    }
}
