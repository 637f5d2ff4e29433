using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace x.common.WPF.Tools
{
    public static class FocusHelper
    {
        /// <summary>
        /// Setzt den Fokus auf das Element; ist es noch nicht geladen oder nicht fokussierbar, auf sein erstes
        /// fokussierbares Kind, und notfalls nachdem das Layout fertig ist.
        /// </summary>
        public static void SetFocusTo(IInputElement element)
        {
            if (element == null) return;
            if (element is FrameworkElement fe && !fe.IsLoaded)
            {
                fe.Dispatcher.BeginInvoke(new Action(() => SetFocusTo(element)), DispatcherPriority.Loaded);
                return;
            }
            if (!element.Focus() && element is UIElement ui)
            {
                ui.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            }
        }

        /// <summary>
        /// Erhält eine Liste den Fokus selbst, geht er an das ausgewählte (sonst das erste) Element weiter.
        /// </summary>
        public static void HandleListGotKeyboardFocus(ListBox list, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus != list || list.Items.Count == 0) return;
            var item = list.SelectedItem ?? list.Items[0];
            if (list.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem container)
            {
                container.Focus();
            }
        }
    }
}
