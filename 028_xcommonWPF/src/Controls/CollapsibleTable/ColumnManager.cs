/*
 * Computes the horizontal layout of a table with fixed front and back columns, a horizontally
 * scrolling run of data columns, and details columns that widen a data column while it is
 * expanded. CalculateColumns sizes the non-star fixed columns, seeds the data widths and runs the
 * measure callback. During that callback rows report content sizes through the SetMeasured
 * methods. DoWorkAfterMeasure then positions the data columns around the scroll anchor and hands
 * the leftover width to star columns. The anchor is either the first visible column with its
 * hidden fraction, or the last visible column with its shown fraction. Parallel per-index width
 * lists are shared by all steps, and changes are announced through events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.Net.Extensions;
using x.common.WPF.Tools;


namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class ColumnManager
    {
        /// <summary>
        /// Width reserved left of the columns when row selection is on; in row editor mode the
        /// smaller width below is used instead, and selection wins when both are on.
        /// </summary>
        public const double SelectableCheckBoxColumnWidth = 30;
        public const double RowEditorCheckBoxColumnWidth = 10;

        private IList<GraphDefinition> _graphDefinitions;
        private DataColumnDefinition _hoveredColumnDefinition;
        internal bool FirstSelectedItemWasChecked;
        internal bool FirstSelectedColumnWasChecked;

        /// <summary>
        /// Set by CalculateColumns just before its measure callback and cleared by the first
        /// DoWorkAfterMeasure call, so post-measure layout runs once per column calculation however
        /// often DoWorkAfterMeasure is called.
        /// </summary>
        private bool _workAfterMeasureRequired;
        /// <summary>
        /// True only while the measure callback runs; the SetMeasured methods then update widths
        /// without raising their width-changed events, because DoWorkAfterMeasure uses the new
        /// widths right afterwards.
        /// </summary>
        private bool _isInsideMeasure;
        /// <summary>
        /// Set by ResetColumnWidths; the next CalculateColumns clears each fixed column's
        /// remembered widest content so Auto and star columns are sized from scratch, then drops
        /// the flag.
        /// </summary>
        private bool _resetColumnWidthsAtNextMeasure;

        /// <summary>
        /// Time of the last data column layout pass; the idle timer compares against it to decide
        /// that layout has stopped.
        /// </summary>
        private DateTime _lastPulse;
        /// <summary>
        /// Built with the default DispatcherTimer constructor, so it ticks on the dispatcher of the
        /// thread that created the manager.
        /// </summary>
        private DispatcherTimer _idleTimer;

        internal ColumnManager()
        {
            this.FrontColumnWidths = new List<double>();
            this.FrontColumnWidthsForMeasure = new List<double>();
            this.DataColumnWidths = new List<double>();
            this.ValueColumnWidths = new List<double>();
            this.ValueColumnWidthsForMeasure = new List<double>();
            this.DataColumnLefts = new List<double>();
            this.BackColumnWidths = new List<double>();
            this.BackColumnWidthsForMeasure = new List<double>();
            this.DetailsColumnWidths = new List<double>();

            // Default scroll state: nothing of the first column hidden and the last column fully
            // shown.
            this.FirstVisibleDataColumnFraction = 0;
            this.LastVisibleDataColumnFraction = 1;

            this.FrontColumnWithExpanderIndex = -1;

            this._idleTimer = new DispatcherTimer();
            this._idleTimer.Interval = TimeSpan.FromSeconds(1);
            this._idleTimer.Tick += this.OnIdleTimerTick;
        }

        /// <summary>
        /// Read without a null check by CalculateColumns and by the HoveredColumnDefinition setter,
        /// so it must be set before either is used.
        /// </summary>
        public PropertyManager PropertyManager { get; set; }

        public List<FixedColumnDefinition> FrontColumns { get; set; }
        public List<FixedColumnDefinition> BackColumns { get; set; }
        public IList<DataColumnDefinition> DataColumns { get; set; }
        public List<FixedColumnDefinition> DataDetailsColumns { get; set; }
        /// <summary>
        /// Total width offered to the rows; TableStackPanel sets it from its measure constraint.
        /// </summary>
        public double AvailableWidth { get; set; }

        public bool IsNewestValueToTheLeft { get; set; }

        public event Action FixedColumnsChanged;
        public event Action DataColumnsChanged;
        public event Action AutoFixedColumnWidthChanged;
        public event Action<int, bool> ValueColumnWidthChanged;
        public event Action DataColumnsScrolled;
        public event Action HorizontalScrollbarStateChanged;
        public event Action DataColumnSourceContentChanged;
        public event Action GraphDefinitionsChanged;
        public event Action HoveredColumnChanged;
        public event Action ColumnSelectionChanged;
        public event Action DataColumnExpandedCollapsed;
        public event Action ListIdle;

        public int FirstVisibleDataColumn { get; set; } // 0 based
        public int LastVisibleDataColumn { get; set; } // 0 based
        public bool IsAlignedToLastColumn { get; set; }
        public double FirstVisibleDataColumnFraction { get; set; } // how much of the column must be scrolled out of visibility at its left side, from 0 to maximum 1 used by scrolling operations.
        public double LastVisibleDataColumnFraction { get; set; } // how much of the column must be visible at its right side, from 0 to maximum 1, used by scrolling operations
        public int FrontColumnWithExpanderIndex { get; set; }

        public IList<GraphDefinition> GraphDefinitions
        {
            get
            {
                return this._graphDefinitions;
            }
            set
            {
                // Raises GraphDefinitionsChanged only when a different list instance is assigned;
                // changing items inside the same list raises nothing.
                if (this._graphDefinitions != value)
                {
                    this._graphDefinitions = value;

                    this.GraphDefinitionsChanged.CallIfNotNull();
                }
            }
        }

        public DataColumnDefinition HoveredColumnDefinition
        {
            get
            {
                return this._hoveredColumnDefinition;
            }
            set
            {
                // The stored column updates even while highlighting is off; only the change event
                // is suppressed then.
                if (this._hoveredColumnDefinition != value)
                {
                    this._hoveredColumnDefinition = value;

                    if (this.PropertyManager.IsHoveredColumnHighlighted)
                    {
                        this.HoveredColumnChanged.CallIfNotNull();
                    }
                }
            }
        }

        internal object FirstSelectedItem { get; set; }

        internal DataColumnDefinition FirstSelectedColumn { get; set; }

        /// <summary>
        /// Recomputed by every CalculateColumns from the row selection and row editor settings.
        /// </summary>
        public double CheckboxColumnWidth { get; private set; }

        /// <summary>
        /// Per-index lists: the plain lists hold widths used for layout and totals, the ForMeasure
        /// lists hold the width offered to content while measuring, which is MaxWidth for Auto and
        /// star columns so content can report a wider desired size.
        /// </summary>
        public List<double> FrontColumnWidths { get; set; }
        public List<double> FrontColumnWidthsForMeasure { get; set; }
        /// <summary>
        /// FrontWidth and BackWidth are sums of the front and back width lists, refreshed after
        /// star widths are assigned.
        /// </summary>
        public double FrontWidth { get; set; }
        /// <summary>
        /// Width left for data columns after the checkbox and fixed columns; it shrinks when an
        /// Auto fixed column grows during measure. DataAreaWidth is the part data columns actually
        /// take, clamped to this value.
        /// </summary>
        public double AvailableDataAreaWidth { get; set; }
        public double DataAreaWidth { get; set; }
        /// <summary>
        /// Left edge of each data column relative to the data area; negative for columns scrolled
        /// out on the left.
        /// </summary>
        public List<double> DataColumnLefts { get; set; }
        /// <summary>
        /// Value width plus DetailsWidth when the column is expanded; ValueColumnWidths holds only
        /// the value part.
        /// </summary>
        public List<double> DataColumnWidths { get; set; }
        public List<double> ValueColumnWidths { get; set; }
        public List<double> ValueColumnWidthsForMeasure { get; set; }
        public List<double> DetailsColumnWidths { get; set; }
        public double DetailsWidth { get; set; }
        public List<double> BackColumnWidths { get; set; }
        public List<double> BackColumnWidthsForMeasure { get; set; }
        public double BackWidth { get; set; }

        public delegate void ReMeasureStarColumnDelegate(int frontColumn, int backColumn);

        /// <summary>
        /// Raised when a star column's content is wider than its assigned width, with the front
        /// index and -1, or -1 and the back index.
        /// </summary>
        public event ReMeasureStarColumnDelegate ReMeasureStarColumn;

        internal bool IsNewMeasureNeeded { get; set; }

        /// <summary>
        /// Moves the scroll anchor: right-side alignment sets the last visible column and how much
        /// of it shows, left-side the first visible column and how much of it is hidden. The other
        /// pair stays as it was until CalculateDataColumns derives it again. Pass
        /// recalculateImmediately false to set the anchor without raising DataColumnsScrolled.
        /// </summary>
        public void ScrollToColumn(int column, bool atRightSide, double fraction, bool recalculateImmediately = true)
        {
            this.IsAlignedToLastColumn = atRightSide;

            if (atRightSide)
            {
                this.LastVisibleDataColumn = column;
                this.LastVisibleDataColumnFraction = fraction;
            }
            else
            {
                this.FirstVisibleDataColumn = column;
                this.FirstVisibleDataColumnFraction = fraction;
            }

            if (recalculateImmediately)
            {
                this.DataColumnsScrolled.CallIfNotNull();
            }
        }

        /// <summary>
        /// Does nothing for a column strictly between the first and last visible columns, even if
        /// those edge columns are only partly shown.
        /// </summary>
        public void ScrollDataColumnIntoView(
            int dataColumnIndex,
            double visibleFractionOfAdjoiningCell = 0)
        {
            if (dataColumnIndex <= this.FirstVisibleDataColumn)
            {
                // Example: column 5 with visibleFractionOfAdjoiningCell 0.25 left-aligns column 4
                // with 0.75 of it hidden, so a quarter of the neighbor stays in view left of
                // column 5. Column 0 has no left neighbor and is aligned flush instead.
                if (visibleFractionOfAdjoiningCell > 0 && dataColumnIndex > 0)
                {
                    this.ScrollToColumn(dataColumnIndex - 1, false, 1 - visibleFractionOfAdjoiningCell);
                }
                else
                {
                    this.ScrollToColumn(dataColumnIndex, false, 0);
                }
            }
            else if (dataColumnIndex >= this.LastVisibleDataColumn)
            {
                // Mirror case: column 5 with fraction 0.25 right-aligns column 6 with a quarter of
                // it shown; otherwise the column itself ends exactly at the right edge.
                if (visibleFractionOfAdjoiningCell > 0 && dataColumnIndex < this.DataColumnWidths.Count)
                {
                    this.ScrollToColumn(dataColumnIndex + 1, true, visibleFractionOfAdjoiningCell);
                }
                else
                {
                    this.ScrollToColumn(dataColumnIndex, true, 1);
                }
            }
        }

        /// <summary>
        /// Scrolls by at most one step: it first completes a partly shown last column, otherwise it
        /// reveals the next column fully at the right edge. Returns false when the last column is
        /// already fully shown.
        /// </summary>
        public bool ScrollToRight()
        {
            var wasScrolled = false;

            if (this.LastVisibleDataColumnFraction < 1)
            {
                this.ScrollToColumn(this.LastVisibleDataColumn, true, 1);
                wasScrolled = true;
            }
            else if (this.LastVisibleDataColumn < this.DataColumnWidths.Count - 1)
            {
                this.ScrollToColumn(this.LastVisibleDataColumn + 1, true, 1);
                wasScrolled = true;
            }

            return wasScrolled;
        }

        /// <summary>
        /// Left counterpart: it first reveals the hidden part of the first visible column,
        /// otherwise it steps one column left; returns false when column 0 is already fully in
        /// view.
        /// </summary>
        public bool ScrollToLeft()
        {
            var wasScrolled = false;

            if (this.FirstVisibleDataColumnFraction > 0)
            {
                this.ScrollToColumn(this.FirstVisibleDataColumn, false, 0);
                wasScrolled = true;
            }
            else if (this.FirstVisibleDataColumn > 0)
            {
                this.ScrollToColumn(this.FirstVisibleDataColumn - 1, false, 0);
                wasScrolled = true;
            }

            return wasScrolled;
        }

        public DataColumnDefinition GetDataColumnFromPosition(double xPosition)
        {
            int columnIndex;
            return this.GetDataColumnFromPosition(xPosition, out columnIndex);
        }

        /// <summary>
        /// Linear scan for the column whose half-open span from its left edge to left plus width
        /// contains xPosition, in data-area coordinates. Returns null with columnIndex -1 when
        /// nothing matches or the hit index has no definition in DataColumns. Example: lefts 0,
        /// 100, 200 with widths 100 put x 150 in column 1 and x 200 in column 2.
        /// </summary>
        public DataColumnDefinition GetDataColumnFromPosition(double xPosition, out int columnIndex)
        {
            DataColumnDefinition dataColumn = null;
            columnIndex = -1;

            for (var currIndex = 0; currIndex < this.DataColumnLefts.Count; currIndex++)
            {
                var columnLeft = this.DataColumnLefts[currIndex];
                if (xPosition >= columnLeft)
                {
                    if (xPosition < columnLeft + this.DataColumnWidths[currIndex])
                    {
                        if (currIndex < this.DataColumns.Count)
                        {
                            dataColumn = this.DataColumns[currIndex];
                            columnIndex = currIndex;
                        }

                        break;
                    }
                }
            }

            return dataColumn;
        }

        /// <summary>
        /// Appends one fixed column's layout width and measure width and adds what it reserves to
        /// totalWidth. Collapsed columns take 0 and absolute widths are used as they are. Auto
        /// columns use the widest content seen so far, or 0 if none, and are measured against
        /// MaxWidth. Star columns reserve only MinWidth here and get their real width after measure
        /// from CalculateStarWidth.
        /// </summary>
        private void AddFixedColumnWidth(FixedColumnDefinition column, List<double> columnWidths, List<double> measureColumnWidths, ref double totalWidth)
        {
            if (this._resetColumnWidthsAtNextMeasure)
            {
                // NaN marks that no content has been measured yet, which the Auto and star
                // branches below treat as width 0.
                column.WidthOfWidestContent = double.NaN;
            }

            if (column.Visibility == Visibility.Collapsed)
            {
                columnWidths.Add(0);
                measureColumnWidths.Add(0);
            }
            else if (column.Width.IsAbsolute)
            {
                columnWidths.Add(column.Width.Value);
                measureColumnWidths.Add(column.Width.Value);
                totalWidth += column.Width.Value;
            }
            else if (column.Width.IsAuto)
            {
                if (!double.IsNaN(column.WidthOfWidestContent))
                {
                    columnWidths.Add(column.WidthOfWidestContent);
                    totalWidth += column.WidthOfWidestContent;
                }
                else
                {
                    columnWidths.Add(0);
                }

                measureColumnWidths.Add(column.MaxWidth);
            }
            else
            {
                if (double.IsNaN(column.WidthOfWidestContent))
                {
                    // Stored back as 0 so later greater-than comparisons in
                    // SetMeasuredFixedColumnSize and CalculateStarWidth compare against a number,
                    // since any comparison with NaN is false.
                    column.WidthOfWidestContent = 0;
                }

                columnWidths.Add(column.WidthOfWidestContent);
                measureColumnWidths.Add(column.MaxWidth);
                // Only MinWidth is reserved now; the share of the leftover space is added after
                // measure.
                totalWidth += column.MinWidth;
            }
        }

        /// <summary>
        /// Takes effect at the next CalculateColumns, not immediately.
        /// </summary>
        public void ResetColumnWidths()
        {
            this._resetColumnWidthsAtNextMeasure = true;
        }

        /// <summary>
        /// Gives a star column its weighted share of remainingWidth and consumes that share and
        /// weight so later columns split the rest. MinWidth is added back first because
        /// CalculateColumns already reserved it. Example: 200 left and two 1* columns of MinWidth
        /// 50: the first gets round(250 * 1 / 2) = 125, leaving 125 and one star; the second gets
        /// round(175 * 1 / 1) = 175. With a negative remainder the MinWidth floor wins. Non-star
        /// columns pass through untouched.
        /// </summary>
        private void CalculateStarWidth(FixedColumnDefinition column,
            List<double> columnWidths,
            List<double> columnWidthsForMeasure,
            ref double remainingWidth,
            ref double remainingStars,
            int columnIndex,
            bool isFrontColumn)
        {
            if (column.Width.IsStar)
            {
                remainingWidth += column.MinWidth;
                var width = Math.Max(Math.Round(remainingWidth * column.Width.Value / remainingStars), column.MinWidth);
                columnWidths[columnIndex] = width;
                columnWidthsForMeasure[columnIndex] = width;
                // Content measured wider than the assigned width raises ReMeasureStarColumn for
                // this column in its front or back slot.
                if (column.WidthOfWidestContent > width)
                {
                    this.ReMeasureStarColumn?.Invoke( 
                        isFrontColumn ? columnIndex : -1, 
                        isFrontColumn ? -1 : columnIndex);
                }

                remainingWidth -= width;
                remainingStars -= column.Width.Value;
            }
        }

        /// <summary>
        /// Measures only the data columns that can fall inside the data area, walking outward from
        /// the scroll anchor, then lets the caller hide everything outside the measured index
        /// range. Positions use the cached value widths plus DetailsWidth for expanded columns, and
        /// the anchor column counts only its visible part. When the walk hits the list end before
        /// the area is filled, it returns to the anchor, adds the anchor's hidden part and
        /// continues the other way.
        /// </summary>
        public void CreateAndMeasureVisibleDataColumns(Action<int> showAndMeasureColumn, Action<int, int> hideColumnsOutsideOfRange)
        {
            // Each layout pass restarts the idle countdown that later raises ListIdle.
            this.Pulse();

            double currPosition = 0;
            double firstColumnAdded = 0;
            int startColumn, nextColumn;
            int firstColumnPosition = int.MaxValue;
            int lastColumnPosition = 0;

            double widthOfFirstColumnPart;
            if (this.IsAlignedToLastColumn)
            {
                startColumn = Math.Min(this.LastVisibleDataColumn, this.DataColumns.Count - 1);
                widthOfFirstColumnPart = this.LastVisibleDataColumnFraction;
                nextColumn = -1;
            }
            else
            {
                startColumn = Math.Max(this.FirstVisibleDataColumn, 0);
                widthOfFirstColumnPart = 1 - this.FirstVisibleDataColumnFraction;
                nextColumn = 1;
            }

            // The width lists lag behind DataColumns when columns were added since the last
            // CalculateColumns; the indexing below needs them at least as long.
            if (this.DataColumnWidths.Count < this.DataColumns.Count)
            {
                this.InitDataColumns();
            }

            var currColumn = startColumn;
            while (currPosition < this.AvailableDataAreaWidth && currColumn >= 0 && currColumn < this.DataColumns.Count)
            {
                showAndMeasureColumn(currColumn);
                firstColumnPosition = Math.Min(currColumn, firstColumnPosition);
                lastColumnPosition = Math.Max(currColumn, lastColumnPosition);

                var width = this.ValueColumnWidths[currColumn];
                if (this.DataColumns[currColumn].IsExpanded)
                {
                    width += this.DetailsWidth;
                }

                // Example: left-aligned with FirstVisibleDataColumn 3, fraction 0.5, 100-wide
                // columns and a 300 area: column 3 counts 50, then 4, 5 and 6 bring the position
                // to 350 and the walk stops.
                if (currColumn == startColumn)
                {
                    currPosition = Math.Round(width * widthOfFirstColumnPart);
                    firstColumnAdded = width;
                }
                else
                {
                    currPosition += width;
                }

                // This check only guards the first walk direction, stopping at the last column
                // when left-aligned or at column 0 when right-aligned; after reversing, the loop
                // bounds end the walk at the other list end.
                if ((currColumn + 1 < this.DataColumns.Count || this.IsAlignedToLastColumn)
                    && (currColumn - 1 >= 0 || !this.IsAlignedToLastColumn))
                {
                    currColumn += nextColumn;
                }
                else
                {
                    // Example: with only columns 0 to 4 in the case above, column 4 ends at 150;
                    // the walk returns to 3, adds its hidden 50 for 200, and column 2 brings it to
                    // 300.
                    currColumn = startColumn;
                    currPosition += firstColumnAdded - Math.Round(firstColumnAdded * widthOfFirstColumnPart);
                    nextColumn = -nextColumn;
                    currColumn += nextColumn;
                }
            }

            // When nothing was measured, because there are no columns or no available width, the
            // range passed is int.MaxValue to 0.
            hideColumnsOutsideOfRange(firstColumnPosition, lastColumnPosition);
        }
        
        private void Pulse()
        {
            this._lastPulse = DateTime.Now;
            if (!this._idleTimer.IsEnabled)
            {
                this._idleTimer.Start();
            }
        }
        
        /// <summary>
        /// Ticks every second while enabled and stops once more than a second has passed since the
        /// last pulse, so ListIdle fires one to about two seconds after layout stops, once per
        /// quiet period until the next pulse restarts the timer.
        /// </summary>
        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            if (DateTime.Now - this._lastPulse > TimeSpan.FromSeconds(1))
            {
                this._idleTimer.Stop();
                this.ListIdle.CallIfNotNull();
            }
        }

        /// <summary>
        /// Records a value cell's desired width from measure. Widths only grow, and only for
        /// columns without a ValueColumnWidth or ManualValueColumnWidth, where NaN means unset;
        /// indexes past the width list are ignored. The new width is cached on the definition so
        /// InitDataColumns starts from it next time, and DataAreaWidth grows by the difference,
        /// capped at AvailableDataAreaWidth and floored at 0.
        /// </summary>
        internal void SetMeasuredValueColumnSize(int dataColumn, double desiredWidth)
        {
            if (dataColumn < this.ValueColumnWidths.Count)
            {
                var oldValue = this.ValueColumnWidths[dataColumn];
                if (desiredWidth > oldValue
                    && double.IsNaN(this.DataColumns[dataColumn].ValueColumnWidth)
                    && double.IsNaN(this.DataColumns[dataColumn].ManualValueColumnWidth))
                {
                    this.ValueColumnWidths[dataColumn] = desiredWidth;
                    this.DataColumns[dataColumn].CachedValueColumnWidth = desiredWidth;
                    this.DataColumnWidths[dataColumn] = desiredWidth + (this.DataColumns[dataColumn].IsExpanded ? this.DetailsWidth : 0);
                    this.DataAreaWidth = Math.Max(0, Math.Min(this.AvailableDataAreaWidth, this.DataAreaWidth + desiredWidth - oldValue));
                    if (!this._isInsideMeasure)
                    {
                        this.RaiseValueColumnWidthChanged(dataColumn, false);
                    }
                }
            }
        }

        /// <summary>
        /// Lays out columns from fromIndex to toIndex in walk order, rewriting each
        /// DataColumnWidths entry. Going right, startPosition is the left edge of the first column;
        /// going left, it is the right edge. Visibility is judged on the edge facing the walk
        /// before the column is placed: a rightward column whose left is within maxDataAreaWidth,
        /// or a leftward column whose right edge is at or above 0, widens the visible index range.
        /// </summary>
        private void CalculateDataColumnRange(
            int fromIndex,
            int toIndex,
            double fromFraction,
            bool fromLeft,
            ref double startPosition,
            double maxDataAreaWidth,
            ref int leftMostVisibleColumn,
            ref int rightMostVisibleColumn)
        {
            var currPosition = startPosition;
            for (int currIndex = fromIndex; fromLeft ? currIndex <= toIndex : currIndex >= toIndex; currIndex += fromLeft ? +1 : -1)
            {
                var currVisible = fromLeft ? currPosition <= maxDataAreaWidth : currPosition >= 0;
                var width = this.ValueColumnWidths[currIndex];

                if (this.DataColumns[currIndex].IsExpanded)
                {
                    width += this.DetailsWidth;
                }

                this.DataColumnWidths[currIndex] = width;

                if (currVisible)
                {
                    rightMostVisibleColumn = Math.Max(currIndex, rightMostVisibleColumn);
                    leftMostVisibleColumn = Math.Min(currIndex, leftMostVisibleColumn);
                }

                // A nonzero fromFraction shifts the anchor by that part of the first column's
                // width and writes the rounded result back to the caller's startPosition. Example:
                // going right with fraction 0.25 and width 100 moves the left edge to -25; going
                // left from 300 with fraction -0.6 moves the right edge to 360, leaving 40 of the
                // column shown.
                if (currIndex == fromIndex && fromFraction != 0)
                {
                    startPosition = Math.Round(startPosition - width * fromFraction);
                    currPosition = startPosition;
                }

                if (fromLeft)
                {
                    this.DataColumnLefts[currIndex] = currPosition;
                    currPosition += width;
                }
                else
                {
                    currPosition -= width;
                    this.DataColumnLefts[currIndex] = currPosition;
                }
            }
        }

        /// <summary>
        /// Lays out every data column around the scroll anchor, then derives both visible columns
        /// and fractions from the positions, overwriting whichever pair the anchor did not set.
        /// With no columns the visible state resets to column 0.
        /// </summary>
        private void CalculateDataColumns()
        {
            var rightMostVisibleColumn = 0;
            var leftMostVisibleColumn = int.MaxValue;

            if (this.DataColumns != null && this.DataColumns.Count > 0)
            {
                if (this.IsAlignedToLastColumn)
                {
                    this.NormalizeLastVisibleDataColumn();
                    this.CalculateDataColumnsByLastColumn(ref leftMostVisibleColumn, ref rightMostVisibleColumn);
                }
                else
                {
                    this.NormalizeFirstVisibleDataColumn();
                    this.CalculateDataColumnsByFirstColumn(ref leftMostVisibleColumn, ref rightMostVisibleColumn);
                }
            }

            this.CalculateVisibleDataColumnRange(this.AvailableDataAreaWidth, leftMostVisibleColumn, rightMostVisibleColumn);
        }

        /// <summary>
        /// Clamps the anchor into the column range; a clamped anchor loses its fraction so the
        /// column shows from its left edge.
        /// </summary>
        private void NormalizeFirstVisibleDataColumn()
        {
            if (this.FirstVisibleDataColumn < 0)
            {
                this.FirstVisibleDataColumn = 0;
                this.FirstVisibleDataColumnFraction = 0;
            }

            if (this.FirstVisibleDataColumn >= this.DataColumns.Count)
            {
                this.FirstVisibleDataColumn = this.DataColumns.Count - 1;
                this.FirstVisibleDataColumnFraction = 0;
            }
        }

        /// <summary>
        /// A clamped last anchor is shown fully.
        /// </summary>
        private void NormalizeLastVisibleDataColumn()
        {
            if (this.LastVisibleDataColumn < 0)
            {
                this.LastVisibleDataColumn = 0;
                this.LastVisibleDataColumnFraction = 1;
            }

            if (this.LastVisibleDataColumn >= this.DataColumns.Count)
            {
                this.LastVisibleDataColumn = this.DataColumns.Count - 1;
                this.LastVisibleDataColumnFraction = 1;
            }
        }

        /// <summary>
        /// Converts positions back into scroll state. Example: a first column at left -30 with
        /// width 120 has 0.25 hidden; a last column at left 250 with width 100 in a 300 area shows
        /// 0.5. Zero-width columns count as fully shown, which also avoids dividing by zero.
        /// </summary>
        private void CalculateVisibleDataColumnRange(double maxDataAreaWidth, int leftMostVisibleColumn, int rightMostVisibleColumn)
        {
            // int.MaxValue means no column was found visible, which includes having no columns.
            if (leftMostVisibleColumn == int.MaxValue)
            {
                this.FirstVisibleDataColumn = 0;
                this.FirstVisibleDataColumnFraction = 0;
                this.LastVisibleDataColumn = 0;
                this.LastVisibleDataColumnFraction = 0;
            }
            else
            {
                this.FirstVisibleDataColumn = leftMostVisibleColumn;
                this.LastVisibleDataColumn = rightMostVisibleColumn;

                if (this.DataColumnLefts[this.FirstVisibleDataColumn] < 0
                    && this.DataColumnWidths[this.FirstVisibleDataColumn] > 0)
                {
                    this.FirstVisibleDataColumnFraction = -this.DataColumnLefts[this.FirstVisibleDataColumn] / this.DataColumnWidths[this.FirstVisibleDataColumn];
                }
                else
                {
                    this.FirstVisibleDataColumnFraction = 0;
                }

                if (this.DataColumnLefts[this.LastVisibleDataColumn] + this.DataColumnWidths[this.LastVisibleDataColumn] > maxDataAreaWidth
                    && this.DataColumnWidths[this.LastVisibleDataColumn] > 0)
                {
                    this.LastVisibleDataColumnFraction = (maxDataAreaWidth - this.DataColumnLefts[this.LastVisibleDataColumn]) / this.DataColumnWidths[this.LastVisibleDataColumn];
                }
                else
                {
                    this.LastVisibleDataColumnFraction = 1;
                }
            }
        }

        /// <summary>
        /// Sizes the width lists to DataColumns and seeds each value width. ManualValueColumnWidth
        /// wins, then ValueColumnWidth, and either is also used for measuring. Otherwise the cached
        /// measured width or MinWidth is used, measured against MaxWidth so content can grow the
        /// column. NaN means a width is unset, and a null DataColumns empties the lists.
        /// </summary>
        private void InitDataColumns()
        {
            var dataColumnCount = this.DataColumns == null ? 0 : this.DataColumns.Count;
            this.SetDataColumnCount(dataColumnCount);

            for (int currColumn = 0; currColumn < dataColumnCount; currColumn++)
            {
                if (double.IsNaN(this.DataColumns[currColumn].ManualValueColumnWidth))
                {
                    if (double.IsNaN(this.DataColumns[currColumn].ValueColumnWidth))
                    {
                        if (!double.IsNaN(this.DataColumns[currColumn].CachedValueColumnWidth))
                        {
                            this.ValueColumnWidths[currColumn] = this.DataColumns[currColumn].CachedValueColumnWidth;
                        }
                        else
                        {
                            this.ValueColumnWidths[currColumn] = this.DataColumns[currColumn].MinWidth;
                        }

                        this.ValueColumnWidthsForMeasure[currColumn] = this.DataColumns[currColumn].MaxWidth;
                    }
                    else
                    {
                        this.ValueColumnWidths[currColumn] = this.DataColumns[currColumn].ValueColumnWidth;
                        this.ValueColumnWidthsForMeasure[currColumn] = this.DataColumns[currColumn].ValueColumnWidth;
                    }
                }
                else
                {
                    this.ValueColumnWidths[currColumn] = this.DataColumns[currColumn].ManualValueColumnWidth;
                    this.ValueColumnWidthsForMeasure[currColumn] = this.DataColumns[currColumn].ManualValueColumnWidth;
                }
            }
        }

        // we're starting with the left most visible column and position it to the left according to its fraction
        // then we're adding the other columns starting with the one on the left side of the start column until whe reach the left side of the available width
        // then we're starting with the right column and add all other columns until we reach the right border of the window
        private void CalculateDataColumnsByFirstColumn(ref int leftMostVisibleColumn, ref int rightMostVisibleColumn)
        {
            double startPosition = 0;

            this.CalculateDataColumnRange(
                this.FirstVisibleDataColumn,
                this.DataColumns.Count - 1,
                this.FirstVisibleDataColumnFraction,
                true,
                ref startPosition,
                this.AvailableDataAreaWidth,
                ref leftMostVisibleColumn,
                ref rightMostVisibleColumn);

            // If the rightmost column ends before the area's right edge while column 0 starts left
            // of the area, everything shifts right by that gap so the last column ends at the
            // edge. startPosition moves along so the leftward pass continues from the shifted
            // anchor.
            if (this.DataColumnLefts[0] < 0
                && this.DataColumnLefts[this.DataColumns.Count - 1] + this.DataColumnWidths[this.DataColumns.Count - 1] < this.AvailableDataAreaWidth)
            {
                // renew all columns from first to end (because the first itself is not visible, we have to redo all of them)
                var offset = this.AvailableDataAreaWidth - this.DataColumnWidths[this.DataColumns.Count - 1] - this.DataColumnLefts[this.DataColumns.Count - 1];
                startPosition = startPosition + offset;
                this.MoveAllDataColumns(offset);
            }

            // now go from the left until either the left border is reached or column 0
            if (this.FirstVisibleDataColumn > 0)
            {
                this.CalculateDataColumnRange(
                    this.FirstVisibleDataColumn - 1,
                    0,
                    0,
                    false,
                    ref startPosition,
                    this.AvailableDataAreaWidth,
                    ref leftMostVisibleColumn,
                    ref rightMostVisibleColumn);
            }

            // If column 0 ended up right of the area's left edge, all columns move left so column
            // 0 starts at 0; CalculateVisibleDataColumnRange then re-derives the anchor from these
            // positions.
            if (this.DataColumnLefts[0] > 0)
            {
                this.MoveAllDataColumns(-this.DataColumnLefts[0]);
            }
        }

        // we're starting with the right most visible column and position it to the right according to the fraction of the last valid column
        // then we're add columns to the left until we reach the left border of the window
        // now we have two possibilities
        // 1: we reach the first column
        // 2: we have still space until the left border is reached
        // for case 2: we're adding all columns from the fraction of the next visible column on the right side until we're reaching the right border of the window
        private void CalculateDataColumnsByLastColumn(ref int leftMostVisibleColumn, ref int rightMostVisibleColumn)
        {
            var startPosition = this.AvailableDataAreaWidth;
            // The fraction is passed as LastVisibleDataColumnFraction - 1 so the column's right
            // edge sits beyond the area by its hidden part; a fraction of 1 gives 0 and the column
            // ends exactly at the edge.
            this.CalculateDataColumnRange(
                this.LastVisibleDataColumn,
                0,
                this.LastVisibleDataColumnFraction - 1,
                false,
                ref startPosition,
                this.AvailableDataAreaWidth,
                ref leftMostVisibleColumn,
                ref rightMostVisibleColumn);

            // this means after subtracting widths of leftMostVisibleColumn, the column 0 is still visible
            if (this.DataColumnLefts[0] > 0)
            {
                // startPosition moves with the columns so the rightward pass starts at the shifted
                // right edge of the last visible column.
                startPosition -= this.DataColumnLefts[0];
                this.MoveAllDataColumns(-this.DataColumnLefts[0]);
            }

            if (this.LastVisibleDataColumn + 1 < this.DataColumns.Count)
            {
                this.CalculateDataColumnRange(
                    this.LastVisibleDataColumn + 1,
                    this.DataColumns.Count - 1,
                    0,
                    true,
                    ref startPosition,
                    this.AvailableDataAreaWidth,
                    ref leftMostVisibleColumn,
                    ref rightMostVisibleColumn);
            }
        }

        private void MoveAllDataColumns(double moveBy)
        {
            for (int currIndex = 0; currIndex < this.DataColumnLefts.Count; currIndex++)
            {
                this.DataColumnLefts[currIndex] += moveBy;
            }
        }

        /// <summary>
        /// Keeps the four per-column lists at the same length: new entries start at 0, and extra
        /// ones are cut from the end.
        /// </summary>
        private void SetDataColumnCount(int count)
        {
            if (this.DataColumnWidths.Count < count)
            {
                for (int currIndex = this.DataColumnWidths.Count; currIndex < count; currIndex++)
                {
                    this.DataColumnWidths.Add(0);
                    this.ValueColumnWidths.Add(0);
                    this.ValueColumnWidthsForMeasure.Add(0);
                    this.DataColumnLefts.Add(0);
                }
            }
            else if (this.DataColumnWidths.Count > count)
            {
                this.ValueColumnWidths.RemoveRange(count, this.DataColumnWidths.Count - count);
                this.ValueColumnWidthsForMeasure.RemoveRange(count, this.DataColumnWidths.Count - count);
                this.DataColumnLefts.RemoveRange(count, this.DataColumnWidths.Count - count);
                // DataColumnWidths is trimmed last because its Count gives the removal length for
                // the other three lists.
                this.DataColumnWidths.RemoveRange(count, this.DataColumnWidths.Count - count);
            }
        }

        /// <summary>
        /// Sums the details columns that an expanded data column adds to its width, taking
        /// Width.Value of each whatever its unit type; with no details columns DetailsWidth is 0.
        /// </summary>
        private void CalculateDataDetailsColumnWidths()
        {
            double detailsWidth = 0;
            this.DetailsColumnWidths.Clear();
            if (this.DataDetailsColumns != null)
            {
                foreach (var column in this.DataDetailsColumns)
                {
                    detailsWidth += column.Width.Value;
                    this.DetailsColumnWidths.Add(column.Width.Value);
                }
            }

            this.DetailsWidth = detailsWidth;
        }

        /// <summary>
        /// Runs the full horizontal layout with the base measure as the callback. Fixed widths and
        /// the reset flag are settled first, then data widths are seeded and the data area width
        /// derived: 800 available minus a 30 selection column and 170 of fixed columns leaves 600.
        /// The callback runs with _isInsideMeasure set, so width reports from rows update state
        /// without events. DoWorkAfterMeasure then positions data and star columns from the
        /// measured sizes.
        /// </summary>
        internal void CalculateColumns(Action measure)
        {
            this.CheckboxColumnWidth = this.PropertyManager.IsRowSelectionEnabled
                ? SelectableCheckBoxColumnWidth
                : this.PropertyManager.IsRowEditorMode ? RowEditorCheckBoxColumnWidth : 0;
            // The fixed width lists are rebuilt from scratch on every run, while the data lists
            // are resized in place by InitDataColumns.
            this.FrontColumnWidths.Clear();
            this.FrontColumnWidthsForMeasure.Clear();
            this.BackColumnWidths.Clear();
            this.BackColumnWidthsForMeasure.Clear();

            double totalFixedColumnWidth = this.CalculateFixedNonStarColumnWidths();

            this._resetColumnWidthsAtNextMeasure = false;
            this.InitDataColumns();

            this.AvailableDataAreaWidth = this.AvailableWidth - this.CheckboxColumnWidth - totalFixedColumnWidth;
            // Starts at the full area; SetMeasured calls during measure adjust it.
            this.DataAreaWidth = this.AvailableDataAreaWidth;
            this.CalculateDataDetailsColumnWidths();

            this._workAfterMeasureRequired = true;
            this._isInsideMeasure = true;
            measure();
            this._isInsideMeasure = false;
            this.DoWorkAfterMeasure();
        }

        /// <summary>
        /// Runs once after each CalculateColumns: it positions the data columns, gives the space
        /// they leave to star columns, and clamps DataAreaWidth to the area. The width sum is taken
        /// after CalculateDataColumns because that method rewrites DataColumnWidths including
        /// details widths.
        /// </summary>
        internal void DoWorkAfterMeasure()
        {
            if (this._workAfterMeasureRequired)
            {
                this._workAfterMeasureRequired = false;
                this.CalculateDataColumns();
                var dataWidth = this.DataColumnWidths.Sum();
                this.CalculateFixedStarColumnWidths(dataWidth);

                this.DataAreaWidth = Math.Max(0, Math.Min(this.AvailableDataAreaWidth, dataWidth));
                this.HorizontalScrollbarStateChanged.CallIfNotNull();
            }
        }

        internal void SetMeasuredBackColumnSize(int backColumn, double width)
        {
            this.SetMeasuredFixedColumnSize(backColumn, width, this.BackColumns, this.BackColumnWidths);
        }

        internal void SetMeasuredFrontColumnSize(int frontColumn, double width)
        {
            this.SetMeasuredFixedColumnSize(frontColumn, width, this.FrontColumns, this.FrontColumnWidths);
        }

        /// <summary>
        /// Auto columns only grow; each growth comes out of AvailableDataAreaWidth, so data columns
        /// get less room, and is stored as WidthOfWidestContent so the next run starts from it.
        /// Star columns only record the widest content, and their width is assigned later by
        /// CalculateStarWidth. Absolute columns and indexes past the width list are ignored.
        /// </summary>
        private void SetMeasuredFixedColumnSize(int column, double width, List<FixedColumnDefinition> columns, List<double> widths)
        {
            if (column < widths.Count)
            {
                if (columns[column].Width.IsAuto)
                {
                    var currValue = widths[column];
                    if (width > currValue)
                    {
                        this.AvailableDataAreaWidth -= width - currValue;
                        this.DataAreaWidth = Math.Max(0, Math.Min(this.DataAreaWidth, this.AvailableDataAreaWidth));
                        widths[column] = width;
                        columns[column].WidthOfWidestContent = width;
                        if (!this._isInsideMeasure)
                        {
                            this.AutoFixedColumnWidthChanged.CallIfNotNull();
                        }
                    }
                }
                else if (columns[column].Width.IsStar)
                {
                    if (width > columns[column].WidthOfWidestContent)
                    {
                        columns[column].WidthOfWidestContent = width;
                    }
                }
            }
        }

        /// <summary>
        /// Distributes what the data columns leave of the data area over star columns, front
        /// columns first and then back, through one running remainder shared by both lists. A
        /// negative remainder, when data columns overflow the area, leaves star columns at
        /// MinWidth. The 0.01 threshold skips distribution when the star weights add up to
        /// practically nothing.
        /// </summary>
        private void CalculateFixedStarColumnWidths(double dataWidth)
        {
            double totalStar = this.CalculateTotalStarCount();
            double remainingWidth = this.AvailableDataAreaWidth - dataWidth;

            if (totalStar > 0.01)
            {
                if (this.FrontColumns != null)
                {
                    for (int frontIndex = 0; frontIndex < this.FrontColumns.Count; frontIndex++)
                    {
                        FixedColumnDefinition column = this.FrontColumns[frontIndex];
                        this.CalculateStarWidth(
                            column,
                            this.FrontColumnWidths,
                            this.FrontColumnWidthsForMeasure,
                            ref remainingWidth,
                            ref totalStar,
                            frontIndex,
                            true);
                    }
                }

                if (this.BackColumns != null)
                {
                    for (int backIndex = 0; backIndex < this.BackColumns.Count; backIndex++)
                    {
                        FixedColumnDefinition column = this.BackColumns[backIndex];
                        this.CalculateStarWidth(
                            column,
                            this.BackColumnWidths,
                            this.BackColumnWidthsForMeasure,
                            ref remainingWidth,
                            ref totalStar,
                            backIndex,
                            false);
                    }
                }
            }

            // Star columns are included at their distributed widths only when distribution ran;
            // otherwise they keep the content widths set by AddFixedColumnWidth.
            this.FrontWidth = this.FrontColumnWidths.Sum();
            this.BackWidth = this.BackColumnWidths.Sum();
        }

        /// <summary>
        /// Sums the star weights of front and back columns; null column lists count as none.
        /// </summary>
        private double CalculateTotalStarCount()
        {
            double totalStar = 0;
            if (this.FrontColumns != null)
            {
                for (int frontIndex = 0; frontIndex < this.FrontColumns.Count; frontIndex++)
                {
                    if (this.FrontColumns[frontIndex].Width.IsStar)
                    {
                        totalStar += this.FrontColumns[frontIndex].Width.Value;
                    }
                }
            }

            if (this.BackColumns != null)
            {
                for (int backIndex = 0; backIndex < this.BackColumns.Count; backIndex++)
                {
                    if (this.BackColumns[backIndex].Width.IsStar)
                    {
                        totalStar += this.BackColumns[backIndex].Width.Value;
                    }
                }
            }

            return totalStar;
        }

        /// <summary>
        /// Fills the front and back width lists in order and returns the width they reserve before
        /// data columns are placed.
        /// </summary>
        private double CalculateFixedNonStarColumnWidths()
        {
            double totalWidth = 0;
            if (this.FrontColumns != null)
            {
                for (int frontIndex = 0; frontIndex < this.FrontColumns.Count; frontIndex++)
                {
                    this.AddFixedColumnWidth(this.FrontColumns[frontIndex], this.FrontColumnWidths, this.FrontColumnWidthsForMeasure, ref totalWidth);
                }
            }

            if (this.BackColumns != null)
            {
                for (int backIndex = 0; backIndex < this.BackColumns.Count; backIndex++)
                {
                    this.AddFixedColumnWidth(this.BackColumns[backIndex], this.BackColumnWidths, this.BackColumnWidthsForMeasure, ref totalWidth);
                }
            }

            return totalWidth;
        }

        public void RaiseColumnSelectionChanged()
        {
            this.ColumnSelectionChanged.CallIfNotNull();
        }

        public void RaiseValueColumnWidthChanged(int dataColumnIndex, bool isManualChange)
        {
            this.ValueColumnWidthChanged.CallIfNotNull(dataColumnIndex, isManualChange);
        }

        public void RaiseDataColumnExpandedCollapsed()
        {
            this.DataColumnExpandedCollapsed.CallIfNotNull();
        }

        public void RaiseFixedColumnsChanged()
        {
            this.FixedColumnsChanged.CallIfNotNull();
        }

        public void RaiseDataColumnsChanged()
        {
            this.DataColumnsChanged.CallIfNotNull();
        }

        public void RaiseDataColumnSourceContentChanged(NotifyCollectionChangedEventArgs args)
        {
            this.DataColumnSourceContentChanged.CallIfNotNull();
        }

        /// <summary>
        /// Maps the mouse X relative to sender to a data column and stores it as hovered; positions
        /// outside any column store null. Nothing happens while highlighting is off.
        /// </summary>
        internal void HighlightCurrentColumn(IInputElement sender, MouseEventArgs e)
        {
            if (this.PropertyManager != null
                && this.PropertyManager.IsHoveredColumnHighlighted)
            {
                this.HoveredColumnDefinition = this.GetDataColumnFromPosition(e.GetPosition(sender).X);
            }
        }
    }
}
