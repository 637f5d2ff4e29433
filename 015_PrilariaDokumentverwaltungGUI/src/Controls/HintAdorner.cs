using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Lays a hint (Child, a HintText) under the adorned field of the add form: a red frame
    /// around the field and the hint below it, while the field's value is missing or wrong.
    /// </summary>
    public class HintAdorner : Adorner
    {
        private UIElement _child;

        public HintAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public UIElement Child
        {
            get => _child;
            set
            {
                if (_child != null) RemoveVisualChild(_child);
                _child = value;
                if (_child != null) AddVisualChild(_child);
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount => _child == null ? 0 : 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var hoehe = AdornedElement.RenderSize.Height;
            _child?.Arrange(new Rect(new Point(0, hoehe), _child.DesiredSize));
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 1.5), new Rect(AdornedElement.RenderSize));
        }
    }

    /// <summary>The hint shown by a HintAdorner under a field that still needs a value.</summary>
    public class HintText : TextBlock
    {
        public HintText()
        {
            Text = "Bitte angeben";
            Foreground = Brushes.Red;
            FontSize = 10;
        }
    }
}
