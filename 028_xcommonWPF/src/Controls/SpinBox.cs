using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Ganzzahl mit Auf/Ab-Knöpfen (PART_UpButton, PART_DownButton), Pfeiltasten und Mausrad. Grenzen setzt der Benutzer
    /// über ValueChanged (z.B. 24 → 0 beim Stunden-Spinner).
    /// </summary>
    [TemplatePart(Name = "PART_UpButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_DownButton", Type = typeof(ButtonBase))]
    public class SpinBox : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(int), typeof(SpinBox),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (o, e) => ((SpinBox)o).RaiseEvent(new RoutedEventArgs(ValueChangedEvent, o))));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpinBox));

        static SpinBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(typeof(SpinBox)));
            FocusableProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(true));
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_UpButton") is ButtonBase up)
                up.Click += (o, e) => Value++;
            if (GetTemplateChild("PART_DownButton") is ButtonBase down)
                down.Click += (o, e) => Value--;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Up) { Value++; e.Handled = true; }
            else if (e.Key == Key.Down) { Value--; e.Handled = true; }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Value += e.Delta > 0 ? 1 : -1;
            e.Handled = true;
        }
    }
}
