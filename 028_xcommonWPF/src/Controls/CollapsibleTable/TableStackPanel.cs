/*
 * Stacks the rows of a CollapsibleTable and runs the table's column layout around its own measure
 * pass. The ColumnManager is taken from the ancestor CollapsibleTable after the first measure, so
 * that first pass measures rows without column work.
 */
using System.Windows;
using System.Windows.Controls;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class TableStackPanel : VirtualizingStackPanel
    {
        private ColumnManager _columnManager;

        protected override Size MeasureOverride(Size constraint)
        {
            Size measuredSize;
            // Columns are recalculated only when the offered width changes, with the row measure
            // running inside CalculateColumns so rows can report content widths.
            if (this._columnManager != null && this._columnManager.AvailableWidth != constraint.Width)
            {
                this._columnManager.AvailableWidth = constraint.Width;
                measuredSize = default(Size);
                this._columnManager.CalculateColumns(() => { measuredSize = base.MeasureOverride(constraint); });
            }
            else
            {
                measuredSize = base.MeasureOverride(constraint);
            }

            if (this._columnManager == null)
            {
                var table = VisualTreeTools.GetVisualParent<CollapsibleTable>(this, true);
                if (table != null)
                {
                    this._columnManager = table.ColumnManager;
                }
            }

            if (this._columnManager != null)
            {
                this._columnManager.IsNewMeasureNeeded = false;
                this._columnManager.DoWorkAfterMeasure();
                // Rows are measured again when the post-measure work sets IsNewMeasureNeeded.
                if (this._columnManager.IsNewMeasureNeeded)
                {
                    measuredSize = base.MeasureOverride(constraint);
                }
            }

            return measuredSize;
        }
    }
}
