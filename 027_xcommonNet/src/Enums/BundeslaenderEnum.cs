/*
 * Values are numbered from 0 without explicit numbers, so Bundesweit is the default of an unset
 * field. Inserting a state shifts the numbers of all states after it.
 */
namespace x.common.Net.Enums
{
    /// <summary>
    /// Die deutschen Bundesländer; Bundesweit steht für alle.
    /// </summary>
    public enum BundeslaenderEnum
    {
        Bundesweit,
        BadenWuertenberg,
        Bayern,
        Berlin,
        Brandenburg,
        Bremen,
        Hamburg,
        Hessen,
        MecklenburgVorpommern,
        Niedersachsen,
        NordrheinWestfalen,
        RheinlandPfalz,
        Saarland,
        Sachsen,
        SachsenAnhalt,
        SchleswigHolstein,
        Thueringen
    }
}
