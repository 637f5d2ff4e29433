using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using x.common.WPF.Interfaces;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Internal
{
    /// <summary>
    /// Baum-Bedienung für Listen aus IVirtualizingTreeViewItemData: Pfeil rechts/links klappt auf/zu bzw. springt zum
    /// ersten Kind/zum Elternteil, Doppelklick klappt um, und IsSelected der Einträge folgt der Auswahl der Liste.
    /// </summary>
    internal static class VirtualizingTreeViewHelper
    {
        internal static void HandleKeyDown(ListBox list, KeyEventArgs e)
        {
            if (!(list.SelectedItem is IVirtualizingTreeViewItemData item) || !item.IsEnabled) return;
            int index = list.Items.IndexOf(item);
            if (e.Key == Key.Right)
            {
                if (item.IsExpandable && !item.IsExpanded)
                    item.IsExpanded = true;
                else if (item.IsExpanded && index + 1 < list.Items.Count
                         && list.Items[index + 1] is IVirtualizingTreeViewItemData child && child.Indentation > item.Indentation)
                    Select(list, child);
                e.Handled = true;
            }
            else if (e.Key == Key.Left)
            {
                if (item.IsExpandable && item.IsExpanded)
                {
                    item.IsExpanded = false;
                }
                else
                {
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (list.Items[i] is IVirtualizingTreeViewItemData parent && parent.Indentation < item.Indentation)
                        {
                            Select(list, parent);
                            break;
                        }
                    }
                }
                e.Handled = true;
            }
        }

        private static void Select(ListBox list, object item)
        {
            list.SelectedItem = item;
            list.ScrollIntoView(item);
            (list.ItemContainerGenerator.ContainerFromItem(item) as UIElement)?.Focus();
        }

        internal static void HandleSelectionChanged(ListBox list, SelectionChangedEventArgs e)
        {
            foreach (var removed in e.RemovedItems)
            {
                if (removed is IVirtualizingTreeViewItemData data) data.IsSelected = false;
            }
            foreach (var added in e.AddedItems)
            {
                if (added is IVirtualizingTreeViewItemData data) data.IsSelected = true;
            }
        }

        /// <summary>
        /// Ein Klick auf den Aufklapp-Knopf lässt den Fokus beim Listeneintrag, damit die Tastatur weiter den Baum bedient.
        /// </summary>
        internal static void HandlePreviewMouseLeftButtonUp(ListBox list, MouseButtonEventArgs e)
        {
            var toggle = (e.OriginalSource as DependencyObject)?.GetVisualParent<TreeViewToggleButton>(true);
            toggle?.GetVisualParent<ListBoxItem>(false)?.Focus();
        }

        internal static void HandleMouseDoubleClick(ListBox list, MouseButtonEventArgs e)
        {
            var container = (e.OriginalSource as DependencyObject)?.GetVisualParent<ListBoxItem>(true);
            if (container?.DataContext is IVirtualizingTreeViewItemData item && item.IsEnabled && item.IsExpandable)
            {
                item.IsExpanded = !item.IsExpanded;
                e.Handled = true;
            }
        }
    }
}
