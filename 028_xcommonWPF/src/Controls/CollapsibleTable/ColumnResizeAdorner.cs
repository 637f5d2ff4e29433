/*
 * Draws a thin vertical line over a control to show where a column resize will land. Create builds
 * the adorner and adds it to the control's adorner layer when one exists, and Remove takes it out
 * of that layer again. Setting Position redraws the line. The adorner ignores hit tests, so mouse
 * input still reaches the control beneath it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable
{
    internal class ColumnResizeAdorner : Adorner
    {
        #region line brush

        /// <summary>
        /// Shared by all instances: the first constructor call creates it as half-transparent black
        /// and freezes it.
        /// </summary>
        private static Brush _lineBrush;

        #endregion

        private double _position;

        private ColumnResizeAdorner(Control adornedControl) : base(adornedControl)
        {
            // NaN means no line is drawn until a position is set.
            Position = double.NaN;
            IsHitTestVisible = false;

            if (_lineBrush == null)
            {
                _lineBrush = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
                _lineBrush.Freeze();
            }
        }

        public double Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    InvalidateVisual();
                }
            }
        }

        public double TopMargin { get; set; }

        internal static ColumnResizeAdorner Create(Control adornedElement)
        {
            var adorner = new ColumnResizeAdorner(adornedElement);
            var layer = AdornerLayer.GetAdornerLayer(adornedElement);
            if (layer != null)
                layer.Add(adorner);

            return adorner;
        }

        internal void Remove()
        {
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer != null)
                layer.Remove(this);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn when no position is set or the position lies outside the rendered
            // width. The line is one pixel wide and runs from TopMargin down to the bottom; for
            // example, Position 40, TopMargin 20 and height 200 give the rectangle (40, 20, 1,
            // 180).
            if (!double.IsNaN(Position) && Position >= 0 && Position <= RenderSize.Width)
            {
                var rect = new Rect(Position, TopMargin, 1, RenderSize.Height - TopMargin);
                drawingContext.DrawRectangle(_lineBrush, null, rect);
            }
        }
    }
}
