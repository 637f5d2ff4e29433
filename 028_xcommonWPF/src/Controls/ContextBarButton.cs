namespace x.common.WPF.Controls
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    using x.common.WPF.Controls.Automation;

    /// <summary>
    /// A button that fit in ContextBar
    /// </summary>
    public class ContextBarButton : Button
    {
        /// <summary>
        /// Identifies the ImageSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", 
            typeof(ImageSource), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Identifies the ImageSize dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSizeProperty = DependencyProperty.Register(
            "ImageSize", 
            typeof(double), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(16.0));

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", 
            typeof(string), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the PreText dependency property.
        /// </summary>
        public static readonly DependencyProperty PreTextProperty = DependencyProperty.Register(
            "PreText",
            typeof(string),
            typeof(ContextBarButton),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the ForSingleSelection dependency property.
        /// </summary>
        public static readonly DependencyProperty ForSingleSelectionProperty = DependencyProperty.Register(
            "ForSingleSelection", 
            typeof(bool), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(true));

        /// <summary>
        /// Identifies the ForMultipleSelection dependency property.
        /// </summary>
        public static readonly DependencyProperty ForMultipleSelectionProperty = DependencyProperty.Register(
            "ForMultipleSelection", 
            typeof(bool), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(true));

        /// <summary>
        /// Identifies the DisabledToolTip dependency property.
        /// </summary>
        public static readonly DependencyProperty DisabledToolTipProperty = DependencyProperty.Register(
            "DisabledToolTip",
            typeof(object),
            typeof(ContextBarButton),
            new PropertyMetadata(
                null, 
                (obj, ev) =>
                {
                    // The callback is static, so the instance comes from the sender; the tooltip
                    // is recomputed whenever this value changes.
                    if (obj is ContextBarButton button)
                    {
                        button.UpdateToolTip();
                    }
                }));

        /// <summary>
        /// Identifies the EnabledToolTip dependency property.
        /// </summary>
        public static readonly DependencyProperty EnabledToolTipProperty = DependencyProperty.Register(
            "EnabledToolTip",
            typeof(object),
            typeof(ContextBarButton),
            new PropertyMetadata(
                null, 
                (obj, ev) =>
                {
                    // Same as the disabled tooltip: any change to the enabled tooltip re-runs the
                    // tooltip selection for this instance.
                    if (obj is ContextBarButton button)
                    {
                        button.UpdateToolTip();
                    }
                }));

        /// <summary>
        /// Identifies the IsMenuButton dependency property.
        /// </summary>
        public static readonly DependencyProperty IsMenuButtonProperty = DependencyProperty.Register(
            "IsMenuButton", 
            typeof(bool), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the Importance dependency property.
        /// </summary>
        public static readonly DependencyProperty ImportanceProperty = DependencyProperty.Register(
            "Importance", 
            typeof(int), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(0));

        /// <summary>
        /// Identifies the IsPlainLink dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPlainLinkProperty = DependencyProperty.Register(
            "IsPlainLink", 
            typeof(bool), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the IsButtonWithSeparateMenu dependency property.
        /// </summary>
        public static readonly DependencyProperty IsButtonWithSeparateMenuProperty = DependencyProperty.Register(
            "IsButtonWithSeparateMenu", 
            typeof(bool), 
            typeof(ContextBarButton), 
            new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the SeparateMenuToolTip dependency property.
        /// </summary>
        public static readonly DependencyProperty SeparateMenuToolTipProperty = DependencyProperty.Register(
            "SeparateMenuToolTip",
            typeof(object),
            typeof(ContextBarButton),
            new PropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// _isCollapsed flag holding information if the button is collapsed, and should use ToolTip if enabled.
        /// </summary>
        private bool _isCollapsed;

        /// <summary>
        /// flag used for holding information about context menu of the button.
        /// needed to check if the context menu reopen after selecting different instance of the button
        /// </summary>
        private bool _isContextMenuOpen;

        /// <summary>
        /// Initializes static members of the <see cref="ContextBarButton"/> class. 
        /// Static constructor
        /// </summary>
        static ContextBarButton()
        {
            // Points the default style lookup at this type so the theme's ContextBarButton style
            // and template are used instead of the plain Button style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextBarButton), new FrameworkPropertyMetadata(typeof(ContextBarButton)));
        }

        /// <summary>
        /// Updates ToolTip
        /// </summary>
        private void UpdateToolTip()
        {
            // The tooltip follows the enabled state: EnabledToolTip when enabled, DisabledToolTip
            // when disabled, and nothing if the matching one is null.
            object toolTip = null;
            if (this.IsEnabled && EnabledToolTip != null)
            {
                toolTip = EnabledToolTip;
            }
            else if (!this.IsEnabled && DisabledToolTip != null)
            {
                toolTip = DisabledToolTip;
            }

            // A tooltip that is null or an empty string counts as no tooltip; non-string content
            // such as a UI element is never replaced.
            string stringToolTip = toolTip as string;
            // Only a collapsed button falls back to its Text, because collapsing hides the text
            // and the tooltip is the only place it is still visible.
            if ((toolTip == null || (stringToolTip != null && stringToolTip.Length == 0)) && IsCollapsed)
            {
                toolTip = Text;
            }

            // Null is assigned too, so a tooltip left over from an earlier state or from
            // collapsing is cleared.
            this.ToolTip = toolTip;
        }

        /// <summary>
        /// Setup template
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The separate menu area is optional in the template; without a Border named
            // PART_SeparateMenu the button has no separate menu trigger.
            if (this.GetTemplateChild("PART_SeparateMenu") is Border border)
            {
                // Handled on the preview phase so a click on the menu area is dealt with before
                // the button's own click handling.
                border.PreviewMouseLeftButtonDown += (o, e) =>
                    {
                        // A click while the menu is open is swallowed instead of reopening it, so
                        // that click just lets the menu close.
                        if (this._isContextMenuOpen)
                        {
                            e.Handled = true;
                        }
                        else
                        {
                            this.ShowContextMenu();
                        }
                    };
            }
        }

        /// <summary>
        /// Gets or sets the image source on the left
        /// </summary>
        [System.ComponentModel.Category("Content")]
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(ImageSourceProperty);
            }

            set
            {
                this.SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the size of image.
        /// </summary>
        [System.ComponentModel.Category("Content")]
        public double ImageSize
        {
            get
            {
                return (double)this.GetValue(ImageSizeProperty);
            }

            set
            {
                this.SetValue(ImageSizeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text on the left
        /// </summary>
        [System.ComponentModel.Category("Content")]
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }

            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the pre text eg: PHX |
        /// </summary>
        [System.ComponentModel.Category("Content")]
        public string PreText
        {
            get
            {
                return (string)this.GetValue(PreTextProperty);
            }

            set
            {
                this.SetValue(PreTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether button is for single character selected eg press, open
        /// </summary>
        public bool ForSingleSelection
        {
            get
            {
                return (bool)this.GetValue(ForSingleSelectionProperty);
            }

            set
            {
                this.SetValue(ForSingleSelectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the character is for multiple character selection eg print
        /// </summary>
        public bool ForMultipleSelection
        {
            get
            {
                return (bool)this.GetValue(ForMultipleSelectionProperty);
            }

            set
            {
                this.SetValue(ForMultipleSelectionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets tooltip for DisabledToolTip.
        /// </summary>
        public object DisabledToolTip
        {
            get
            {
                return this.GetValue(DisabledToolTipProperty);
            }

            set
            {
                this.SetValue(DisabledToolTipProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets tooltip for EnabledToolTip.
        /// </summary>
        public object EnabledToolTip
        {
            get
            {
                return this.GetValue(EnabledToolTipProperty);
            }

            set
            {
                this.SetValue(EnabledToolTipProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsMenuButton.
        /// </summary>
        public bool IsMenuButton
        {
            get
            {
                return (bool)this.GetValue(IsMenuButtonProperty);
            }

            set
            {
                this.SetValue(IsMenuButtonProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsButtonWithSeparateMenu.
        /// </summary>
        public bool IsButtonWithSeparateMenu
        {
            get
            {
                return (bool)this.GetValue(IsButtonWithSeparateMenuProperty);
            }

            set
            {
                this.SetValue(IsButtonWithSeparateMenuProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets tooltip for SeparateMenuToolTip.
        /// </summary>
        public object SeparateMenuToolTip
        {
            get => this.GetValue(SeparateMenuToolTipProperty);
            set => this.SetValue(SeparateMenuToolTipProperty, value);
        }

        /// <summary>
        /// Gets or sets the importance which is 1 to 4.
        /// </summary>
        public int Importance
        {
            get
            {
                return (int)this.GetValue(ImportanceProperty);
            }

            set
            {
                this.SetValue(ImportanceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsPlainLink.
        /// </summary>
        public bool IsPlainLink
        {
            get
            {
                return (bool)this.GetValue(IsPlainLinkProperty);
            }

            set
            {
                this.SetValue(IsPlainLinkProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the _isCollapsed flag holding information if the button is collapsed, and should use ToolTip if enabled.
        /// </summary>
        internal bool IsCollapsed
        {
            get
            {
                return this._isCollapsed;
            }

            set
            {
                // The field is set before the tooltip update because UpdateToolTip reads
                // IsCollapsed to decide whether Text is used.
                this._isCollapsed = value;
                this.UpdateToolTip();
            }
        }

        /// <summary>
        /// Gets or sets index, to later figure out how to collapse buttons of equal importance.
        /// </summary>
        public int VisibleButtonIndex { get; internal set; }

        /// <inheritdoc/>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // The base call runs first, so normal button click behaviour still happens before the
            // menu opens.
            base.OnMouseLeftButtonDown(e);
            if (this.IsMenuButton)
            {
                // While the menu is open the press is marked handled so it does not immediately
                // reopen the menu it is closing.
                if (this._isContextMenuOpen)
                {
                    e.Handled = true;
                }
                else
                {
                    this.ShowContextMenu();
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Alt+Down arrives as a system key, so SystemKey is checked rather than Key; this
            // works for both menu button kinds.
            if (e.SystemKey == System.Windows.Input.Key.Down &&
                e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt &&
                this.ContextMenu != null &&
                (this.IsMenuButton || this.IsButtonWithSeparateMenu))
            {
                this.ShowContextMenu();
                e.Handled = true;
            }
            // Enter, Return and Space open the menu only for a pure menu button; a button with a
            // separate menu keeps its normal activation on these keys.
            if ((e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space) && 
                this.ContextMenu != null && 
                this.IsMenuButton)
            {
                this.ShowContextMenu();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Show context menu.
        /// </summary>
        private void ShowContextMenu()
        {
            // With no ContextMenu set this does nothing and the open flag stays false.
            if (this.ContextMenu != null)
            {
                // The flag is set before opening so clicks that arrive while the menu is showing
                // are ignored by the mouse handlers.
                this._isContextMenuOpen = true;
                // Subscribed on every open and removed again in ContextMenuClosed, so exactly one
                // handler is attached per open.
                this.ContextMenu.Closed += this.ContextMenuClosed;
                // Placement is set each time because the same ContextMenu may have been shown
                // elsewhere since the last open.
                this.ContextMenu.Placement = PlacementMode.Bottom;
                this.ContextMenu.PlacementTarget = this;
                this.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Open flag is updated on context menu close.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">click event arguments.</param>
        private void ContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // If ContextMenu was replaced or cleared while open, the handler cannot be removed
            // here, but the flag is still reset.
            if (this.ContextMenu != null)
            {
                this.ContextMenu.Closed -= this.ContextMenuClosed;
            }

            this._isContextMenuOpen = false;
        }

        /// <summary>
        /// OnPropertyChanged used for catching when value for IsEnabled property changes.
        /// </summary>
        /// <param name="e">a dependency property changed event args.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // IsEnabled has no change callback of its own here, so the override is where the
            // enabled/disabled tooltip switch is caught.
            if (e.Property == IsEnabledProperty)
            {
                this.UpdateToolTip();
            }

            base.OnPropertyChanged(e);
        }

        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ContextBarButtonAutomationPeer(this);
        }
    }
}
