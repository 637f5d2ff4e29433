/*
 * A ToggleButton whose only change is its default style key, so the theme style for
 * TreeViewToggleButton applies to it.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace x.common.WPF.Controls
{
    public class TreeViewToggleButton : ToggleButton
    {
        static TreeViewToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewToggleButton), new FrameworkPropertyMetadata(typeof(TreeViewToggleButton)));
        }
    }
}
