/*
 * A text box that merges errors from a pluggable string validator with one custom error string and
 * shows them through a validation adorner. Edits feed the validated property's ImmediateValue from
 * CurrentText and its Value from FinalText; when its errors or CustomValidationError change,
 * UpdateValidationErrors hands the merged list to the adorner, whose callback publishes it as
 * ValidationErrors and HasValidationErrors.
 */
using System;
using System.Linq;
using System.Windows;
using x.common.WPF.Controls.Internal;
using x.common.WPF.Controls.Primitives;
using x.common.WPF.Interfaces;
using x.common.WPF.Validation;
using x.common.WPF.Tools;
using x.common.Net.Extensions;

namespace x.common.WPF.Controls
{
    public class AdvancedTextBox : BaseTextBox, IAdvancedValidationControl
    {
        private readonly ValidationAdorner _validationAdorner;

        public AdvancedTextBox()
            : base()
        {
            // The callback is the only writer of the two error properties; errors must be non-null
            // because Length is read.
            _validationAdorner = ValidationAdorner.Create(this, 
                (errors) =>
                {
                    SetCurrentValue(ValidationErrorsProperty, errors);
                    SetCurrentValue(HasValidationErrorsProperty, errors.Length > 0);
                }
                );
        }

        static AdvancedTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedTextBox), new FrameworkPropertyMetadata(typeof(AdvancedTextBox)));
        }

        /// <summary>
        /// Without a validated property or its errors, the adorner gets a one-element array holding
        /// CustomValidationError as it stands; with an empty custom error it gets the validator's
        /// errors alone; otherwise both, combined with And.
        /// </summary>
        private void UpdateValidationErrors()
        {
            if (_validatedProperty == null || _validatedProperty.ValidationErrors == null)
            {
                _validationAdorner.SetCustomValidationErrors(new string[] { CustomValidationError });
            }
            else if (string.IsNullOrEmpty(CustomValidationError))
            {
                _validationAdorner.SetCustomValidationErrors(_validatedProperty.ValidationErrors);
            }
            else
            {
                _validationAdorner.SetCustomValidationErrors(_validatedProperty.ValidationErrors.And(CustomValidationError).ToArray());
            }
        }

        private void UpdateValidateWithBubble()
        {
            _validationAdorner.ValidateWithBubbleChanged();
        }

        public static readonly DependencyProperty ValidateWithBubbleProperty =
            DependencyProperty.Register("ValidateWithBubble", typeof(bool), typeof(AdvancedTextBox), new UIPropertyMetadata(true, (o, e) => ((AdvancedTextBox)o).UpdateValidateWithBubble()));

        public bool ValidateWithBubble
        {
            get { return (bool)GetValue(ValidateWithBubbleProperty); }
            set { SetValue(ValidateWithBubbleProperty, value); }
        }

        public static readonly DependencyProperty CustomValidationErrorProperty =
            DependencyProperty.Register("CustomValidationError", typeof(string), typeof(AdvancedTextBox), new UIPropertyMetadata(null, (o, e) => ((AdvancedTextBox)o).UpdateValidationErrors()));

        public string CustomValidationError
        {
            get { return (string)GetValue(CustomValidationErrorProperty); }
            set { SetValue(CustomValidationErrorProperty, value); }
        }

        public static readonly DependencyProperty HasValidationErrorsProperty =
            DependencyProperty.Register("HasValidationErrors", typeof(bool), typeof(AdvancedTextBox), new UIPropertyMetadata(false));

        public bool HasValidationErrors
        {
            get { return (bool)GetValue(HasValidationErrorsProperty); }
            // The CLR setters throw; the values change only through SetCurrentValue in the adorner
            // callback.
            set { throw new Exception("Property HasValidationErrors is read only"); }
        }

        public static readonly DependencyProperty ValidationErrorsProperty =
            DependencyProperty.Register("ValidationErrors", typeof(string[]), typeof(AdvancedTextBox), new UIPropertyMetadata(new string[0]));

        public string[] ValidationErrors
        {
            get { return (string[])GetValue(ValidationErrorsProperty); }
            set { throw new Exception("Property ValidationErrors is read only"); }
        }


        private ExtendedValidatedProperty<string> _validatedProperty;

        public static readonly DependencyProperty ValidatorProperty =
            DependencyProperty.Register("Validator", typeof(IValidator<string>), typeof(AdvancedTextBox), new UIPropertyMetadata(null, ValidatorChanged));

        public IValidator<string> Validator
        {
            get { return (IValidator<string>)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        /// <summary>
        /// Clearing the validator drops the validated property so only the custom error remains.
        /// The first non-null validator creates it, subscribes before seeding it with the current
        /// texts, then refreshes explicitly; later validators replace Validator on the same
        /// instance, keeping the subscription and values.
        /// </summary>
        private static void ValidatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (AdvancedTextBox)d;
            if(textBox.Validator == null)
            {
                textBox._validatedProperty = null;
                textBox.UpdateValidationErrors();
            }
            else
            {
                if(textBox._validatedProperty == null)
                {
                    textBox._validatedProperty = new ExtendedValidatedProperty<string>(new IValidator<string>[] { textBox.Validator });
                    textBox._validatedProperty.ValidationErrorsChanged += (p) => textBox.UpdateValidationErrors();
                    textBox._validatedProperty.Value = textBox.FinalText;
                    textBox._validatedProperty.ImmediateValue = textBox.CurrentText;
                }
                else
                {
                    textBox._validatedProperty.Validator = textBox.Validator;
                }
                textBox.UpdateValidationErrors();
            }
        }

        protected override void OnCurrentTextChanged(string newText)
        {
            base.OnCurrentTextChanged(newText);
            if(_validatedProperty != null)
            {
                // Each edit revalidates the in-progress text; OnFinalTextChanged does the same for
                // the committed text through Value.
                _validatedProperty.ImmediateValue = CurrentText;
            }
        }

        protected override void OnFinalTextChanged(string newText)
        {
            base.OnFinalTextChanged(newText);
            if (_validatedProperty != null)
            {
                _validatedProperty.Value = FinalText;
            }
        }
    }
}
