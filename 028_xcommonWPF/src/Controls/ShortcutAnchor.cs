using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Fokussierbare Stelle in einer TabArea; die mit IsDefaultInArea erhält beim Aktivieren der Area den Fokus.
    /// </summary>
    public class ShortcutAnchor : ContentControl
    {
        public static readonly DependencyProperty IsDefaultInAreaProperty = DependencyProperty.Register(
            nameof(IsDefaultInArea), typeof(bool), typeof(ShortcutAnchor), new PropertyMetadata(false));

        public bool IsDefaultInArea
        {
            get { return (bool)GetValue(IsDefaultInAreaProperty); }
            set { SetValue(IsDefaultInAreaProperty, value); }
        }
    }
}
