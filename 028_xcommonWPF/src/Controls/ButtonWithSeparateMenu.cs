/*
 * A split button: a main Button that raises Click, and a ToggleButton that either opens the
 * control's ContextMenu beneath it or raises MenuClick. Both parts are found by name in
 * OnApplyTemplate, and a missing part just leaves its events unwired. The menu opens on preview
 * mouse-down or Enter/Space only when MenuCommand is null; _isMenuOpen and the menu's Closed
 * handler keep the toggle's checked state in step with the menu. Right-click opening of the
 * context menu is suppressed, so the menu appears only through the menu button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace x.common.WPF.Controls
{
    [TemplatePart(Name="PART_MainButton", Type = typeof(Button))]
    [TemplatePart(Name="PART_MenuButton", Type = typeof(ToggleButton))]
    public class ButtonWithSeparateMenu : System.Windows.Controls.Control
    {
        /// <summary>
        /// Raised with this control as sender, passing on the inner button's event args.
        /// </summary>
        public event RoutedEventHandler Click;
        public event RoutedEventHandler MenuClick;

        private Button _mainButton;
        private ToggleButton _menuButton; 
        
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(
                "Content",
                typeof(object),
                typeof(ButtonWithSeparateMenu),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsDefaultProperty =
            DependencyProperty.Register(
                "IsDefault",
                typeof(bool),
                typeof(ButtonWithSeparateMenu),
                new UIPropertyMetadata(false));



        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter",
                typeof(object),
                typeof(ButtonWithSeparateMenu),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty =
           DependencyProperty.Register("Command",
               typeof(ICommand),
               typeof(ButtonWithSeparateMenu),
               new UIPropertyMetadata(null));

        public static readonly DependencyProperty MenuCommandProperty =
           DependencyProperty.Register("MenuCommand",
               typeof(ICommand),
               typeof(ButtonWithSeparateMenu),
               new UIPropertyMetadata(null));

        static ButtonWithSeparateMenu()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonWithSeparateMenu), new FrameworkPropertyMetadata(typeof(ButtonWithSeparateMenu)));
        }

        public object Content
        {
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsDefault
        {
            get { return (bool)GetValue(IsDefaultProperty); }
            set { SetValue(IsDefaultProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public ICommand MenuCommand
        {
            get { return (ICommand)GetValue(MenuCommandProperty); }
            set { SetValue(MenuCommandProperty, value); }
        }

      
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are looked up with "as", so a template without them gives null and the checks
            // below skip wiring that part.
            _mainButton = GetTemplateChild("PART_MainButton") as Button;
            _menuButton = GetTemplateChild("PART_MenuButton") as ToggleButton;

            if (_menuButton != null)
            {
                _menuButton.PreviewMouseLeftButtonDown += MenuButton_PreviewMouseLeftButtonDown;
                _menuButton.PreviewKeyDown += MenuButton_PreviewKeyDown;
                _menuButton.Click += MenuButton_Click;
            }

            if (_mainButton != null)
            {
                _mainButton.Click += MainButton_Click;
            }
        }

        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            // The toggle is reset to unchecked on every click before MenuClick is raised.
            _menuButton.IsChecked = false;

            MenuClick?.Invoke(this, e);
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(this, e);
        }

        /// <summary>
        /// Preview handlers run before the toggle handles the press; with a MenuCommand set they do
        /// nothing and the press goes through as a normal click.
        /// </summary>
        private void MenuButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MenuCommand == null)
            {
                OpenMenu();
            }
        }

        private void MenuButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter and Space are handled here so the keyboard can open the menu the same way the
            // mouse does.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (MenuCommand == null)
                {
                    OpenMenu();
                }
            }
        }

        private void OpenMenu()
        {
            // Guarded by _isMenuOpen so a press while the menu is open neither reopens it nor
            // subscribes Closed a second time; with no ContextMenu nothing happens.
            if (!_isMenuOpen)
            {
                if (ContextMenu != null)
                {
                    _menuButton.IsChecked = true;
                    // Placement is set on each open and anchored under this whole control rather
                    // than under the toggle alone.
                    ContextMenu.Placement = PlacementMode.Bottom;
                    ContextMenu.PlacementTarget = this;
                    _menuButton.IsChecked = true;

                    ContextMenu.Closed += ContextMenuOnClosed;
                    ContextMenu.IsOpen = true;

                    _isMenuOpen = true;
                }
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Suppress the context menu - it will be controlled by the left mouse click
            e.Handled = true;
            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// Unsubscribes itself so each open leaves exactly one Closed handler, and clears the flag
        /// so the next press can open the menu again.
        /// </summary>
        private void ContextMenuOnClosed(object sender, RoutedEventArgs routedEventArgs)
        {
            _isMenuOpen = false;

            ((ContextMenu) sender).Closed -= ContextMenuOnClosed;

            _menuButton.IsChecked = false;
        }



        private bool _isMenuOpen;

        public bool HasValidationError
        {
            get => (bool)GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }
        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.Register(
                "HasValidationError",
                typeof(bool),
                typeof(ButtonWithSeparateMenu),
                new FrameworkPropertyMetadata(false));
        
        public string ValidationErrorToolTip
        {
            get => (string)GetValue(ValidationErrorToolTipProperty);
            set => SetValue(ValidationErrorToolTipProperty, value);
        }

        public static readonly DependencyProperty ValidationErrorToolTipProperty =
            DependencyProperty.Register(
                "ValidationErrorToolTip",
                typeof(string),
                typeof(ButtonWithSeparateMenu),
                new UIPropertyMetadata(null));
    }

}
