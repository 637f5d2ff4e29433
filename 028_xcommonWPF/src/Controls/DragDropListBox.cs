using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Liste, deren Einträge sich mit der Maus verschieben lassen: Ziehen eines Eintrags und Loslassen über einem anderen
    /// verschiebt ihn in der ItemsSource (wenn sie eine IList ist) an dessen Stelle.
    /// </summary>
    public class DragDropListBox : AdvancedListBox
    {
        private Point _dragStart;
        private object _draggedItem;

        public DragDropListBox()
        {
            AllowDrop = true;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            _dragStart = e.GetPosition(this);
            _draggedItem = (e.OriginalSource as DependencyObject)?.GetVisualParent<ListBoxItem>(true)?.DataContext;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (_draggedItem == null || e.LeftButton != MouseButtonState.Pressed) return;
            Vector moved = e.GetPosition(this) - _dragStart;
            if (System.Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance
                || System.Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                var item = _draggedItem;
                _draggedItem = null;
                DragDrop.DoDragDrop(this, new DataObject(typeof(DragDropListBox), item), DragDropEffects.Move);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            var item = e.Data.GetData(typeof(DragDropListBox));
            var target = (e.OriginalSource as DependencyObject)?.GetVisualParent<ListBoxItem>(true)?.DataContext;
            if (item == null || target == null || item == target || !(ItemsSource is IList list)) return;
            int from = list.IndexOf(item);
            int to = list.IndexOf(target);
            if (from < 0 || to < 0) return;
            list.RemoveAt(from);
            list.Insert(to, item);
            SelectedItem = item;
            e.Handled = true;
        }
    }
}
