/*
 * Offers two tab control style choices, Default and LowMargin, as enum values.
 */
namespace Prilaria.Style.Wpf.Helper
{
    public enum TabControlStyle
    {
        Default,
        LowMargin
    }
}
