/*
 * A flyout whose content is a new TimePickerContent, created with Focusable set to false each time
 * GetContent is called.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Controls.Primitives;

namespace x.common.WPF.Controls.Internal
{
    internal class TimePickerFlyout : FocusedFlyoutBase
    {
	    protected override Control GetContent()
	    {
		    return new TimePickerContent() {Focusable = false};
	    }
    }
}
