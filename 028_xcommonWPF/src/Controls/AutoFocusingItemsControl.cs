/*
 * Moves keyboard focus to follow single-item changes in an items control. When one item is added,
 * focus goes into its container once loading has run; when one is removed, focus goes to the item
 * that took its old position, or to the new last item. This happens only while focus is inside the
 * control or IsActiveEvenIfFocusOutside is set. A map from each item to its index is rebuilt after
 * every change so a later removal can find where the removed item was.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls
{
    public class AutoFocusingItemsControl : ItemsControl
    {
        public static readonly DependencyProperty IsActiveEvenIfFocusOutsideProperty = DependencyProperty.Register(
            "IsActiveEvenIfFocusOutside",
            typeof(bool),
            typeof(AutoFocusingItemsControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Item-to-index map as of the last change; equal items share one key, so the last index
        /// wins.
        /// </summary>
        private readonly Dictionary<object, int> _itemOldIndex = new Dictionary<object, int>();

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // A replace of one item also carries one new item and so takes this branch.
            if (e.NewItems != null && e.NewItems.Count == 1 && IsActive())
            {
                object newItem = e.NewItems[0];

                if (newItem != null)
                {
                    // Deferred to Loaded priority because the container for the new item may not
                    // exist yet while OnItemsChanged runs.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        UIElement newUiElement = ItemContainerGenerator.ContainerFromItem(newItem) as UIElement;

                        if (newUiElement != null)
                        {
                            newUiElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                        }
                    }), DispatcherPriority.Loaded);
                }
            }
            else if (e.OldItems != null && e.OldItems.Count == 1 && IsActive())
            {
                object oldItem = e.OldItems[0];

                if (oldItem != null)
                {
                    // The removed item's index from before the removal. Example: four items, index
                    // 1 removed, focus goes to the item now at 1; index 3 removed leaves three
                    // items, so index equals Count and the new last item gets focus.
                    int index = _itemOldIndex.GetOrFallback(oldItem, 0);
                    UIElement toFocus = null;

                    if(index >= 0 && index < Items.Count)
                    {
                        toFocus = ItemContainerGenerator.ContainerFromItem(Items[index]) as UIElement;
                    }
                    else if(index == Items.Count && Items.Count > 0)
                    {
                        toFocus = ItemContainerGenerator.ContainerFromItem(Items[Items.Count - 1]) as UIElement;
                    }
                    

                    if (toFocus != null)
                    {
                        toFocus.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    }
                }
            }
            
            // Rebuilt on every change, including resets and moves, so the next single removal sees
            // current positions.
            _itemOldIndex.Clear();

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] != null) _itemOldIndex[Items[i]] = i;
            }
        }

        private bool IsActive()
        {
            return IsKeyboardFocusWithin || IsActiveEvenIfFocusOutside;
        }

        public bool IsActiveEvenIfFocusOutside
        {
            get => (bool) GetValue(IsActiveEvenIfFocusOutsideProperty);
            set => SetValue(IsActiveEvenIfFocusOutsideProperty, value);
        }
    }
}
