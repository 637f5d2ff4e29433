using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// A button which indicates -and enables to show- the availability of something when its TextField is focused (see <see cref="IsMouseOverTextField"/>)
    /// </summary>
    public class ValueSelectionButton : Control
    {
        public const int NeededSpaceInTextBox = 16; //We need a special value there because it's just a magic number that doesn't belong to the button.
        //I tried to define it by a MsTextBox's content margin but then there'll be space to the left of the button and the percentages don't fit anymore.

        static ValueSelectionButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ValueSelectionButton), new FrameworkPropertyMetadata(typeof(ValueSelectionButton)));
        }

        #region Dependency Properties

        public static readonly DependencyProperty IsMouseOverTextFieldProperty = DependencyProperty.Register(
            nameof(IsMouseOverTextField),
            typeof(bool),
            typeof(ValueSelectionButton),
            new PropertyMetadata(false));

        /// <summary>
        /// Whether the button reacts. Should be bound to a TextField's IsMouseOver property.
        /// </summary>
        public bool IsMouseOverTextField
        {
            get { return (bool)GetValue(IsMouseOverTextFieldProperty); }
            set { SetValue(IsMouseOverTextFieldProperty, value); }
        }

        public static readonly DependencyProperty FlyoutProperty = DependencyProperty.Register(
            nameof(Flyout),
            typeof(FlyoutBase),
            typeof(ValueSelectionButton),
            new PropertyMetadata(null));

        /// <summary>
        /// The flyout which is shown when the button gets pressed. Set this from general UI logic on setup.
        /// </summary>
        public FlyoutBase Flyout
        {
            get { return (FlyoutBase)GetValue(FlyoutProperty); }
            set { SetValue(FlyoutProperty, value); }
        }

        #endregion //Dependency Properties

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //x:Name within template isn't set before applying the template so we have to do it this way

            if (GetTemplateChild("PART_Button") is ToggleButton button)
            {
                // Checking the toggle moves focus to the closest enclosing MultipleInOnePanel
                // found by walking up the visual parents.
                button.Checked += (o, e) => FocusHelper.SetFocusTo(this.GetVisualParent<MultipleInOnePanel>(false));
            }
        }
    }
}
