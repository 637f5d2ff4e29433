/*
 * A Control with no logic of its own; it only points its default style key at the theme style for
 * its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    public class VerticalTextSeparator : Control
    {
        static VerticalTextSeparator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalTextSeparator), new FrameworkPropertyMetadata(typeof(VerticalTextSeparator)));
        }
    }
}
