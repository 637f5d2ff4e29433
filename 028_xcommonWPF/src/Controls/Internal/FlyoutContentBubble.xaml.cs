/*
 * Hosts a caller-supplied element inside a bubble that has an arrow polygon above and below it,
 * and can show a close button. The constructor puts the element into ContentDecorator. The arrow
 * brushes and the close-button flag are dependency properties, so the XAML can bind to them.
 * ArrangeTipRelativeTo and the close button both work through the flyout that owns the bubble,
 * found with FlyoutBase.GetFlyout, and both do nothing when there is none.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using x.common.WPF.Controls.Flyouts;

namespace x.common.WPF.Controls.Internal
{
    /// <summary>
    /// Interaction logic for FlyoutContentBubble.xaml
    /// </summary>
    public partial class FlyoutContentBubble : UserControl
    {
        /// <summary>
        /// Both arrow brushes default to white until a caller sets them.
        /// </summary>
        public static readonly DependencyProperty TopArrowBrushProperty = DependencyProperty.Register(
            nameof(TopArrowBrush), typeof(Brush), typeof(FlyoutContentBubble), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty BottomArrowBrushProperty = DependencyProperty.Register(
            nameof(BottomArrowBrush), typeof(Brush), typeof(FlyoutContentBubble), new UIPropertyMetadata(Brushes.White));

        public static readonly DependencyProperty HasCloseButtonProperty = DependencyProperty.Register(
            nameof(HasCloseButton), typeof(bool), typeof(FlyoutContentBubble), new PropertyMetadata(false));


        public FlyoutContentBubble(UIElement content)
        {
            InitializeComponent();

            ContentDecorator.Content = content;
        }

        public Brush TopArrowBrush
        {
            get { return (Brush)GetValue(TopArrowBrushProperty); }
            set { SetValue(TopArrowBrushProperty, value); }
        }

        public Brush BottomArrowBrush
        {
            get { return (Brush)GetValue(BottomArrowBrushProperty); }
            set { SetValue(BottomArrowBrushProperty, value); }
        }

        public bool HasCloseButton
        {
            get { return (bool)GetValue(HasCloseButtonProperty); }
            set { SetValue(HasCloseButtonProperty, value); }
        }

        /// <summary>
        /// Measures the centre of the element's top edge in the flyout's coordinates, then sets
        /// both arrows' left margin to that X minus 10 plus addValue. For example, an 80-wide
        /// element at X 100 gives a centre of 140 and a margin of 130. A null element leaves the
        /// point at (0,0), so the margin becomes -10 + addValue.
        /// </summary>
        public void ArrangeTipRelativeTo(FrameworkElement element, double addValue = 0)
        {
            var flyout = FlyoutBase.GetFlyout(this);
            if (flyout != null)
            {
                Point targetPosition = new Point();
                if (element != null)
                {
                    targetPosition = element.TranslatePoint(new Point(element.ActualWidth / 2, 0), flyout);
                }

                Thickness relativePosition = new Thickness(targetPosition.X - 10 + addValue, 0, 0, 0);
                UpperPolygon.Margin = relativePosition;
                LowerPolygon.Margin = relativePosition;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var flyout = FlyoutBase.GetFlyout(this);
            if (flyout != null)
            {
                // SetCurrentValue closes the flyout without replacing any binding on IsOpen.
                flyout.SetCurrentValue(FlyoutBase.IsOpenProperty, false);
            }
        }
    }
}
