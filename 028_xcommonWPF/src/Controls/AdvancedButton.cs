using System.Windows;
using System.Windows.Automation.Peers;

using x.common.WPF.Controls.Internal;
using x.common.WPF.Controls.Validation;

#nullable enable

namespace x.common.WPF.Controls
{
    public class AdvancedButton : BaseButton
    {
        /// <summary>
        /// The default button width.
        /// </summary>
        /// <remarks>
        /// See Microsoft Windows Guidelines for Visual Design, Buttons Guidelines.
        /// </remarks>
        private const int DefaultButtonWidth = 88;

        /// <summary>
        /// The space reserved for the validation icon, e.g. the value of the 'Margin' property in the current Default- and
        /// SecondaryButtonStyle templates.
        /// </summary>
        private const int ReservedSpaceForValidationIcon = 20;

        /// <summary>
        /// Non-null only while HasValidationError is true. HasValidationErrorChanged creates and
        /// removes it.
        /// </summary>
        private ValidationIconAdorner? _validationIconAdorner;

        /// <summary>
        /// Identifies the <see cref="HasValidationError"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasValidationErrorProperty =
            DependencyProperty.Register(
                nameof(HasValidationError),
                typeof(bool),
                typeof(AdvancedButton),
                new FrameworkPropertyMetadata(
                    false,
                    HasValidationErrorChanged
                )
            );


        /// <summary>
        /// Identifies the <see cref="ValidationErrorToolTip"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationErrorToolTipProperty = DependencyProperty.Register(
            nameof(ValidationErrorToolTip), typeof(string), typeof(AdvancedButton), new UIPropertyMetadata(null, ValidationErrorToolTipChanged));


        /// <summary>
        /// Selects the theme style keyed by AdvancedButton rather than the style key it would
        /// otherwise inherit from BaseButton.
        /// </summary>
        static AdvancedButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedButton),
                new FrameworkPropertyMetadata(typeof(AdvancedButton)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control contains a validation error. 
        /// </summary>
        public bool HasValidationError
        {
            get => (bool)GetValue(HasValidationErrorProperty);
            set => SetValue(HasValidationErrorProperty, value);
        }

        public string? ValidationErrorToolTip
        {
            get => (string?)GetValue(ValidationErrorToolTipProperty);
            set => SetValue(ValidationErrorToolTipProperty, value);
        }

        /// <summary>
        /// Only updates an adorner that already exists. When there is none,
        /// HasValidationErrorChanged copies the text over when it creates the adorner.
        /// </summary>
        private static void ValidationErrorToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (AdvancedButton)d;

            if (button._validationIconAdorner != null)
            {
                button._validationIconAdorner.ToolTip = button.ValidationErrorToolTip;
            }
        }


        /// <summary>
        /// Identifies the <see cref="ValidationIconFits"/> dependency property key.
        /// </summary>
        private static readonly DependencyPropertyKey ValidationIconFitsPropertyKey =
            DependencyProperty.RegisterReadOnly(
                nameof(ValidationIconFits),
                typeof(bool),
                typeof(AdvancedButton),
                new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Identifies the <see cref="ValidationIconFits"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValidationIconFitsProperty =
            ValidationIconFitsPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets a value indicating whether there's enough room for the button's validation error icon.
        /// </summary>
        public bool ValidationIconFits
        {
            get => (bool)GetValue(ValidationIconFitsProperty);
        }

        /// <summary>
        /// Recomputes ValidationIconFits on every measure pass from the desired size. With 88 and
        /// 20 the limit is 68, so a width of 68 gives true and a width of 69 gives false.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);

            // check if the control is smaller than the default button width minus the reserved icon space
            var validationIconFits = size.Width <= (DefaultButtonWidth - ReservedSpaceForValidationIcon);
            // Set through the private key because the property is read-only to everyone else.
            SetValue(ValidationIconFitsPropertyKey, validationIconFits);

            return size;
        }

        /// <summary>
        /// Handles the change of the <see cref="HasValidationError"/> property.
        /// </summary>
        /// <param name="d">
        /// The dependency object.
        /// </param>
        /// <param name="e">
        /// The property change arguments.
        /// </param>
        private static void HasValidationErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (AdvancedButton)d;

            if (button.HasValidationError)
            {
                // This check keeps a single adorner per button, even if the callback runs again
                // with true.
                if (button._validationIconAdorner == null)
                {
                    button._validationIconAdorner = ValidationIconAdorner.Create(button);
                    // Copied here because ValidationErrorToolTipChanged skips the update while no
                    // adorner exists.
                    button._validationIconAdorner.ToolTip = button.ValidationErrorToolTip;
                }
            }
            else
            {
                if (button._validationIconAdorner != null)
                {
                    ValidationIconAdorner.Remove(button._validationIconAdorner);
                    // Cleared so that the next true value creates a new adorner.
                    button._validationIconAdorner = null;
                }
            }
        }
    }
}
