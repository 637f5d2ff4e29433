/*
 * Content control with no logic of its own, whose look comes entirely from the default style keyed
 * to its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    public class ShadowBorder : ContentControl
    {
        static ShadowBorder()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShadowBorder), new FrameworkPropertyMetadata(typeof(ShadowBorder)));
        }

        public ShadowBorder()
        {
        }
    }
}
