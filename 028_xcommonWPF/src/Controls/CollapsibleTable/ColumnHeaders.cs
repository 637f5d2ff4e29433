/*
 * Builds and maintains the header area of a collapsible table, using three template parts: fixed
 * column headers go into a RowPanel, data column headers into one RowDataPanel, and section titles
 * into a second RowDataPanel. Initialize stores the column and property managers, subscribes to
 * the column manager's change events and passes both managers to the parts and to any headers they
 * already hold. Headers are built when the template is applied while a column manager is already
 * set, or rebuilt from scratch each time a subscribed event fires. CleanUp removes the same
 * subscriptions and clears both managers, so it should follow each Initialize.
 */
namespace x.common.WPF.Controls.CollapsibleTable
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    ///<summary>
    /// The column headers for CollapsibleTable.
    ///</summary>
    internal class ColumnHeaders : System.Windows.Controls.Control
    {
        #region Constructor

        ///<summary>
        /// Default constructor
        ///</summary>
        static ColumnHeaders()
        {
            // Read-only registration: only code holding the private key can change the value, and
            // it defaults to null until Initialize runs.
            PropertyManagerPropertyKey = DependencyProperty.RegisterReadOnly("PropertyManager", typeof(PropertyManager),
                                                                             typeof(ColumnHeaders), new UIPropertyMetadata(null));
            // The public identifier derived from the key, used for GetValue and by bindings and
            // styles, which can read the value but not set it.
            PropertyManagerProperty = PropertyManagerPropertyKey.DependencyProperty;

            // Makes the theme style keyed by this type supply the template that holds the PART_
            // elements fetched in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColumnHeaders),
                                                     new FrameworkPropertyMetadata(typeof(ColumnHeaders)));
        }

        #endregion Constructor

        #region Properties

        ///<summary>
        /// The column manager.
        ///</summary>
        internal ColumnManager ColumnManager
        {
            // Null before Initialize and after CleanUp, which is why the fill and event methods
            // test it before use.
            get { return _columnManager; }
        }

        #region PropertyManger

        ///<summary>
        /// Property manager instance.
        ///</summary>
        public PropertyManager PropertyManager
        {
            get { return (PropertyManager)GetValue(PropertyManagerProperty); }
            // Writes through the key, so only Initialize and CleanUp set it.
            private set { SetValue(PropertyManagerPropertyKey, value); }
        }

        #endregion PropertyManager

        #endregion Properties

        #region Methods

        ///<summary>
        /// Initialize with the columns manager.
        ///</summary>
        internal virtual void Initialize(ColumnManager columnManager, PropertyManager propertyManager)
        {
            _columnManager = columnManager;
            PropertyManager = propertyManager;

            // A null column manager is accepted; it is stored, but no events are subscribed, so
            // headers are never rebuilt from events.
            if (columnManager != null)
            {
                // CleanUp detaches these three handlers from the stored manager.
                columnManager.FixedColumnsChanged += OnFixedColumnsChanged;
                columnManager.DataColumnsChanged += OnDataColumnsChanged;
                columnManager.DataColumnSourceContentChanged += OnDataColumnSourceContentChanged;
            }

            // Parts are null until the template is applied; in that case OnApplyTemplate
            // initializes them later.
            if (_rowPanel != null)
            {
                _rowPanel.Initialize(columnManager, propertyManager);
            }

            if (_dataColumnHeaders != null)
            {
                // Initialize does not rebuild headers, so panels and headers created earlier are
                // handed the new managers in place.
                _dataColumnHeaders.Initialize(columnManager, propertyManager);

                // Walks two levels: each DataItemPanel, then the DataColumnHeader inside it;
                // detail headers are skipped because they are FixedColumnHeader instances.
                foreach (var child in _dataColumnHeaders.Children)
                {
                    var panel = child as DataItemPanel;
                    if (panel != null)
                    {
                        panel.Initialize(columnManager, propertyManager);
                        foreach (var panelChild in panel.Children)
                        {
                            var header = panelChild as DataColumnHeader;
                            if (header != null)
                            {
                                header.Initialize(columnManager, propertyManager);
                            }
                        }
                    }
                }
            }

            if (_sectionHeaders != null)
            {
                _sectionHeaders.Initialize(columnManager, propertyManager);
            }
        }

        ///<summary>
        /// Called when the associated list view is unloaded.
        ///</summary>
        internal virtual void CleanUp()
        {
            // Unsubscribes from the stored manager, the same one Initialize subscribed to.
            if (_columnManager != null)
            {
                _columnManager.FixedColumnsChanged -= OnFixedColumnsChanged;
                _columnManager.DataColumnsChanged -= OnDataColumnsChanged;
                _columnManager.DataColumnSourceContentChanged -= OnDataColumnSourceContentChanged;
            }

            if (_rowPanel != null)
            {
                _rowPanel.CleanUp();
            }

            if (_dataColumnHeaders != null)
            {
                // Children are cleaned up but left in the panel; they are only removed when the
                // headers are next rebuilt.
                _dataColumnHeaders.CleanUp();

                foreach (var child in _dataColumnHeaders.Children)
                {
                    var panel = child as DataItemPanel;
                    if (panel != null)
                    {
                        panel.CleanUp();
                        foreach (var panelChild in panel.Children)
                        {
                            var header = panelChild as DataColumnHeader;
                            if (header != null)
                            {
                                header.CleanUp();
                            }
                        }
                    }
                }
            }

            if (_sectionHeaders != null)
            {
                _sectionHeaders.CleanUp();
            }

            // Cleared last, because the unsubscriptions above read this field.
            _columnManager = null;
            PropertyManager = null;
        }

        ///<summary>
        /// Handle the data column source changed event.
        ///</summary>
        private void OnDataColumnSourceContentChanged()
        {
            // Section titles come from the data columns, so both rows are rebuilt together.
            FillDataColumnHeaders();
            FillSectionHeaders();
        }

        ///<summary>
        /// Handle the fixed columns changed event.
        ///</summary>
        private void OnFixedColumnsChanged()
        {
            // Only the fixed row depends on fixed column definitions; the data and section rows
            // are left as they are.
            FillFixedColumnHeaders();
        }

        ///<summary>
        /// Handle the data columns changed event.
        ///</summary>
        private void OnDataColumnsChanged()
        {
            // Same rebuild as a source content change, for the same reason.
            FillDataColumnHeaders();
            FillSectionHeaders();
        }

        ///<summary>
        /// Handle header visibility changes.
        ///</summary>
        private void OnHeaderVisibilityChanged(FixedColumnHeader header, Visibility oldValue, Visibility newValue)
        {
            if (_columnManager != null)
            {
                // Turns a single fixed header's visibility change into the manager's fixed-columns
                // notification, so every listener on the manager can react to the new layout.
                _columnManager.RaiseFixedColumnsChanged();
            }
        }

        ///<summary>
        /// Override to get a reference to the RowPanel template child.
        ///</summary>
        public override void OnApplyTemplate()
        {
            // Runs the base logic first so the template's named parts exist before
            // GetTemplateChild is called.
            base.OnApplyTemplate();

            // The "as" cast yields null when a part is missing or of another type, and every later
            // use checks for null.
            _rowPanel = GetTemplateChild("PART_RowPanel") as RowPanel;

            _dataColumnHeaders = GetTemplateChild("PART_DataColumnHeaders") as RowDataPanel;

            _sectionHeaders = GetTemplateChild("PART_SectionHeaders") as RowDataPanel;

            // Initialize the row panel if the component is already defined
            if (_rowPanel != null && ColumnManager != null)
            {
                // The panel is given the managers before headers are added to it.
                _rowPanel.Initialize(ColumnManager, PropertyManager);
                FillFixedColumnHeaders();
            }

            if (_dataColumnHeaders != null && ColumnManager != null)
            {
                _dataColumnHeaders.Initialize(ColumnManager, PropertyManager);
                // Builds the data headers only after the panel has been given the managers.
                FillDataColumnHeaders();
            }

            if (_sectionHeaders != null && ColumnManager != null)
            {
                _sectionHeaders.Initialize(ColumnManager, PropertyManager);
                // Runs after the panel is initialized, because CreateSectionHeader reads
                // PropertyManager for its brush.
                FillSectionHeaders();
            }
        }

        ///<summary>
        /// Initialize the fixed column headers.
        ///</summary>
        private void FillFixedColumnHeaders()
        {
            // Does not test ColumnManager itself; OnApplyTemplate checks it, and the event path is
            // only subscribed when a manager exists.
            if (_rowPanel != null)
            {
                // Clearing first keeps repeated fills from stacking duplicate headers.
                ClearFixedColumnHeaders();

                if (ColumnManager.FrontColumns != null)
                {
                    for (int i = 0; i < ColumnManager.FrontColumns.Count; ++i)
                    {
                        FixedColumnDefinition column = ColumnManager.FrontColumns[i];
                        FixedColumnHeader header = CreateFixedHeader(column);
                        // Front and back columns are numbered separately from zero: two front
                        // columns and three back columns give front slots 0 and 1 and back slots
                        // 0, 1 and 2 in the RowPanel.
                        RowPanel.SetFrontColumn(header, i);
                    }
                }

                if (ColumnManager.BackColumns != null)
                {
                    for (int i = 0; i < ColumnManager.BackColumns.Count; ++i)
                    {
                        FixedColumnDefinition column = ColumnManager.BackColumns[i];
                        // CreateFixedHeader has already added the header to the panel, so only the
                        // slot remains to be set.
                        FixedColumnHeader header = CreateFixedHeader(column);
                        RowPanel.SetBackColumn(header, i);
                    }
                }
            }
        }

        ///<summary>
        /// Create a header for the fixed columns.
        ///</summary>
        private FixedColumnHeader CreateFixedHeader(FixedColumnDefinition column)
        {
            // Create a blank header
            var header = new FixedColumnHeader
            {
                Title = column.Title,
                HorizontalAlignment = column.HorizontalHeaderAlignment,
                FontWeight = column.TitleFontWeight,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            // The header's visibility follows the definition's Visibility, so hiding a column
            // definition hides its header.
            header.SetBinding(VisibilityProperty, new System.Windows.Data.Binding("Visibility") {Source = column});

            // Added before the caller sets the front or back slot on the returned header.
            _rowPanel.Children.Add(header);

            // Add an event handler for determining horizontal scrolling
            header.VisibilityChanged += OnHeaderVisibilityChanged;

            return header;
        }

        ///<summary>
        /// Clear the fixed headers.
        ///</summary>
        private void ClearFixedColumnHeaders()
        {
            // Runs backwards so RemoveAt does not shift children not yet visited, and removes only
            // FixedColumnHeader children. For example, children [header, other, header]: index 2
            // is removed, index 1 is kept, index 0 is removed.
            for (int i = _rowPanel.Children.Count - 1; i >= 0; --i)
            {
                UIElement child = _rowPanel.Children[i];
                var header = child as FixedColumnHeader;
                if (header != null)
                {
                    // Detaches the handler before removal so the discarded header stops reporting
                    // visibility changes.
                    header.VisibilityChanged -= OnHeaderVisibilityChanged;
                    _rowPanel.Children.RemoveAt(i);
                }
            }
        }

        ///<summary>
        /// Create the data column headers.
        ///</summary>
        private void FillDataColumnHeaders()
        {
            if (_dataColumnHeaders != null && ColumnManager != null)
            {
                // Each rebuild discards every DataItemPanel and recreates one per data column.
                ClearDataColumnHeaders();

                if (ColumnManager.DataColumns != null)
                {
                    for (int i = 0; i < ColumnManager.DataColumns.Count; ++i)
                    {
                        // The loop index becomes both the panel's DataColumnIndex and its
                        // RowDataPanel column.
                        CreateDataColumnHeader(ColumnManager.DataColumns[i], i);
                    }
                }
            }
        }

        ///<summary>
        /// Fill the section header panel with content.
        ///</summary>
        private void FillSectionHeaders()
        {
            // Builds nothing until both the section panel and a column manager are present.
            if (_sectionHeaders != null && ColumnManager != null)
            {
                ClearSectionHeaders();

                if (ColumnManager.DataColumns != null)
                {
                    for (int i = 0; i < ColumnManager.DataColumns.Count; ++i)
                    {
                        DataColumnDefinition column = ColumnManager.DataColumns[i];
                        // Columns with a null or empty section title get no header, but the loop
                        // index still positions each header. Titles on columns 0 and 3 give two
                        // headers placed at columns 0 and 3, with nothing placed in columns 1 and
                        // 2.
                        if (!String.IsNullOrEmpty(column.SectionTitle))
                        {
                            CreateSectionHeader(column, i);
                        }
                    }
                }
            }
        }

        ///<summary>
        /// Create the data column header at a specific index.
        ///</summary>
        private void CreateDataColumnHeader(DataColumnDefinition column, int index)
        {
            // Create the parent data item panel
            var dataItemPanel = new DataItemPanel
                                    {
                                        DataColumnIndex = index,
                                        VerticalAlignment = VerticalAlignment.Bottom
                                    };
            // The panel is given the managers before its bindings and children are set up.
            dataItemPanel.Initialize(ColumnManager, PropertyManager);
            // The panel's expanded state follows the column definition's IsExpanded.
            dataItemPanel.SetBinding(DataItemPanel.IsExpandedProperty,
                                     new System.Windows.Data.Binding("IsExpanded") {Source = column});

            // These handlers turn expand and collapse into a manager notification; expanding also
            // schedules a scroll.
            dataItemPanel.Expanded += PanelOnExpanded;
            dataItemPanel.Collapsed += PanelOnCollapsed;

            // Create the parent data column header
            var columnHeader = new DataColumnHeader
            {
                Title = column.Title,
                IsExpandable = column.IsExpandable,
                IsSelectable = column.IsSelectable,
                IsResizable = column.IsUserResizable,
                ExpanderToolTip = column.ExpanderToolTip,
                DataColumn = column
            };
            // Two-way, so toggling the header writes IsExpanded back to the column definition,
            // which is the same source the panel's binding reads.
            columnHeader.SetBinding(DataColumnHeader.IsExpandedProperty,
                                      new System.Windows.Data.Binding("IsExpanded")
                                          {
                                              Source = column,
                                              Mode = System.Windows.Data.BindingMode.TwoWay
                                          });
            // Two-way, so selecting through the header updates the column definition's IsSelected.
            columnHeader.SetBinding(DataColumnHeader.IsSelectedProperty,
                                      new System.Windows.Data.Binding("IsSelected")
                                      {
                                          Source = column,
                                          Mode = System.Windows.Data.BindingMode.TwoWay
                                      });

            columnHeader.VerticalAlignment = VerticalAlignment.Bottom;
            // The brush and weight are copied when the header is created, so later changes on the
            // property manager show only after a rebuild.
            columnHeader.Foreground = PropertyManager.DataColumnTitleBrush;
            columnHeader.FontWeight = PropertyManager.DataColumnTitleFontWeight;
            // The header is initialized before it is added to its panel.
            columnHeader.Initialize(ColumnManager, PropertyManager);
            dataItemPanel.Children.Add(columnHeader);

            // Create the details headers
            if (ColumnManager.DataDetailsColumns != null)
            {
                // Every data column gets its own copy of all detail headers: four data columns and
                // three details columns give four panels, each with one DataColumnHeader and three
                // FixedColumnHeaders.
                for (int i = 0; i < ColumnManager.DataDetailsColumns.Count; ++i)
                {
                    FixedColumnDefinition dataDetailsColumn = ColumnManager.DataDetailsColumns[i];

                    // Create a blank header
                    var header = new FixedColumnHeader
                                     {
                                         Title = dataDetailsColumn.Title,
                                         FontWeight = dataDetailsColumn.TitleFontWeight,
                                         HorizontalAlignment = dataDetailsColumn.HorizontalHeaderAlignment
                                     };
                    // The slot index is the position within the details columns, shared across all
                    // panels.
                    DataItemPanel.SetDetailsColumn(header, i);
                    header.VerticalAlignment = VerticalAlignment.Bottom;
                    dataItemPanel.Children.Add(header);
                }
            }

            // Add the data item panel, including the column header, to the squishable data header panel
            _dataColumnHeaders.Children.Add(dataItemPanel);
            // The column index places the panel within the RowDataPanel.
            RowDataPanel.SetColumn(dataItemPanel, index);
        }

        ///<summary>
        /// Create the section header.
        ///</summary>
        private void CreateSectionHeader(DataColumnDefinition column, int i)
        {
            // Section headers carry only a title and brush; they have no bindings or event
            // handlers, so clearing them needs no cleanup.
            var header = new FixedColumnHeader {Title = column.SectionTitle};
            header.Foreground = PropertyManager.DataColumnSectionTitleBrush;

            // The data column index is used so the title sits above the data column it belongs to.
            RowDataPanel.SetColumn(header, i);
            // Added straight to the section panel, with no DataItemPanel around it.
            _sectionHeaders.Children.Add(header);
        }

        ///<summary>
        /// Handle the panel collapsed event.
        ///</summary>
        private void PanelOnCollapsed(DataItemPanel dataItemPanel)
        {
            if (ColumnManager != null)
            {
                // Collapse only notifies the manager, with no scroll scheduled.
                ColumnManager.RaiseDataColumnExpandedCollapsed();
            }
        }

        ///<summary>
        /// Handle the panel expanded event.
        ///</summary>
        private void PanelOnExpanded(DataItemPanel dataItemPanel)
        {
            if (ColumnManager != null)
            {
                // Notifies the manager first, so listeners react to the new expanded state before
                // the deferred scroll runs.
                ColumnManager.RaiseDataColumnExpandedCollapsed();

                // Deferred to ApplicationIdle so the scroll runs after the expanded panel has gone
                // through layout and its new size is known.
                Dispatcher.BeginInvoke(new Action(dataItemPanel.ScrollIntoView), DispatcherPriority.ApplicationIdle);
            }
        }

        ///<summary>
        /// Clear the data column headers.
        ///</summary>
        private void ClearDataColumnHeaders()
        {
            // Runs backwards so RemoveAt does not skip children, and removes only DataItemPanel
            // children.
            for (int i = _dataColumnHeaders.Children.Count - 1; i >= 0; --i)
            {
                var header = _dataColumnHeaders.Children[i] as DataItemPanel;
                if (header != null)
                {
                    // Each panel is cleaned up before it leaves the tree, so it is released from
                    // the managers before it is discarded.
                    header.CleanUp();
                    _dataColumnHeaders.Children.RemoveAt(i);
                }
            }
        }

        ///<summary>
        /// Clear the section headers.
        ///</summary>
        private void ClearSectionHeaders()
        {
            // Runs backwards like the other clear methods and touches only FixedColumnHeader
            // children.
            for (int i = _sectionHeaders.Children.Count - 1; i >= 0; --i)
            {
                var header = _sectionHeaders.Children[i] as FixedColumnHeader;
                if (header != null)
                {
                    // No unsubscription is needed, because CreateSectionHeader attaches no
                    // handlers.
                    _sectionHeaders.Children.RemoveAt(i);
                }
            }
        }
        #endregion Methods

        #region Fields / Members

        // Reference to the row panel owned by the ColumnHeaders
        private RowPanel _rowPanel;

        // Holds the data column headers
        private RowDataPanel _dataColumnHeaders;

        // Holds the section headers
        private RowDataPanel _sectionHeaders;

        // Used to identify how many columns and their widths
        private ColumnManager _columnManager;

        // property manager
        private static readonly DependencyPropertyKey PropertyManagerPropertyKey;

        // property manager
        public static DependencyProperty PropertyManagerProperty;
        #endregion Fields / Members
    }
}
