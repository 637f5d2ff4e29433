/*
 * A popup that, while open, can take keyboard focus, closes on Escape and follows its host window:
 * it moves with the window when StaysOpen is true, or closes when the window is deactivated.
 * OnOpened attaches the child and window handlers and OnClosed detaches them, so the two work as a
 * pair. A static dictionary shared by all instances records which element had focus before each
 * popup opened. OnClosed uses that entry to give focus back and then removes it, and CloseAll
 * closes every popup that still has an entry.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using x.common.Net.Extensions;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
    public class AdvancedPopup : Popup
    {
        public bool IsGainingFocus
        {
            get => (bool)GetValue(IsGainingFocusProperty);
            set => SetValue(IsGainingFocusProperty, value);
        }

        public bool IsClosingOnEscape
        {
            get => (bool)GetValue(IsClosingOnEscapeProperty);
            set => SetValue(IsClosingOnEscapeProperty, value);
        }

        protected override void OnOpened(System.EventArgs e)
        {

            // The focused element is read before base.OnOpened and before focus moves into the
            // child, so it is the element outside this popup.
            if (IsGainingFocus)
            {
                //remember focused element to reset focus after closing
                PreviousSelectedElementForOpenPopups[this] = Keyboard.FocusedElement;
            }

            base.OnOpened(e);

            if (IsClosingOnEscape && Child != null)
            {
                Child.KeyDown += ChildOnKeyDown;
            }

            var window = Window.GetWindow(this);
            if (window != null)
            {
                if (StaysOpen) //update popup position when window moves or resizes and popup stays open
                {
                    window.LocationChanged += WindowOnLocationChanged;
                    window.SizeChanged += WindowOnSizeChanged;
                }
                else //close popup when window is deactivated
                {
                    window.Deactivated += WindowOnDeactivated;
                }
            }
            if (IsGainingFocus)
            {
                FocusHelper.SetFocusTo(Child);
            }
        }

        private void WindowOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PopupHelper.UpdatePopupPosition(this);
        }

        private void WindowOnLocationChanged(object sender, System.EventArgs eventArgs)
        {
            PopupHelper.UpdatePopupPosition(this);
        }

        private void WindowOnDeactivated(object sender, System.EventArgs eventArgs)
        {
            // This handler is attached only when StaysOpen was false at opening; the check repeats
            // that in case StaysOpen changed since.
            if (!StaysOpen)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// Keyed by popup instance. Entries are added only for popups opened with IsGainingFocus
        /// true, so CloseAll never sees popups opened without it.
        /// </summary>
        private static readonly Dictionary<Popup, IInputElement> PreviousSelectedElementForOpenPopups = new Dictionary<Popup, IInputElement>();
        /// <summary>
        /// Both properties default to true.
        /// </summary>
        public static readonly DependencyProperty IsGainingFocusProperty = DependencyProperty.Register("IsGainingFocus", typeof(bool), typeof(AdvancedPopup), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsClosingOnEscapeProperty = DependencyProperty.Register("IsClosingOnEscape", typeof(bool), typeof(AdvancedPopup), new UIPropertyMetadata(true));

        protected override void OnClosed(System.EventArgs e)
        {
            PopupHelper.CloseAllPopups(this);
            if (IsClosingOnEscape && Child != null)
            {
                Child.KeyDown -= ChildOnKeyDown;
            }

            var win = Window.GetWindow(this);
            if (win != null)
            {
                win.Deactivated -= WindowOnDeactivated;
                win.LocationChanged -= WindowOnLocationChanged;
                win.SizeChanged -= WindowOnSizeChanged;
            }

            if (IsGainingFocus)
            {
                //reset focus
                if (IsKeyboardFocusWithin)
                {
                    // A popup opened with IsGainingFocus false has no entry here.
                    var element = PreviousSelectedElementForOpenPopups.GetOrFallback(this, null);
                    if (element is DependencyObject obj)
                    {
                        //check if containing popup is still open
                        var popup = PopupHelper.GetContainingPopup(element as FrameworkElement);
                        // An element inside another popup that is still open can take focus
                        // directly. Otherwise the element is made the window's logical focus
                        // through FocusManager.
                        if (popup != null && popup.IsOpen)
                        {
                            element.Focus();
                        }
                        else
                        {
                            //set focus directly via focus manager
                            var window = Window.GetWindow(obj);
                            if (window != null)
                            {
                                FocusManager.SetFocusedElement(window, element);
                            }
                        }
                    }
                }
            }
            // The entry is removed whether or not focus was restored, so closed popups do not stay
            // in the shared dictionary.
            PreviousSelectedElementForOpenPopups.Remove(this);
            base.OnClosed(e);
        }

        private void ChildOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Escape && IsClosingOnEscape)
            {
                // SetCurrentValue keeps any binding on IsOpen instead of replacing it with a local
                // value. Marking the event handled stops Escape from reaching parent elements.
                SetCurrentValue(IsOpenProperty, false);
                keyEventArgs.Handled = true;
            }
        }

        public static void CloseAll()
        {
            // The keys are copied first because closing a popup runs OnClosed, which removes its
            // entry while the loop is still running.
            foreach (var popup in PreviousSelectedElementForOpenPopups.Keys.ToList())
            {
                popup.SetCurrentValue(IsOpenProperty, false);
            }
        }
    }
}
