using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls.Flyouts
{
    /// <summary>
    /// flyout that doesn't claim focus for simple key events
    /// </summary>
    public abstract class NonFocusedFlyoutBase: FlyoutBase
    {
        #region properties

        #region attached

        /// <summary>
        /// Read on Buttons and ListBoxes in the flyout; when true, Enter or a click on that control
        /// closes the flyout after its command has run.
        /// </summary>
        public static readonly DependencyProperty AutoCloseProperty = DependencyProperty.RegisterAttached(
            "AutoClose", typeof(bool), typeof(NonFocusedFlyoutBase), new PropertyMetadata(false));
        public static bool GetAutoClose(Control obj)
        {
            return (bool) obj.GetValue(AutoCloseProperty);
        }
        public static void SetAutoClose(Control obj, bool value)
        {
            obj.SetValue(AutoCloseProperty, value);
        }

        /// <summary>
        /// Command a ListBox runs when Enter is pressed while it is the selected control; it is
        /// executed with a null parameter, so it must read the list's SelectedItem itself.
        /// </summary>
        public static readonly DependencyProperty ConfirmCommandProperty = DependencyProperty.RegisterAttached(
            "ConfirmCommand", typeof(ICommand), typeof(NonFocusedFlyoutBase), new PropertyMetadata(default(ICommand)));
        public static ICommand GetConfirmCommand(ListBox obj)
        {
            return (ICommand) obj.GetValue(ConfirmCommandProperty);
        }
        public static void SetConfirmCommand(ListBox obj, ICommand value)
        {
            obj.SetValue(ConfirmCommandProperty, value);
        }

        #endregion
        
        #endregion
        
        #region fields

        /// <summary>
        /// Buttons and ItemsControls of the content in logical-tree order; this order defines the
        /// Tab and Ctrl+Up/Down sequence. Null until content is first shown.
        /// </summary>
        private System.Collections.Generic.List<Control> _controlsInFlyout;
        /// <summary>
        /// The control that keyboard input acts on; it is tracked here because the flyout never
        /// takes real keyboard focus.
        /// </summary>
        private Control _selectedControlInFlyout;

        #endregion

        #region inherited

        protected override void ShowFlyout()
        {
            // The flag must be read before base.ShowFlyout creates the content, otherwise a first
            // show could not be told apart from a reuse.
            bool hasContentAtStart = _hasContent;
            base.ShowFlyout();

            // collecting the controls only has to happen the first time content is created
            if (!hasContentAtStart && Content != null)
            {
                // Assumes the content is a Popup whose child is a Control; any other shape throws
                // an InvalidCastException here.
                InitControlsInFlyout((Control)((Popup)Content).Child);
            }
        }
        protected override void CloseFlyout()
        {
            // controls and event handlers might be lost depending on flyout behavior
            // if the flyout is transient and the content disappears it won't be reused
            // if the content is kept and potentially changed we have to deregister event handlers
            if (!KeepContentAfterClose)
            {
                // Only ListBox handlers are removed; the lambdas attached to Buttons cannot be
                // detached, so they stay on controls whose content is kept.
                if (_controlsInFlyout != null)
                {
                    foreach (Control control in _controlsInFlyout)
                    {
                        if (control is ListBox list)
                        {
                            list.SelectionChanged -= ListBox_SelectionChanged;
                        }
                    }
                }
                _controlsInFlyout = null;
            }

            // The selection is always reset on close, so the next open starts with nothing
            // selected even when the content is reused.
            _selectedControlInFlyout = null;

            base.CloseFlyout();
        }

        #endregion
        

        #region event handler
        
        /// <summary>
        /// A mouse selection in a list moves the keyboard selection to that list, so a later Enter
        /// confirms there.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = (ListBox)sender;

            // usually the user selected something here; if the ListBox already is the selected
            // control there is nothing to change
            if (listBox.SelectedItem != null && _selectedControlInFlyout != listBox)
            {
                SelectFlyoutControl(listBox);
            }
        }

        #endregion
        
        #region methods

        private void InitControlsInFlyout(Control flyoutContent)
        {
            // Only ItemsControls that are also Controls remain, and only ListBoxes get special
            // handling further down.
            _controlsInFlyout = flyoutContent
                .Flatten<DependencyObject>(c => LogicalTreeHelper.GetChildren(c).OfType<DependencyObject>())
                .Where(c => c is Button || c is ItemsControl)
                .OfType<Control>()
                .ToList();

            foreach (Control control in _controlsInFlyout)
            {
                if (control is ListBox listBox)
                {
                    listBox.SelectionChanged += ListBox_SelectionChanged;
                }
                else if (control is Button button)
                {
                    // PreviewMouseDown runs before Click, so the pressed button is already the
                    // selected control when its command runs.
                    button.PreviewMouseDown += (o, e) => SelectFlyoutControl((Control) o);
                    
                    // careful: buttons normally have internal event handler to close the flyout
                    // so "add" means we have to do our work first, then manually close the flyout
                    button.Click += (o, e) =>
                    {
                        if (GetAutoClose((Button)o))
                        {
                            IsOpen = false;
                        }
                    };
                }
            }

            // Rebuilding the list invalidates any earlier selection.
            _selectedControlInFlyout = null;
        }
        
        public bool IsFirstItemInFirstListSelected()
        {
            // Empty lists are skipped, so "first item" means the first item of the first list that
            // has any; with no such list the result is false.
            ListBox firstNonEmptyList = _controlsInFlyout.OfType<ListBox>().FirstOrDefault(l => l.Items.Count > 0);
            return firstNonEmptyList != null && _selectedControlInFlyout == firstNonEmptyList && firstNonEmptyList.SelectedIndex == 0;
        }
        
        public bool IsLastItemInLastListSelected()
        {
            ListBox lastNonEmptyList = _controlsInFlyout.OfType<ListBox>().LastOrDefault(l => l.Items.Count > 0);
            return lastNonEmptyList != null && _selectedControlInFlyout == lastNonEmptyList && lastNonEmptyList.SelectedIndex == lastNonEmptyList.Items.Count - 1;
        }

        public Control GetSelectedControl()
        {
            return _selectedControlInFlyout;
        }

        public void ResetSelection()
        {
            SelectFlyoutControl(null);
        }

        public void HandleKeyInFlyout(KeyEventArgs e, bool allowTabWithoutCtrl)
        {
            // Both sides of this test compare against Key.Return, so only Return starts the Enter
            // handling.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                HandleEnterInFlyout(e);
            }
            else if ((e.Key == Key.Up || e.Key == Key.Down) && (e.KeyboardDevice.Modifiers == ModifierKeys.None || e.KeyboardDevice.Modifiers == ModifierKeys.Control))
            {
                if (_selectedControlInFlyout is ListBox && e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    HandleListKeyInFlyout(e, allowTabWithoutCtrl);
                }
                else
                {
                    HandleFocusKeyInFlyout(e, allowTabWithoutCtrl);
                }
            }
            else if (e.Key == Key.Tab || e.Key == Key.OemBackTab)
            {
                HandleFocusKeyInFlyout(e, allowTabWithoutCtrl);
            }
        }
        private void HandleListKeyInFlyout(KeyEventArgs e, bool allowTabWithoutCtrl)
        {
            ListBox listBox = (ListBox)_selectedControlInFlyout;

            // This is -1 when nothing is selected: Up then falls through to focus handling, and
            // Down selects item 0.
            int cur = listBox.Items.IndexOf(listBox.SelectedItem);
            if (e.Key == Key.Up)
            {
                // On the first item, Up leaves the list and moves to the previous list instead.
                if (cur > 0)
                {
                    listBox.SelectedItem = listBox.Items[cur - 1];
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    e.Handled = true;
                }
                else
                {
                    // if the list's first item is selected, better find something to focus instead
                    HandleFocusKeyInFlyout(e, allowTabWithoutCtrl);
                }
            }
            else if (e.Key == Key.Down)
            {
                if (cur < listBox.Items.Count-1)
                {
                    listBox.SelectedItem = listBox.Items[cur + 1];
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    e.Handled = true;
                }
                else
                {
                    // if the list's last item is selected, better find something to focus instead
                    HandleFocusKeyInFlyout(e, allowTabWithoutCtrl);
                }
            }
        }

        /// <summary>
        /// e.Handled is set for any Button or ListBox even when it has no command, so Enter is
        /// swallowed whenever one of them is selected.
        /// </summary>
        private void HandleEnterInFlyout(KeyEventArgs e)
        {
            if (_selectedControlInFlyout is Button)
            {
                // AutoClose is read before the command runs, so a command that changes the value
                // does not affect this close.
                bool close = GetAutoClose(_selectedControlInFlyout);
                ICommand command = ((Button) _selectedControlInFlyout).Command;
                command?.Execute(null);
                if (close)
                {
                    IsOpen = false;
                }
                e.Handled = true;
            }
            else if (_selectedControlInFlyout is ListBox)
            {
                bool close = GetAutoClose(_selectedControlInFlyout);
                ListBox listBox = (ListBox)_selectedControlInFlyout;
                ICommand confirmCommand = GetConfirmCommand(listBox);
                confirmCommand?.Execute(null);
                if (close)
                {
                    IsOpen = false;
                }
                e.Handled = true;
            }
        }

        // use Ctrl+Up/Down or Tab/Shift+Tab to focus things
        // Controlling the default Down key makes Controls in other focus scopes unreachable
        private void HandleFocusKeyInFlyout(KeyEventArgs e, bool allowTabWithoutCtrl)
        {
            // This must run after the list has been built; a null list throws here, so it must be
            // called only while the flyout content is initialised.
            if (_controlsInFlyout.Count == 0)
            {
                return;
            }

            // Just select the next/previous control if we aren't already at the bounds here
            bool changed = false;
            // This is -1 when nothing is selected, so the forward search starts at index 0.
            int current = _controlsInFlyout.IndexOf(_selectedControlInFlyout);
            ModifierKeys modifiers = e.KeyboardDevice.Modifiers;

            // Plain Down also lands here, but with no modifiers it moves only when
            // allowTabWithoutCtrl is true.
            if (e.Key == Key.Tab && (modifiers == ModifierKeys.None || modifiers == ModifierKeys.Control) || e.Key == Key.Down)
            {
                // next
                // select the first control in the next step if none is selected
                // or select the next control if one is selected until a control in the beginning is reached

                if (modifiers.HasFlag(ModifierKeys.Control) || allowTabWithoutCtrl)
                {
                    // The search wraps around. Example: 3 controls with index 2 selected gives
                    // next = 0.
                    int next = (current + 1) % _controlsInFlyout.Count;
                    // At most Count probes, so the loop ends even when no candidate qualifies; the
                    // current control itself is probed last.
                    for (int k = 0; k < _controlsInFlyout.Count; next = (next + 1) % _controlsInFlyout.Count, k++)
                    {
                        // Arrow keys stop only on ListBoxes, while Tab stops on any enabled and
                        // visible control.
                        if ((e.Key != Key.Down || _controlsInFlyout[next] is ListBox) && _controlsInFlyout[next].IsEnabled && _controlsInFlyout[next].IsVisible)
                        {
                            current = next;
                            changed = true;
                            break;
                        }
                    }
                }
            }
            else if (e.Key == Key.Tab && modifiers.HasFlag(ModifierKeys.Shift) || e.Key == Key.OemBackTab || e.Key == Key.Up)
            {
                // previous
                // select the last control in the next step if none is selected
                // or select the previous control if one is selected until a control in the end is reached

                if (_selectedControlInFlyout == null)
                {
                    // With nothing selected, backward search starts at the last control. Example:
                    // Count 4 gives previous = (4+0-1)%4 = 3.
                    current = 0;
                }
                if (modifiers.HasFlag(ModifierKeys.Control) || allowTabWithoutCtrl)
                {
                    // Count is added before taking the modulo so the result never goes negative
                    // when current is 0.
                    int previous = (_controlsInFlyout.Count + current - 1) % _controlsInFlyout.Count;
                    for (int k = 0; k < _controlsInFlyout.Count; previous = (_controlsInFlyout.Count + previous - 1) % _controlsInFlyout.Count, k++)
                    {
                        if ((e.Key != Key.Up || _controlsInFlyout[previous] is ListBox) && _controlsInFlyout[previous].IsEnabled && _controlsInFlyout[previous].IsVisible)
                        {
                            current = previous;
                            changed = true;
                            break;
                        }
                    }
                }
            }

            if (changed)
            {
                // Entering a list with Up selects its last item, so the selection continues upward
                // from the bottom.
                SelectFlyoutControl(_controlsInFlyout[current], e.Key == Key.Up);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the visual selection state of the old control before marking the new one; null
        /// deselects everything.
        /// </summary>
        private void SelectFlyoutControl(Control control, bool fromBelow = false)
        {
            // restore the focus visibility of the previously selected hyperlink button
            if (_selectedControlInFlyout is HyperlinkButton rememberButton)
            {
                rememberButton.ForceFocusRectangle = false;
            }

            // non-focused ListBoxes keep their SelectedItem, so clear it when leaving the list
            else if (_selectedControlInFlyout is ListBox rememberList)
            {
                rememberList.SelectedItem = null;
            }

            _selectedControlInFlyout = control;
            if (_selectedControlInFlyout is HyperlinkButton button)
            {
                button.ForceFocusRectangle = true;
            }
            else if (_selectedControlInFlyout is ListBox list)
            {
                // An existing selection is kept, so a click that selected an item is not
                // overridden.
                if (list.Items.Count > 0 && list.SelectedItem == null)
                {
                    // FlyoutTextList must be able to set a "focused" selection so its rotating colors become activated-ly visible
                    if (fromBelow)
                    {
                        list.SelectedItem = list.Items[list.Items.Count - 1];
                    }
                    else
                    {
                        list.SelectedItem = list.Items[0];
                    }
                    list.ScrollIntoView(list.SelectedItem);
                }
            }
        }

        #endregion

    }
}
