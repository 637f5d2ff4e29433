using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using x.common.WPF.Commands;

namespace x.common.WPF.Converters
{
    /// <summary>
    /// Macht aus IVisualCommands Menüeinträge (Titel, Symbol, Tastenkürzel, ToolTip); ein null-Eintrag wird ein Trennstrich.
    /// </summary>
    public class VisualCommandsToMenuItemsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<IVisualCommand> commands)) return null;
            return commands.Select(CreateItem).ToList();
        }

        private static UIElement CreateItem(IVisualCommand command)
        {
            if (command == null) return new Separator();
            var item = new MenuItem { Command = command };
            item.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding(nameof(IVisualCommand.Title)) { Source = command });
            item.SetBinding(MenuItem.InputGestureTextProperty, new Binding(nameof(IVisualCommand.ShortcutKeyText)) { Source = command });
            item.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(IVisualCommand.EnabledToolTip)) { Source = command });
            if (command.Icon16 != null)
                item.Icon = new Image { Source = command.Icon16, Width = 16, Height = 16 };
            return item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
