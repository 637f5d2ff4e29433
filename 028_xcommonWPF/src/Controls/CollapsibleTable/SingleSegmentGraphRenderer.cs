/*
 * Places the chosen column between 0 and ColumnWidth, with every other column at a whole multiple
 * of ColumnWidth beside it. Only that column is drawn and every drawing is clipped to it, so lines
 * heading to neighbouring points are cut off at its edges. Backwards-facing arrows are drawn only
 * when IsGraphBackwards is set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class SingleSegmentGraphRenderer : TableGraphRendererBase
    {
        public int ColumnToDraw { get; set; }
        public double ColumnWidth { get; set; }
        public bool IsGraphBackwards { get; set; }
        public List<GraphDefinition> GraphDefinitions { get; set; }

        protected override double GetClipAreaLeft()
        {
            return 0;
        }

        protected override double GetClipAreaRight()
        {
            return ColumnWidth;
        }

        protected override double GetColumnLeft(int columnIndex)
        {
            // For example, with ColumnToDraw 3 and width 50, column 2 starts at -50 and column 5
            // at 100.
            return (columnIndex - ColumnToDraw) * ColumnWidth;
        }

        protected override double GetColumnWidth(int columnIndex)
        {
            return ColumnWidth;
        }

        protected override GraphDefinition GetGraphDefinition(int dataIndex)
        {
            return GraphDefinitions[dataIndex];
        }

        protected override int GetMaxColumnToDraw()
        {
            return ColumnToDraw;
        }

        protected override int GetMinColumnToDraw()
        {
            return ColumnToDraw;
        }

        protected override bool IsClipped(int columnIndex)
        {
            return true;
        }

        protected override bool IsColumnDrawn(int columnIndex)
        {
            return columnIndex == ColumnToDraw;
        }

        protected override void DrawBackwardsFacingArrow(Pen pen, double x1, double y1, double x2, double y2)
        {
            if (IsGraphBackwards)
                base.DrawBackwardsFacingArrow(pen, x1, y1, x2, y2);
        }
    }
}
