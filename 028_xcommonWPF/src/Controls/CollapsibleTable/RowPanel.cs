using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using x.common.WPF.Controls.Grouping;

namespace x.common.WPF.Controls.CollapsibleTable
{
    /// <summary>
    /// Panel for the content of a CollapsibleTableRow. The panel gets its width from a
    /// ColumnManager that is passed in to the Initialize method and whose measurement
    /// properties are used to measure the children of a row. The column layout calculations
    /// are done within the column manager; the panel only asks the manager for the specific
    /// width of any column.
    /// Additional measurement properties can be supplied using a PropertyManager object.
    /// The children of the panel can be arbitrary content - as long as they have column
    /// information in their layout properties FrontColumn or BackColumn (attached properties).
    /// </summary>
    internal class RowPanel : Panel
    {
        /// <summary>
        /// Space kept free in the expander column of an expandable row. Measuring subtracts it from
        /// the available width and adds it back to the measured size, so the column reserves room
        /// for the toggle button.
        /// </summary>
        private const int WidthForExpander = 24;
        public const int CheckboxColumn = -1;
        /// <summary>
        /// Reserved FrontColumn value for a child that spans every column after the checkbox
        /// column, such as the row border; it is arranged from CheckboxColumnWidth to
        /// AvailableWidth.
        /// </summary>
        public const int RowBorderColumn = -2;
        /// <summary>
        /// Height of the tallest details child from the last measure pass. Arrange uses it to put
        /// the details area at the top and push the column content below it.
        /// </summary>
        private double _detailsHeight;
        private readonly RowBackgroundRenderer _backgroundRenderer = new RowBackgroundRenderer();

        public RowPanel()
        {
        }

