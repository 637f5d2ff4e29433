/*
 * Lays its children out left to right in a single row and paints an optional background and border
 * behind them. Widths normally come from each child's desired size, but CollapsedWidths can
 * override them: ContextBarPanel clears that dictionary at the start of each of its own measures,
 * then fills it while collapsing buttons or shrinking items that do not fit. MeasureOverride and
 * ArrangeOverride read the same dictionary and the same separator rule, so the widths in the two
 * passes follow the same choices. OnRender draws only when the panel is wider than 4 and at least
 * one brush is set.
 */
namespace x.common.WPF.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Panel for collapsing buttons in contextbar independently of  eachother
    /// </summary>
    public class ContextBarSubPanel : Panel
    {
        /// <summary>
        /// Identifies the BackgroundBrushProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register(
            "BackgroundBrush", 
            typeof(Brush), 
            typeof(ContextBarSubPanel), 
            new UIPropertyMetadata((PropertyChangedCallback)null));
 
        /// <summary>
        /// Identifies the BorderBrushProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register(
            "BorderBrush", 
            typeof(Brush), 
            typeof(ContextBarSubPanel), 
            new UIPropertyMetadata((PropertyChangedCallback)null));
 
        /// <summary>
        /// Identifies the BorderThicknessProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(
            "BorderThickness", 
            typeof(double), 
            typeof(ContextBarSubPanel), 
            new UIPropertyMetadata((PropertyChangedCallback)null));
 
        /// <summary>
        /// Identifies the CornerRadius dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", 
            typeof(double), 
            typeof(ContextBarSubPanel), 
            new UIPropertyMetadata((PropertyChangedCallback)null));
 
        /// <summary>
        /// Identifies the UseRoundStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty UseRoundStyleProperty = DependencyProperty.Register(
            "UseRoundStyle", 
            typeof(bool), 
            typeof(ContextBarSubPanel), 
            new UIPropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextBarSubPanel"/> class.
        /// </summary>
        public ContextBarSubPanel()
        {
            // Keyed by child element. ContextBarPanel writes the entries, and this panel only
            // reads them, so they last until the parent clears them on its next measure.
            this.CollapsedWidths = new Dictionary<UIElement, double>();
        }

        /// <summary>
        /// Gets holding collapsed widths. Applied when collapsing buttons to prevent collapsing too much.
        /// </summary>
        public Dictionary<UIElement, double> CollapsedWidths { get; private set; }

        /// <summary>
        /// Gets or sets background brush
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return (Brush)this.GetValue(BackgroundBrushProperty); }
            set { this.SetValue(BackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets border brush
        /// </summary>
        public Brush BorderBrush
        {
            get { return (Brush)this.GetValue(BorderBrushProperty); }
            set { this.SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets border thickness
        /// </summary>
        public double BorderThickness
        {
            get { return (double)this.GetValue(BorderThicknessProperty); }
            set { this.SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets corner radius
        /// </summary>
        public double CornerRadius
        {
            get { return (double)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether setting background style to rounded
        /// </summary>
        public bool UseRoundStyle
        {
            get { return (bool)this.GetValue(UseRoundStyleProperty); }
            set { this.SetValue(UseRoundStyleProperty, value); }
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Running sum of the children's widths and the tallest child height, which together
            // form the desired size.
            double requiredX = 0;
            double requiredY = 0;

            for (int i = 0; i < this.Children.Count; i++)
            {
                double childAvailableX = availableSize.Width;
                bool isCollapsed = false;

                double collapsedWidth;
                // A recorded collapsed width becomes the width offered to the child, which forces
                // it to lay out in that narrower space.
                if (this.CollapsedWidths.TryGetValue(this.Children[i], out collapsedWidth))
                {
                    childAvailableX = collapsedWidth;
                    isCollapsed = true;
                }
                else if (this.Children[i] is ContextBarSeparator && this.Children[i].Visibility == Visibility.Collapsed)
                {
                    // A separator that ContextBarPanel hid as a double, leading or trailing
                    // separator is offered no width at all.
                    childAvailableX = 0;
                }

                /* Measure with exact size. Otherwise DS.Width can be double.infinite */
                this.Children[i].Measure(new Size(childAvailableX, availableSize.Height));

                /* If desired width is less than collapsed width, do not use collapsed width as actual width (positioning right) */
                if (isCollapsed && this.Children[i].DesiredSize.Width < collapsedWidth)
                {
                    // If the child needs less than its collapsed width, its own smaller width is
                    // summed instead. For example, a collapsed width of 26 (ImageSize 16 + 10) and
                    // a desired width of 20 adds 20, not 26.
                    isCollapsed = false;
                }

                // The reported width is the sum of the widths chosen here, so ContextBarPanel's
                // own width total comes from these numbers.
                requiredX += isCollapsed ? collapsedWidth : this.Children[i].DesiredSize.Width;
                if (this.Children[i].DesiredSize.Height > requiredY)
                {
                    requiredY = this.Children[i].DesiredSize.Height;
                }
            }

            return new Size(requiredX, requiredY);
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Left edge of the next child. It advances by each child's width, so the children sit
            // edge to edge with no gaps.
            double arrangePosition = 0;

            for (int i = 0; i < this.Children.Count; i++)
            {
                double width = this.Children[i].DesiredSize.Width;
                double collapsedWidth;

                // Arrange gives a child its full recorded collapsed width, even when the measure
                // pass summed a smaller desired width.
                if (this.CollapsedWidths.TryGetValue(this.Children[i], out collapsedWidth))
                {
                    width = collapsedWidth;
                }
                else if (this.Children[i] is ContextBarSeparator && this.Children[i].Visibility == Visibility.Collapsed)
                {
                    // Hidden separators take zero width, so they do not push the following
                    // children to the right.
                    width = 0;
                }

                double height = this.Children[i].DesiredSize.Height;

                // Each child fills the panel's full height unless that height is infinite, in
                // which case the child's own desired height is used.
                if (!double.IsInfinity(finalSize.Height))
                {
                    height = finalSize.Height;
                }

                this.Children[i].Arrange(new Rect(arrangePosition, 0, width, height));

                arrangePosition += width;
            }

            // The returned width is the total of the arranged widths, not finalSize.Width.
            return new Size(arrangePosition, finalSize.Height);
        }

        /// <inheritdoc/>
        protected override void OnRender(DrawingContext dc)
        {
            // Below 4 pixels wide there is nothing useful to paint, so panels that have shrunk
            // almost to nothing draw no background.
            if (this.ActualWidth > 4 && (this.BackgroundBrush != null || this.BorderBrush != null))
            {
                if (this.UseRoundStyle)
                {
                    // The rectangle is pushed out by half the border thickness on every side, so
                    // the stroke sits outside the panel's own area. With BorderThickness 2 the
                    // rectangle starts at (-1, -1), and its stroke covers -2 to 0.
                    dc.DrawRoundedRectangle(
                        this.BackgroundBrush,
                        new Pen(this.BorderBrush, this.BorderThickness),
                        new Rect(
                            -this.BorderThickness / 2,
                            -this.BorderThickness / 2,
                            this.ActualWidth + this.BorderThickness,
                            this.ActualHeight + this.BorderThickness),
                        this.CornerRadius,
                        this.CornerRadius);
                }
                else
                {
                    // In the square style the fill reaches BorderThickness past the left and right
                    // edges and below the bottom edge, and it has no outline.
                    dc.DrawRectangle(
                        this.BackgroundBrush,
                        null,
                        new Rect(
                            -this.BorderThickness,
                            0,
                            this.ActualWidth + 2 * this.BorderThickness,
                            this.ActualHeight + this.BorderThickness));

                    // Only the top edge gets a border line. Drawn at y = -BorderThickness/2 with
                    // that thickness, it covers the band just above the panel, from -2 to 0 when
                    // BorderThickness is 2.
                    dc.DrawLine(
                        new Pen(this.BorderBrush, this.BorderThickness),
                        new Point(-this.BorderThickness, -this.BorderThickness / 2),
                        new Point(this.ActualWidth + this.BorderThickness, -this.BorderThickness / 2));
                }
            }

            // The base panel renders only after the custom background and border have been drawn.
            base.OnRender(dc);
        }
    }
}
