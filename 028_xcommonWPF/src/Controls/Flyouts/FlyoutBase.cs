using x.common.Net.Extensions;
using x.common.WPF.Commands;
using x.common.WPF.Tools;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace x.common.WPF.Controls.Flyouts
{
    /// <summary>
    /// Defines the base implementation of an flyout / tooltip control.
    /// </summary>
    public abstract class FlyoutBase : ContentControl
    {
        /// <summary>
        /// Indicates whether the flyout has content.
        /// </summary>
        protected bool _hasContent;

        /// <summary>
        /// Both timers run at 50 ms. A show request stops the close timer and a close request stops
        /// the show timer, so only the most recent request takes effect.
        /// </summary>
        private readonly DispatcherTimer _closeTimer;
        private readonly DispatcherTimer _showTimer;

        #region helper objects

        private PopupAutoHidingHandler _autoHidingHandler;

        #endregion helper objects

        #region methods

        /// <summary>
        /// Gets the control to display in the flyout.
        /// </summary>
        /// <returns>Returns the control to display in the flyout.</returns>
        protected abstract Control GetContent();

        /// <summary>
        /// Initializes a new instance of the <see cref="FlyoutBase" /> class.
        /// </summary>
        protected FlyoutBase()
        {
            // The host itself never takes keyboard focus. The popup and its child are made
            // non-focusable as well, so opening the flyout does not take focus from the user's
            // control.
            Focusable = false;

            // This only flips IsOpen. The IsOpen property callback then does the actual showing or
            // closing.
            ToggleFlyoutCommand = new RelayCommand(() => IsOpen = !IsOpen);

            SizeChanged += FlyoutBase_SizeChanged;

            _closeTimer = new DispatcherTimer();
            _closeTimer.Interval = TimeSpan.FromMilliseconds(50);
            // Each Tick handler stops its own timer first, so a timer fires at most once per
            // Start.
            _closeTimer.Tick += (o, e) => InternalCloseFlyout();

            _showTimer = new DispatcherTimer();
            _showTimer.Interval = TimeSpan.FromMilliseconds(50);
            _showTimer.Tick += (o, e) => InternalShowFlyout();
        }

        /// <summary>
        /// Occurs when content is created.
        /// </summary>
        public event Action<Control> CreatedContent;

        /// <summary>
        /// Occurs when content is destroyed.
        /// </summary>
        public event Action<Control> DestroyContent;

        /// <summary>
        /// Occurs when the flyout is being opened.
        /// </summary>
        public event Action Opened;

        /// <summary>
        /// Occurs when the flyout is being closed.
        /// </summary>
        public event Action Closed;

        /// <summary>
        /// Gets the flyout that hosts the specified content.
        /// </summary>
        /// <param name="content">The content shown in a flyout.</param>
        /// <returns>Returns the hosting flyout or null if the content is not hosted in a popup.</returns>
        public static FlyoutBase GetFlyout(UserControl content)
        {
            // Only a direct child of a Popup is found. The search starts at the popup because the
            // popup is this flyout's Content. A null content throws here.
            if (content.Parent is Popup)
                return VisualTreeTools.GetVisualParent<FlyoutBase>(content.Parent, true);

            return null;
        }

        /// <summary>
        /// Shows and hides flyout in / from dependency object tree.
        /// </summary>
        private void IsTemporarilyHiddenChanged(bool isTemporarilyHidden)
        {
            // Content is a Popup whenever _hasContent is true. When the flyout is closed or has no
            // popup, this does nothing.
            if (IsOpen && _hasContent)
            {
                var popup = (Popup)Content;

                if (isTemporarilyHidden)
                {
                    // The animation is cleared first so the popup vanishes at once. It is put back
                    // after reopening, so it only affects later opens.
                    popup.PopupAnimation = PopupAnimation.None;
                    popup.IsOpen = false;
                }
                else
                {
                    popup.IsOpen = true;
                    popup.PopupAnimation = PopupAnimation;
                }
            }
        }

        /// <summary>
        /// Closes the flyout.
        /// </summary>
        protected virtual void CloseFlyout()
        {
            // A pending delayed show is cancelled, so a close request wins over it.
            if (_showTimer.IsEnabled)
                _showTimer.Stop();

            // If no popup was ever created, there is nothing to close.
            if (_hasContent)
            {
                if (WithDelay)
                {
                    // An already running timer is not restarted, so the delay counts from the
                    // first close request.
                    if (!_closeTimer.IsEnabled)
                        _closeTimer.Start();
                }
                else
                {
                    InternalCloseFlyout();
                }
            }
        }

        private void InternalCloseFlyout(bool isForced = false)
        {
            if (_closeTimer.IsEnabled)
                _closeTimer.Stop();

            var popup = (Popup)Content;

            // When an animation is configured, closing always fades, or skips the animation when
            // forced. When PopupAnimation is None, the popup's setting is left alone.
            if (popup != null && PopupAnimation != PopupAnimation.None)
            {
                popup.PopupAnimation = isForced
                    ? PopupAnimation.None
                    : PopupAnimation.Fade;
            }

            // The handler is dropped on every close so its callbacks cannot act on a closed
            // flyout. The next show creates a new one.
            if (_autoHidingHandler != null)
            {
                _autoHidingHandler.Dispose();
                _autoHidingHandler = null;
            }

            if (popup != null)
            {
                popup.IsOpen = false;

                // With KeepContentAfterClose set, the popup and child stay and the next show just
                // reopens them. Otherwise DestroyContent is raised while the child is still
                // attached, and _hasContent is reset so the next show calls GetContent again.
                if (!KeepContentAfterClose)
                {
                    DestroyContent.CallIfNotNull(popup.Child as Control);

                    _hasContent = false;

                    popup.Child = null;
                    Content = null;
                }
            }

            // Raised even when there was no popup.
            Closed.CallIfNotNull();
        }

        /// <summary>
        /// Closes at once, with no delay and no animation. The auto-hiding handler uses this when
        /// StaysOpen is false.
        /// </summary>
        private void ForceClose()
        {
            if (_showTimer.IsEnabled)
                _showTimer.Stop();

            if (IsOpen)
            {
                InternalCloseFlyout(true);
                // SetCurrentValue keeps any binding on IsOpen. This runs after the close, so when
                // content is not kept, the CloseFlyout call from the property callback finds
                // _hasContent false and does nothing.
                SetCurrentValue(IsOpenProperty, false);
            }
        }

        /// <summary>
        /// Invokes the flyout.
        /// </summary>
        protected virtual void ShowFlyout()
        {
            // A pending close is cancelled, so reopening within the delay keeps the existing
            // popup.
            if (_closeTimer.IsEnabled)
                _closeTimer.Stop();

            if (WithDelay)
            {
                // The delay counts from the first show request.
                if (!_showTimer.IsEnabled)
                    _showTimer.Start();
            }
            else
            {
                InternalShowFlyout();
            }
        }

        private void InternalShowFlyout()
        {
            if (_showTimer.IsEnabled)
                _showTimer.Stop();

            // Clears an earlier temporary hide. If this flyout is open and has content, the change
            // reopens the popup through IsTemporarilyHiddenChanged.
            IsTemporarilyHidden = false;

            // An existing popup is only reopened, so the popup settings and data context from when
            // it was created remain.
            if (_hasContent)
            {
                ((Popup)Content).IsOpen = true;
            }
            else
            {
                var popup = CreatePopup();

                // The popup becomes this control's Content before the child is built. The flyout
                // is therefore its parent, and positions are measured relative to it.
                Content = popup;
                _hasContent = true;

                var child = GetContent();
                popup.Child = child;

                // Width is set before the popup opens, so the first placement uses the final
                // width.
                UpdatePopupSize(child);

                popup.Placement = PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = CustomPopupPlacementCallback;

                // DataContext is taken once, when the popup is created. Later changes do not reach
                // an existing popup. DataContextMethod must name a public method without
                // parameters on the current data context, and its return value becomes the popup's
                // data context; otherwise this call throws.
                if (DataContextMethod == null)
                    popup.DataContext = DataContext;
                else
                    popup.DataContext = DataContext
                        .GetType()
                        .GetMethod(DataContextMethod)
                        .Invoke(DataContext, new object[] { });

                popup.PopupAnimation = PopupAnimation;

                popup.Focusable = false;
                child.Focusable = false;

                child.SnapsToDevicePixels = true;
                child.UseLayoutRounding = true;

                // I do this so that textbox text won't be blurry after being open once
                TextOptions.SetTextFormattingMode(child, TextFormattingMode.Display);

                // The popup must be open before positions are read, because TranslatePoint needs
                // the child in a live popup.
                popup.IsOpen = true;

                UpdatePositionInformation();
                // Runs a second time at ApplicationIdle, after layout and placement have settled,
                // because the first reading may come before the final placement.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdatePositionInformation), DispatcherPriority.ApplicationIdle);

                CreatedContent.CallIfNotNull(child);

                // Only when StaysOpen is false can the popup close by itself. This handler then
                // syncs IsOpen back. It is attached once for each popup created.
                if (!StaysOpen)
                    popup.Closed += PopupClosed;
            }

            // At most one handler exists per open flyout. It is disposed in InternalCloseFlyout.
            if (IsAutoHiding && _autoHidingHandler == null)
            {
                _autoHidingHandler = new PopupAutoHidingHandler(this)
                {
                    HideAction = () =>
                    {
                        // With StaysOpen, the flyout is only hidden and ShowAction brings it back.
                        // Otherwise it is closed completely.
                        if (StaysOpen)
                            IsTemporarilyHidden = true;
                        else
                            ForceClose();
                    },
                    ShowAction = () => IsTemporarilyHidden = false,
                    UpdatePositionAction = () => PopupHelper.UpdatePopupPosition((Popup)Content)
                };
            }

            // Raised on every show, including when an existing popup is reopened.
            Opened.CallIfNotNull();
        }

        /// <summary>
        /// Creates the popup that shows the content.
        /// </summary>
        /// <returns>Returns the popup instance.</returns>
        protected virtual AdvancedPopup CreatePopup()
        {
            // These values are read only when the popup is created, so later changes to StaysOpen
            // or IsClosingOnEscape do not reach an existing popup. Offsets are the exception,
            // because OffsetChanged pushes them. WPF popup animations need AllowsTransparency to
            // be true.
            return new AdvancedPopup
            {
                IsClosingOnEscape = IsClosingOnEscape,
                IsGainingFocus = false,
                AllowsTransparency = true,
                StaysOpen = StaysOpen,
                HorizontalOffset = HorizontalOffset,
                VerticalOffset = VerticalOffset
            };
        }

        private void UpdatePopupSize(Control child)
        {
            // Example: ActualWidth 200 with HorizontalOffset -10 gives 220, then clamped to
            // MinWidth and MaxWidth. If MinWidth is above MaxWidth, MaxWidth wins.
            if (OpenToFullWidth && child != null)
                child.Width = Math.Min(Math.Max(ActualWidth - 2 * HorizontalOffset, child.MinWidth), child.MaxWidth);
        }

        private void PopupClosed(object sender, System.EventArgs e)
        {
            // Closes caused by a temporary hide are ignored. Any other close sets IsOpen to false,
            // which runs CloseFlyout.
            if (IsOpen && !IsTemporarilyHidden)
            {
                IsOpen = false;
            }
        }

        /// <summary>
        /// Updates <see cref="IsPlacedAbove" /> and <see cref="MovedToLeftBy" /> dependency properties.
        /// </summary>
        /// <remarks>
        /// Should call this method when close to the right edge of the screen so that clippings e.g.due to
        /// precision of measurements have no effect.
        /// </remarks>
        protected internal virtual void UpdatePositionInformation()
        {
            if (Content is Popup popup)
            {
                // Child is set whenever the popup is created, so it is not null here.
                var childPosition = popup.Child.TranslatePoint(new Point(0, 0), this);
                // A negative Y means the child starts above this control's top edge.
                IsPlacedAbove = childPosition.Y < 0;

                // Example: with HorizontalOffset -10, a child at X -10 gives 0, and a child at X
                // -60 gives 50.
                var diffToTarget = -(childPosition.X - HorizontalOffset);
                SetValue(_movedToLeftByPropertyKey, diffToTarget);
            }
        }

        /// <summary>
        /// Specifies how flyout is placed.
        /// </summary>
        /// <param name="popupSize">The popup's size.</param>
        /// <param name="targetSize">The target control's size.</param>
        /// <param name="offset">The specified offset.</param>
        /// <returns>Returns the flyout's placement regarding the specified <see cref="PlaceDirectlyOverControl" />.</returns>
        protected virtual CustomPopupPlacement[] CustomPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            // 0 aligns the popup's left edge with the target's left edge.
            var xPos = 0.0;

            if (OpenToLeftSide)
                xPos = targetSize.Width - popupSize.Width - 2 * offset.X;

            CustomPopupPlacement[] placements;

            // WPF tries the placements in order and uses the second one when the first does not
            // fit on screen.
            if (PlaceDirectlyOverControl)
            {
                // First the top edges are aligned; the fallback aligns the bottom edges.
                placements = new[]
                {
                    new CustomPopupPlacement(new Point(xPos, 0d), PopupPrimaryAxis.Vertical),
                    new CustomPopupPlacement(new Point(xPos, -popupSize.Height + targetSize.Height - 2 * offset.Y), PopupPrimaryAxis.Vertical)
                };
            }
            else
            {
                // First the popup goes below the target; the fallback puts it above.
                placements = new[]
                {
                    new CustomPopupPlacement(new Point(xPos, targetSize.Height), PopupPrimaryAxis.Vertical),
                    new CustomPopupPlacement(new Point(xPos, -popupSize.Height - 2 * offset.Y), PopupPrimaryAxis.Vertical)
                };
            }

            return placements;
        }

        #endregion methods

        #region callbacks

        #region overrides

        /// <summary>
        /// This mouse event was only added so that no events are passed through the ToolTip.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Marking the event handled keeps the click from bubbling to the parents of this
            // control.
            e.Handled = true;
            base.OnMouseLeftButtonDown(e);
        }

        #endregion overrides

        #region event handlers

        private void FlyoutBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The null check covers the case where the popup was already removed while IsOpen is
            // still true.
            if (IsOpen)
                UpdatePopupSize((Control)((Popup)Content)?.Child);
        }

        private static void OffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tooltip = (FlyoutBase)d;

            // Without a popup, CreatePopup picks up the offsets later.
            if (tooltip.Content is Popup popup)
            {
                popup.HorizontalOffset = tooltip.HorizontalOffset;
                popup.VerticalOffset = tooltip.VerticalOffset;
            }
        }

        #endregion event handlers

        #endregion callbacks

        #region properties

        #region public properties

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for the is flyout (tooltip) open dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(
                nameof(IsOpen),
                typeof(bool),
                typeof(FlyoutBase),
                new PropertyMetadata(false,
                    (o, e) =>
                    {
                        var validation = (FlyoutBase)o;

                        // Every change to IsOpen, from code, bindings or ToggleFlyoutCommand, goes
                        // through here.
                        if ((bool)e.NewValue)
                            validation.ShowFlyout();
                        else
                            validation.CloseFlyout();
                    }));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the key of the read-only is visible dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey _isTemporarilyHiddenPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(IsTemporarilyHidden),
                typeof(bool),
                typeof(FlyoutBase),
                new PropertyMetadata(false,
                    (o, e) =>
                    {
                        var flyout = (FlyoutBase)o;
                        flyout.IsTemporarilyHiddenChanged((bool)e.NewValue);
                    }));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for is visible dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTemporarilyHiddenProperty
            = _isTemporarilyHiddenPropertyKey.DependencyProperty;

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for auto hiding dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAutoHidingProperty =
            DependencyProperty.Register(
                nameof(IsAutoHiding),
                typeof(bool),
                typeof(FlyoutBase),
                new PropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for data context method dependency property.
        /// </summary>
        public static readonly DependencyProperty DataContextMethodProperty =
            DependencyProperty.Register(nameof(DataContextMethod), typeof(string), typeof(FlyoutBase),
                new UIPropertyMetadata(null));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for with delay dependency property.
        /// </summary>
        public static readonly DependencyProperty WithDelayProperty =
            DependencyProperty.Register(nameof(WithDelay), typeof(bool), typeof(FlyoutBase),
                new UIPropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for open to left side dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenToLeftSideProperty =
            DependencyProperty.Register(
                nameof(OpenToLeftSide),
                typeof(bool),
                typeof(FlyoutBase),
                new PropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for open to full width dependency property.
        /// </summary>
        public static readonly DependencyProperty OpenToFullWidthProperty =
            DependencyProperty.Register(nameof(OpenToFullWidth), typeof(bool), typeof(FlyoutBase),
                new UIPropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for horizontal offset dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register(nameof(HorizontalOffset), typeof(int), typeof(FlyoutBase),
                new UIPropertyMetadata(-10, OffsetChanged));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for vertical offset dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register(nameof(VerticalOffset), typeof(int), typeof(FlyoutBase),
                new UIPropertyMetadata(-11, OffsetChanged));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for place directly over control dependency property.
        /// </summary>
        public static readonly DependencyProperty PlaceDirectlyOverControlProperty =
            DependencyProperty.Register(nameof(PlaceDirectlyOverControl), typeof(bool), typeof(FlyoutBase),
                new UIPropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for popup animation dependency property.
        /// </summary>
        public static readonly DependencyProperty PopupAnimationProperty =
            DependencyProperty.Register(nameof(PopupAnimation), typeof(PopupAnimation), typeof(FlyoutBase),
                new UIPropertyMetadata(PopupAnimation.None));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for toggle flyout command dependency property.
        /// </summary>
        public static readonly DependencyProperty ToggleFlyoutCommandProperty =
            DependencyProperty.Register(
                nameof(ToggleFlyoutCommand),
                typeof(ICommand),
                typeof(FlyoutBase),
                new PropertyMetadata(null));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for stays open dependency property.
        /// </summary>
        public static readonly DependencyProperty StaysOpenProperty =
            DependencyProperty.Register(
                nameof(StaysOpen),
                typeof(bool),
                typeof(FlyoutBase),
                new UIPropertyMetadata(true));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for is closing on escape dependency property.
        /// </summary>
        public static readonly DependencyProperty IsClosingOnEscapeProperty =
            DependencyProperty.Register(
                nameof(IsClosingOnEscape),
                typeof(bool),
                typeof(FlyoutBase),
                new UIPropertyMetadata(false));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for is placed above dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPlacedAboveProperty =
            DependencyProperty.Register(
                nameof(IsPlacedAbove),
                typeof(bool),
                typeof(FlyoutBase),
                new UIPropertyMetadata(false));

        /// <summary>
        /// The <see cref="DependencyProperty"/> for the key of the read-only moved to left by dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey _movedToLeftByPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(MovedToLeftBy),
                typeof(double),
                typeof(FlyoutBase),
                new UIPropertyMetadata(0.0));

        /// <summary>
        ///  The <see cref="DependencyProperty"/> for moved to left by dependency property.
        /// </summary>
        public static readonly DependencyProperty MovedToLeftByProperty
            = _movedToLeftByPropertyKey.DependencyProperty;

        #region Flyout

        /// <summary>
        /// Gets or sets whether the flyout is open.
        /// </summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        /// <summary>
        /// Gets whether the open flyout is temporarily hidden.
        /// </summary>
        public bool IsTemporarilyHidden
        {
            get => (bool)GetValue(IsTemporarilyHiddenProperty);
            // Every change goes through IsTemporarilyHiddenChanged, which hides or reopens the
            // popup.
            internal set => SetValue(_isTemporarilyHiddenPropertyKey, value);
        }

        /// <summary>
        /// Indicates whether the flyout hides automatically.
        /// </summary>
        public bool IsAutoHiding
        {
            get => (bool)GetValue(IsAutoHidingProperty);
            set => SetValue(IsAutoHidingProperty, value);
        }

        /// <summary>
        /// The method name to get the data context object.
        /// </summary>
        public string DataContextMethod
        {
            get => (string)GetValue(DataContextMethodProperty);
            set => SetValue(DataContextMethodProperty, value);
        }

        /// <summary>
        /// Indicates whether to invoke the flyout with delay.
        /// </summary>
        public bool WithDelay
        {
            get => (bool)GetValue(WithDelayProperty);
            set => SetValue(WithDelayProperty, value);
        }

        /// <summary>
        /// Gets or sets whether to open the flyout to the left side instead of the right side.
        /// </summary>
        public bool OpenToLeftSide
        {
            get => (bool)GetValue(OpenToLeftSideProperty);
            set => SetValue(OpenToLeftSideProperty, value);
        }

        /// <summary>
        /// Indicates whether to open the flyout to the full width.
        /// </summary>
        public bool OpenToFullWidth
        {
            get => (bool)GetValue(OpenToFullWidthProperty);
            set => SetValue(OpenToFullWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the horizontal location to position the flyout.
        /// </summary>
        public int HorizontalOffset
        {
            get => (int)GetValue(HorizontalOffsetProperty);
            set => SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// Gets or sets the vertical location to position the flyout.
        /// </summary>
        public int VerticalOffset
        {
            get => (int)GetValue(VerticalOffsetProperty);
            set => SetValue(VerticalOffsetProperty, value);
        }

        /// <summary>
        /// Indicates whether to move the flyout directly over the controller or to the bottom of the controller.
        /// </summary>
        public bool PlaceDirectlyOverControl
        {
            get => (bool)GetValue(PlaceDirectlyOverControlProperty);
            set => SetValue(PlaceDirectlyOverControlProperty, value);
        }

        /// <summary>
        /// Gets or sets the animation with which the flyout should be displayed.
        /// </summary>
        public PopupAnimation PopupAnimation
        {
            get => (PopupAnimation)GetValue(PopupAnimationProperty);
            set => SetValue(PopupAnimationProperty, value);
        }

        /// <summary>
        /// Gets or sets the command for flip the flyout itself.
        /// </summary>
        public ICommand ToggleFlyoutCommand
        {
            get => (ICommand)GetValue(ToggleFlyoutCommandProperty);
            set => SetValue(ToggleFlyoutCommandProperty, value);
        }

        /// <summary>
        /// Gets indicates whether the flyout itself should stay open after it got the focus.
        /// </summary>
        public bool StaysOpen
        {
            get => (bool)GetValue(StaysOpenProperty);
            set => SetValue(StaysOpenProperty, value);
        }

        /// <summary>
        /// Indicates whether to close the flyout when escape is pressed.
        /// </summary>
        public bool IsClosingOnEscape
        {
            get => (bool)GetValue(IsClosingOnEscapeProperty);
            set => SetValue(IsClosingOnEscapeProperty, value);
        }

        /// <summary>
        /// Indicates whether to open the flyout above the control and is visible.
        /// </summary>
        public bool IsPlacedAbove
        {
            // Set from UpdatePositionInformation while the popup is open, so a value set from
            // outside is overwritten then.
            get => (bool)GetValue(IsPlacedAboveProperty);
            set => SetValue(IsPlacedAboveProperty, value);
        }

        /// <summary>
        /// Indicates the distance to be moved from target to left.
        /// </summary>
        public double MovedToLeftBy => (double)GetValue(MovedToLeftByProperty);

        #endregion Flyout

        #endregion public properties

        #region protected properties

        /// <summary>
        /// Gets the indication of detaching the current content before removing it from the visual tree.
        /// </summary>
        protected bool KeepContentAfterClose { get; set; }

        #endregion protected properties

        #endregion properties
    }
}
