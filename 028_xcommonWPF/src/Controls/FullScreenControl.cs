/*
 * Swaps a window's whole content in and out of a full-screen host when IsFullScreen changes.
 * Turning it on replaces the hosting window's content with a new FullScreenMaximizedContainer and
 * hands the previous content to it. It also points the template's VisualChildSource at that
 * container and, depending on FullScreenMode, removes the window chrome and/or maximizes the
 * window, saving what it changed. Turning it off puts the saved content back and restores only the
 * window settings that were saved. If the control is not yet inside a window, the switch waits
 * until Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Wraps around the most top visual parent and puts it on a maximized window when enabled.
    /// </summary>
    public class FullScreenControl : ContentControl
    {
        /// <summary>
        /// Read only when entering full screen. Leaving full screen restores from the saved values,
        /// not from this mode.
        /// </summary>
        public static readonly DependencyProperty FullScreenModeProperty = DependencyProperty.Register(
            nameof(FullScreenMode),
            typeof(FullScreenModeEnum),
            typeof(FullScreenControl),
            new PropertyMetadata(FullScreenModeEnum.FillScreen));

        public FullScreenModeEnum FullScreenMode
        {
            get { return (FullScreenModeEnum)GetValue(FullScreenModeProperty); }
            set { SetValue(FullScreenModeProperty, value); }
        }

        public static readonly DependencyProperty HasToggleButtonProperty = DependencyProperty.Register(
            nameof(HasToggleButton),
            typeof(bool),
            typeof(FullScreenControl),
            new PropertyMetadata(true));

        public bool HasToggleButton
        {
            get { return (bool)GetValue(HasToggleButtonProperty); }
            set { SetValue(HasToggleButtonProperty, value); }
        }

        public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register(
            nameof(ToggleButtonStyle),
            typeof(Style),
            typeof(FullScreenControl),
            new PropertyMetadata(null));

        public Style ToggleButtonStyle
        {
            get { return (Style)GetValue(ToggleButtonStyleProperty); }
            set { SetValue(ToggleButtonStyleProperty, value); }
        }

        public static readonly DependencyProperty ToggleButtonMarginProperty = DependencyProperty.Register(
            nameof(ToggleButtonMargin),
            typeof(Thickness),
            typeof(FullScreenControl),
            new PropertyMetadata(default(Thickness)));

        public Thickness ToggleButtonMargin
        {
            get { return (Thickness)GetValue(ToggleButtonMarginProperty); }
            set { SetValue(ToggleButtonMarginProperty, value); }
        }

        /// <summary>
        /// Every change runs IsFullScreenChanged, which does the actual window swap. The default
        /// false means the control starts in normal mode.
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty = DependencyProperty.Register(
            nameof(IsFullScreen),
            typeof(bool),
            typeof(FullScreenControl),
            new PropertyMetadata(false, (o, e) => ((FullScreenControl)o).IsFullScreenChanged(e)));

        /// <summary>
        /// Pointing the default style key at this type makes the theme style for FullScreenControl
        /// apply, and that template is where PART_VisualChildSource is looked up.
        /// </summary>
        static FullScreenControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FullScreenControl), new FrameworkPropertyMetadata(typeof(FullScreenControl)));
        }

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        /// <summary>
        /// Blocks re-entrant switching while a switch is in progress. It is cleared in finally so
        /// that an exception in ToFullScreen or FromFullScreen does not leave every later change
        /// ignored.
        /// </summary>
        private bool _isChangingFullScreenMode;

        private void IsFullScreenChanged(DependencyPropertyChangedEventArgs e)
        {
            if (!_isChangingFullScreenMode)
            {
                try
                {
                    _isChangingFullScreenMode = true;
                    var oldValue = (bool)e.OldValue;
                    var newValue = (bool)e.NewValue;

                    if (oldValue != newValue)
                    {
                        if (newValue)
                        {
                            ToFullScreen();
                        }
                        else
                        {
                            FromFullScreen();
                        }
                    }
                }
                finally
                {
                    _isChangingFullScreenMode = false;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Stays null if the template has no such part; both switch methods check for null
            // before using it.
            _visualChildSource = GetTemplateChild("PART_VisualChildSource") as VisualChildSource;
        }

        /// <summary>
        /// Non-null exactly while full screen is active. OnLoadedToFullScreen and FromFullScreen
        /// use it to tell whether the switch really happened.
        /// </summary>
        private FullScreenMaximizedContainer _maximizedContainer;
        /// <summary>
        /// Null means the window state was never captured, so FromFullScreen leaves it alone. Only
        /// FillMaximizedWindow and FillScreen capture it.
        /// </summary>
        private WindowState? _originalWindowState;
        /// <summary>
        /// Null means the window style was never captured; only FillScreen captures it.
        /// </summary>
        private WindowStyle? _originalWindowStyle;
        private VisualChildSource _visualChildSource;

        private void ToFullScreen()
        {
            var window = Window.GetWindow(this);
            // Window.GetWindow returns null while the control is not in a window's tree, for
            // example when IsFullScreen is set in XAML before the control is loaded.
            if (window == null)
            {
                // Not attached to a window yet; switch once the control is loaded.
                Loaded -= OnLoadedToFullScreen;
                // Removing before adding keeps a single subscription even if IsFullScreen is
                // switched on several times before the control loads.
                Loaded += OnLoadedToFullScreen;
                return;
            }
            // The cast throws if the window content is not a UIElement, for example a plain data
            // object shown through a template.
            var originalWindowContent = (UIElement)window.Content;

            _maximizedContainer = new FullScreenMaximizedContainer();
            // Assigning the container detaches the original content from the window, so the
            // content is free to be handed to the container two lines below.
            window.Content = _maximizedContainer;

            if (_visualChildSource != null)
            {
                _visualChildSource.Target = _maximizedContainer;
            }
            _maximizedContainer.OriginalWindowContent = originalWindowContent;


            // FillScreen additionally hides the title bar and border, so the maximized window
            // shows content only.
            if (FullScreenMode == FullScreenModeEnum.FillScreen)
            {
                _originalWindowStyle = window.WindowStyle;
                window.WindowStyle = WindowStyle.None;
            }

            // FillWindow matches neither branch, so it only swaps the content and leaves the
            // window's state and style as they were.
            if (FullScreenMode == FullScreenModeEnum.FillMaximizedWindow
                || FullScreenMode == FullScreenModeEnum.FillScreen)
            {
                _originalWindowState = window.WindowState;
                window.WindowState = WindowState.Maximized;
            }
        }

        private void OnLoadedToFullScreen(object sender, RoutedEventArgs e)
        {
            // A one-shot handler: it unsubscribes before doing anything. IsFullScreen may have
            // been set back to false before the control loaded, and _maximizedContainer is already
            // set if another path switched first, so both are checked.
            Loaded -= OnLoadedToFullScreen;
            if (IsFullScreen && _maximizedContainer == null)
            {
                ToFullScreen();
            }
        }

        private void FromFullScreen()
        {
            // Returns early when no switch happened, for example when IsFullScreen went true and
            // back to false before the control loaded.
            if (_maximizedContainer == null)
            {
                return;
            }
            var window = Window.GetWindow(this);
            var originalWindowContent = _maximizedContainer.OriginalWindowContent;
            // Clearing the container's reference first releases the content before it becomes the
            // window's content again.
            _maximizedContainer.OriginalWindowContent = null;
            window.Content = originalWindowContent;
            if (_visualChildSource != null)
            {
                _visualChildSource.Target = null;
            }
            _maximizedContainer = null;

            // Restores only the values that were captured. Because the fields are not cleared
            // here, they keep their last captured values.
            if (_originalWindowState != null)
            {
                window.WindowState = _originalWindowState.Value;
            }
            if (_originalWindowStyle != null)
            {
                window.WindowStyle = _originalWindowStyle.Value;
            }
        }

        /// <summary>
        /// FillWindow only swaps the content; FillMaximizedWindow also maximizes the window;
        /// FillScreen also maximizes it and removes its chrome.
        /// </summary>
        public enum FullScreenModeEnum
        {
            FillWindow,
            FillMaximizedWindow,
            FillScreen,
        }
    }
}