        /// <summary>
        /// Determines whether the Gridlines for the RowPanel will be drawn.
        /// </summary>
        public static readonly System.Windows.DependencyProperty HasGridLinesProperty =
            System.Windows.DependencyProperty.Register("HasGridLines", typeof(bool), typeof(RowPanel),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Determines whether the Gridlines for the RowPanel will be drawn.
        /// </summary>
        public bool HasGridLines
        {
            get { return (bool) GetValue(HasGridLinesProperty); }
            set { SetValue(HasGridLinesProperty, value); }
        }

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// For content that spans several columns or has additional size requirements, use FrontColumn or BackColumn.
        /// -1 is a reserved value that identifies the checkbox column. Numbers greater than the
        /// checkbox column refer to available space behind the checkbox column.
        /// </summary>
        public static readonly DependencyProperty FrontColumnProperty =
            DependencyProperty.RegisterAttached("FrontColumn", typeof(int), typeof(RowPanel),
                new UIPropertyMetadata(int.MinValue));

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// For content that spans several columns or has additional size requirements, use FrontColumn or BackColumn.
        /// -1 is a reserved value that identifies the checkbox column. Numbers greater than the
        /// checkbox column refer to available space behind the checkbox column.
        /// </summary>
        public static int GetFrontColumn(DependencyObject obj)
        {
            return (int) obj.GetValue(FrontColumnProperty);
        }

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// For content that spans several columns or has additional size requirements, use FrontColumn or BackColumn.
        /// -1 is a reserved value that identifies the cehckbox column. Numbers greater than the
        /// checkbox column refer to available space behind the checkbox column.
        /// </summary>
        public static void SetFrontColumn(DependencyObject obj, int value)
        {
            obj.SetValue(FrontColumnProperty, value);
        }

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// If this property is set, it overrules FrontColumn (if set).
        /// BackColumn 0 refers to the first piece of data after the FrontColumns.
        /// </summary>
        public static readonly DependencyProperty BackColumnProperty =
            DependencyProperty.RegisterAttached("BackColumn", typeof(int), typeof(RowPanel),
                new UIPropertyMetadata(int.MinValue));

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// If this property is set, it overrules FrontColumn (if set).
        /// BackColumn 0 refers to the first piece of data after the FrontColumns.
        /// </summary>
        public static int GetBackColumn(DependencyObject obj)
        {
            return (int) obj.GetValue(BackColumnProperty);
        }

        /// <summary>
        /// This identifies children contents that are displayed in columns (attached property).
        /// If this property is set, it overrules FrontColumn (if set).
        /// BackColumn 0 refers to the first piece of data after the FrontColumns.
        /// </summary>
        public static void SetBackColumn(DependencyObject obj, int value)
        {
            obj.SetValue(BackColumnProperty, value);
        }

        /// <summary>
        /// Elements which are not part of the common column layout (e.g. elements that are
        /// shown when a row is expanded) must be specified as Details (attached property), because
        /// they are not rendered in the height calculation of the panel. 
        /// </summary>
        public static readonly DependencyProperty IsDetailsProperty =
            DependencyProperty.RegisterAttached("IsDetails", typeof(bool), typeof(RowPanel),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Elements which are not part of the common column layout (e.g. elements that are
        /// shown when a row is expanded) must be defined as Details (attached property), because
        /// they are not rendered in the height calculation of the panel. 
        /// </summary>
        public static bool GetIsDetails(DependencyObject obj)
        {
            return (bool) obj.GetValue(IsDetailsProperty);
        }

        /// <summary>
        /// Elements which are not part of the common column layout (e.g. elements that are
        /// shown when a row is expanded) must be defined as Details (attached property), because
        /// they are not rendered in the height calculation of the panel. 
        /// </summary>
        public static void SetIsDetails(DependencyObject obj, bool value)
        {
            obj.SetValue(IsDetailsProperty, value);
        }

        /// <summary>
        /// When true, a TextBlock child is treated as a header spanning the whole row rather than
        /// sitting in a column.
        /// </summary>
        public static readonly DependencyProperty IsHeaderInTableProperty =
            DependencyProperty.Register("IsHeaderInTable", typeof(bool), typeof(RowPanel),
                new UIPropertyMetadata(false));

        public bool IsHeaderInTable
        {
            get { return (bool) GetValue(IsHeaderInTableProperty); }
            set { SetValue(IsHeaderInTableProperty, value); }
        }


        public bool IsColumnHeader { get; set; }
        public bool IsRowWithExpander { get; set; }

        internal ColumnManager ColumnManager { get; private set; }

        /// <summary>
        ///   In order to show any headers the propertyManager has to be used.
        /// </summary>
        public PropertyManager PropertyManager
        {
            get { return (PropertyManager)GetValue(PropertyManagerProperty); }
            private set { SetValue(PropertyManagerPropertyKey, value); }
        }

        private static readonly DependencyPropertyKey PropertyManagerPropertyKey =
            DependencyProperty.RegisterReadOnly("PropertyManager", typeof(PropertyManager), typeof(RowPanel),
                new UIPropertyMetadata(null));

        /// <summary>
        ///   In order to show any headers the propertyManager has to be used.
        /// </summary>
        public static DependencyProperty PropertyManagerProperty = PropertyManagerPropertyKey.DependencyProperty;


        #region Common Code

        /// <summary>
        ///   Used to specify the columnmanager for this row
        ///   propertyManager is optional
        /// </summary>
        internal virtual void Initialize(ColumnManager columnManager, PropertyManager propertyManager)
        {
            ColumnManager = columnManager;
            PropertyManager = propertyManager;

            if (ColumnManager != null)
            {
                ColumnManager.ValueColumnWidthChanged += OnValueColumnWidthChanged;
                ColumnManager.AutoFixedColumnWidthChanged += OnColumnsChanged;
                ColumnManager.ReMeasureStarColumn += OnReMeasureStarColumn;
                ColumnManager.DataColumnSourceContentChanged += OnColumnsChanged;
                ColumnManager.DataColumnsChanged += OnColumnsChanged;
                ColumnManager.DataColumnExpandedCollapsed += OnColumnsChanged;
                ColumnManager.FixedColumnsChanged += OnColumnsChanged;
            }

            if (propertyManager != null)
            {
                propertyManager.VisualPropertyChanged += OnVisualPropertyChanged;
            }
        }

        internal virtual void CleanUp()
        {
            if (ColumnManager != null)
            {
                ColumnManager.ValueColumnWidthChanged -= OnValueColumnWidthChanged;
                ColumnManager.AutoFixedColumnWidthChanged -= OnColumnsChanged;
                ColumnManager.ReMeasureStarColumn -= OnReMeasureStarColumn;
                ColumnManager.DataColumnSourceContentChanged -= OnColumnsChanged;
                ColumnManager.DataColumnsChanged -= OnColumnsChanged;
                ColumnManager.DataColumnExpandedCollapsed -= OnColumnsChanged;
                ColumnManager.FixedColumnsChanged -= OnColumnsChanged;
            }

            if (PropertyManager != null)
            {
                PropertyManager.VisualPropertyChanged -= OnVisualPropertyChanged;
            }

            ColumnManager = null;
            PropertyManager = null;
        }

        private void OnColumnsChanged()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        private void OnValueColumnWidthChanged(int dataColumnIndex, bool isManualChange)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        private void OnVisualPropertyChanged()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Works out the horizontal slot used in arrange. The order of checks matters: the reserved
        /// column values come first, then the expander button, then FrontColumn, then BackColumn,
        /// and last the data area. Without a ColumnManager every child gets a zero-width slot at 0.
        /// </summary>
        private void GetLeftAndWidth(UIElement child, out double left, out double width, out FixedColumnDefinition columnDefinition)
        {
            columnDefinition = null;
            if (ColumnManager == null)
            {
                left = 0;
                width = 0;
            }
            else
            {
                int frontColumn = GetFrontColumn(child);
                if (frontColumn == CheckboxColumn)
                {
                    left = 0;
                    width = ColumnManager.CheckboxColumnWidth;

                    if (ColumnManager.FrontColumns.Count > 0)
                    {
                        // The checkbox cell uses the first front column's definition, so its
                        // vertical alignment in an expanded row follows that column.
                        columnDefinition = ColumnManager.FrontColumns[0];
                    }
                }
                else if (frontColumn == RowBorderColumn)
                {
                    left = ColumnManager.CheckboxColumnWidth;
                    width = ColumnManager.AvailableWidth - ColumnManager.CheckboxColumnWidth;
                }
                else if (child is ExpanderToggleButton)
                {
                    int columnWithExpander = GetColumnWithExpander();
                    if (columnWithExpander >= 0)
                    {
                        GetFrontColumnLeftAndWidth(columnWithExpander, out left, out width, out columnDefinition);
                        // The expander button starts at the right edge of its column's reduced
                        // width, inside the WidthForExpander strip. Its width runs to the end of
                        // the row.
                        left += width;
                    }
                    else
                    {
                        left = 0;
                    }
                    width = ColumnManager.AvailableWidth - left;
                }
                else if (frontColumn != int.MinValue)
                {
                    GetFrontColumnLeftAndWidth(frontColumn, out left, out width, out columnDefinition);
                }
                else
                {
                    int backColumn = GetBackColumn(child);
                    if (backColumn != int.MinValue)
                    {
                        GetBackColumnLeftAndWidth(backColumn, out left, out width, out columnDefinition);
                    }
                    else
                    {
                        left = ColumnManager.CheckboxColumnWidth + ColumnManager.FrontWidth;
                        width = ColumnManager.DataAreaWidth;
                    }
                }
            }
        }

        /// <summary>
        ///   Gets the column that hosts the expander.
        ///   Rows of group headers have no column with an expander.
        /// </summary>
        private int GetColumnWithExpander()
        {
            if (DataContext is GroupHeader)
            {
                return -1;
            }

            int frontColumnWithExpander = ColumnManager.FrontColumnWithExpanderIndex;
            if (frontColumnWithExpander == -1 || frontColumnWithExpander >= ColumnManager.FrontColumns.Count)
            {
                // no column with expander defined; use last
                frontColumnWithExpander = ColumnManager.FrontColumns.Count - 1;
            }

            // search backwards for first column that is visible
            while (frontColumnWithExpander >= 0 &&
                   ColumnManager.FrontColumns[frontColumnWithExpander].Visibility == Visibility.Collapsed)
            {
                frontColumnWithExpander--;
            }

            return frontColumnWithExpander;
        }

        /// <summary>
        /// Left is the sum of the checkbox, front, data-area and earlier back widths. An index past
        /// the end is clamped to the last measured width, but the column definition is only
        /// returned for an index inside BackColumns. For example, with checkbox 20, front 200, data
        /// area 300 and back widths [50, 60], back column 1 gets left 570 and width 60.
        /// </summary>
        private void GetBackColumnLeftAndWidth(int backColumn, out double left, out double width, out FixedColumnDefinition columnDefinition)
        {
            columnDefinition = null;

            int lastColumn = Math.Min(backColumn, ColumnManager.BackColumnWidths.Count - 1);
            left = ColumnManager.CheckboxColumnWidth + ColumnManager.FrontWidth + ColumnManager.DataAreaWidth;

            for (int i = 0; i < lastColumn; i++)
            {
                left += ColumnManager.BackColumnWidths[i];
            }

            width = ColumnManager.BackColumnWidths[lastColumn];

            if (backColumn < ColumnManager.BackColumns.Count)
            {
                columnDefinition = ColumnManager.BackColumns[backColumn];
            }
        }

        private void GetFrontColumnLeftAndWidth(int frontColumn, out double left, out double width, out FixedColumnDefinition columnDefinition)
        {
            columnDefinition = null;

            // Clamping makes an out-of-range index reuse the last width. With widths [100, 80] and
            // frontColumn 5, left is checkbox + 100 and width is 80.
            int lastColumn = Math.Min(frontColumn, ColumnManager.FrontColumnWidths.Count - 1);
            left = ColumnManager.CheckboxColumnWidth;

            for (int i = 0; i < lastColumn; i++)
            {
                left += ColumnManager.FrontColumnWidths[i];
            }

            width = ColumnManager.FrontColumnWidths[lastColumn];

            ReduceWidthForExpander(frontColumn, ref width);

            if (frontColumn < ColumnManager.FrontColumns.Count)
            {
                columnDefinition = ColumnManager.FrontColumns[frontColumn];
            }
        }

        /// <summary>
        /// Returns the width a child is measured with. NaN means it is measured later against the
        /// panel's available width. PositiveInfinity lets a details child size freely. The out
        /// indices stay -1 unless the child has a column, and only indices of 0 or more report
        /// measured sizes to the manager.
        /// </summary>
        private double GetMeasureWidth(UIElement child, out int frontColumn, out int backColumn)
        {
            frontColumn = -1;
            backColumn = -1;
            double width = 0;

            if (ColumnManager != null)
            {
                frontColumn = GetFrontColumn(child);

                if (IsHeaderInTable && child is TextBlock && ColumnManager != null)
                {
                    width = ColumnManager.AvailableWidth;
                }
                else if (frontColumn == CheckboxColumn)
                {
                    width = ColumnManager.CheckboxColumnWidth;
                }
                else if (frontColumn == RowBorderColumn)
                {
                    width = ColumnManager.AvailableWidth - ColumnManager.CheckboxColumnWidth;
                }
                else if (child is ExpanderToggleButton)
                {
                    // Fixed measure width for the toggle button. Arrange gives it a different
                    // width, from GetLeftAndWidth.
                    width = 30;
                }
                else if (frontColumn != int.MinValue)
                {
                    width = ColumnManager.FrontColumnWidthsForMeasure[Math.Min(frontColumn, ColumnManager.FrontColumnWidthsForMeasure.Count - 1)];

                    ReduceWidthForExpander(frontColumn, ref width);
                }
                else
                {
                    backColumn = GetBackColumn(child);
                    if (backColumn != int.MinValue)
                    {
                        width = ColumnManager.BackColumnWidthsForMeasure[Math.Min(backColumn, ColumnManager.BackColumnWidthsForMeasure.Count - 1)];
                    }
                    else if (GetIsDetails(child))
                    {
                        width = double.PositiveInfinity;
                    }
                    else
                    {
                        width = double.NaN;
                    }
                }
            }

            return width;
        }

        private void ReduceWidthForExpander(int frontColumn, ref double width)
        {
            if (IsColumnWithExpander(frontColumn))
            {
                // An unbounded width is left as it is, and a reduced width is clamped at 0 so a
                // column narrower than 24 never goes negative.
                if (!double.IsPositiveInfinity(width))
                {
                    width = Math.Max(0, width - WidthForExpander);
                }
            }
        }

        private void ExpandWidthForExpander(int frontColumn, ref double width)
        {
            if (IsColumnWithExpander(frontColumn))
            {
                if (!double.IsPositiveInfinity(width))
                {
                    width += WidthForExpander;
                }
            }
        }

        private bool IsColumnWithExpander(int frontColumn)
        {
            return IsRowWithExpander && frontColumn == GetColumnWithExpander();
        }
        


        /// <summary>
        /// Measures the column children first so their sizes reach the ColumnManager. Children
        /// without a column are measured afterwards against the full available width. The desired
        /// width is 0 because the row's width comes from the ColumnManager. The desired height is
        /// the column height plus the details height, for example 22 + 40 = 62.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            double height = 0;
            double detailsHeight = 0;
            var remainingElements = new List<UIElement>();

            foreach (UIElement child in InternalChildren)
            {
                int frontColumn, backColumn;

                double width = GetMeasureWidth(child, out frontColumn, out backColumn);

                if (double.IsNaN(width))
                {
                    remainingElements.Add(child);
                    continue;
                }

                child.Measure(new Size(width, double.PositiveInfinity));

                if (frontColumn >= 0)
                {
                    double childWidth = child.DesiredSize.Width;

                    // The manager receives the full column width, including the expander strip
                    // that was removed before measuring.
                    ExpandWidthForExpander(frontColumn, ref childWidth);

                    ColumnManager.SetMeasuredFrontColumnSize(frontColumn, childWidth);
                }
                else if (backColumn >= 0)
                {
                    ColumnManager.SetMeasuredBackColumnSize(backColumn, child.DesiredSize.Width);
                }

                if (child is ExpanderToggleButton || child is Border)
                {
                    // ignore expander size (vertical center) and header size 
                    // (we already did that for the TextBlocks)
                }
                else if (GetIsDetails(child))
                {
                    detailsHeight = Math.Max(detailsHeight, child.DesiredSize.Height);
                }
                else
                {
                    height = Math.Max(height, child.DesiredSize.Height);
                }

            }

            foreach (UIElement child in remainingElements)
            {
                child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
                height = Math.Max(height, child.DesiredSize.Height);
            }

            _detailsHeight = detailsHeight;

            return new Size(0, height + detailsHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                FixedColumnDefinition columnDefinition;

                double left, width;

                GetLeftAndWidth(child, out left, out width, out columnDefinition);

                if (child is ExpanderToggleButton)
                {
                    // The expander stays within the row's own part and does not cover the details
                    // area, so it centers on the row content.
                    child.Arrange(new Rect(left, _detailsHeight, width, finalSize.Height - _detailsHeight));
                }
                else if (child is Border)
                {
                    child.Arrange(new Rect(left, 0, width, finalSize.Height));
                }
                else if (IsHeaderInTable && child is System.Windows.Controls.TextBlock && this.ColumnManager != null)
                {
                    // PropertyManager is not null-checked here. A header row with a ColumnManager
                    // but no PropertyManager would fail at this line.
                    child.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height - this.PropertyManager.LineThickness));
                }
                else if (GetIsDetails(child))
                {
                    child.Arrange(new Rect(left, 0, width, _detailsHeight));
                }
                else
                {
                    // this part of the row's height
                    double top = 0;

                    // if columns exist, sync height with bottom
                    double height = finalSize.Height - _detailsHeight;

                    // Details occupy the top _detailsHeight of the panel. With Bottom alignment,
                    // or with no column definition, the cell sits below them. Center puts it
                    // halfway down. Stretch gives it the full height from 0. Any other alignment
                    // leaves it at top 0 with the row height.
                    if (columnDefinition == null ||
                        columnDefinition.VerticalAlignmentInExpandedRow == VerticalAlignment.Bottom)
                    {
                        top = _detailsHeight;
                    }
                    else if (columnDefinition.VerticalAlignmentInExpandedRow == VerticalAlignment.Center)
                    {
                        top = _detailsHeight/2.0;
                    }
                    else if (columnDefinition.VerticalAlignmentInExpandedRow == VerticalAlignment.Stretch)
                    {
                        height = finalSize.Height;
                    }

                    child.Arrange(new Rect(left, top, width, height));
                }
            }

            return finalSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // The shared renderer is refilled on every render so it always draws with the current
            // managers, size and data context.
            _backgroundRenderer.ColumnManager = ColumnManager;
            _backgroundRenderer.PropertyManager = PropertyManager;
            _backgroundRenderer.HasGridLines = HasGridLines;
            _backgroundRenderer.Width = RenderSize.Width;
            _backgroundRenderer.Height = RenderSize.Height;
            _backgroundRenderer.IsColumnHeader = IsColumnHeader;
            _backgroundRenderer.IsHeaderInTable = IsHeaderInTable;
            _backgroundRenderer.DataContext = DataContext;

            _backgroundRenderer.Render(dc);
        }

