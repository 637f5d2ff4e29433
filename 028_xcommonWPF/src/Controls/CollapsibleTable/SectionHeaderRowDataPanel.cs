using System;
using System.Linq;
using System.Windows;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls.CollapsibleTable
{
    /// <summary>
    /// Row panel for section headers; it shifts headers that start left of the panel back into
    /// view.
    /// </summary>
    internal class SectionHeaderRowDataPanel : RowDataPanel
    {
        protected override void InitializeBackgroundRenderer(RowDataBackgroundRenderer renderer)
        {
            base.InitializeBackgroundRenderer(renderer);

            renderer.IsSectionHeader = true;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double childHeight = 0;
            double panelHeight = 0;
            // Children are measured unconstrained so each reports its natural size.
            var size = new Size(double.PositiveInfinity, double.PositiveInfinity);

            if (ColumnManager != null && ColumnManager.DataColumns != null)
            {
                // The desired width comes from DataAreaWidth and the desired height from the
                // tallest child. Without a column manager the size is 0 by 0.
                panelHeight = ColumnManager.DataAreaWidth;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(size);

                    childHeight = Math.Max(childHeight, child.DesiredSize.Height);
                }
            }

            return new Size(Math.Max(0, panelHeight), childHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double[] controlPositions = null;

            // The section header should be aligned with at least one edge of the panel, so check where the dynamic content is going to be
            // rendered (left/right alignment) and try to move the section header to the opposite side of the panel if necessary.
            // First, get the positions of all important child elements.
            controlPositions = InternalChildren
                .OfType<UIElement>()
                .Select(GetLeftPosition)
                .OrderBy(l => l)
                .And(double.MaxValue)
                .ToArray();

            foreach (UIElement child in InternalChildren)
            {
                double left, width;
                GetLeftAndWidth(child, out left, out width);

                // For content that has a negative left position (e.g. when hovering over a header control with fixed width) try to move it
                // to the other side of the panel.
                if (left < 0)
                    left = GetMaximumSectionHeaderLeftPosition(left, child.DesiredSize.Width, controlPositions);

                child.Arrange(new Rect(left, 0, width, finalSize.Height));
            }

            return finalSize;
        }

        private double GetLeftPosition(UIElement child)
        {
            double left, width;
            GetLeftAndWidth(child, out left, out width);

            return left;
        }

        private double GetMaximumSectionHeaderLeftPosition(double left, double width, double[] controlPositions)
        {
            // The trailing double.MaxValue sentinel means a position greater than left is always
            // found.
            double nextControlLeft = controlPositions.FirstOrDefault(p => p > left);

            // When moving to the right, make sure that it doesn't overlap other controls
            if (left < 0)
            {
                left = 0;

                // A header that would run into the next control is shifted left to end at it.
                // Example: width 80 with the next control at 50 gives -30. With the next control
                // at 120 it stays at 0.
                if (nextControlLeft < left + width)
                    left = nextControlLeft - width;
            }

            return left;
        }
    }
}
