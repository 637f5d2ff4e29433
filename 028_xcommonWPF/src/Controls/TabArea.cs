/*
 * Marks regions of a window for keyboard navigation between areas. Preview key and mouse events
 * are timestamped, and focus changes compare those times to decide whether focus highlighting
 * should show; that decision is copied to every TabArea in the same window. Ctrl+Tab and F6, with
 * Shift to go backwards, pick the neighbouring eligible area by AreaIndex and activate it,
 * resuming a remembered element, a default ShortcutAnchor or the first focusable element. The
 * template's PART_AreaHint shows a short hint when it gets focus. Two DispatcherTimers clear the
 * fresh highlight after 100 ms and the hint after 2 s.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// This container can be hit with tab key to create the usual tabbing behavior.<para/>
    /// It also eases cycling through its areas by using ctrl+tab, ctrl+shift+tab, f6 and shift+f6.
    /// </summary>
    public class TabArea : ContentControl
    {
        static TabArea()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TabArea), new FrameworkPropertyMetadata(typeof(TabArea)));
        }

        /// <summary>
        /// Sort key for area switching. Areas that share an index are ordered by the order in which
        /// ForEachVisualChild visits them.
        /// </summary>
        public int AreaIndex { get; set; }

        public TabArea()
        {
        }

        private readonly Net.Tools.TemporaryFlag _ignoreSettingHasToHighlightWhenFocused
            = new x.common.Net.Tools.TemporaryFlag(nameof(_ignoreSettingHasToHighlightWhenFocused));

        #region OnPreviewKeyDown

        /// <summary>
        /// Events whose original source PopupHelper.IsInPopup reports as inside a popup are neither
        /// timestamped nor used for switching. Every other key press first hides the area hint.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!PopupHelper.IsInPopup(e.OriginalSource as DependencyObject))
            {
                HideAreaHint();

                // Tab, BackTab, the listed function keys, Enter, and any key pressed with Ctrl or
                // Alt count as navigation keys. The focus handlers compare that time against mouse
                // and other-key times.
                if (e.Key == Key.Tab
                    || e.Key == Key.OemBackTab
                    || e.SystemKey == Key.Tab
                    || e.SystemKey == Key.OemBackTab
                    || e.Key == Key.F2
                    || e.Key == Key.F3
                    || e.Key == Key.F4
                    || e.Key == Key.F6
                    || e.Key == Key.F7
                    || e.Key == Key.F8
                    || e.Key == Key.F9
                    || e.Key == Key.F10
                    || e.Key == Key.Enter
                    || e.Key == Key.Return
                    || ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                    || (e.KeyboardDevice.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                    )
                {
                    _lastNavigationKeyEventTime = e.Timestamp;
                }
                else
                {
                    _lastOtherKeyEventTime = e.Timestamp;
                }

                // Ctrl+Tab needs Ctrl alone, so Ctrl+Alt+Tab switches nothing. The backward test
                // also accepts OemBackTab with Ctrl, with or without Shift.
                var isKeyCtrlTab = e.Key == Key.Tab
                    && e.KeyboardDevice.Modifiers == ModifierKeys.Control;
                var isKeyCtrlShiftTab = e.Key == Key.Tab
                    && e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)
                    || e.Key == Key.OemBackTab
                    && e.KeyboardDevice.Modifiers == (ModifierKeys.Control)
                    || e.Key == Key.OemBackTab
                    && e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift);

                var isKeyF6 = e.Key == Key.F6
                    && e.KeyboardDevice.Modifiers == ModifierKeys.None;
                var isKeyShiftF6 = e.Key == Key.F6
                    && e.KeyboardDevice.Modifiers == ModifierKeys.Shift;

                if (isKeyCtrlTab || isKeyCtrlShiftTab || isKeyF6 || isKeyShiftF6)
                {
                    // GetNeighbourArea returns this area when no neighbour fits, so at the last
                    // area in either direction the key re-activates the current area.
                    var area = GetNeighbourArea(Window.GetWindow(this), isKeyCtrlShiftTab || isKeyShiftF6);
                    // The Ctrl+Tab forms resume the area's last focused element, while F6 forms go
                    // to the default anchor or the first element. Marking the key handled keeps it
                    // from also moving focus normally.
                    area.Activate(isKeyCtrlTab || isKeyCtrlShiftTab);
                    e.Handled = true;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Falls back through three targets. First the remembered element, if it is still alive,
        /// reported as inside this area and able to take focus. Next the first ShortcutAnchor
        /// flagged IsDefaultInArea that can take focus. Last the first element in traversal order,
        /// or FocusHelper.SetFocusTo on the area itself when that moves nothing inside.
        /// </summary>
        public void Activate(bool resumeLastFocus)
        {
            var lastFocus = resumeLastFocus ? _lastFocusedElement?.Target as FrameworkElement : null;
            if (lastFocus != null && lastFocus.IsVisualChild<TabArea>(this) && CanGetFocus(lastFocus))
            {
                lastFocus.Focus();
            }
            else
            {
                var defaultAnchor = this.FindVisualChild<ShortcutAnchor>(anchor => anchor.IsDefaultInArea && CanGetFocus(anchor));
                if (defaultAnchor != null)
                {
                    defaultAnchor.Focus();
                }
                else
                {
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    if (!IsKeyboardFocusWithin)
                    {
                        FocusHelper.SetFocusTo(this);
                    }
                }
            }
        }

        /// <summary>
        /// Forward: the first eligible area after this one with the same index wins; otherwise the
        /// first area with the smallest higher index. For example, with areas visited as A(1,
        /// this), B(1), C(2), forward gives B; visited as B, A, C, it gives C. Backward: the last
        /// eligible same-index area before this one wins; otherwise the last area with the largest
        /// lower index. Nothing wraps around.
        /// </summary>
        private TabArea GetNeighbourArea(Window window, bool isPrevious)
        {
            TabArea fittingArea = null;
            var fittingIndex = isPrevious
                ? int.MinValue
                : int.MaxValue;
            var hasFoundMyself = false;
            window.ForEachVisualChild<TabArea>(area =>
            {
                if (area.AreaIndex == AreaIndex)
                {
                    if (area == this)
                    {
                        hasFoundMyself = true;
                    }
                    else if (area.IsVisible
                        && area.IsEnabled
                        && ContainsFocusableElement(area)
                        && area.IsInTabCycle
                        && ((isPrevious && !hasFoundMyself) || (!isPrevious && hasFoundMyself && !(fittingIndex == AreaIndex))))
                    {
                        fittingArea = area;
                        fittingIndex = area.AreaIndex;
                    }
                }
                else if (((!isPrevious && (area.AreaIndex > AreaIndex && area.AreaIndex < fittingIndex))
                   || (isPrevious && (area.AreaIndex < AreaIndex && area.AreaIndex >= fittingIndex)))
                    && area.IsVisible
                    && area.IsEnabled
                    && ContainsFocusableElement(area)
                    && area.IsInTabCycle)
                {
                    fittingArea = area;
                    fittingIndex = area.AreaIndex;
                }
            });
            // Falling back to this area means a switch with no neighbour re-activates the current
            // area rather than doing nothing.
            return fittingArea ?? this;
        }

        private bool ContainsFocusableElement(TabArea area)
        {
            // The hint element is excluded so that a template's hint alone does not make an area a
            // switching target.
            return area.FindVisualChild<FrameworkElement>(child => CanGetFocus(child) && child != area._areaHint) != null;
        }

        private bool CanGetFocus(FrameworkElement frameworkElement) => frameworkElement.Focusable && frameworkElement.IsEnabled && frameworkElement.IsVisible;

        /// <summary>
        /// False only removes this area as a target for other areas; switching out of it still
        /// works.
        /// </summary>
        public bool IsInTabCycle { get; set; } = true;

        #endregion //OnPreviewKeyDown

        #region IsKeyboardFocusWithin

        #region Dependency Properties

        /// <summary>
        /// Kept equal to keyboard focus within AND _hasToHighlightWhenFocused, both on focus
        /// changes and whenever that flag changes.
        /// </summary>
        private static readonly DependencyPropertyKey _isHighlightedPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsHighlighted),
            typeof(bool),
            typeof(TabArea),
            new PropertyMetadata(false));

        /// <summary>
        /// A read-only dependency property which identifies whether the area is highlighted at the moment.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty = _isHighlightedPropertyKey.DependencyProperty;

        /// <summary>
        /// Whether the area is highlighted at the moment.
        /// </summary>
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            private set { SetValue(_isHighlightedPropertyKey, value); }
        }

        /// <summary>
        /// Set when focus enters a highlighting area; cleared by the 100 ms timer or when focus
        /// leaves.
        /// </summary>
        private static readonly DependencyPropertyKey _isFreshlyHighlightedPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsFreshlyHighlighted),
            typeof(bool),
            typeof(TabArea),
            new PropertyMetadata(false));

        /// <summary>
        /// A read-only dependency property which identifies whether the area is just highlighted because it has just been focused.
        /// </summary>
        public static readonly DependencyProperty IsFreshlyHighlightedProperty = _isFreshlyHighlightedPropertyKey.DependencyProperty;

        /// <summary>
        /// Whether the area is just highlighted because it has just been focused.
        /// </summary>
        public bool IsFreshlyHighlighted
        {
            get { return (bool)GetValue(IsFreshlyHighlightedProperty); }
            private set { SetValue(_isFreshlyHighlightedPropertyKey, value); }
        }

        /// <summary>
        /// Set when PART_AreaHint receives focus; cleared after 2 s, by any key press outside
        /// popups, or when focus leaves the area.
        /// </summary>
        private static readonly DependencyPropertyKey _hasAreaHintPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(HasAreaHint),
            typeof(bool),
            typeof(TabArea),
            new PropertyMetadata(false));

        /// <summary>
        /// A read-only dependency property which identifies whether the area hint is shown at the moment.
        /// </summary>
        public static readonly DependencyProperty HasAreaHintProperty = _hasAreaHintPropertyKey.DependencyProperty;

        /// <summary>
        /// Whether the area hint is shown at the moment.
        /// </summary>
        public bool HasAreaHint
        {
            get { return (bool)GetValue(HasAreaHintProperty); }
            private set { SetValue(_hasAreaHintPropertyKey, value); }
        }

        /// <summary>
        /// Taken from whether a Shift key was down at the moment the hint received focus.
        /// </summary>
        private static readonly DependencyPropertyKey _isHintingPreviousAreaPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsHintingPreviousArea),
            typeof(bool),
            typeof(TabArea),
            new PropertyMetadata(false));

        /// <summary>
        /// A read-only dependency property which identifies whether the area hint points to the previous area.
        /// </summary>
        public static readonly DependencyProperty IsHintingPreviousAreaProperty = _isHintingPreviousAreaPropertyKey.DependencyProperty;

        /// <summary>
        /// Whether the area hint points to the previous area.
        /// </summary>
        public bool IsHintingPreviousArea
        {
            get { return (bool)GetValue(IsHintingPreviousAreaProperty); }
            private set { SetValue(_isHintingPreviousAreaPropertyKey, value); }
        }

        /// <summary>
        /// Default value is <c>true</c>.
        /// </summary>
        public static readonly DependencyProperty IsAreaHintEnabledProperty = DependencyProperty.Register(
            nameof(IsAreaHintEnabled),
            typeof(bool),
            typeof(TabArea),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets whether the area hint is enabled.
        /// Default value is <c>true</c>.
        /// </summary>
        public bool IsAreaHintEnabled
        {
            get { return (bool)GetValue(IsAreaHintEnabledProperty); }
            set { SetValue(IsAreaHintEnabledProperty, value); }
        }

        #endregion //Dependency Properties

        public bool HasToHighlightWhenFocused
        {
            get { return _hasToHighlightWhenFocused; }
            set
            {
                // Only a real change on this area is pushed to every TabArea in the window, so the
                // mode is window-wide. This area's own call in the loop returns false because the
                // value is already stored. Outside a window only this area changes.
                if (JustSetHasToHighlightWhenFocused(value)
                    && Window.GetWindow(this) is Window window)
                {
                    window.ForEachVisualChild<TabArea>(ta => ta.JustSetHasToHighlightWhenFocused(value));
                }
            }
        }

        /// <summary>
        /// Returns whether the value changed, and recomputes IsHighlighted at once so that an
        /// already focused area updates without a focus change.
        /// </summary>
        private bool JustSetHasToHighlightWhenFocused(bool value)
        {
            if (value != _hasToHighlightWhenFocused)
            {
                _hasToHighlightWhenFocused = value;
                IsHighlighted = IsKeyboardFocusWithin && _hasToHighlightWhenFocused;
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs args)
        {
            base.OnIsKeyboardFocusWithinChanged(args);
            var isKeyboardFocusWithin = (bool)args.NewValue;
            IsHighlighted = isKeyboardFocusWithin && _hasToHighlightWhenFocused;

            if (isKeyboardFocusWithin)
            {
                if (_hasToHighlightWhenFocused)
                {
                    IsFreshlyHighlighted = true;
                    // The timer is created once and reused on later focus entries.
                    if (_hideHighlightTimer == null)
                    {
                        _hideHighlightTimer = new DispatcherTimer()
                        {
                            Interval = TimeSpan.FromMilliseconds(100),
                        };
                        _hideHighlightTimer.Tick += (o, e) => HideFreshHighlight();
                    }
                    _hideHighlightTimer.Start();
                }
            }
            else
            {
                // Leaving the area clears the fresh highlight and the hint at once, without
                // waiting for either timer.
                HideFreshHighlight();
                HideAreaHint();
            }
        }

        private DispatcherTimer _hideHighlightTimer;
        private DispatcherTimer _hideHintTimer;

        #endregion //IsKeyboardFocusWithin

        #region OnPreviewGotKeyboardFocus, OnPreviewLostKeyboardFocus

        /// <summary>
        /// A weak reference, so remembering the last focused element does not keep a removed
        /// element alive; Activate treats a collected target as no element.
        /// </summary>
        private WeakReference _lastFocusedElement;
        private bool _hasToHighlightWhenFocused;

        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            // Event timestamps are in milliseconds, so focus arriving within 50 ms of a mouse
            // press counts as mouse-driven and switches highlighting off window-wide. Example:
            // mouse at 10000, focus at 10030 gives 10000 > 9980, so highlighting is off.
            if (_lastMouseEventTime > e.Timestamp - 50)
            {
                HasToHighlightWhenFocused = false;
            }
            _lastFocusedElement = e.NewFocus == null ? null : new WeakReference(e.NewFocus);
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            // Highlighting turns on when focus leaves within 1 s of a navigation key and that key
            // is newer than the last mouse press and the last other key. Example: Tab at 5000 and
            // focus lost at 5005 gives 5000 > 4005. This runs as focus leaves, before it reaches
            // the next element.
            if (_lastNavigationKeyEventTime > e.Timestamp - 1000
                && _lastNavigationKeyEventTime > _lastMouseEventTime
                && _lastNavigationKeyEventTime > _lastOtherKeyEventTime)
            {
                HasToHighlightWhenFocused = true;
            }
        }

        #endregion //OnPreviewGotKeyboardFocus, OnPreviewLostKeyboardFocus

        #region Timing

        /// <summary>
        /// int.MinValue stands for no event yet, so before the first key press the 1 s test cannot
        /// pass.
        /// </summary>
        private int _lastNavigationKeyEventTime = int.MinValue;
        private int _lastOtherKeyEventTime = int.MinValue;
        private int _lastMouseEventTime = int.MinValue;

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Recorded before the base call so that focus moved by this press already sees the new
            // time.
            _lastMouseEventTime = e.Timestamp;
            base.OnPreviewMouseDown(e);
        }

        #endregion //Timing

        private void HideAreaHint()
        {
            // Stopping the timer prevents a pending tick from firing later. Both hide methods work
            // before their timer has been created.
            _hideHintTimer?.Stop();
            HasAreaHint = false;
        }

        private void HideFreshHighlight()
        {
            _hideHighlightTimer?.Stop();
            IsFreshlyHighlighted = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_AreaHint") is FrameworkElement areaHint)
            {
                _areaHint = areaHint;
                areaHint.GotKeyboardFocus += (o, e) =>
                {
                    if (_hideHintTimer == null)
                    {
                        _hideHintTimer = new DispatcherTimer()
                        {
                            Interval = TimeSpan.FromSeconds(2),
                        };
                        _hideHintTimer.Tick += (o2, e2) => HideAreaHint();
                    }

                    // The Shift state is read directly from the keyboard, because the focus event
                    // does not say which key moved focus: Shift+Tab into the hint hints the
                    // previous area.
                    var shouldHintPreviousArea = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    IsHintingPreviousArea = shouldHintPreviousArea;
                    HasAreaHint = true;
                    // Focus that arrives from elsewhere is passed on at once in the same
                    // direction, so the hint shows without keeping focus.
                    if (e.OldFocus != areaHint)
                    {
                        areaHint.MoveFocus(new TraversalRequest(shouldHintPreviousArea ? FocusNavigationDirection.Previous : FocusNavigationDirection.Next));
                    }
                    // Stop followed by Start restarts the 2 s countdown each time the hint is
                    // reached again.
                    _hideHintTimer.Stop();
                    _hideHintTimer.Start();
                };
            }
        }

        /// <summary>
        /// Also excluded by ContainsFocusableElement, so the hint alone never counts as focusable
        /// content.
        /// </summary>
        private FrameworkElement _areaHint;
    }
}