        /// <summary>
        /// Called when a star column's width changes. A child is measured again only if it is now
        /// wider than its column. A full remeasure is requested only when the new height exceeds
        /// the panel's current desired height, so rows that still fit are not laid out again.
        /// </summary>
        private void OnReMeasureStarColumn(int frontColumn, int backColumn)
        {
            bool doMeasure = false;
            foreach (UIElement child in InternalChildren)
            {
                if (frontColumn >= 0 && GetFrontColumn(child) == frontColumn)
                {
                    double availableWidth =
                        ColumnManager.FrontColumnWidthsForMeasure[Math.Min(frontColumn, ColumnManager.FrontColumnWidthsForMeasure.Count - 1)];

                    ReduceWidthForExpander(frontColumn, ref availableWidth);

                    if (child.DesiredSize.Width > availableWidth)
                    {
                        child.Measure(new Size(availableWidth, double.PositiveInfinity));

                        if (child.DesiredSize.Height > DesiredSize.Height)
                        {
                            doMeasure = true;
                        }
                    }
                }
                else if (backColumn >= 0 && GetBackColumn(child) == backColumn)
                {
                    double availableWidth =
                        ColumnManager.BackColumnWidthsForMeasure[Math.Min(backColumn, ColumnManager.BackColumnWidthsForMeasure.Count - 1)];
                    if (child.DesiredSize.Width > availableWidth)
                    {
                        child.Measure(new Size(availableWidth, double.PositiveInfinity));

                        if (child.DesiredSize.Height > DesiredSize.Height)
                        {
                            doMeasure = true;
                        }
                    }
                }
            }

            if (doMeasure)
            {
                InvalidateMeasure();

                // if the parent is a FrameworkElement, we can (implicitly) invalidate its measure. This works for any element
                // that is part of a resource template
                // this might be incorrect for other uses of RowPanel - so be careful!
                if (TemplatedParent is FrameworkElement)
                {
                    ((FrameworkElement)TemplatedParent).InvalidateMeasure();
                }

                // Tells the ColumnManager a new layout pass is needed because a row has grown
                // taller.
                ColumnManager.IsNewMeasureNeeded = true;
            }
        }
        #endregion
    }
}
