/*
 * Graph element that draws only the part of the graph falling inside one column. It still loads
 * the whole data source, so lines to points in neighbouring columns are drawn up to the element's
 * edges. The base render loads data and pens first. The column index, width and backwards flag are
 * then copied onto a single-segment renderer, which clips everything to the element's width.
 * Replacing the definitions list rebuilds the pens and reloads the data, while ColumnIndex and
 * IsGraphBackwards only cause a redraw.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable
{
    /// <summary>
    /// Draws a graph for a single data segment, i.e only the data that is stored in the ColumnIndex column.
    /// </summary>
    public class SingleGraphSegment : GraphBase
    {
        #region dependency properties

        public static readonly DependencyProperty ColumnIndexProperty = DependencyProperty.Register(nameof(ColumnIndex), typeof(int), typeof(SingleGraphSegment),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsRender));

        public int ColumnIndex
        {
            get { return (int) GetValue(ColumnIndexProperty); }
            set { SetValue(ColumnIndexProperty, value); }
        }

        public static readonly DependencyProperty GraphDefinitionsProperty = DependencyProperty.Register(nameof(GraphDefinitions), typeof(List<GraphDefinition>), typeof(SingleGraphSegment),
            new UIPropertyMetadata(null, OnGraphDefinitionsChanged));

        public List<GraphDefinition> GraphDefinitions
        {
            get { return (List<GraphDefinition>) GetValue(GraphDefinitionsProperty); }
            set { SetValue(GraphDefinitionsProperty, value); }
        }

        public static readonly DependencyProperty IsGraphBackwardsProperty = DependencyProperty.Register(nameof(IsGraphBackwards), typeof(bool), typeof(SingleGraphSegment),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsGraphBackwards
        {
            get { return (bool) GetValue(IsGraphBackwardsProperty); }
            set { SetValue(IsGraphBackwardsProperty, value); }
        }

        #endregion

        private readonly SingleSegmentGraphRenderer _graphRenderer;

        public SingleGraphSegment()
        {
            _graphRenderer = new SingleSegmentGraphRenderer();
            // Gives each instance its own list. Because the value changes from null, the change
            // callback runs and marks the data stale.
            GraphDefinitions = new List<GraphDefinition>();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base render must run first so that pens and values exist before RenderData uses
            // them.
            base.OnRender(drawingContext);

            _graphRenderer.ColumnToDraw = ColumnIndex;
            // The element's own width serves as the width of every column, so neighbouring columns
            // sit at whole multiples of it to the left and right of zero.
            _graphRenderer.ColumnWidth = RenderSize.Width;
            _graphRenderer.GraphDefinitions = GraphDefinitions;
            _graphRenderer.IsGraphBackwards = IsGraphBackwards;

            RenderData(drawingContext, _graphRenderer);
        }

        protected override IList<GraphDefinition> GetGraphDefinitions()
        {
            return GraphDefinitions;
        }

        private static void OnGraphDefinitionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SingleGraphSegment)d).GraphDefinitionsChanged();
        }
    }
}
