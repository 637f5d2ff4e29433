/*
 * A Button with an image and a chosen side for it, both held as dependency properties, so styles,
 * bindings and the template can set and read them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Prilaria.Style.Wpf.CustomControls
{
    /// <summary>
    /// Schaltfläche mit Symbol neben dem Inhalt; Vorlage in Themes/Generic.xaml.
    /// </summary>
    public class IconButton : Button
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(IconButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IconPositionProperty =
            DependencyProperty.Register(nameof(IconPosition), typeof(IconPosition), typeof(IconButton), new PropertyMetadata(IconPosition.Links));

        static IconButton()
        {
            // Points the default style key at this type, so WPF takes the IconButton template
            // instead of the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconButton), new FrameworkPropertyMetadata(typeof(IconButton)));
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public IconPosition IconPosition
        {
            get { return (IconPosition)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }
    }
}
