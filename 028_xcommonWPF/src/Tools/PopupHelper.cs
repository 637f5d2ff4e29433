/*
 * Attached properties that let a button execute a command, open a Popup or open a FlyoutBase when
 * it is clicked. The file also holds helpers that reposition, close and locate popups, and one
 * that defers an action until open popups and context menus have closed. Setting any of the three
 * properties hooks the button once: preview left mouse down and up, plus Click. Two static fields
 * are shared by all buttons: a flag set between mouse down and the end of the click, and a weak
 * reference to the last button that handled a click. Together they make a mouse Click that arrives
 * without a preceding mouse down, on the same button, be ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.Net.WeakReferences;
using x.common.WPF.Controls.Flyouts;

namespace x.common.WPF.Tools
{
    public static class PopupHelper
    {
        public static readonly DependencyProperty CommandToOpenPopupProperty = DependencyProperty.RegisterAttached(
            "CommandToOpenPopup",
            typeof(ICommand),
            typeof(PopupHelper),
            new UIPropertyMetadata(null, RegisterAction));

        public static readonly DependencyProperty PopupToOpenProperty = DependencyProperty.RegisterAttached(
            "PopupToOpen",
            typeof(Popup),
            typeof(PopupHelper),
            new UIPropertyMetadata(null, RegisterAction));

        public static readonly DependencyProperty FlyoutToOpenProperty = DependencyProperty.RegisterAttached(
            "FlyoutToOpen",
            typeof(FlyoutBase),
            typeof(PopupHelper),
            new UIPropertyMetadata(null, RegisterAction));

        /// <summary>
        /// Weak, so that registration does not keep buttons alive; it exists only to stop a button
        /// from being hooked twice.
        /// </summary>
        private static readonly WeakCollection<ButtonBase> RegisteredButtons = new WeakCollection<ButtonBase>();

        public static ICommand GetCommandToOpenPopup(ButtonBase obj)
        {
            return (ICommand)obj.GetValue(CommandToOpenPopupProperty);
        }

        public static void SetCommandToOpenPopup(ButtonBase obj, ICommand value)
        {
            obj.SetValue(CommandToOpenPopupProperty, value);
        }

        public static Popup GetPopupToOpen(ButtonBase obj)
        {
            return (Popup)obj.GetValue(PopupToOpenProperty);
        }

        public static void SetPopupToOpen(ButtonBase obj, Popup value)
        {
            obj.SetValue(PopupToOpenProperty, value);
        }

        public static FlyoutBase GetFlyoutToOpen(ButtonBase obj)
        {
            return (FlyoutBase)obj.GetValue(FlyoutToOpenProperty);
        }

        public static void SetFlyoutToOpen(ButtonBase obj, FlyoutBase value)
        {
            obj.SetValue(FlyoutToOpenProperty, value);
        }

        private static void RegisterAction(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (ButtonBase)d;

            // RegisterAction runs for changes to any of the three properties, so without this
            // check a button with two of them set would be hooked twice and act twice per click;
            // handlers are never removed.
            if (!RegisteredButtons.Contains(button))
            {
                RegisteredButtons.Add(button);

                button.PreviewMouseLeftButtonDown += ButtonOnPreviewMouseLeftButtonDown;
                button.PreviewMouseLeftButtonUp += ButtonOnPreviewMouseLeftButtonUp;
                button.Click += ButtonOnClick;
            }
        }

        private static void ButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Skips the click only when all of these hold: no mouse down was seen, the most recent
            // input came from the mouse, and the button recorded by the previous click is still
            // alive and is the sender.
            if (!_receivedMouseDownEvent
                && InputManager.Current.MostRecentInputDevice is MouseDevice
                && _lastButtonWithOpenPopup != null
                && _lastButtonWithOpenPopup.IsAlive)
            {
                if (sender == _lastButtonWithOpenPopup.Target)
                {
                    return;
                }
            }

            // Every click that gets past the check above records its sender, whether or not
            // anything is actually opened.
            _lastButtonWithOpenPopup = new WeakReference(sender);

            var command = GetCommandToOpenPopup((ButtonBase)sender);
            if (command != null)
            {
                // Uses the button's own CommandParameter as the argument.
                command.Execute(((ButtonBase)sender).CommandParameter);
            }
            var popup = GetPopupToOpen((ButtonBase)sender);
            if (popup != null)
            {
                popup.IsOpen = true;
            }
            var flyout = GetFlyoutToOpen((ButtonBase)sender);
            if (flyout != null)
            {
                flyout.IsOpen = true;
            }
        }

        /// <summary>
        /// Static, so it is shared by every registered button, not kept per button.
        /// </summary>
        private static bool _receivedMouseDownEvent;
        private static WeakReference _lastButtonWithOpenPopup;

        private static void ButtonOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            _receivedMouseDownEvent = true;
        }

        private static void ButtonOnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (_receivedMouseDownEvent)
            {
                // The reset is queued on the dispatcher, so the flag is still true when Click
                // runs, because Click is raised after the preview mouse-up during the same input
                // dispatch.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => _receivedMouseDownEvent = false));
            }
        }

        public static void UpdatePopupPositions(UIElement parent)
        {
            // Applies UpdatePopupPosition to each Popup that ForEachVisualChild yields under
            // parent.
            parent.ForEachVisualChild<Popup>(UpdatePopupPosition);
        }

        public static void UpdatePopupPosition(Popup popup)
        {
            if(popup?.IsOpen ?? false)
            {
                // somewhere within the framework there is a mapping of input element -> popup
                // this mapping gets updated when the framework receives an input event (i.e. mouse move, mouse button, keyboard)
                // within the mapping, the framework does not check whether the
                // mapped element is still or even part of the visual (or logical) tree
                // so we need to trigger this update - there are some helper methods inside the Popup class, which can do
                // the job (they are invoked on every mouse event anyway)
                var update = typeof(Popup).GetMethod("UpdatePosition", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // If reflection does not find the private method, changing VerticalOffset up and
                // back down forces the popup to reposition.
                if (update == null)
                {
                    // we 'hack' through our public properties and trigger a reset
                    popup.VerticalOffset += 1;
                    popup.VerticalOffset -= 1;
                }
                else
                {
                    // invoke update (private method)
                    update.Invoke(popup, null);
                }

                // An enclosing flyout also has its position information refreshed once the popup
                // has moved.
                var flyout = popup.GetVisualParent<FlyoutBase>(true);
                flyout?.UpdatePositionInformation();
            }
        }
        public static void CloseAllPopups(UIElement within)
        {
            // SetCurrentValue changes IsOpen without replacing any binding or local value set on
            // it.
            within.ForEachVisualChild<Popup>(popup => { popup.SetCurrentValue(Popup.IsOpenProperty, false); });
        }

        public static Popup GetContainingPopup(FrameworkElement child)
        {
            while (child != null)
            {
                if (child is Popup)
                {
                    return (Popup)child;
                }
                else
                {
                    // Steps up by logical parent first, then by templated parent, and falls back
                    // to the visual parent only when neither is a FrameworkElement; returns null
                    // once the walk runs out.
                    child = (child.Parent ?? child.TemplatedParent) as FrameworkElement ?? child.GetVisualParent<FrameworkElement>(false);
                }
            }
            return null;
        }

        public static Popup GetContainingPopup(DependencyObject obj)
        {
            // Inline elements are not visuals, so their Parent chain is climbed until a non-Inline
            // object is reached before the visual walk starts.
            while (obj is System.Windows.Documents.Inline)
            {
                obj = ((System.Windows.Documents.Inline)obj).Parent;
            }
            var element = obj.GetVisualParent<FrameworkElement>(true);
            return GetContainingPopup(element);
        }

        public static bool IsInPopup(DependencyObject obj)
        {
            return GetContainingPopup(obj) != null;
        }

        public static void DeferWhilePopupsAreOpen(this UIElement source, Action action)
        {
            // Both delegates start as null so that each lambda can refer to the other, which lets
            // closed call open again.
            Action open = null;
            EventHandler closed = null;

            closed = delegate(object sender, EventArgs e)
            {
                var popup = sender as Popup;
                if (popup != null)
                {
                    popup.Closed -= closed;
                }
                else
                {
                    var contextMenu = sender as ContextMenu;
                    if (contextMenu != null)
                    {
                        // A new RoutedEventHandler wrapping the same closed delegate compares
                        // equal to the one added earlier, so this removal succeeds.
                        contextMenu.Closed -= new RoutedEventHandler(closed);
                    }
                }
                // After a close, the search runs again only if the mouse is not over source;
                // otherwise nothing further happens and action is not run.
                if (!source.IsMouseOver)
                {
                    open();
                }
            };

            open = delegate
            {
                // Waits on an open Popup first; only when there is none does it look for an
                // element with an open ContextMenu, and it runs action immediately only if neither
                // is found.
                var popup = source.FindVisualChild<Popup>(Popup.IsOpenProperty, true);
                if (popup != null)
                {
                    popup.Closed += closed;
                }
                else
                {
                    var menu = source.FindVisualChild<FrameworkElement>(fe => fe.ContextMenu != null && fe.ContextMenu.IsOpen);
                    if (menu != null)
                    {
                        menu.ContextMenu.Closed += new RoutedEventHandler(closed);
                    }
                    else
                    {
                        action();
                    }
                }
            };

            open();
        }
    }
}
