/*
 * Stacks its visible children vertically, with Padding around them and MarginBetween between them,
 * and adapts AdvancedExpanders to the height available. MeasureOverride measures every child and
 * sums their default heights. If the total is too tall, it collapses expanders (keeping one
 * expanded) and packs runs of collapsed expanders side by side into rows. If the available height
 * has grown, it re-expands timestamped collapsed expanders while they still fit. It then hands
 * leftover height to children marked HasFlexibleHeight. The row layout is stored in
 * _numberOfItemsInRow, which ArrangeOverride and OnRender read, so both depend on a prior measure.
 */
using System.Windows.Controls;
using x.common.WPF.Tools.Internal;

namespace x.common.WPF.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Size = System.Windows.Size;
    using Rect = System.Windows.Rect;

    public class ExpanderStackPanel : Panel
    {
        /// <summary>
        /// A flexible child is measured against the panel's available height, counted at its
        /// clamped default height, and later given a share of the leftover height in
        /// SizeFlexibleControls. For an AdvancedExpander this applies only while it is expanded.
        /// </summary>
        public static readonly DependencyProperty HasFlexibleHeightProperty =
            DependencyProperty.RegisterAttached(
                "HasFlexibleHeight",
                typeof(bool),
                typeof(ExpanderStackPanel),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Changing this value binds the child's MinHeight to its own IsExpanded through
        /// OnMinExpandedHeightChanged. It is also the lower bound in GetDefaultHeight.
        /// </summary>
        public static readonly DependencyProperty MinExpandedHeightProperty =
            DependencyProperty.RegisterAttached(
                "MinExpandedHeight",
                typeof(int),
                typeof(ExpanderStackPanel),
                new UIPropertyMetadata(0, OnMinExpandedHeightChanged));

        /// <summary>
        /// Upper bound for a flexible child's default height. With the default of 0, such a child
        /// counts as MinExpandedHeight tall before extra space is shared out.
        /// </summary>
        public static readonly DependencyProperty DefaultExpandedHeightProperty =
            DependencyProperty.RegisterAttached(
                "DefaultExpandedHeight",
                typeof(int),
                typeof(ExpanderStackPanel),
                new UIPropertyMetadata(0));

        public static readonly DependencyProperty MarginBetweenProperty = DependencyProperty.Register(
            "MarginBetween", typeof(double), typeof(ExpanderStackPanel), new UIPropertyMetadata(10d));

        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register(
            "Padding", typeof(Thickness), typeof(ExpanderStackPanel), new UIPropertyMetadata(new Thickness(10)));

        /// <summary>
        /// When false, OnRender draws neither shadows nor background rectangles.
        /// </summary>
        public static readonly DependencyProperty HasShadowsProperty = DependencyProperty.Register(
            "HasShadows", typeof(bool), typeof(ExpanderStackPanel), new UIPropertyMetadata(true));

        public static readonly DependencyProperty MinWidthOfCollapsedExpanderProperty = DependencyProperty.Register(
            "MinWidthOfCollapsedExpander", typeof(double), typeof(ExpanderStackPanel), new UIPropertyMetadata(120d));

        /// <summary>
        /// Height available inside the padding at the previous measure. It starts at 0, so the
        /// first measure with positive height counts as an increase and runs AutomaticallyExpand.
        /// </summary>
        private double _lastAvailableHeight;
        /// <summary>
        /// Item count per row, indexed by row. Rows past its end hold one item each, so an empty
        /// list means a plain single column.
        /// </summary>
        private readonly List<int> _numberOfItemsInRow = new List<int>();

        public static bool GetHasFlexibleHeight(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasFlexibleHeightProperty);
        }

        public static void SetHasFlexibleHeight(DependencyObject obj, bool value)
        {
            obj.SetValue(HasFlexibleHeightProperty, value);
        }

        public static int GetMinExpandedHeight(DependencyObject obj)
        {
            return (int)obj.GetValue(MinExpandedHeightProperty);
        }

        public static void SetMinExpandedHeight(DependencyObject obj, int value)
        {
            obj.SetValue(MinExpandedHeightProperty, value);
        }

        public static int GetDefaultExpandedHeight(DependencyObject obj)
        {
            return (int)obj.GetValue(DefaultExpandedHeightProperty);
        }

        public static void SetDefaultExpandedHeight(DependencyObject obj, int value)
        {
            obj.SetValue(DefaultExpandedHeightProperty, value);
        }

        public double MarginBetween
        {
            get { return (double)GetValue(MarginBetweenProperty); }
            set { SetValue(MarginBetweenProperty, value); }
        }

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        public bool HasShadows
        {
            get { return (bool)GetValue(HasShadowsProperty); }
            set { SetValue(HasShadowsProperty, value); }
        }

        /// <summary>
        /// The minimum width for a collapsed expander. Can be used to control the number
        /// of expanders in one row.
        /// </summary>
        public double MinWidthOfCollapsedExpander
        {
            get { return (double)GetValue(MinWidthOfCollapsedExpanderProperty); }
            set { SetValue(MinWidthOfCollapsedExpanderProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double availableHeight = availableSize.Height;
            bool availableHeightHasIncreased;

            // Infinite height is kept as it is. No sum exceeds it, so nothing gets collapsed.
            if (!double.IsPositiveInfinity(availableHeight))
            {
                availableHeight -= Padding.Top + Padding.Bottom;
                availableHeight = Math.Max(0, availableHeight);
            }

            var newAvailableSize = new Size(
                Math.Max(0, availableSize.Width - Padding.Left - Padding.Right),
                availableHeight);

            // An increase also includes the first measure and any change from finite to infinite
            // height.
            availableHeightHasIncreased = availableHeight > _lastAvailableHeight;
            _lastAvailableHeight = availableHeight;

            double totalHeight = 0;
            double totalWidth = 0;
            int numberOfExpandedControls = 0;

            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                MeasureChild(child, newAvailableSize);
                // Children are summed at their default height rather than their desired height, so
                // flexible children count at their clamped size and only grow later in
                // SizeFlexibleControls.
                double childDefaultHeight = GetDefaultHeight(child);
                totalHeight += childDefaultHeight + MarginBetween;
                totalWidth = Math.Max(totalWidth, child.DesiredSize.Width);

                // All expanded AdvancedExpanders are counted, including focused or non-expandable
                // ones, and AutomaticallyCollapse's keep-one limit applies to this count.
                if (child is AdvancedExpander expander && expander.IsExpanded)
                {
                    numberOfExpandedControls++;
                }
            }

            // This removes the margin added after the last child. With no visible children the
            // total becomes -MarginBetween, which the returned size clamps to 0.
            totalHeight -= MarginBetween;

            // Order matters: collapsing runs before packing into rows, and re-expanding runs only
            // afterwards. Each step adjusts totalHeight by its own height changes.
            AutomaticallyCollapse(ref totalHeight, availableHeight, newAvailableSize, numberOfExpandedControls);
            CollapseToMultipleInRowIfNeeded(ref totalHeight, availableHeight, newAvailableSize.Width);

            if (availableHeightHasIncreased)
            {
                AutomaticallyExpand(ref totalHeight, availableHeight, newAvailableSize);
            }

            // The original size is passed because SizeFlexibleControls subtracts the padding
            // itself.
            SizeFlexibleControls(availableSize);

            // Finite dimensions are returned unchanged, so the panel fills them. Only an infinite
            // dimension reports the content size plus padding.
            return new Size(
                double.IsPositiveInfinity(availableSize.Width) ? totalWidth + Padding.Left + Padding.Right : availableSize.Width,
                double.IsPositiveInfinity(availableSize.Height) ? Math.Max(0, totalHeight) + Padding.Top + Padding.Bottom : availableSize.Height);
        }

        private static void MeasureChild(UIElement child, Size availableSize)
        {
            // Non-flexible children get unlimited height, so DesiredSize.Height is their natural
            // height.
            if (GetHasFlexibleHeight(child))
            {
                child.Measure(availableSize);
            }
            else
            {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
            }
        }

        private static double GetDefaultHeight(UIElement child)
        {
            double height = child.DesiredSize.Height;

            if (GetHasFlexibleHeight(child))
            {
                // A flexible child that is not an expander always counts as expanded.
                bool isExpandedExpander = !(child is AdvancedExpander expander) || expander.IsExpanded;

                if (isExpandedExpander)
                {
                    // The desired height is capped by DefaultExpandedHeight and then raised to
                    // MinExpandedHeight. Example: desired 500, default 200, minimum 100 gives 200;
                    // desired 50 gives 100.
                    height = Math.Max(
                        Math.Min(GetDefaultExpandedHeight(child), height),
                        GetMinExpandedHeight(child));
                }
            }

            return height;
        }

        private void AutomaticallyCollapse(ref double totalHeight, double availableHeight, Size newAvailableSize, int numberOfExpandedExpanders)
        {
            // try to fit everything by collapsing some expanders if necessary
            if (totalHeight > availableHeight)
            {
                // Expanders holding keyboard focus are never candidates. The most recently
                // auto-expanded go first, then those the user expanded longest ago. OrderBy
                // buffers the candidates when the loop starts, so collapsing inside the loop does
                // not change the sequence.
                var expanders = InternalChildren
                    .OfType<AdvancedExpander>()
                    .Where(c => c.IsExpandable && c.IsExpanded && c.Visibility != Visibility.Collapsed && !c.IsKeyboardFocusWithin)
                    .OrderByDescending(c => c.LastAutomaticallyExpandedAt)
                    .ThenBy(c => c.LastExpandedAt);

                foreach (var child in expanders)
                {
                    // At least one expander stays expanded, even if the panel still overflows.
                    if (numberOfExpandedExpanders <= 1)
                    {
                        break;
                    }

                    // The height is read before and after collapsing. The child is invalidated and
                    // re-measured so its DesiredSize reflects the collapsed state, and the
                    // difference is taken off the total.
                    double defaultHeight = GetDefaultHeight(child);
                    // SetCurrentValue changes IsExpanded without replacing a binding or local
                    // value on it.
                    child.SetCurrentValue(Expander.IsExpandedProperty, false);
                    // This timestamp makes the expander a candidate for AutomaticallyExpand later.
                    child.LastAutomaticallyCollapsedAt = DateTime.Now;
                    numberOfExpandedExpanders--;
                    child.InvalidateMeasure();
                    MeasureChild(child, newAvailableSize);
                    double childNewDefaultHeight = GetDefaultHeight(child);
                    totalHeight = totalHeight - (defaultHeight - childNewDefaultHeight);

                    if (totalHeight <= availableHeight)
                    {
                        break;
                    }
                }
            }
        }

        private void CollapseToMultipleInRowIfNeeded(ref double totalHeight, double availableHeight, double availableWidth)
        {
            // Adding one margin lets n items of width w, with n − 1 gaps, fit when n × (w +
            // margin) ≤ width + margin, which is the division tested below.
            availableWidth += MarginBetween;

            // The list is cleared first, so when the content already fits, every row holds one
            // item.
            _numberOfItemsInRow.Clear();
            
            var defaultHeight = totalHeight;

            if (totalHeight > availableHeight)
            {
                int numberOfCollapsedControlsInRow = 2;

                // try to fit a maximum of numberOfCollapsedControlsInRow expanders into one row
                while (true)
                {
                    // Each attempt restarts from the height before packing. Example: width 400,
                    // margin 10, minimum width 120: 410 / 2 = 205 and 410 / 3 ≈ 136.7 pass the 130
                    // test, while 410 / 4 = 102.5 stops the loop.
                    totalHeight = defaultHeight;

                    // make sure that the expander has enough space
                    if (availableWidth / numberOfCollapsedControlsInRow < MinWidthOfCollapsedExpander + MarginBetween)
                    {
                        break;
                    }

                    // If the loop later stops on the width test after a failed attempt,
                    // _numberOfItemsInRow keeps that attempt's rows.
                    CollapseToMultipleInRow(ref totalHeight, availableHeight, numberOfCollapsedControlsInRow, out var worthTryingAgain);

                    // The loop stops when the content fits or when no row was full, since allowing
                    // more items per row would change nothing.
                    if (totalHeight <= availableHeight || !worthTryingAgain)
                    {
                        break;
                    }

                    // oops it didn't work, try again with more
                    numberOfCollapsedControlsInRow++;
                }
            }

            // if two expanders are on the same row, their horizontal space must be smaller than
            // the availableWidth. (new) item[0] may not fit but (new) item[1] might fit because
            // the horizontal space it is not wasted by collapsing to multiple in row. In that 
            // case, the expander at item[0] must be re-measured with its new available width, 
            // otherwise it might draw over its right border to the other expander.
            ReMeasureOversizeElements(availableWidth);
        }

        private void ReMeasureOversizeElements(double availableWidth)
        {
            int currentRow = 0;
            int indexInCurrentRow = 0;

            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // Only rows with several items are narrower than the full width, so single-item
                // rows keep their measurement.
                int numberOfItemsInRow = GetNumberOfItemsInRow(currentRow);

                if (numberOfItemsInRow > 1)
                {
                    GetItemLeft(currentRow, indexInCurrentRow, availableWidth, out double itemWidth);

                    if (child.DesiredSize.Width > itemWidth)
                    {
                        // The child is re-measured with unlimited height, so a narrower width may
                        // make it taller.
                        child.Measure(new Size(Math.Max(0, itemWidth), double.PositiveInfinity));
                    }
                }

                // This is the same row walk as ArrangeOverride: advance within the row until its
                // count is reached, then start a new row.
                if (indexInCurrentRow + 1 < numberOfItemsInRow)
                {
                    indexInCurrentRow++;
                }
                else
                {
                    currentRow++;
                    indexInCurrentRow = 0;
                }
            }
        }

        private void CollapseToMultipleInRow(ref double totalHeight, double availableHeight, int maxItemsPerRow, out bool worthTryingAgain)
        {
            _numberOfItemsInRow.Clear();
            worthTryingAgain = false;

            var previousWasCollapsedExpander = false;

            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // Consecutive collapsed expanders share rows of up to maxItemsPerRow. Any other
                // child, including an expanded expander, takes a row of its own and ends the run.
                if (child is AdvancedExpander expander && !expander.IsExpanded)
                {
                    if (previousWasCollapsedExpander)
                    {
                        // Example: with maxItemsPerRow 2 and children A expanded, then B, C and D
                        // collapsed, the rows become [1], [1,1], then [1,2] when C joins B, and D
                        // opens a new row to give [1,2,1].
                        if (_numberOfItemsInRow[_numberOfItemsInRow.Count - 1] < maxItemsPerRow)
                        {
                            // A child that joins a row no longer adds its own height and one
                            // margin to the total.
                            _numberOfItemsInRow[_numberOfItemsInRow.Count - 1]++;

                            // add it to row above
                            totalHeight = totalHeight - (GetDefaultHeight(child) + MarginBetween);
                        }
                        else
                        {
                            // try again with a higher numberOfCollapsedControlsInRow value,
                            // maybe it is worth it
                            worthTryingAgain = true;

                            _numberOfItemsInRow.Add(1);
                        }
                    }
                    else
                    {
                        _numberOfItemsInRow.Add(1);
                    }

                    previousWasCollapsedExpander = true;
                }
                else
                {
                    _numberOfItemsInRow.Add(1);
                    previousWasCollapsedExpander = false;
                }

                // The loop stops as soon as the content fits. Later children get no entries and
                // default to one per row.
                if (totalHeight <= availableHeight)
                {
                    break;
                }
            }
        }

        private void AutomaticallyExpand(ref double totalHeight, double availableHeight, Size newAvailableSize)
        {
            // startung with the controls that were collapsed last, try to re-expand one as long as one fits into 
            // the panel
            if (totalHeight < availableHeight)
            {
                // Candidates carry a collapse timestamp, and the most recently collapsed is tried
                // first. OnVisualChildrenChanged stamps every added expander, so those expanders
                // qualify too.
                var expanders = InternalChildren
                    .OfType<AdvancedExpander>()
                    .Where(c => c.IsExpandable && !c.IsExpanded && c.Visibility != Visibility.Collapsed && c.LastAutomaticallyCollapsedAt != DateTime.MinValue)
                    .OrderByDescending(c => c.LastAutomaticallyCollapsedAt);


                foreach (var child in expanders)
                {
                    double defaultHeight = GetDefaultHeight(child);
                    // Both timestamps are saved before expanding. LastExpandedAt is put back so an
                    // automatic expand leaves it unchanged, and the new
                    // LastAutomaticallyExpandedAt puts this expander first in line for the next
                    // automatic collapse.
                    var lastUserExpandedAt = child.LastExpandedAt;
                    var lastAutomaticallyExpandedAt = child.LastAutomaticallyExpandedAt;
                    child.SetCurrentValue(Expander.IsExpandedProperty, true);
                    child.LastExpandedAt = lastUserExpandedAt;
                    child.LastAutomaticallyExpandedAt = DateTime.Now;
                    child.InvalidateMeasure();

                    MeasureChild(child, newAvailableSize);

                    double childExpandedDefaultHeight = GetDefaultHeight(child);
                    // The total grows by the difference between the expanded and collapsed default
                    // heights.
                    totalHeight = totalHeight + (childExpandedDefaultHeight - defaultHeight);

                    // The first expander that does not fit is collapsed again and has its measure
                    // and timestamps restored. The loop then stops without trying the candidates
                    // after it.
                    if (totalHeight > availableHeight)
                    {
                        var lastCollapsedAt = child.LastAutomaticallyCollapsedAt;
                        child.SetCurrentValue(Expander.IsExpandedProperty, false);
                        child.InvalidateMeasure();
                        MeasureChild(child, newAvailableSize);
                        totalHeight = totalHeight - (childExpandedDefaultHeight - defaultHeight);

                        // undo that last re-expanding because we do not want to mark it as expanded
                        child.LastAutomaticallyExpandedAt = lastAutomaticallyExpandedAt;
                        child.LastAutomaticallyCollapsedAt = lastCollapsedAt;
                        break;
                    }
                }
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double yOffset = Padding.Top;

            int currentRow = 0;
            int indexInCurrentRow = 0;

            double availableWidth = finalSize.Width - Padding.Left - Padding.Right;

            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // Each child gets its desired height and the width of its slot from GetItemLeft.
                double childHeight = child.DesiredSize.Height;

                double xOffset = GetItemLeft(currentRow, indexInCurrentRow, availableWidth, out double childWidth);

                child.Arrange(new Rect(xOffset, yOffset, childWidth, childHeight));

                if (indexInCurrentRow + 1 < GetNumberOfItemsInRow(currentRow))
                {
                    indexInCurrentRow++;
                }
                else
                {
                    // The vertical offset advances only after the last item of a row, by that
                    // item's height, so a row is as tall as its last child.
                    yOffset += childHeight + MarginBetween;
                    currentRow++;
                    indexInCurrentRow = 0;
                }
            }

            return new Size(finalSize.Width, finalSize.Height);
        }

        private void SizeFlexibleControls(Size availableSize)
        {
            int numberOfExpanders = 0;

            double defaultVisibleExpandersHeight = 0;

            int currentRow = 0;
            int indexInCurrentRow = 0;

            foreach (UIElement child in InternalChildren)
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // The first pass counts the flexible children that can take extra height, and sums
                // default heights row by row using the last child of each row.
                if (GetHasFlexibleHeight(child))
                {
                    bool isExpandedExpander = !(child is AdvancedExpander expander) || expander.IsExpanded;

                    if (isExpandedExpander)
                    {
                        numberOfExpanders++;
                    }
                }

                if (indexInCurrentRow + 1 < GetNumberOfItemsInRow(currentRow))
                {
                    indexInCurrentRow++;
                }
                else
                {
                    defaultVisibleExpandersHeight += GetDefaultHeight(child) + MarginBetween;
                    currentRow++;
                    indexInCurrentRow = 0;
                }
            }

            defaultVisibleExpandersHeight -= MarginBetween;

            // This is the leftover height to share out. It is negative when the content already
            // overflows, and then no child gets extra.
            double height = availableSize.Height - Padding.Top - Padding.Bottom - defaultVisibleExpandersHeight;

            // Children are handled from the smallest desired height upward. ToArray fixes the
            // order before measuring changes any DesiredSize.
            foreach (UIElement child in InternalChildren.Cast<UIElement>().OrderBy(c => c.DesiredSize.Height).ToArray())
            {
                if (child.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                bool isExpandedExpander = !(child is AdvancedExpander expander) || expander.IsExpanded;

                if (GetHasFlexibleHeight(child) && isExpandedExpander)
                {
                    double defaultHeight = GetDefaultHeight(child);
                    double newHeight = 0;

                    if (numberOfExpanders > 0 && height > 0)
                    {
                        // Each child gets an equal share of what is left. Example: with 300 left
                        // for three children, the first gets 100; if it grows only 40, 260 remain
                        // and the next gets 130.
                        newHeight = height / numberOfExpanders;

                        if (UseLayoutRounding)
                        {
                            newHeight = Math.Round(newHeight);
                        }

                        numberOfExpanders--;
                    }

                    // The child is measured at its default height plus its share. The leftover
                    // then drops by the growth actually taken, so unused space passes on to later,
                    // larger children. Without a share, the child is held to its default height.
                    child.Measure(new Size(Math.Max(0, availableSize.Width - Padding.Left - Padding.Right), Math.Max(0, defaultHeight + newHeight)));
                    height -= child.DesiredSize.Height - defaultHeight;
                }
            }
        }

        private double GetItemLeft(int currentRow, int indexInCurrentRow, double availableWidth, out double width)
        {
            int numberOfItemsInRow = GetNumberOfItemsInRow(currentRow);

            // The width plus one margin is cut into equal parts with rounded edges, and one margin
            // is taken off each right edge. Example: width 400, margin 10, two items: after
            // Padding.Left, the first spans 0 to 195 and the second 205 to 400. With one item, the
            // slot is the full width.
            double left = Padding.Left + Math.Round(indexInCurrentRow * (availableWidth + MarginBetween) / numberOfItemsInRow);
            double right = Padding.Left + Math.Round((indexInCurrentRow + 1) * (availableWidth + MarginBetween) / numberOfItemsInRow) - MarginBetween;
            width = right - left;
            return left;
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (HasShadows)
            {
                double yOffset = Padding.Top;
                int currentRow = 0;
                int indexInCurrentRow = 0;

                double availableWidth = this.RenderSize.Width - Padding.Left - Padding.Right;

                foreach (UIElement child in InternalChildren)
                {
                    if (child.Visibility == Visibility.Collapsed)
                    {
                        continue;
                    }

                    double xOffset, childWidth;
                    xOffset = GetItemLeft(currentRow, indexInCurrentRow, availableWidth, out childWidth);
                    // RenderSize comes from the last arrange, and rows are walked the same way as
                    // in ArrangeOverride.
                    double childHeight = child.RenderSize.Height;

                    // Non-positive widths are skipped, since a Rect with negative width cannot be
                    // constructed.
                    if (childWidth > 0)
                    {
                        // The shadow and background are drawn by the panel itself, beneath its
                        // children.
                        ShadowDrawer.DrawShadow(dc, xOffset, yOffset, childWidth, childHeight);

                        dc.DrawRectangle(
                            Colors.LightBackgroundBrush,
                            null,
                            new Rect(xOffset, yOffset, childWidth, childHeight));
                    }

                    if (indexInCurrentRow + 1 < GetNumberOfItemsInRow(currentRow))
                    {
                        indexInCurrentRow++;
                    }
                    else
                    {
                        yOffset += childHeight + MarginBetween;
                        currentRow++;
                        indexInCurrentRow = 0;
                    }
                }
            }

            base.OnRender(dc);
        }

        private int GetNumberOfItemsInRow(int row)
        {
            int numberOfItemsInRow = 1;

            if (row < _numberOfItemsInRow.Count)
            {
                numberOfItemsInRow = _numberOfItemsInRow[row];
            }

            return numberOfItemsInRow;
        }

        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            base.OnChildDesiredSizeChanged(child);
            // A redraw is also requested so the drawn shadows and backgrounds follow the child's
            // new size.
            InvalidateVisual();
        }

        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);

            if (visualAdded != null)
            {
                if (visualAdded is AdvancedExpander addedExpander)
                {
                    // initialize this value because otherwise all expanders added at
                    // the same time (while the window is being opened) are 
                    // "expanded at the same time".
                    int index = InternalChildren.IndexOf(addedExpander);

                    if (index >= 0)
                    {
                        // Stamps are set one day apart by index, so the first child gets the most
                        // recent stamps. When other timestamps tie, automatic collapse then picks
                        // later children first, and automatic expand prefers earlier ones.
                        addedExpander.LastExpandedAt = DateTime.Now.AddDays(-index);
                        addedExpander.LastAutomaticallyCollapsedAt = DateTime.Now.AddDays(-index);
                    }
                }
            }
        }

        private static void OnMinExpandedHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This replaces any earlier binding on the child's MinHeight. The binding reads
            // IsExpanded from the child itself, giving MinExpandedHeight while expanded and 0
            // while collapsed.
            BindingOperations.SetBinding(d, MinHeightProperty,
                new Binding("IsExpanded")
                {
                    Source = d,
                    Converter = new IsExpandedToMinHeightConverter((int)e.NewValue)
                });
        }

        private class IsExpandedToMinHeightConverter : IValueConverter
        {
            private readonly double _minHeightIfExpanded;

            public IsExpandedToMinHeightConverter(double minHeightIfExpanded)
            {
                _minHeightIfExpanded = minHeightIfExpanded;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The conditional converts the int 0 to double, so both branches yield a double
                // for MinHeight.
                return (bool)value
                    ? _minHeightIfExpanded
                    : 0;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The binding is one-way in effect; Binding.DoNothing leaves the source unchanged.
                return Binding.DoNothing;
            }
        }
    }
}
