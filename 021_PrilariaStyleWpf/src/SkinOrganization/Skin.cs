/*
 * Enumerates six skin names, BrightSkin through EASYSTYLE_FOR_SOFTSOUND, as separate enum values.
 */
namespace Prilaria.Style.Wpf.SkinOrganization
{
    public enum Skin
    {
        BrightSkin,
        DarkSkin,
        ClassicSkin,
        EASY,
        EAZY,
        EASYSTYLE_FOR_SOFTSOUND
    }
}
