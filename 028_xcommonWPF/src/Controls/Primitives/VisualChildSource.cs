using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Hält ein Kind, das entweder hier oder – solange ein Target gesetzt ist – im VisualChildTarget angezeigt wird.
    /// Solange das Kind am Ziel steht, behält die Quelle die zuletzt gemessene Größe.
    /// </summary>
    [ContentProperty(nameof(Child))]
    public class VisualChildSource : FrameworkElement
    {
        private UIElement _child;
        private VisualChildTarget _target;
        private Size _lastChildSize;

        public UIElement Child
        {
            get => _child;
            set
            {
                if (_child == value) return;
                Detach();
                _child = value;
                Attach();
            }
        }

        /// <summary>Ziel, in dem das Kind angezeigt wird; null zeigt es wieder hier.</summary>
        public VisualChildTarget Target
        {
            get => _target;
            set
            {
                if (_target == value) return;
                Detach();
                _target = value;
                Attach();
            }
        }

        /// <summary>Vom Besitzer (AdvancedScrollViewer) gepflegt: das Kind steht an seinem Ziel.</summary>
        public bool IsAtTarget { get; set; }

        private bool IsShownAtTarget => _target != null;

        private void Detach()
        {
            if (_child == null) return;
            if (_target != null && _target.HostedChild == _child)
            {
                _target.HostedChild = null;
            }
            else if (VisualTreeHelper.GetParent(_child) == this)
            {
                RemoveVisualChild(_child);
                RemoveLogicalChild(_child);
            }
            InvalidateMeasure();
        }

        private void Attach()
        {
            if (_child == null) return;
            if (IsShownAtTarget)
            {
                _target.HostedChild = _child;
            }
            else
            {
                AddLogicalChild(_child);
                AddVisualChild(_child);
            }
            InvalidateMeasure();
        }

        protected override int VisualChildrenCount => _child != null && !IsShownAtTarget ? 1 : 0;

        protected override Visual GetVisualChild(int index)
        {
            if (VisualChildrenCount == 0) throw new ArgumentOutOfRangeException(nameof(index));
            return _child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (_child == null) return new Size();
            if (IsShownAtTarget) return _lastChildSize;
            _child.Measure(constraint);
            _lastChildSize = _child.DesiredSize;
            return _lastChildSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (_child != null && !IsShownAtTarget) _child.Arrange(new Rect(arrangeSize));
            return arrangeSize;
        }
    }

    /// <summary>
    /// Ort, an dem das Kind einer VisualChildSource angezeigt wird. Ohne Kind nimmt es die Größe von ElementForMeasure ein.
    /// </summary>
    public class VisualChildTarget : Decorator
    {
        public UIElement ElementForMeasure { get; set; }

        /// <summary>Das hier angezeigte Kind der VisualChildSource.</summary>
        public virtual UIElement HostedChild
        {
            get => Child;
            set => Child = value;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (Child == null && ElementForMeasure != null)
            {
                return ElementForMeasure.DesiredSize;
            }
            return base.MeasureOverride(constraint);
        }
    }

    /// <summary>
    /// Fensterinhalt während der Vollbildanzeige: zeigt das Kind der VisualChildSource über dem ursprünglichen Inhalt.
    /// </summary>
    public class FullScreenMaximizedContainer : VisualChildTarget
    {
        private readonly Grid _grid = new Grid();
        private readonly Border _childHost = new Border();
        private UIElement _originalWindowContent;

        public FullScreenMaximizedContainer()
        {
            Child = _grid;
            _childHost.Background = SystemColors.WindowBrush;
            _grid.Children.Add(_childHost);
        }

        /// <summary>Der Inhalt des Fensters vor der Vollbildanzeige; bleibt unter dem Vollbild im Baum.</summary>
        public UIElement OriginalWindowContent
        {
            get => _originalWindowContent;
            set
            {
                if (_originalWindowContent != null) _grid.Children.Remove(_originalWindowContent);
                _originalWindowContent = value;
                if (value != null)
                {
                    value.Visibility = Visibility.Hidden;
                    _grid.Children.Insert(0, value);
                }
            }
        }

        public override UIElement HostedChild
        {
            get => _childHost.Child;
            set => _childHost.Child = value;
        }
    }

    /// <summary>
    /// Decorator, der die Höhe seines Kindes meldet (ActuallyDesiredHeight), selbst aber nur den Teil beansprucht,
    /// der nicht durch SpaceTakenAway (z.B. das Scrollen) weggenommen ist.
    /// </summary>
    public class StingyDecorator : Decorator
    {
        private double _spaceTakenAway;

        public double ActuallyDesiredHeight { get; private set; }

        public event EventHandler ActuallyDesiredHeightChanged;

        public double SpaceTakenAway
        {
            get => _spaceTakenAway;
            set
            {
                if (_spaceTakenAway != value)
                {
                    _spaceTakenAway = value;
                    InvalidateMeasure();
                }
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size desired = base.MeasureOverride(constraint);
            if (desired.Height != ActuallyDesiredHeight)
            {
                ActuallyDesiredHeight = desired.Height;
                ActuallyDesiredHeightChanged?.Invoke(this, EventArgs.Empty);
            }
            return new Size(desired.Width, Math.Max(0, desired.Height - _spaceTakenAway));
        }
    }
}
