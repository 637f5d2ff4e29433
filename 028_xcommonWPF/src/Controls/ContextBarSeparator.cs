namespace x.common.WPF.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// A vertical line separting buttons
    /// </summary>
    public class ContextBarSeparator : Separator
    {
        /// <summary>
        /// Identifies the ForSingleSelection dependency property.
        /// </summary>
        public static readonly DependencyProperty ForSingleSelectionProperty = DependencyProperty.Register(
            "ForSingleSelection", 
            typeof(bool), 
            typeof(ContextBarSeparator), 
            new UIPropertyMetadata(true));
 
        /// <summary>
        /// Identifies the ForMultipleSelection dependency property.
        /// </summary>
        public static readonly DependencyProperty ForMultipleSelectionProperty = DependencyProperty.Register(
            "ForMultipleSelection", 
            typeof(bool), 
            typeof(ContextBarSeparator), 
            new UIPropertyMetadata(true));
 
        /// <summary>
        /// Initializes static members of the <see cref="ContextBarSeparator"/> class. Static constructor.
        /// </summary>
        static ContextBarSeparator()
        {
            // Points the default style lookup at this type so the theme's ContextBarSeparator
            // style is used instead of the plain Separator style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ContextBarSeparator), new FrameworkPropertyMetadata(typeof(ContextBarSeparator)));
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether button is for single selection eg press, open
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
        /// Override this method to return an appropriate automation peer for this type, if applicable.
        /// </summary>
        /// <returns>No automation peer.</returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null keeps separators out of the automation tree, so screen readers and UI
            // tests skip them.
            return null;
        }
    }
}
