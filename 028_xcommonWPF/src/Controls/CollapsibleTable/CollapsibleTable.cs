/*
 * Displays items as rows of a table whose columns come in several sets (front, back and
 * data-details columns and a horizontally scrollable band of data columns), plus optional graph
 * definitions. Each dependency property change goes through a static callback into an instance
 * method that copies current values into one of two shared objects: a PropertyManager for
 * appearance, templates, bindings and selection, and a ColumnManager for column lists and scroll
 * state. The same two instances are handed to every row, to the column headers and to the
 * scroll-bar row panel. Column and scroll changes are queued as actions that run at the start or
 * end of the next MeasureOverride, where ColumnManager computes the column layout around a measure
 * of the template root. The horizontal scroll bar is kept in step with ColumnManager in both
 * directions, and a flag stops the bar's own updates from being read back as user scrolling.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Reflection;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.CollapsibleTable
{
    /// <summary>
    /// Items that are already Row instances serve as their own containers. Any other item gets a
    /// new Row, which receives the table's shared managers when it is prepared and has its bindings
    /// cleared when it is released.
    /// </summary>
    public class CollapsibleTable : ItemsControl
    {
        /// <summary>
        /// Registers every dependency property of the control. Most change callbacks ignore the old
        /// and new values and reread the current properties, so several properties can share one
        /// callback. For example, all appearance properties use VisualPropertyChanged and all
        /// cell-layout properties use CellArrangementChanged, and each of these pushes the complete
        /// set every time.
        /// </summary>
        static CollapsibleTable()
        {
            // Declared as IList so any list type can be assigned. If the list also implements
            // INotifyCollectionChanged, its additions and removals are followed through the
            // collection watcher; otherwise only replacing the whole list is noticed.
            DataColumnSourceProperty = DependencyProperty.Register("DataColumnSource",
                                                                    typeof(IList<DataColumnDefinition>), typeof(CollapsibleTable),
                                                                    new UIPropertyMetadata(null,
                                                                                           DataColumnSourceChanged));
            // The three fixed-column lists are plain List instances, so only assigning a new list
            // raises the callback; adding to or removing from an existing list notifies nothing
            // here.
            FrontColumnsProperty = DependencyProperty.Register("FrontColumns",
                                                               typeof(List<FixedColumnDefinition>), typeof(CollapsibleTable),
                                                               new UIPropertyMetadata(null, FrontColumnsChanged));
            BackColumnsProperty = DependencyProperty.Register("BackColumns",
                                                              typeof(List<FixedColumnDefinition>), typeof(CollapsibleTable),
                                                              new UIPropertyMetadata(null, BackColumnsChanged));
            DataDetailsColumnsProperty = DependencyProperty.Register("DataDetailsColumns",
                                                                     typeof(List<FixedColumnDefinition>), typeof(CollapsibleTable),
                                                                     new UIPropertyMetadata(null, DataDetailsColumnsChanged));
            // Defaults to -1. The value is handed to ColumnManager unchanged and a new measure is
            // requested.
            FrontColumnWithExpanderIndexProperty = DependencyProperty.Register("FrontColumnWithExpanderIndex",
                                                                               typeof(Int32), typeof(CollapsibleTable),
                                                                               new UIPropertyMetadata(-1, FrontColumnWithExpanderIndexChanged));

            IsRecyclingColumnControlsProperty =
              DependencyProperty.Register("IsRecyclingColumnControls", typeof(Boolean), typeof(CollapsibleTable),
                                          new PropertyMetadata(false,
                                                               RecyclingColumnControlsChanged));
            // The padding is not passed on as given: CellArrangementChanged adds one unit to its
            // right and bottom sides before storing it in PropertyManager.
            CellPaddingProperty = DependencyProperty.Register("CellPadding",
                                                              typeof(Thickness), typeof(CollapsibleTable),
                                                              new UIPropertyMetadata(default(Thickness),
              CellArrangementChanged));
            LineHeaderAdditionalPaddingProperty =
              DependencyProperty.Register("LineHeaderAdditionalPadding", typeof(Thickness), typeof(CollapsibleTable),
                                          new PropertyMetadata(default(Thickness),
              VisualPropertyChanged));
            RowCheckBoxMarginProperty =
              DependencyProperty.Register("RowCheckBoxMargin", typeof(Thickness), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(default(Thickness),
                                                                 CellArrangementChanged));
            RowCheckBoxVerticalAlignmentProperty =
              DependencyProperty.Register("RowCheckBoxVerticalAlignment", typeof(VerticalAlignment), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(VerticalAlignment.Bottom,
                                                                 CellArrangementChanged));
            DataValueTemplateProperty = DependencyProperty.Register("DataValueTemplate",
                                                                    typeof(DataTemplate), typeof(CollapsibleTable),
                                                                    new UIPropertyMetadata(null,
                                                                                           DataValueTemplateChanged));
            CellBorderBrushProperty = DependencyProperty.Register("CellBorderBrush",
                                                                  typeof(Brush), typeof(CollapsibleTable),
            new UIPropertyMetadata(Brushes.Transparent, VisualPropertyChanged));
            SectionBorderBrushProperty = DependencyProperty.Register("SectionBorderBrush",
                                                                     typeof(Brush), typeof(CollapsibleTable),
            new UIPropertyMetadata(Brushes.Transparent, VisualPropertyChanged));
            HorizontalScrollLengthProperty =
              DependencyProperty.Register("HorizontalScrollLength", typeof(Double), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(10.0));
            // Registered without a callback. Every row container binds its MinHeight to this
            // property, so changes reach realized rows through those bindings.
            RowMinHeightProperty = DependencyProperty.Register("RowMinHeight",
                                                               typeof(Double), typeof(CollapsibleTable),
            new UIPropertyMetadata((double)0));
            VerticalRowAlignmentProperty =
              DependencyProperty.Register("VerticalRowAlignment", typeof(VerticalAlignment), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(VerticalAlignment.Top, CellArrangementChanged));
            GraphDefinitionsProperty = DependencyProperty.Register("GraphDefinitions",
                                                                   typeof(List<GraphDefinition>), typeof(CollapsibleTable),
                                                                   new UIPropertyMetadata(null,
                                                                                          GraphDefinitionsChanged));
            // GraphHeight goes to PropertyManager, while GraphDefinitions go to ColumnManager.
            GraphHeightProperty = DependencyProperty.Register("GraphHeight",
                                                              typeof(Double), typeof(CollapsibleTable),
                                                              new UIPropertyMetadata((double)0,
                                                                                     GraphHeightChanged));

            DataAreaBackgroundProperty =
              DependencyProperty.Register("DataAreaBackground", typeof(Brush), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(null,
                                                                 VisualPropertyChanged));
            DataColumnTitleBrushProperty =
              DependencyProperty.Register("DataColumnTitleBrush", typeof(Brush), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(null,
                                                                 VisualPropertyChanged));
            DataColumnSectionTitleBrushProperty =
              DependencyProperty.Register("DataColumnSectionTitleBrush", typeof(Brush), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(null,
                                                                 VisualPropertyChanged));
            DataColumnTitleFontWeightProperty =
              DependencyProperty.Register("DataColumnTitleFontWeight", typeof(FontWeight), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(FontWeights.Normal,
                                                                 VisualPropertyChanged));
            DataColumnTitleHorizontalAlignmentProperty =
              DependencyProperty.Register("DataColumnTitleHorizontalAlignment", typeof(HorizontalAlignment),
                                          typeof(CollapsibleTable),
                                          new UIPropertyMetadata(HorizontalAlignment.Right,
                                                                 VisualPropertyChanged));
            // Besides its visual effect, this value steers scrolling. When it is false, column
            // changes keep the view anchored at the last visible column, and dragging the thumb to
            // the right end turns on alignment to the last column.
            IsNewestValueToTheLeftProperty =
              DependencyProperty.Register("IsNewestValueToTheLeft", typeof(Boolean), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(false,
                                                                 VisualPropertyChanged));
            IsGraphBackwardsProperty =
              DependencyProperty.Register("IsGraphBackwards", typeof(Boolean), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(false,
                                                                 VisualPropertyChanged));
            EmptyCellTemplateProperty = DependencyProperty.Register("EmptyCellTemplate",
                                                                    typeof(DataTemplate), typeof(CollapsibleTable),
                                                                    new UIPropertyMetadata(null,
                                                                                           EmptyCellTemplateChanged));
            // IsRowSelectionEnabled and IsRowEditorMode share SelectionPropertyChanged, which
            // always forwards both values together.
            IsRowSelectionEnabledProperty = DependencyProperty.Register("IsRowSelectionEnabled", typeof(Boolean), typeof(CollapsibleTable),
                                                                        new FrameworkPropertyMetadata(false,
                                                                                                      SelectionPropertyChanged));
            IsRowSelectedMemberPathProperty = DependencyProperty.Register("IsRowSelectedMemberPath",
                                                                          typeof(String), typeof(CollapsibleTable),
                                                                          new UIPropertyMetadata(null,
                                                                                                 IsRowSelectedMemberPathChanged));
            IsRowHighlightedMemberPathProperty = DependencyProperty.Register("IsRowHighlightedMemberPath",
                                                                             typeof(String), typeof(CollapsibleTable),
                                                                             new UIPropertyMetadata(null,
                                                                                                    IsRowHighlightedMemberPathChanged));
            IsRowEditorModeProperty = DependencyProperty.Register("IsRowEditorMode", typeof(Boolean), typeof(CollapsibleTable),
                                                                  new UIPropertyMetadata(false,
                                                                                         SelectionPropertyChanged));

            // Changes update the realized Row containers and raise CurrentItemChanged; see
            // OnCurrentItemChanged.
            CurrentItemProperty =
              DependencyProperty.Register("CurrentItem", typeof(Object), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(null, OnCurrentItemChanged));

            IsHoveredColumnHighlightedProperty =
              DependencyProperty.Register("IsHoveredColumnHighlighted", typeof(Boolean), typeof(CollapsibleTable),
                                          new UIPropertyMetadata(false, VisualPropertyChanged));
            // Forwarded by reflection to the VirtualizingPanel attached setting on this control,
            // so it has an effect only where that setter exists.
            IsVirtualizingWhenGroupingProperty =
              DependencyProperty.Register("IsVirtualizingWhenGrouping", typeof(Boolean), typeof(CollapsibleTable),
                                          new PropertyMetadata(false, OnIsVirtualizingWhenGroupingChanged));
            // Makes the control look up its default style and template under its own type; the
            // template is expected to supply the PART_ elements read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollapsibleTable),
                                                     new FrameworkPropertyMetadata(typeof(CollapsibleTable)));
        }

        /// <summary>
        /// Builds empty column lists and the two shared managers, then subscribes to ColumnManager
        /// events so that column recalculations, scrolling and width changes request a new measure.
        /// </summary>
        public CollapsibleTable()
        {
            // These assignments raise the property callbacks while ColumnManager is still null, so
            // the callbacks skip the manager, and the lists are handed to ColumnManager explicitly
            // below. The DataDetailsColumns assignment still queues one scroll initialization,
            // with a difference of zero, for the first measure.
            FrontColumns = new List<FixedColumnDefinition>();
            DataDetailsColumns = new List<FixedColumnDefinition>();
            BackColumns = new List<FixedColumnDefinition>();
            GraphDefinitions = new List<GraphDefinition>();

            // Follows content changes of DataColumnSource; DataColumnSourceChanged points it at
            // each newly assigned list.
            _dataColumnSourceWatcher = new ObservableCollectionWatcher();
            _dataColumnSourceWatcher.CollectionContentChanged += DataColumnSourceContentChanged;

            // PropertyManager only receives values when one of the change callbacks runs, so until
            // then it keeps its own initial state rather than the registered defaults.
            PropertyManager = new PropertyManager();
            ColumnManager = new ColumnManager();
            ColumnManager.PropertyManager = PropertyManager;
            // DataColumnSource still holds its default of null here; DataColumnSourceChanged
            // replaces it once a list is assigned.
            ColumnManager.DataColumns = DataColumnSource;
            ColumnManager.FrontColumns = FrontColumns;
            ColumnManager.BackColumns = BackColumns;
            ColumnManager.DataDetailsColumns = DataDetailsColumns;
            ColumnManager.GraphDefinitions = GraphDefinitions;
            // Keeps the scroll bar's value, viewport and range in step whenever ColumnManager
            // reports a change of the visible columns.
            ColumnManager.HorizontalScrollbarStateChanged +=
              ColumnManagerOnHorizontalScrollbarStateChanged;
            // InvalidateMeasure is used directly as the handler, so these events carry no
            // arguments. Each one leads to a new MeasureOverride and column calculation.
            ColumnManager.AutoFixedColumnWidthChanged += InvalidateMeasure;
            ColumnManager.DataColumnsScrolled += InvalidateMeasure;
            ColumnManager.DataColumnExpandedCollapsed += InvalidateMeasure;
            ColumnManager.ValueColumnWidthChanged += ColumnManagerOnValueColumnWidthChanged;
            ColumnManager.FixedColumnsChanged += InvalidateMeasure;
        }

        /// <summary>
        /// Shared column and scroll state. It is assigned only in the constructor, and the same
        /// instance is passed to every row, the column headers and the scroll-bar row panel.
        /// </summary>
        internal ColumnManager ColumnManager
        {
            get; private set;
        }

        /// <summary>
        /// Shared appearance, template, binding and selection settings, filled by the property
        /// change callbacks and passed to the same parts as ColumnManager.
        /// </summary>
        internal PropertyManager PropertyManager
        {
            get; private set;
        }

        /// <summary>
        /// Raised from OnCurrentItemChanged with the old and new item, after the affected rows have
        /// been updated.
        /// </summary>
        public event Action<CollapsibleTable, ValueChangedEventArgs<Object>> CurrentItemChanged;

        /// <summary>
        /// Scrolls by a number of data columns, because the scroll bar's value is measured in
        /// columns. The scroll bar clamps the result to its range, and its ValueChanged handler
        /// performs the actual scroll. Does nothing before a template with PART_HorizontalScrollBar
        /// has been applied.
        /// </summary>
        public void ScrollHorizontally(Int32 by)
        {
            if (_partHorizontalScrollBar != null)
            {
                // Each change raises the ValueChanged handler attached in OnApplyTemplate.
                _partHorizontalScrollBar.Value += by;
            }
        }

        /// <summary>
        /// Looks up the named template parts. Any part the template lacks stays null, and the
        /// features that depend on it are skipped throughout the class. The header and the
        /// scroll-bar row panel receive the shared managers here, since they are not generated item
        /// containers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _partRoot = GetTemplateChild("PART_Root") as UIElement;
            _partScrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            _partHorizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
            _partScrollBarRowPanel = GetTemplateChild("PART_ScrollBarRowPanel") as RowPanel;
            _partColumnHeaders = GetTemplateChild("PART_ColumnHeaders") as ColumnHeaders;

            if (_partScrollBarRowPanel != null)
            {
                _partScrollBarRowPanel.Initialize(ColumnManager, PropertyManager);
            }
            if (_partColumnHeaders != null)
            {
                _partColumnHeaders.Initialize(ColumnManager, PropertyManager);
            }
            // The scroll bar is first brought in step with ColumnManager, before the ValueChanged
            // handler is attached. From then on every change of the value scrolls the data
            // columns.
            if (_partHorizontalScrollBar != null)
            {
                ColumnManagerOnHorizontalScrollbarStateChanged();
                _partHorizontalScrollBar.ValueChanged += (sender, a) =>
                {
                    // The ignore flag is set while ColumnManagerOnHorizontalScrollbarStateChanged
                    // writes to the bar, so only changes coming from the user or from
                    // ScrollHorizontally reach the column scrolling below.
                    if (!_ignoreHorizontalScrollBarChange && ColumnManager != null)
                    {
                        // The whole part of the value selects the column and the remainder becomes
                        // the fraction; for example, a value of 4.35 scrolls to column 4 with a
                        // fraction of 0.35.
                        double roundedValue = Math.Floor(_partHorizontalScrollBar.Value);
                        // Reaching the right end means Value has reached Maximum, which is set to
                        // the number of data column widths minus the viewport size.
                        Boolean shallBeAlignedToLastColumn = !IsNewestValueToTheLeft && _partHorizontalScrollBar.Value >= _partHorizontalScrollBar.Maximum;
                        // The alignment is captured now and applied only after the next measure
                        // pass. Aligning to the last column stays on only while newest values are
                        // on the right and the thumb is at the right end, so a new layout cannot
                        // pull the view back to the end during the drag.
                        _doAfterMeasure += () => ColumnManager.IsAlignedToLastColumn = shallBeAlignedToLastColumn;
                        ColumnManager.ScrollToColumn((Int32)roundedValue, false, _partHorizontalScrollBar.Value - roundedValue, true);
                    }
                };
            }
        }

        /// <summary>
        /// Assigning a different list recalculates the data columns and queues a scroll adjustment
        /// based on the change in column count.
        /// </summary>
        public IList<DataColumnDefinition> DataColumnSource
        {
            get { return (IList<DataColumnDefinition>)GetValue(DataColumnSourceProperty); }
            set { SetValue(DataColumnSourceProperty, value); }
        }

        public List<FixedColumnDefinition> FrontColumns
        {
            get { return (List<FixedColumnDefinition>)GetValue(FrontColumnsProperty); }
            set { SetValue(FrontColumnsProperty, value); }
        }

        public List<FixedColumnDefinition> BackColumns
        {
            get { return (List<FixedColumnDefinition>)GetValue(BackColumnsProperty); }
            set { SetValue(BackColumnsProperty, value); }
        }

        public List<FixedColumnDefinition> DataDetailsColumns
        {
            get { return (List<FixedColumnDefinition>)GetValue(DataDetailsColumnsProperty); }
            set { SetValue(DataDetailsColumnsProperty, value); }
        }

        public Int32 FrontColumnWithExpanderIndex
        {
            get { return (Int32)GetValue(FrontColumnWithExpanderIndexProperty); }
            set { SetValue(FrontColumnWithExpanderIndexProperty, value); }
        }

        public Boolean IsRecyclingColumnControls
        {
            get { return (Boolean)GetValue(IsRecyclingColumnControlsProperty); }
            set { SetValue(IsRecyclingColumnControlsProperty, value); }
        }

        public Thickness CellPadding
        {
            get { return (Thickness)GetValue(CellPaddingProperty); }
            set { SetValue(CellPaddingProperty, value); }
        }

        public Thickness LineHeaderAdditionalPadding
        {
            get { return (Thickness)GetValue(LineHeaderAdditionalPaddingProperty); }
            set { SetValue(LineHeaderAdditionalPaddingProperty, value); }
        }

        public Thickness RowCheckBoxMargin
        {
            get { return (Thickness)GetValue(RowCheckBoxMarginProperty); }
            set { SetValue(RowCheckBoxMarginProperty, value); }
        }

        public VerticalAlignment RowCheckBoxVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(RowCheckBoxVerticalAlignmentProperty); }
            set { SetValue(RowCheckBoxVerticalAlignmentProperty, value); }
        }

        public DataTemplate DataValueTemplate
        {
            get { return (DataTemplate)GetValue(DataValueTemplateProperty); }
            set { SetValue(DataValueTemplateProperty, value); }
        }

        public Brush CellBorderBrush
        {
            get { return (Brush)GetValue(CellBorderBrushProperty); }
            set { SetValue(CellBorderBrushProperty, value); }
        }

        public Brush SectionBorderBrush {
            get { return (Brush)GetValue(SectionBorderBrushProperty); } 
            set { SetValue(SectionBorderBrushProperty, value); } 
        }

        [Obsolete("Property is deprecated")]
        public Double HorizontalScrollLength
        {
            get { return (Double)GetValue(HorizontalScrollLengthProperty); }
            set { SetValue(HorizontalScrollLengthProperty, value); }
        }

        public Double RowMinHeight
        {
            get { return (Double)GetValue(RowMinHeightProperty); }
            set { SetValue(RowMinHeightProperty, value); }
        }

        public VerticalAlignment VerticalRowAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalRowAlignmentProperty); }
            set { SetValue(VerticalRowAlignmentProperty, value); }
        }

        public List<GraphDefinition> GraphDefinitions
        {
            get { return (List<GraphDefinition>)GetValue(GraphDefinitionsProperty); }
            set { SetValue(GraphDefinitionsProperty, value); }
        }

        public Double GraphHeight
        {
            get { return (Double)GetValue(GraphHeightProperty); }
            set { SetValue(GraphHeightProperty, value); }
        }

        public Brush DataAreaBackground
        {
            get { return (Brush)GetValue(DataAreaBackgroundProperty); }
            set { SetValue(DataAreaBackgroundProperty, value); }
        }

        public Brush DataColumnTitleBrush
        {
            get { return (Brush)GetValue(DataColumnTitleBrushProperty); }
            set { SetValue(DataColumnTitleBrushProperty, value); }
        }

        public Brush DataColumnSectionTitleBrush
        {
            get { return (Brush)GetValue(DataColumnSectionTitleBrushProperty); }
            set { SetValue(DataColumnSectionTitleBrushProperty, value); }
        }

        public FontWeight DataColumnTitleFontWeight
        {
            get { return (FontWeight)GetValue(DataColumnTitleFontWeightProperty); }
            set { SetValue(DataColumnTitleFontWeightProperty, value); }
        }

        public HorizontalAlignment DataColumnTitleHorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(DataColumnTitleHorizontalAlignmentProperty); }
            set { SetValue(DataColumnTitleHorizontalAlignmentProperty, value); }
        }

        public Boolean IsNewestValueToTheLeft
        {
            get { return (Boolean)GetValue(IsNewestValueToTheLeftProperty); }
            set { SetValue(IsNewestValueToTheLeftProperty, value); }
        }

        public Boolean IsGraphBackwards
        {
            get { return (Boolean)GetValue(IsGraphBackwardsProperty); }
            set { SetValue(IsGraphBackwardsProperty, value); }
        }

        public DataTemplate EmptyCellTemplate
        {
            get { return (DataTemplate)GetValue(EmptyCellTemplateProperty); }
            set { SetValue(EmptyCellTemplateProperty, value); }
        }

        public Boolean IsRowSelectionEnabled
        {
            get { return (Boolean)GetValue(IsRowSelectionEnabledProperty); }
            set { SetValue(IsRowSelectionEnabledProperty, value); }
        }

        public String IsRowSelectedMemberPath
        {
            get { return (String)GetValue(IsRowSelectedMemberPathProperty); }
            set { SetValue(IsRowSelectedMemberPathProperty, value); }
        }

        public String IsRowHighlightedMemberPath
        {
            get { return (String)GetValue(IsRowHighlightedMemberPathProperty); }
            set { SetValue(IsRowHighlightedMemberPathProperty, value); }
        }

        public Boolean IsRowEditorMode
        {
            get { return (Boolean)GetValue(IsRowEditorModeProperty); }
            set { SetValue(IsRowEditorModeProperty, value); }
        }

        /// <summary>
        /// Setting it marks the matching realized row and scrolls to the item. It is compared by
        /// reference with each item when rows are prepared.
        /// </summary>
        public Object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public Boolean IsHoveredColumnHighlighted
        {
            get { return (Boolean)GetValue(IsHoveredColumnHighlightedProperty); }
            set { SetValue(IsHoveredColumnHighlightedProperty, value); }
        }

        public Boolean IsVirtualizingWhenGrouping
        {
            get { return (Boolean)GetValue(IsVirtualizingWhenGroupingProperty); }
            set { SetValue(IsVirtualizingWhenGroupingProperty, value); }
        }

        /// <summary>
        /// A plain CLR property rather than a dependency property. The setter compares by
        /// reference, ignores the same Binding instance, and otherwise pushes all row bindings to
        /// PropertyManager through BindingsChanged.
        /// </summary>
        public BindingBase DataBinding
        {
            get { return _dataBinding; }

            set
            {
                if (value != _dataBinding)
                {
                    _dataBinding = value;
                    BindingsChanged();
                }
            }
        }

        public BindingBase DataValueBinding
        {
            get { return _dataValueBinding; }

            set
            {
                if (value != _dataValueBinding)
                {
                    _dataValueBinding = value;
                    BindingsChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the binding properties, this member path is forwarded on its own rather than
        /// through BindingsChanged, and the string comparison skips equal paths.
        /// </summary>
        public String DataValueBackgroundBrushMemberPath
        {
            get { return _dataValueBackgroundBrushMemberPath; }

            set
            {
                if (value != _dataValueBackgroundBrushMemberPath)
                {
                    _dataValueBackgroundBrushMemberPath = value;
                    if (PropertyManager != null)
                    {
                        PropertyManager.DataValueBackgroundBrushMemberPath = value;
                    }
                }
            }
        }

        public BindingBase IsLineExpandedBinding
        {
            get { return _isLineExpandedBinding; }

            set
            {
                if (value != _isLineExpandedBinding)
                {
                    _isLineExpandedBinding = value;
                    BindingsChanged();
                }
            }
        }

        public BindingBase IsLineExpandableBinding
        {
            get { return _isLineExpandableBinding; }

            set
            {
                if (value != _isLineExpandableBinding)
                {
                    _isLineExpandableBinding = value;
                    BindingsChanged();
                }
            }
        }

        public Binding IsLineHeaderBinding
        {
            get { return _isLineHeaderBinding; }

            set
            {
                if (value != _isLineHeaderBinding)
                {
                    _isLineHeaderBinding = value;
                    BindingsChanged();
                }
            }
        }

        public Binding LineHeaderTextBinding
        {
            get { return _lineHeaderTextBinding; }

            set
            {
                if (value != _lineHeaderTextBinding)
                {
                    _lineHeaderTextBinding = value;
                    BindingsChanged();
                }
            }
        }

        /// <summary>
        /// Each static callback below casts the sender to this class and forwards to the instance
        /// method of the same name. Among these forwarding callbacks, only DataColumnSourceChanged
        /// and OnCurrentItemChanged pass the old and new values on.
        /// </summary>
        private static void VisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).VisualPropertyChanged();
        }

        private static void FrontColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).FrontColumnsChanged();
        }

        private static void BackColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).BackColumnsChanged();
        }

        private static void DataDetailsColumnsChanged(DependencyObject d,
                                                      DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).DataDetailsColumnsChanged();
        }

        private static void FrontColumnWithExpanderIndexChanged(DependencyObject d,
                                                                DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).FrontColumnWithExpanderIndexChanged();
        }

        /// <summary>
        /// The old and new lists are needed to work out how many columns were added or removed.
        /// </summary>
        private static void DataColumnSourceChanged(DependencyObject d,
                                                    DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).DataColumnSourceChanged((IList<DataColumnDefinition>)e.OldValue,
              (IList<DataColumnDefinition>)e.NewValue);
        }

        private static void DataValueTemplateChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).DataValueTemplateChanged();
        }

        private static void RecyclingColumnControlsChanged(DependencyObject d,
                                                           DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).RecyclingColumnControlsChanged();
        }

        private static void CellArrangementChanged(DependencyObject d,
                                                   DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).CellArrangementChanged();
        }

        private static void GraphDefinitionsChanged(DependencyObject d,
                                                    DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).GraphDefinitionsChanged();
        }

        private static void GraphHeightChanged(DependencyObject d,
                                               DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).GraphHeightChanged();
        }

        private static void EmptyCellTemplateChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable) d).EmptyCellTemplateChanged();
        }

        private static void SelectionPropertyChanged(DependencyObject d,
                                                     DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).SelectionPropertyChanged();
        }

        private static void IsRowSelectedMemberPathChanged(DependencyObject d,
                                                           DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).IsRowSelectedMemberPathChanged();
        }

        private static void IsRowHighlightedMemberPathChanged(DependencyObject d,
                                                              DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).IsRowHighlightedMemberPathChanged();
        }

        private static void OnCurrentItemChanged(DependencyObject d,
                                                 DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleTable)d).OnCurrentItemChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Looks up the public static VirtualizingPanel.SetIsVirtualizingWhenGrouping method at
        /// runtime on every change. When the running framework has no such method, GetMethod
        /// returns null and the change has no effect.
        /// </summary>
        private static void OnIsVirtualizingWhenGroupingChanged(DependencyObject d,
                                                                DependencyPropertyChangedEventArgs e)
        {
            var setIsVirtualizingWhenGrouping = typeof(VirtualizingPanel).GetMethod("SetIsVirtualizingWhenGrouping",
                                                                                    BindingFlags.Static | BindingFlags.Public);
            if (setIsVirtualizingWhenGrouping != null)
            {
                // Invoked with the table itself as the target, so the attached value is stored on
                // this control.
                setIsVirtualizingWhenGrouping.Invoke(null, new Object[] { d, (Boolean)e.NewValue });
            }
        }

        /// <summary>
        /// Pushes every appearance value to PropertyManager whenever any one of them changes, so
        /// PropertyManager holds the full current set. IsNewestValueToTheLeft goes to ColumnManager
        /// instead.
        /// </summary>
        private void VisualPropertyChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.CellBorderBrush = CellBorderBrush;
                PropertyManager.SectionBorderBrush = SectionBorderBrush;
                PropertyManager.DataAreaBackground = DataAreaBackground;
                PropertyManager.DataColumnTitleBrush = DataColumnTitleBrush;
                PropertyManager.DataColumnSectionTitleBrush = DataColumnSectionTitleBrush;
                PropertyManager.DataColumnTitleFontWeight = DataColumnTitleFontWeight;
                PropertyManager.IsGraphBackwards = IsGraphBackwards;
                PropertyManager.DataColumnTitleHorizontalAlignment = DataColumnTitleHorizontalAlignment;
                PropertyManager.IsHoveredColumnHighlighted = IsHoveredColumnHighlighted;
                PropertyManager.LineHeaderAdditionalPadding = LineHeaderAdditionalPadding;
            }
            if (ColumnManager != null)
            {
                ColumnManager.IsNewestValueToTheLeft = IsNewestValueToTheLeft;
            }
        }

        /// <summary>
        /// ColumnManager gets the new list first, so the raised change and the queued scroll
        /// adjustment both see it. A null list counts as zero columns: replacing 5 columns with 8
        /// gives a difference of 3, and clearing the property after 5 gives -5. The watcher is
        /// retargeted last, and a list without change notification leaves it set to null.
        /// </summary>
        private void DataColumnSourceChanged(IList<DataColumnDefinition> oldValue,
                                             IList<DataColumnDefinition> newValue)
        {
            if (ColumnManager != null)
            {
                ColumnManager.DataColumns = DataColumnSource;
            }
            DataColumnsChanged((newValue == null ? 0 : newValue.Count) - (oldValue == null ? 0 : oldValue.Count));

            _dataColumnSourceWatcher.CurrentCollection = DataColumnSource as INotifyCollectionChanged;
        }

        /// <summary>
        /// Pushes all six row bindings at once, even if only one setter changed.
        /// </summary>
        private void BindingsChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.DataBinding = _dataBinding;
                PropertyManager.DataValueBinding = _dataValueBinding;
                PropertyManager.IsLineExpandableBinding = IsLineExpandableBinding;
                PropertyManager.IsLineExpandedBinding = IsLineExpandedBinding;
                PropertyManager.IsLineHeaderBinding = IsLineHeaderBinding;
                PropertyManager.LineHeaderTextBinding = LineHeaderTextBinding;
            }
        }

        /// <summary>
        /// Only forwarded; no measure is requested here.
        /// </summary>
        private void DataValueTemplateChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.DataValueTemplate = DataValueTemplate;
            }
        }

        /// <summary>
        /// Measure is not invalidated directly here. FixedColumnsChanged calls
        /// ColumnManager.RaiseFixedColumnsChanged, and the constructor subscribed InvalidateMeasure
        /// to ColumnManager.FixedColumnsChanged.
        /// </summary>
        private void FrontColumnsChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.FrontColumns = FrontColumns;
            }
            FixedColumnsChanged();
        }

        private void BackColumnsChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.BackColumns = BackColumns;
            }
            FixedColumnsChanged();
        }

        /// <summary>
        /// Details columns are handled as a data column change with a column count difference of
        /// zero, so the queued scroll adjustment keeps the current last visible column.
        /// </summary>
        private void DataDetailsColumnsChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.DataDetailsColumns = DataDetailsColumns;
            }
            DataColumnsChanged(0);
        }

        /// <summary>
        /// Unlike the fixed column lists, this change requests a new measure directly.
        /// </summary>
        private void FrontColumnWithExpanderIndexChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.FrontColumnWithExpanderIndex = FrontColumnWithExpanderIndex;
            }
            InvalidateMeasure();
        }

        private void FixedColumnsChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.RaiseFixedColumnsChanged();
            }
        }

        /// <summary>
        /// Queues InitScrollPosition for the start of the next MeasureOverride instead of running
        /// it now, so it runs after ColumnManager has the new columns and before they are laid out.
        /// Several changes before one measure add several actions to the multicast delegate, and
        /// each runs in order with its own difference.
        /// </summary>
        private void DataColumnsChanged(Int32 columnCountDiff)
        {
            _doBeforeMeasure += () => InitScrollPosition(columnCountDiff);

            if (ColumnManager != null)
            {
                ColumnManager.RaiseDataColumnsChanged();
            }

            InvalidateMeasure();
        }

        /// <summary>
        /// Content changes of an observable DataColumnSource adjust the scroll position at once,
        /// not deferred like list replacements. The difference is new items minus old items: adding
        /// one column gives 1, replacing one gives 0, and a Reset, which carries neither list,
        /// gives 0. Nothing happens without a ColumnManager.
        /// </summary>
        private void DataColumnSourceContentChanged(INotifyCollectionChanged source, NotifyCollectionChangedEventArgs args)
        {
            if (ColumnManager != null)
            {
                InitScrollPosition((args.NewItems == null ? 0 : args.NewItems.Count) - (args.OldItems == null ? 0 : args.OldItems.Count));
                ColumnManager.RaiseDataColumnSourceContentChanged(args);
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Acts only when the newest values are on the right. The last visible column is moved by
        /// the column count difference and keeps its fraction, so the right edge stays the same
        /// distance from the end. For example, with column 9 last visible at fraction 0.5 and two
        /// columns added, it scrolls to column 11 with fraction 0.5. With newest values on the left
        /// nothing changes.
        /// </summary>
        private void InitScrollPosition(Int32 columnCountDiff)
        {
            if (ColumnManager != null)
            {
                if (!IsNewestValueToTheLeft && ColumnManager.DataColumns != null)
                {   // The last visual will be visible via autoscroll!
                    ColumnManager.ScrollToColumn(ColumnManager.LastVisibleDataColumn + columnCountDiff, true, ColumnManager.LastVisibleDataColumnFraction, false);
                }
            }
        }

        /// <summary>
        /// Pushes all cell layout values whenever any of them changes. The padding gains one unit
        /// on the right and the bottom, so a CellPadding of 2,2,2,2 is stored as 2,2,3,3.
        /// </summary>
        private void CellArrangementChanged()
        {
            if (PropertyManager != null)
            {
                Thickness padding = CellPadding;
                PropertyManager.CellPadding = new Thickness(padding.Left, padding.Top, padding.Right + 1,
                                                            padding.Bottom + 1);
                PropertyManager.VerticalRowAlignment = VerticalRowAlignment;
                PropertyManager.RowCheckBoxMargin = RowCheckBoxMargin;
                PropertyManager.RowCheckBoxVerticalAlignment = RowCheckBoxVerticalAlignment;
            }
        }

        private void RecyclingColumnControlsChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.IsRecyclingColumnControls = IsRecyclingColumnControls;
            }
        }

        /// <summary>
        /// Assigning a new list replaces ColumnManager's reference. Like the column lists it is a
        /// plain List, so changing it in place is not reported.
        /// </summary>
        private void GraphDefinitionsChanged()
        {
            if (ColumnManager != null)
            {
                ColumnManager.GraphDefinitions = GraphDefinitions;
            }
        }

        private void GraphHeightChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.GraphHeight = GraphHeight;
            }
        }

        private void EmptyCellTemplateChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.EmptyCellTemplate = EmptyCellTemplate;
            }
        }

        private void SelectionPropertyChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.IsRowSelectionEnabled = IsRowSelectionEnabled;
                PropertyManager.IsRowEditorMode = IsRowEditorMode;
            }
        }

        private void IsRowSelectedMemberPathChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.IsRowSelectedMemberPath = IsRowSelectedMemberPath;
            }
        }

        private void IsRowHighlightedMemberPathChanged()
        {
            if (PropertyManager != null)
            {
                PropertyManager.IsRowHighlightedMemberPath = IsRowHighlightedMemberPath;
            }
        }

        /// <summary>
        /// Updates the realized rows for the old and new item and raises CurrentItemChanged. The
        /// flag is set around the row updates and the event, so any CurrentItem change made during
        /// that time, by a row or by a handler, only stores the value, with no row updates and no
        /// second event.
        /// </summary>
        private void OnCurrentItemChanged(Object oldValue, Object newValue)
        {
            if (!_ignoreSetCurrentItem && oldValue != newValue && ItemContainerGenerator != null)
            {
                // ContainerFromItem returns null for items whose row has not been realized, for
                // example rows virtualized out of view. Such rows pick up the current state in
                // PrepareContainerForItemOverride instead.
                var oldRow = ItemContainerGenerator.ContainerFromItem(oldValue) as Row;
                var newRow = ItemContainerGenerator.ContainerFromItem(newValue) as Row;

                _ignoreSetCurrentItem = true;
                // The old row is cleared only when it differs from the new row, so a row found for
                // both items stays marked.
                if (oldRow != null && oldRow != newRow)
                {
                    oldRow.IsCurrentItem = false;
                }
                if (newRow != null)
                {
                    newRow.IsCurrentItem = true;
                    newRow.BringIntoView();
                }
                else if (Items != null && _partScrollViewer != null)
                {
                    // When the new item has no realized row, the view is scrolled by its index,
                    // leaving up to three rows above it: index 10 gives an offset of 7 and index 2
                    // gives 0. An item not in the list gives -1 and causes no scroll.
                    Int32 newIndex = Items.IndexOf(newValue);
                    if (newIndex != -1)
                    {
                        _partScrollViewer.ScrollToVerticalOffset(Math.Max(newIndex - 3, 0));
                    }
                }
                // The event fires whenever the item changed, whether or not its rows are realized.
                if (CurrentItemChanged != null)
                {
                    CurrentItemChanged(this, new ValueChangedEventArgs<Object>(oldValue, newValue));
                }
                _ignoreSetCurrentItem = false;
            }
        }

        /// <summary>
        /// Copies ColumnManager's visible column range into the scroll bar, whose units are data
        /// columns. For example, first visible column 3 at fraction 0.25 and last visible column 8
        /// at fraction 0.5 give a value of 3.25 and a viewport of 5.25. With 20 data column widths,
        /// the maximum is then 14.75 and the large change is 5.
        /// </summary>
        private void ColumnManagerOnHorizontalScrollbarStateChanged()
        {
            if (_partHorizontalScrollBar != null && ColumnManager != null)
            {
                double oldThumbPos = IsScrollThumbCaptured(out Double scrollRange, out Boolean hadCapturedThumb);
                // While this flag is set, the ValueChanged handler ignores the value changes made
                // below, so this synchronization is not read back as user scrolling and does not
                // call ScrollToColumn again.
                _ignoreHorizontalScrollBarChange = true;
                // Set new scroll bar data
                Double value = ColumnManager.FirstVisibleDataColumn + ColumnManager.FirstVisibleDataColumnFraction;
                _partHorizontalScrollBar.Value = value;
                Double viewportSize = (ColumnManager.LastVisibleDataColumn + ColumnManager.LastVisibleDataColumnFraction) - ColumnManager.FirstVisibleDataColumn - ColumnManager.FirstVisibleDataColumnFraction;
                // Both sizes are floored at zero and the large change at one column, so a viewport
                // of 0.6 still pages by one column.
                _partHorizontalScrollBar.ViewportSize = Math.Max(0, viewportSize);
                _partHorizontalScrollBar.Maximum = Math.Max(0, ColumnManager.DataColumnWidths.Count - viewportSize);
                _partHorizontalScrollBar.LargeChange = Math.Max(Math.Floor(viewportSize), 1);
                // The bar is shown only when there is something to scroll, that is, when the data
                // columns do not all fit.
                Boolean expectedVisibility = _partHorizontalScrollBar.Maximum > 0;
                Visibility oldVisibility = _partHorizontalScrollBar.Visibility;
                _partHorizontalScrollBar.Visibility = expectedVisibility ? Visibility.Visible : Visibility.Collapsed;
                // When the bar has just become visible, the template root is measured again at
                // once with the last size, unless the item generator is in the middle of
                // generating containers. Another measure is also queued at Render priority so the
                // root is laid out again after the current pass. Nothing is remeasured before a
                // first measure has recorded a positive width.
                if (expectedVisibility && _partHorizontalScrollBar.Visibility != oldVisibility)
                {
                    if (_partRoot != null && _lastAvailableSize.Width > 0)
                    {
                        if (ItemContainerGenerator?.Status != GeneratorStatus.GeneratingContainers)
                        {
                            _partRoot.Measure(_lastAvailableSize);
                        }
                        Dispatcher.BeginInvoke(new Action(() => _partRoot.InvalidateMeasure()), System.Windows.Threading.DispatcherPriority.Render);
                    }
                }
                // scrollRange holds the range from before the update, so the pointer is adjusted
                // only while the user holds the thumb and the range grew by at least one column,
                // for example from 20 to 21.
                if (hadCapturedThumb && (_partHorizontalScrollBar.Maximum + _partHorizontalScrollBar.ViewportSize - scrollRange >= 1))
                {   // No more scrolling is possible; the thumb has arrived at the right end. So we change the mouse pos for the case that the user can still scroll to the right
                    UpdateMousePositionByScrollThumbMovement(oldThumbPos);
                }
                _ignoreHorizontalScrollBarChange = false;
            }
        }

        /// <summary>
        /// Returns the thumb's left position within the scroll bar in pixels. The out values report
        /// whether the mouse has captured this scroll bar's thumb and what the scroll range was at
        /// that moment. If a Thumb of any other control holds capture, such as one in a vertical
        /// scroll bar, the results stay zero and false.
        /// </summary>
        private Double IsScrollThumbCaptured(out Double scrollRange, out Boolean hadCapturedThumb)
        {
            Double oldThumbPos = 0;
            scrollRange = 0;
            hadCapturedThumb = false;
            if (Mouse.Captured is System.Windows.Controls.Primitives.Thumb)
            {
                // The thumb is found among the scroll bar's visual children; the user is dragging
                // this bar only if that thumb is the element holding mouse capture.
                System.Windows.Controls.Primitives.Thumb hThumb = _partHorizontalScrollBar.GetVisualChild<System.Windows.Controls.Primitives.Thumb>();
                if (Mouse.Captured == hThumb)
                {
                    hadCapturedThumb = true;
                    // Pixel position of the thumb's left edge relative to the scroll bar, compared
                    // later with its position after the update.
                    oldThumbPos = hThumb.TranslatePoint(new Point(0, 0), _partHorizontalScrollBar).X;
                    scrollRange = _partHorizontalScrollBar.Maximum + _partHorizontalScrollBar.ViewportSize;
                }
            }
            return oldThumbPos;
        }

        /// <summary>
        /// Moves the mouse pointer horizontally by the distance the thumb jumped, so the pointer
        /// stays over the thumb the user is dragging. For example, a thumb moved from 200 to 230
        /// pixels shifts the pointer 30 pixels right, and shifts under one pixel are ignored.
        /// </summary>
        private void UpdateMousePositionByScrollThumbMovement(Double oldThumbPos)
        {
            System.Windows.Controls.Primitives.Thumb hThumb = _partHorizontalScrollBar.GetVisualChild<System.Windows.Controls.Primitives.Thumb>();
            if (hThumb != null)
            {
                // Preparing for correct calculation
                _partHorizontalScrollBar.Measure(new Size(_partHorizontalScrollBar.ActualWidth, Double.PositiveInfinity));
                // The scroll bar is measured and arranged here, at its current horizontal offset
                // within the table, so the thumb's position reflects the new value and range
                // before the next layout pass.
                Point parentLocation = _partHorizontalScrollBar.TranslatePoint(new Point(0, 0), this);
                _partHorizontalScrollBar.Arrange(new Rect(parentLocation.X, 0, _partHorizontalScrollBar.ActualWidth, _partHorizontalScrollBar.ActualHeight));

                // Recalculation...
                Double newThumbPos = hThumb.TranslatePoint(new Point(0, 0), _partHorizontalScrollBar).X;
                if (Math.Abs(newThumbPos - oldThumbPos) >= 1)
                {
                    // No pointer move is made when WindowTools cannot report the position.
                    Point? mousePos = WindowTools.GetMousePos();
                    if (mousePos.HasValue)
                    {
                        WindowTools.SetMousePos(mousePos.Value.X + (newThumbPos - oldThumbPos), mousePos.Value.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Both arguments are ignored; any width change, manual or not, leads to a new measure.
        /// </summary>
        private void ColumnManagerOnValueColumnWidthChanged(Int32 dataColumnIndex,
                                                            Boolean isManualChange)
        {
            InvalidateMeasure();
        }

        /// <summary>
        /// Rows placed directly in the item list are shown as they are instead of being wrapped.
        /// </summary>
        protected override Boolean IsItemItsOwnContainerOverride(Object item)
        {
            return item is Row;
        }

        /// <summary>
        /// Each new row binds its MinHeight to RowMinHeight of this table, which is how that
        /// property reaches the rows.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            var element = new Row();
            element.SetBinding(MinHeightProperty, new Binding("RowMinHeight") { Source = this });
            return element;
        }

        /// <summary>
        /// Rows get the shared managers before their bindings are set up. The row is told whether
        /// its item is the CurrentItem, compared by reference, and whether it is a group header, so
        /// a row realized after CurrentItem was set starts out marked.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, Object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var row = (Row)element;
            row.Initialize(ColumnManager, PropertyManager);
            row.InitBindings(CurrentItem == item, item is x.common.WPF.Controls.Grouping.GroupHeader);
        }

        /// <summary>
        /// Undoes PrepareContainerForItemOverride when a container is released, so the row does not
        /// keep the old item's bindings.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, Object item)
        {
            base.ClearContainerForItemOverride(element, item);
            var row = (Row)element;
            row.ClearBindings();
            row.CleanUp();
        }

        /// <summary>
        /// Runs in a fixed order. It records the size for the scroll bar code and runs the queued
        /// scroll adjustments, so the column calculation starts from the updated position. It then
        /// reserves the vertical scroll bar width, lets ColumnManager calculate the columns around
        /// a measure of the template root, and finally runs the queued actions that must follow the
        /// measure. The queued actions run and are cleared even when there is no template root.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _lastAvailableSize = constraint;
            if (_doBeforeMeasure != null)
            {
                _doBeforeMeasure();
                _doBeforeMeasure = null;
            }
            Size size = new Size();
            if (_partRoot != null)
            {
                // The vertical scroll bar visibility comes from the previous layout pass, so the
                // first measure after the bar appears or disappears still uses the old width.
                Double scrollBarWidth = 0;
                if (_partScrollViewer != null && _partScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {   // We did not find any way to find these things out before `_partRoot._partScrollViewer.Measure(constraint)` with acceptable effort
                    scrollBarWidth = SystemParameters.VerticalScrollBarWidth;
                }
                ColumnManager.AvailableWidth = constraint.Width - scrollBarWidth;

                // ColumnManager is given the root's measure as a callback and decides when to run
                // it during the calculation.
                ColumnManager.CalculateColumns(() => _partRoot.Measure(constraint));

                // The desired width is the sum of the column areas plus the reserved scroll bar
                // width, capped at the constraint: 20 + 100 + 50 + 400 + 17 = 587 becomes 500
                // under a constraint 500 wide. The height is the root's desired height, also
                // capped.
                Double width = ColumnManager.CheckboxColumnWidth + ColumnManager.FrontWidth + ColumnManager.BackWidth + ColumnManager.DataAreaWidth + scrollBarWidth;
                size = new Size(Math.Min(width, constraint.Width), Math.Min(_partRoot.DesiredSize.Height, constraint.Height));
            }
            // Actions queued here, such as the last-column alignment captured during a scroll bar
            // drag, run after ColumnManager has calculated the new layout.
            if (_doAfterMeasure != null)
            {
                _doAfterMeasure();
                _doAfterMeasure = null;
            }
            return size;
        }

        /// <summary>
        /// The template root fills the whole arranged area; without a root the control takes no
        /// space.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = arrangeBounds;
            if (_partRoot != null)
            {
                _partRoot.Arrange(new Rect(arrangeBounds));
            }
            else
            {
                size = new Size();
            }
            return size;
        }

        /// <summary>
        /// Any change of the items, including additions and a reset, clears the first selected item
        /// and the column widths kept by ColumnManager, then requests a new measure.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (ColumnManager != null)
            {
                ColumnManager.FirstSelectedItem = null;
                ColumnManager.ResetColumnWidths();
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Leaving the control clears the hovered column kept in ColumnManager.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (PropertyManager != null)
            {
                ColumnManager.HoveredColumnDefinition = null;
            }
        }

        /// <summary>
        /// With Shift held, each wheel event scrolls one data column, whatever the size of the
        /// delta. A positive delta, from rolling the wheel away from the user, scrolls left, and a
        /// negative one scrolls right. Marking the preview event handled keeps the scroll viewer
        /// from also scrolling vertically.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && _partHorizontalScrollBar != null)
            {
                ScrollHorizontally(Math.Sign(-e.Delta));
                e.Handled = true;
            }
            base.OnPreviewMouseWheel(e);
        }

        #region Members

        /// <summary>
        /// Created once in the constructor and retargeted to each new DataColumnSource.
        /// </summary>
        private readonly ObservableCollectionWatcher _dataColumnSourceWatcher;

        /// <summary>
        /// Template parts found in OnApplyTemplate; each stays null if the template lacks it.
        /// </summary>
        private ScrollViewer _partScrollViewer;
        private ScrollBar _partHorizontalScrollBar;
        private RowPanel _partScrollBarRowPanel;
        private ColumnHeaders _partColumnHeaders;
        private UIElement _partRoot;

        /// <summary>
        /// Assigned in the static constructor.
        /// </summary>
        public static readonly DependencyProperty DataColumnSourceProperty;
        public static readonly DependencyProperty FrontColumnsProperty;
        public static readonly DependencyProperty BackColumnsProperty;
        public static readonly DependencyProperty DataDetailsColumnsProperty;
        public static readonly DependencyProperty FrontColumnWithExpanderIndexProperty;

        public static readonly DependencyProperty IsRecyclingColumnControlsProperty;
        public static readonly DependencyProperty CellPaddingProperty;
        public static readonly DependencyProperty LineHeaderAdditionalPaddingProperty;
        public static readonly DependencyProperty RowCheckBoxMarginProperty;
        public static readonly DependencyProperty RowCheckBoxVerticalAlignmentProperty;
        public static readonly DependencyProperty DataValueTemplateProperty;
        public static readonly DependencyProperty CellBorderBrushProperty;
        public static readonly DependencyProperty SectionBorderBrushProperty;
        [Obsolete("Property is deprecated")]
        public static readonly DependencyProperty HorizontalScrollLengthProperty;
        public static readonly DependencyProperty RowMinHeightProperty;
        public static readonly DependencyProperty VerticalRowAlignmentProperty;
        public static readonly DependencyProperty GraphDefinitionsProperty;
        public static readonly DependencyProperty GraphHeightProperty;

        public static readonly DependencyProperty DataAreaBackgroundProperty;
        public static readonly DependencyProperty DataColumnTitleBrushProperty;
        public static readonly DependencyProperty DataColumnSectionTitleBrushProperty;
        public static readonly DependencyProperty DataColumnTitleFontWeightProperty;
        public static readonly DependencyProperty DataColumnTitleHorizontalAlignmentProperty;
        public static readonly DependencyProperty IsNewestValueToTheLeftProperty;
        public static readonly DependencyProperty IsGraphBackwardsProperty;
        public static readonly DependencyProperty EmptyCellTemplateProperty;
        public static readonly DependencyProperty IsRowSelectionEnabledProperty;
        public static readonly DependencyProperty IsRowSelectedMemberPathProperty;
        public static readonly DependencyProperty IsRowHighlightedMemberPathProperty;
        public static readonly DependencyProperty IsRowEditorModeProperty;
        public static readonly DependencyProperty CurrentItemProperty;
        public static readonly DependencyProperty IsHoveredColumnHighlightedProperty;
        public static readonly DependencyProperty IsVirtualizingWhenGroupingProperty;

        /// <summary>
        /// Backing fields of the binding properties. They change only through the setters, which
        /// forward them to PropertyManager.
        /// </summary>
        private BindingBase _dataBinding;
        private BindingBase _dataValueBinding;
        private String _dataValueBackgroundBrushMemberPath;
        private BindingBase _isLineExpandedBinding;
        private BindingBase _isLineExpandableBinding;
        private Binding _isLineHeaderBinding;
        private Binding _lineHeaderTextBinding;

        /// <summary>
        /// Set while OnCurrentItemChanged updates rows and raises its event, to block nested
        /// handling.
        /// </summary>
        private Boolean _ignoreSetCurrentItem;

        /// <summary>
        /// Set while the scroll bar is being updated from ColumnManager, so the ValueChanged
        /// handler ignores those changes.
        /// </summary>
        private Boolean _ignoreHorizontalScrollBarChange;

        /// <summary>
        /// One-shot actions, run and cleared at the start of the next MeasureOverride; they carry
        /// the deferred scroll adjustments.
        /// </summary>
        private Action _doBeforeMeasure;
        /// <summary>
        /// One-shot actions, run and cleared at the end of the next MeasureOverride.
        /// </summary>
        private Action _doAfterMeasure;

        /// <summary>
        /// Constraint of the latest MeasureOverride. It stays zero before the first measure, which
        /// stops the immediate remeasure when the scroll bar appears.
        /// </summary>
        private Size _lastAvailableSize;

        #endregion
    }
}
