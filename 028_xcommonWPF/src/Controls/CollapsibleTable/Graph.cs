namespace x.common.WPF.Controls.CollapsibleTable
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;

    ///<summary>
    /// Graph for the CollapsibleTable control.
    /// </summary>
    internal class Graph : GraphBase
    {
        #region Constructor

        ///<summary>
        /// Default constructor
        ///</summary>
        static Graph()
        {
            // AffectsRender makes a change to this brush redraw the graph; HoveredColumnBackground
            // has no such flag, so changing that brush alone does not redraw.
            ExpandedColumnBackgroundProperty = DependencyProperty.Register("ExpandedColumnBackground", typeof(Brush),
                                                                           typeof(Graph),
                                                                           new FrameworkPropertyMetadata(Brushes.White)
                                                                           {
                                                                               AffectsRender = true
                                                                           });

            HoveredColumnBackgroundProperty = DependencyProperty.Register("HoveredColumnBackground", typeof(Brush),
                                                                          typeof(Graph), new UIPropertyMetadata(null));

            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof (bool), typeof (Graph),
                                                             new FrameworkPropertyMetadata(false)
                                                             {
                                                                 AffectsRender = true
                                                             });

            DefaultStyleKeyProperty.OverrideMetadata(typeof(Graph),
                                                     new FrameworkPropertyMetadata(typeof(Graph)));
        }

        #endregion Constructor

        #region Properties

        ///<summary>
        /// The column manager instance.
        ///</summary>
        internal ColumnManager ColumnManager
        {
            get { return _columnManager; }
        }

        ///<summary>
        /// Property manager instance.
        ///</summary>
        public PropertyManager PropertyManager
        {
            get { return _propertyManager; }
        }
        #endregion Properties

        #region Methods

        ///<summary>
        /// Initialize with the new column manager.
        ///</summary>
        internal virtual void Initialize(ColumnManager columnManager, PropertyManager propertyManager)
        {
            _columnManager = columnManager;
            _propertyManager = propertyManager;

            if (columnManager != null)
            {
                columnManager.GraphDefinitionsChanged += GraphDefinitionsChanged;
                columnManager.DataColumnsScrolled += OnDataColumnsScrolled;
                // Hover, selection, width and expand or collapse changes all change column bands
                // or line positions, so each only triggers a redraw.
                columnManager.HoveredColumnChanged += InvalidateVisual;
                columnManager.ColumnSelectionChanged += InvalidateVisual;
                columnManager.AutoFixedColumnWidthChanged += InvalidateVisual;
                columnManager.DataColumnExpandedCollapsed += InvalidateVisual;
                columnManager.ValueColumnWidthChanged += OnValueColumnWidthChanged;
            }

            if (propertyManager != null)
            {
                // Visual properties such as brushes live on the PropertyManager, so its changes
                // redraw the graph too.
                propertyManager.VisualPropertyChanged += InvalidateVisual;
            }
        }

        ///<summary>
        /// Clean up the event handlers on control unload.
        ///</summary>
        internal virtual void CleanUp()
        {
            // Handlers are unhooked before the references are cleared; without this the managers
            // would keep every graph row alive after unload.
            if (_columnManager != null)
            {
                _columnManager.GraphDefinitionsChanged -= GraphDefinitionsChanged;
                _columnManager.DataColumnsScrolled -= OnDataColumnsScrolled;
                _columnManager.HoveredColumnChanged -= InvalidateVisual;
                _columnManager.ColumnSelectionChanged -= InvalidateVisual;
                _columnManager.AutoFixedColumnWidthChanged -= InvalidateVisual;
                _columnManager.DataColumnExpandedCollapsed -= InvalidateVisual;
                _columnManager.ValueColumnWidthChanged -= OnValueColumnWidthChanged;
            }

            if (_propertyManager != null)
            {
                _propertyManager.VisualPropertyChanged -= InvalidateVisual;
            }

            _columnManager = null;
            _propertyManager = null;
        }

        ///<summary>
        /// Brush to use to paint the background of expanded columns.
        ///</summary>
        public Brush ExpandedColumnBackground
        {
            get { return (Brush)GetValue(ExpandedColumnBackgroundProperty); }
            set { SetValue(ExpandedColumnBackgroundProperty, value); }
        }

        ///<summary>
        /// Brush to use to paint a hovered column background.
        ///</summary>
        public Brush HoveredColumnBackground
        {
            get { return (Brush)GetValue(HoveredColumnBackgroundProperty); }
            set { SetValue(HoveredColumnBackgroundProperty, value); }
        }

        ///<summary>
        /// True to render the row as selected.
        ///</summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        ///<summary>
        /// Handle the data columns scrolled event.
        ///</summary>
        private void OnDataColumnsScrolled()
        {
            InvalidateVisual();
        }

        ///<summary>
        /// Handle a data column width value changing.
        ///</summary>
        private void OnValueColumnWidthChanged(int dataColumnIndex, bool isManualChange)
        {
            // Both the index and isManualChange are ignored; any width change redraws the whole
            // row.
            InvalidateVisual();
        }

        ///<summary>
        /// Override to draw the graph.
        ///</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing at all, not even the base rendering, is drawn until a column manager with
            // graph definitions is set.
            if (ColumnManager != null && ColumnManager.GraphDefinitions != null)
            {
                base.OnRender(drawingContext);

                // Render the background
                RenderBackground(drawingContext);

                // Render the graph data
                RenderData(drawingContext);
            }
        }

        ///<summary>
        /// Render the background.
        ///</summary>
        private void RenderBackground(DrawingContext drawingContext)
        {
            _backgroundRenderer.ColumnManager = ColumnManager;
            _backgroundRenderer.PropertyManager = PropertyManager;
            // The background is drawn one pixel taller than the row, likely so stacked rows leave
            // no gap between bands.
            _backgroundRenderer.Height = RenderSize.Height + 1;
            _backgroundRenderer.Width = RenderSize.Width;
            _backgroundRenderer.IsRowSelected = IsSelected;
            _backgroundRenderer.ExpandedColumnBackground = ExpandedColumnBackground;
            _backgroundRenderer.HoveredColumnBackground = HoveredColumnBackground;
            _backgroundRenderer.ColumnData = ColumnData;
            // The renderer is shared and reused for every frame, so all its inputs are set again
            // before each Render call.
            _backgroundRenderer.Render(drawingContext);
        }

        ///<summary>
        /// Render the graph data.
        ///</summary>
        private void RenderData(DrawingContext dc)
        {
            _graphRenderer.TopMargin = TopMargin;
            _graphRenderer.BottomMargin = BottomMargin;
            _graphRenderer.ColumnManager = ColumnManager;
            _graphRenderer.PropertyManager = PropertyManager;
            // The base class draws the lines with the renderer set up here, using the definitions
            // from GetGraphDefinitions.
            RenderData(dc, _graphRenderer);
        }

        ///<summary>
        /// Override off preview mouse move to identify the hovered column.
        ///</summary>
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // NOTE : We need to use PreviewMouseMove, since the event routing is different depending
            // on whether which mouse button is currently pressed down.

            base.OnPreviewMouseMove(e);

            if (ColumnManager != null)
            {
                // The manager works out the hovered column from the mouse position relative to
                // this graph.
                ColumnManager.HighlightCurrentColumn(this, e);
            }
        }

        ///<summary>
        /// Override mouse leave to identify the hovered column.
        ///</summary>
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            if (ColumnManager != null)
            {
                // The same call on leave lets the manager clear the hover once the mouse is
                // outside the graph.
                ColumnManager.HighlightCurrentColumn(this, e);
            }
        }

        ///<summary>
        /// Return the graph definitions.
        ///</summary>
        protected override IList<GraphDefinition> GetGraphDefinitions()
        {
            // Returns null while no column manager is set; the base class has to handle that.
            return ColumnManager?.GraphDefinitions;
        }

        #endregion Methods

        #region Fields / Members

        // Top margin of the graph data.
        private const double TopMargin = 8;

        // Bottom margin of the graph data.
        private const double BottomMargin = 0;

        /// <summary>
        /// A single renderer per graph is reused every frame, so no renderer object is created
        /// during rendering.
        /// </summary>
        private readonly RowDataBackgroundRenderer _backgroundRenderer = new RowDataBackgroundRenderer();
        private readonly CollapsibleTableGraphRenderer _graphRenderer = new CollapsibleTableGraphRenderer();
        // Column manager.
        private ColumnManager _columnManager;

        // Property manager.
        private PropertyManager _propertyManager;

        // ExpandedColumnBackgroundProperty
        public static readonly DependencyProperty ExpandedColumnBackgroundProperty;

        // HoveredColumnBackgroundProperty
        public static readonly DependencyProperty HoveredColumnBackgroundProperty;

        // IsSelected
        public static readonly DependencyProperty IsSelectedProperty;
        #endregion Fields / Members
    }
}
