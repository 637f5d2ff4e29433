using System;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Controls.Wpf
{
    /// <summary>
    /// Ein gewählter Eintrag der AutoCompleteBox als entfernbares Kästchen: der Anzeigetext (die
    /// Eigenschaft anzeigePropertyName des Eintrags, ohne sie der Eintrag selbst) und ein Knopf "x",
    /// der EntfernenAction ausführt. Fährt die Maus darüber, meldet es ZeigeDetails, beim Verlassen
    /// ZeigeDetailsNichtMehr.
    /// </summary>
    public class EintragBox<T> : Border
    {
        public Action EntfernenAction { get; set; }

        public event EventHandler<T> ZeigeDetails;
        public event EventHandler<T> ZeigeDetailsNichtMehr;

        public EintragBox(T eintrag, string anzeigePropertyName)
        {
            Margin = new Thickness(0, 1, 3, 1);
            Padding = new Thickness(4, 0, 0, 0);
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(3);
            BorderBrush = SystemColors.ActiveBorderBrush;
            Background = SystemColors.ControlLightBrush;

            var text = string.IsNullOrEmpty(anzeigePropertyName)
                ? eintrag?.ToString()
                : eintrag?.GetType().GetProperty(anzeigePropertyName)?.GetValue(eintrag, null)?.ToString();

            var entfernen = new Button { Content = "x", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(4, 0, 0, 0), BorderThickness = new Thickness(0), Background = null, Focusable = false };
            entfernen.Click += (sender, e) => EntfernenAction?.Invoke();

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(entfernen);
            Child = panel;

            MouseEnter += (sender, e) => ZeigeDetails?.Invoke(this, eintrag);
            MouseLeave += (sender, e) => ZeigeDetailsNichtMehr?.Invoke(this, eintrag);
        }
    }
}
