using System.Windows.Controls;

namespace x.common.WPF.Controls.Flyouts
{
    /// <summary>
    /// A subclass of FlyoutBase whose popup gains focus.
    /// </summary>
    public abstract class FocusedFlyoutBase : FlyoutBase
    {
        /// <summary>
        /// Creates the popup.
        /// </summary>
        /// <returns>The popup instance.</returns>
        protected override AdvancedPopup CreatePopup()
        {
            AdvancedPopup popup = base.CreatePopup();
            // The popup takes focus when opened, so keyboard input such as Escape reaches the
            // flyout.
            popup.IsGainingFocus = true;
            return popup;
        }
    }
}
