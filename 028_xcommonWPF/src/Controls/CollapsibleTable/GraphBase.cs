/*
 * Base element that turns a list of row objects into per-column graph values, plus the pens used
 * to draw them. A subclass supplies the graph definitions and, in its own render, calls RenderData
 * with a renderer. DataSource is watched deeply, so a change to the list or to its items marks the
 * data stale and asks for a redraw. OnRender then rebuilds any pens cleared by a definition change
 * and reloads the values. LoadData also records the smallest and largest value across all graphs,
 * which the renderer uses to scale the y axis.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.CollapsibleTable
{
    public abstract class GraphBase : FrameworkElement
    {
        #region dependency properties

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(nameof(DataSource), typeof(IList), typeof(GraphBase),
            new UIPropertyMetadata(null, DataSourceChanged));

        public IList DataSource
        {
            get { return (IList) GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// Starts true so the first render loads the data.
        /// </summary>
        private bool _needsToRegenerateData = true;

        private readonly DashStyle _brokenDashStyle;
        private readonly DeepObservableCollectionWatcher _dataSourceWatcher;

        /// <summary>
        /// Every row object of the source in order, null rows included, so positions in this list
        /// match column indexes.
        /// </summary>
        internal List<object> ColumnData;
        private readonly List<TableGraphRendererBase.GraphValue> _values;

        private double _minValue;
        private double _maxValue;

        private Pen[] _pens;
        private Pen[] _brokenPens;
        private Pen[] _arrowPens;

        protected GraphBase()
        {
            _dataSourceWatcher = new DeepObservableCollectionWatcher();
            _dataSourceWatcher.AnythingChanged += DataChanged;

            // Dash pattern for the broken pens, which the renderer uses for the connectors between
            // pieces of a line that spans several columns.
            _brokenDashStyle = new DashStyle(new DoubleCollection(new[] {0.0, 4.0}), 0.0);
            ColumnData = new List<object>();
            _values = new List<TableGraphRendererBase.GraphValue>();
        }

        private static void DataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GraphBase)d).DataSourceChanged();
        }

        private void DataSourceChanged()
        {
            // The watcher follows the new list; its AnythingChanged event then marks the data
            // stale.
            _dataSourceWatcher.CurrentCollection = DataSource;
        }

        private void DataChanged(DeepObservableCollectionWatcher obj)
        {
            _needsToRegenerateData = true;
            InvalidateVisual();
        }

        /// <summary>
        /// Subclasses call this when the definitions are replaced. Clearing the pen arrays makes
        /// the next render rebuild them to match the new definitions.
        /// </summary>
        protected void GraphDefinitionsChanged()
        {
            _needsToRegenerateData = true;
            _pens = null;
            _brokenPens = null;
            _arrowPens = null;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Each pen array has one entry per graph definition, in definition order, so index j
            // in a value's Data uses pens[j]. Arrow pens are null for definitions without an
            // ArrowBrush.
            if (_pens == null)
                _pens = GetGraphDefinitions().Select(g => new Pen(g.LineBrush, 1) {}).ToArray();
            if (_brokenPens == null)
                _brokenPens = GetGraphDefinitions().Select(g => new Pen(g.LineBrush, 1) {DashStyle = _brokenDashStyle}).ToArray();
            if (_arrowPens == null)
                _arrowPens = GetGraphDefinitions().Select(g => g.ArrowBrush != null ? new Pen(g.ArrowBrush, 1) {} : null).ToArray();

            if (_needsToRegenerateData)
            {
                LoadData();
                _needsToRegenerateData = false;
            }

            base.OnRender(drawingContext);
        }

        protected void LoadData()
        {
            var graphDefinitions = GetGraphDefinitions();
            _values.Clear();
            ColumnData.Clear();

            // Starts with the extremes inverted so that the first value sets both of them.
            _maxValue = double.MinValue;
            _minValue = double.MaxValue;

            if (DataSource != null)
            {
                var i = 0;

                foreach (var rowData in DataSource)
                {
                    ColumnData.Add(rowData);

                    // A null row still takes a column index, because i advances anyway, but it
                    // produces no value, so the graph has no point in that column.
                    if (rowData != null)
                    {
                        var graphValue = new TableGraphRendererBase.GraphValue
                        {
                            Column = i,
                            Data = new double?[graphDefinitions.Count]
                        };

                        for (var j = 0; j < graphDefinitions.Count; j++)
                        {
                            var graphDefinition = graphDefinitions[j];
                            var value = graphDefinition.GetDataValue(rowData);
                            graphValue.Data[j] = value;

                            if (value.HasValue && value.Value > _maxValue)
                                _maxValue = value.Value;
                            if (value.HasValue && value.Value < _minValue)
                                _minValue = value.Value;
                        }

                        _values.Add(graphValue);
                    }
                    i++;
                }

                // Widens a flat range so scaling has a non-zero span. For example, if every value
                // is 5, min becomes 4 and max becomes 6, and the line is drawn at mid-height.
                if (_maxValue == _minValue)
                {
                    _maxValue++;
                    _minValue--;
                }
            }
        }

        /// <summary>
        /// Called several times per render. Pens and data values are matched to definitions by
        /// their position in this list.
        /// </summary>
        protected abstract IList<GraphDefinition> GetGraphDefinitions();

        /// <summary>
        /// Hands the loaded values, the extremes and the pens to the renderer and draws with it.
        /// OnRender must already have run in the same pass so that the pens and values are current.
        /// </summary>
        internal void RenderData(DrawingContext drawingContext, TableGraphRendererBase graphRenderer)
        {
            graphRenderer.Height = RenderSize.Height;
            graphRenderer.MinValue = _minValue;
            graphRenderer.MaxValue = _maxValue;
            graphRenderer.DrawingContext = drawingContext;
            graphRenderer.RenderGraph(_values, _pens, _brokenPens, _arrowPens);
        }
    }
}
