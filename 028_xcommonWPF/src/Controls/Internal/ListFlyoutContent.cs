using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace x.common.WPF.Controls.Internal
{
    /// <summary>
    /// Inhalt eines ListFlyout: der Titel und darunter die Einträge (DataContext ist das ListFlyout).
    /// </summary>
    internal class ListFlyoutContent : UserControl
    {
        public ListFlyoutContent()
        {
            var title = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(4, 2, 4, 4) };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title"));
            Items = new ItemsControl { Focusable = false };
            Items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource"));
            var panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(Items);
            Content = panel;
        }

        public ItemsControl Items { get; }
    }
}
