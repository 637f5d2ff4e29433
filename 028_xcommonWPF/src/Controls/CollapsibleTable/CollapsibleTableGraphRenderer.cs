/*
 * Supplies the base graph renderer with column positions, widths and clipping rules, reading the
 * table layout from a ColumnManager and the backwards-arrow flag from a PropertyManager. Both
 * properties must be set before the base class calls any override, because each override
 * dereferences them. Indices below the data column count are data columns, clipped to the strip
 * from 0 to DataAreaWidth. Higher indices fall into back columns placed after that strip.
 */
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class CollapsibleTableGraphRenderer : TableGraphRendererBase
    {
        public ColumnManager ColumnManager { get; set; }
        public PropertyManager PropertyManager { get; set; }

        protected override void DrawBackwardsFacingArrow(Pen pen, double x1, double y1, double x2, double y2)
        {
            // Backwards-facing arrows are drawn only while IsGraphBackwards is set; otherwise the
            // call does nothing.
            if (PropertyManager.IsGraphBackwards)
            {
                base.DrawBackwardsFacingArrow(pen, x1, y1, x2, y2);
            }
        }

        protected override double GetClipAreaLeft()
        {
            return 0;
        }

        protected override double GetClipAreaRight()
        {
            return ColumnManager.DataAreaWidth;
        }

        protected override double GetColumnLeft(int columnIndex)
        {
            double columnLeft;

            if (columnIndex < ColumnManager.DataColumnLefts.Count)
            {
                columnLeft = ColumnManager.DataColumnLefts[columnIndex];
            }
            else
            {
                // Back columns start right after the data area, so their offset is counted from
                // DataAreaWidth.
                columnLeft = ColumnManager.DataAreaWidth;

                // Sums the widths of the back columns before this one, skipping any without a
                // width entry. Example: 3 data lefts, DataAreaWidth 300, back widths [50, 60];
                // index 5 loops twice and returns 300 + 50 + 60 = 410.
                for (int i = 0; i < columnIndex - ColumnManager.DataColumnLefts.Count; i++)
                {
                    if (i < ColumnManager.BackColumnWidths.Count)
                    {
                        columnLeft += ColumnManager.BackColumnWidths[i];
                    }
                }
            }

            return columnLeft;
        }

        protected override double GetColumnWidth(int columnIndex)
        {
            double columnWidth = 0;

            // Without data columns every width is 0. An index past the data widths but below
            // DataColumns.Count also stays 0.
            if (ColumnManager.DataColumns != null)
            {
                if (columnIndex < ColumnManager.DataColumnWidths.Count)
                {
                    columnWidth = ColumnManager.ValueColumnWidths[columnIndex];
                }
                else if (columnIndex >= ColumnManager.DataColumns.Count)
                {
                    // Example: with 4 data columns, index 6 maps to back column 2.
                    int backColumnIndex = columnIndex - ColumnManager.DataColumns.Count;

                    if (backColumnIndex < ColumnManager.BackColumnWidths.Count)
                    {
                        columnWidth = ColumnManager.BackColumnWidths[backColumnIndex];
                    }
                }
            }

            return columnWidth;
        }

        protected override bool IsClipped(int columnIndex)
        {
            // Only data columns are clipped to the data area; back columns and a null column list
            // are not.
            return (ColumnManager.DataColumns != null && columnIndex < ColumnManager.DataColumns.Count);
        }

        protected override GraphDefinition GetGraphDefinition(int dataIndex)
        {
            return ColumnManager.GraphDefinitions[dataIndex];
        }
    }
}
