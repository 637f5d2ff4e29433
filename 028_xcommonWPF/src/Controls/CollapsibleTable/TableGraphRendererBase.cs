/*
 * Renders line graphs over table columns, one series per graph definition. It walks the values in
 * column order and joins each series' previous point to its current one. Column positions and
 * widths, which columns are drawn, and the clip area all come from virtual methods that subclasses
 * override; the defaults give 100-wide columns that all start at 0, with no clipping. Height, the
 * margins, the value range and DrawingContext must be set before RenderGraph is called. A line
 * that spans several columns is split into one piece per column, with dashed connectors between
 * the pieces, and an arrow may be drawn near its middle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class TableGraphRendererBase
    {
        /// <summary>
        /// One row's values at a given column. Data holds one entry per series, with null where
        /// that series has no value.
        /// </summary>
        public class GraphValue
        {
            public int Column { get; set; }
            public double?[] Data { get; set; }
        }

        public double Height { get; set; }

        /// <summary>
        /// The maximum value (across all graphs) to display
        /// </summary>
        public double MaxValue { get; set; }
        /// <summary>
        /// The minimum value (across all graphs) to display
        /// </summary>
        public double MinValue { get; set; }
        /// <summary>
        /// The margin between the top and the graph area. The graph can not be above this height
        /// </summary>
        public double TopMargin { get; set; }
        /// <summary>
        /// The margin between the bottom and the graph area. The graph can not be below this height
        /// </summary>
        public double BottomMargin { get; set; }

        public DrawingContext DrawingContext { get; set; }

        internal void RenderGraph(IList<GraphValue> values, Pen[] pens, Pen[] brokenPens, Pen[] arrowPens)
        {
            var height = Height - TopMargin - BottomMargin;
            var valueRange = MaxValue - MinValue;

            // Holds, for each series, the last value whose entry was not null. The array is sized
            // by the pen count, so the pens must cover every series index used in Data.
            var lastValues = new GraphValue[pens.Length];

            foreach (var value in values)
            {
                for (var i = 0; i < value.Data.Length; i++)
                {
                    if (value.Data[i] != null)
                    {
                        // A NaN entry is stored as the last value but not drawn, so the next point
                        // sees a NaN predecessor and draws no joining line. A null entry leaves
                        // the previous point in place, so the line bridges over that column.
                        if (!double.IsNaN(value.Data[i].Value))
                        {
                            var lastValue = lastValues[i];
                            RenderGraphValue(value, lastValue, i, pens, brokenPens, arrowPens, height, valueRange);
                        }

                        lastValues[i] = value;
                    }
                }
            }
        }

        protected void RenderGraphValue(GraphValue value, GraphValue lastValue, int dataIndex, Pen[] pens, Pen[] brokenPens, Pen[] arrowPens, double height, double valueRange)
        {
            // Series index and definition index are the same, so the definition at dataIndex
            // describes how this series looks.
            var graphDef = GetGraphDefinition(dataIndex);

            var y = GetY(value.Data[dataIndex].Value, valueRange, height);

            if ((graphDef.ShowDataPoint) && (IsColumnDrawn(value.Column)))
                DrawDataPoint(value.Column, y, graphDef.DataPointBrush);

            // When there is no previous point, or that point is NaN, no joining line is drawn.
            if (lastValue != null && !double.IsNaN(lastValue.Data[dataIndex].Value))
            {
                var lastY = GetY(lastValue.Data[dataIndex].Value, valueRange, height);

                // In horizontal mode, an unchanged level extends the line across every column
                // after the previous point up to this one. A changed level draws only this column,
                // which leaves a step. For example, with the previous point in column 2 and this
                // one in column 5 at the same level, columns 3 to 5 get lines; column 2 drew its
                // own line earlier.
                if (graphDef.ShowAsHorizontalLines)
                {
                    if (Math.Abs(lastY - y) < 0.01)
                        DrawHorizontalLineWithColumnBreaks(lastValue.Column + 1, value.Column, y, pens[dataIndex]);
                    else
                        DrawHorizontalLineWithColumnBreaks(value.Column, value.Column, y, pens[dataIndex]);
                }
                else
                {
                    DrawLineWithColumnBreaks(lastValue.Column, value.Column, lastY, y, pens[dataIndex], brokenPens[dataIndex], arrowPens[dataIndex]);
                }
            }
            else if (graphDef.ShowAsHorizontalLines)
                DrawHorizontalLineWithColumnBreaks(value.Column, value.Column, y, pens[dataIndex]);
        }

        protected double GetY(double value, double valueRange, double height)
        {
            // Maps MinValue to the bottom of the graph area and MaxValue to TopMargin. For
            // example, with min 0, max 10, TopMargin 5, height 100 and value 7.5: 5 + 0.25 × 100 =
            // 30, which the half-pixel offset turns into 30.5, centring a one-pixel line on a
            // pixel row.
            var y = TopMargin + (1 - (value - MinValue) / valueRange) * height;
            return Math.Round(y) + 0.5;
        }

        protected void DrawDataPoint(int column, double y, Brush dataPointBrush)
        {
            // Centres a 3-pixel square on the column; a column at 0 with width 50 gives
            // round(23.5) = 24. In clipped columns, a square that is partly outside the clip area
            // is trimmed rather than skipped.
            var destX = Math.Round(GetColumnLeft(column) + GetColumnWidth(column) / 2 - 1.5);
            double dataPointWidth = 3;
            var isClipped = IsClipped(column);
            if (!isClipped || (destX + dataPointWidth >= GetClipAreaLeft() && destX < GetClipAreaRight()))
            {
                if (isClipped && destX < GetClipAreaLeft())
                {
                    // First data point began outside of allowed area
                    dataPointWidth -= GetClipAreaLeft() - destX;
                    destX = GetClipAreaLeft();
                }

                if (isClipped && destX + dataPointWidth > GetClipAreaRight())
                {
                    // Last data point ended outside of allowed area
                    dataPointWidth = GetClipAreaRight() - destX;
                }

                DrawingContext.DrawRectangle(dataPointBrush, null, new Rect(destX, Math.Round(y - 1.5), dataPointWidth, 3));
            }
        }

        protected void DrawHorizontalLineWithColumnBreaks(int fromColumn, int toColumn, double y, Pen pen)
        {
            // Each drawn column in the range gets a line across its full width, trimmed to the
            // clip area when the column is clipped. When fromColumn is greater than toColumn,
            // nothing is drawn.
            for (var i = fromColumn; i <= toColumn; i++)
            {
                if (IsColumnDrawn(i))
                {
                    var left = GetColumnLeft(i);
                    var right = left + GetColumnWidth(i);
                    var isClipped = IsClipped(i);
                    if (!isClipped || (right >= GetClipAreaLeft() && left < GetClipAreaRight()))
                    {
                        if (isClipped && left < GetClipAreaLeft())
                            left = GetClipAreaLeft();
                        if (isClipped && right > GetClipAreaRight())
                            right = GetClipAreaRight();

                        DrawingContext.DrawLine(pen, new Point(left, y), new Point(right, y));
                    }
                }
            }
        }

        protected void DrawLineWithColumnBreaks(int fromColumn, int toColumn, double y1, double y2, Pen pen, Pen brokenPen, Pen arrowPen)
        {
            // Only lines that run left to right and overlap the drawable column range are drawn.
            if (fromColumn < toColumn && toColumn >= GetMinColumnToDraw() && fromColumn <= GetMaxColumnToDraw())
            {
                // lineWidth is the distance between the two column centres: half of each end
                // column plus every full column between them. For example, columns 2 to 4, each
                // 100 wide, give 50 + 50 + 50 + 50 = 200.
                double lineWidth = 0;
                for (var i = fromColumn; i <= toColumn - 1; i++)
                {
                    lineWidth += GetColumnWidth(i) / 2 + GetColumnWidth(i + 1) / 2;
                }

                // The first piece runs from the centre of fromColumn to its right edge.
                double segmentWidth = GetColumnWidth(fromColumn) / 2;
                double segmentStart = segmentWidth;
                double destX = GetColumnLeft(fromColumn) + segmentWidth;
                double beginX = destX;

                if (IsColumnDrawn(fromColumn))
                    DrawLineSegment(0, segmentStart, lineWidth, destX, y1, y2, pen, IsClipped(fromColumn));

                double lastX;
                // The x where the previous column's piece ends, so a dashed connector can fill any
                // gap up to the start of the next piece.
                var lastSegmentStart = destX + segmentStart;
                for (var i = fromColumn + 1; i <= toColumn - 1; i++)
                {
                    segmentWidth = GetColumnWidth(i);
                    destX = GetColumnLeft(i);
                    if (IsColumnDrawn(i))
                    {
                        DrawLineSegment(segmentStart, segmentWidth, lineWidth, destX, y1, y2, pen, IsClipped(i));
                        // The level of the straight line at this piece's start, found from the
                        // distance along lineWidth, places the connector at that height.
                        var y = y1 + segmentStart / lineWidth * (y2 - y1);
                        DrawSegmentConnector(lastSegmentStart, destX, y, brokenPen);
                    }
                    lastSegmentStart = destX + segmentWidth;
                    segmentStart += segmentWidth;
                }

                destX = GetColumnLeft(toColumn);
                // The last piece covers the rest of the distance, from the left edge of toColumn
                // to its centre.
                segmentWidth = lineWidth - segmentStart;

                if (IsColumnDrawn(toColumn))
                {
                    DrawLineSegment(segmentStart, segmentWidth, lineWidth, destX, y1, y2, pen, IsClipped(toColumn));
                    var y = y1 + segmentStart / lineWidth * (y2 - y1);
                    DrawSegmentConnector(lastSegmentStart, destX, y, brokenPen);
                }

                // The arrow spans from centre to centre; subclasses may suppress it.
                lastX = destX + GetColumnWidth(toColumn)/2;
                DrawBackwardsFacingArrow(arrowPen, beginX, y1, lastX, y2);
            }
        }

        /// <summary>
        /// Draws a 10-pixel stroke along the line direction, shifted 5 pixels sideways from the
        /// midpoint. Two 4-pixel barbs start at the end nearer (x1, y1) and angle 45 degrees to
        /// either side, pointing toward the far end, so the arrow points back toward the start of
        /// the line.
        /// </summary>
        protected virtual void DrawBackwardsFacingArrow(Pen pen, double x1, double y1, double x2, double y2)
        {
            var midX = (x1 + x2)/2;
            var midY = (y1 + y2)/2;

            var angle = Math.Atan2(y2 - y1, x2 - x1);
            const double centerDistance = 5;
            var dist1X = centerDistance*Math.Cos(angle - Math.PI*0.5);
            var dist1Y = centerDistance * Math.Sin(angle - Math.PI * 0.5);
            midX += dist1X;
            midY += dist1Y;
            var dist2X = centerDistance*Math.Cos(angle);
            var dist2Y = centerDistance*Math.Sin(angle);
            var startX = midX - dist2X;
            var startY = midY - dist2Y;

            DrawClippedLine(startX, startY, midX + dist2X, midY + dist2Y, pen);

            var distLeftX = 4 * Math.Cos(angle - Math.PI * 0.25);
            var distLeftY = 4 * Math.Sin(angle - Math.PI * 0.25);
            var distRightX = 4 * Math.Cos(angle + Math.PI * 0.25);
            var distRightY = 4 * Math.Sin(angle + Math.PI * 0.25);

            var endX = startX + distLeftX;
            var endY = startY + distLeftY;

            DrawClippedLine(startX, startY, endX, endY, pen);

            endX = startX + distRightX;
            endY = startY + distRightY;

            DrawClippedLine(startX, startY, endX, endY, pen);
        }

        private void DrawSegmentConnector(double left, double right, double y, Pen pen)
        {
            // Skips a connector whose level could not be computed.
            if (double.IsNaN(y))
                return;

            // Connectors are always clamped to the clip area, even in columns that are not
            // clipped.
            if (left < GetClipAreaLeft())
                left = GetClipAreaLeft();
            if (right >= GetClipAreaRight())
                right = GetClipAreaRight();
            if (right > left)
            {
                y = Math.Round(y) + 0.5;
                DrawingContext.DrawLine(pen, new Point(left, y), new Point(right, y));
            }
        }

        /// <summary>
        /// Draws the part of the full line that lies in one column. segmentStart and segmentWidth
        /// are offsets along lineWidth, and destX is where this part begins on screen. When the
        /// piece is clipped on the left, segmentStart advances by the same amount, so the y values
        /// stay on the original line.
        /// </summary>
        protected void DrawLineSegment(double segmentStart, double segmentWidth, double lineWidth, double destX, double y1, double y2, Pen pen, bool isClipped)
        {
            if (!isClipped || ((destX + segmentWidth >= GetClipAreaLeft()) && destX < GetClipAreaRight()))
            {
                if (isClipped && destX < GetClipAreaLeft())
                {
                    // First data point began outside of allowed area
                    segmentStart += GetClipAreaLeft() - destX;
                    segmentWidth -= GetClipAreaLeft() - destX;
                    destX = GetClipAreaLeft();
                }
                if (isClipped && destX + segmentWidth > GetClipAreaRight())
                {
                    // Last data point ended outside of allowed area
                    segmentWidth = GetClipAreaRight() - destX;
                }

                // For example, with y1 10, y2 30, lineWidth 200 and a piece covering 50 to 150,
                // the piece runs from y 15 to y 25.
                var beginY = y1 + segmentStart / lineWidth * (y2 - y1);
                var endY = y1 + (segmentStart + segmentWidth) / lineWidth * (y2 - y1);
                DrawingContext.DrawLine(pen, new Point(destX, beginY), new Point(destX + segmentWidth, endY));
            }
        }

        /// <summary>
        /// Clips by x only and recomputes y along the line at a cut edge. A line lying entirely
        /// outside the clip area horizontally is dropped.
        /// </summary>
        protected void DrawClippedLine(double x1, double y1, double x2, double y2, Pen pen)
        {
            var actualX1 = x1;
            var actualX2 = x2;
            var actualY1 = y1;
            var actualY2 = y2;

            if (actualX2 >= GetClipAreaLeft() && actualX1 < GetClipAreaRight())
            {
                if (actualX1 < GetClipAreaLeft())
                {
                    actualX1 = GetClipAreaLeft();
                    actualY1 = y1 + (actualX1 - x1) / (x2 - x1) * (y2 - y1);
                }
                if (actualX2 > GetClipAreaRight())
                {
                    actualX2 = GetClipAreaRight();
                    actualY2 = y1 + (actualX2 - x1) / (x2 - x1) * (y2 - y1);
                }

                DrawingContext.DrawLine(pen, new Point(actualX1, actualY1), new Point(actualX2, actualY2));
            }
        }
        
        /// <summary>
        /// Default layout: every column starts at 0 and is 100 wide, and nothing is clipped.
        /// </summary>
        protected virtual double GetColumnLeft(int columnIndex)
        {
            return 0;
        }

        protected virtual double GetColumnWidth(int columnIndex)
        {
            return 100;
        }

        protected virtual GraphDefinition GetGraphDefinition(int dataIndex)
        {
            return null;
        }

        protected virtual bool IsClipped(int columnIndex)
        {
            return false;
        }

        protected virtual double GetClipAreaLeft()
        {
            return 0;
        }

        protected virtual double GetClipAreaRight()
        {
            return double.PositiveInfinity;
        }

        /// <summary>
        /// The default range is unbounded, so every column counts as drawn.
        /// </summary>
        protected virtual int GetMinColumnToDraw()
        {
            return int.MinValue;
        }

        protected virtual int GetMaxColumnToDraw()
        {
            return int.MaxValue;
        }

        protected virtual bool IsColumnDrawn(int columnIndex)
        {
            return columnIndex >= GetMinColumnToDraw() && columnIndex <= GetMaxColumnToDraw();
        }
    }
}
