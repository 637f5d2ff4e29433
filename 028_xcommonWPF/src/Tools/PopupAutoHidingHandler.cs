/*
 * Translates visibility and window events into three actions set by the caller: hide, show and
 * reposition. The constructor subscribes to the element and to the window that contains it at that
 * moment, and Dispose removes all of these subscriptions. If the element is not yet in a window at
 * construction, no window events are watched at all. Actions that are null are simply skipped.
 */
using System;
using System.Windows;

namespace x.common.WPF.Tools
{
    /// <summary>
    /// Blendet das Popup eines Elements aus, solange das Element unsichtbar oder sein Fenster minimiert ist,
    /// zeigt es danach wieder und führt es mit, wenn das Fenster sich bewegt oder seine Größe ändert.
    /// </summary>
    public class PopupAutoHidingHandler : IDisposable
    {
        private readonly FrameworkElement _element;
        private Window _window;

        public PopupAutoHidingHandler(FrameworkElement element)
        {
            _element = element;
            _element.IsVisibleChanged += ElementIsVisibleChanged;
            // The window is looked up only once. A later move of the element into another window
            // is not followed.
            _window = Window.GetWindow(element);
            if (_window != null)
            {
                _window.LocationChanged += WindowMoved;
                _window.SizeChanged += WindowMoved;
                _window.StateChanged += WindowStateChanged;
            }
        }

        public Action HideAction { get; set; }

        public Action ShowAction { get; set; }

        public Action UpdatePositionAction { get; set; }

        private void ElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The new value says whether the element has just become visible.
            if ((bool)e.NewValue) ShowAction?.Invoke();
            else HideAction?.Invoke();
        }

        private void WindowStateChanged(object sender, EventArgs e)
        {
            // Normal and maximized both count as not minimized.
            if (_window.WindowState == WindowState.Minimized) HideAction?.Invoke();
            else ShowAction?.Invoke();
        }

        /// <summary>
        /// Both moves and size changes only reposition; they never show or hide.
        /// </summary>
        private void WindowMoved(object sender, EventArgs e)
        {
            UpdatePositionAction?.Invoke();
        }

        public void Dispose()
        {
            _element.IsVisibleChanged -= ElementIsVisibleChanged;
            if (_window != null)
            {
                _window.LocationChanged -= WindowMoved;
                _window.SizeChanged -= WindowMoved;
                _window.StateChanged -= WindowStateChanged;
                // Clearing the window makes a second Dispose skip this block. Removing the element
                // handler again has no effect.
                _window = null;
            }
        }
    }
}
