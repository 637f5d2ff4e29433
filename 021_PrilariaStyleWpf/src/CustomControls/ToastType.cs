/*
 * Separates a standard toast from an error toast by two enum values.
 */
namespace Prilaria.Style.Wpf.CustomControls
{
    public enum ToastType
    {
        Standard,
        Error
    }
}
