/*
 * Lists four icon placements, Links, Rechts, Oben and Unten, as enum values.
 */
namespace Prilaria.Style.Wpf.CustomControls
{
    public enum IconPosition
    {
        Links,
        Rechts,
        Oben,
        Unten
    }
}
