/*
 * View-model wrapper for one value that revalidates on change and exposes errors both as an array
 * and as one newline-joined string. Setting Value runs OnValueChanged and then raises ValueChanged
 * when SetProperty reports a change. SetValue takes errors from the caller instead of running the
 * validator. JustSetValue writes the field with no notification or validation.
 */
using System;
using x.common.Net.Extensions;
using x.common.WPF.Interfaces;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Validation
{
    public class ValidatedProperty<T> : ViewModelBase
    {
        public IValidator<T> Validator { get; set; }

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                // Captured before SetProperty overwrites the field, so the event args can carry
                // both values.
                var oldValue = _value;

                if (SetProperty(nameof(Value), ref _value, value))
                {
                    OnValueChanged();
                    ValueChanged.CallIfNotNull(this, new ValueChangedEventArgs<T>(oldValue, value));
                }
            }
        }

        protected virtual void OnValueChanged()
        {
            // Runs the validator on each accepted change of Value; overrides can replace this
            // step.
            ValidationErrors = Validator.GetValueValidationErrors(Value).ToArrayOrNull();
        }

        public event Action<ValidatedProperty<T>> ValidationErrorsChanged;

        public event Action<ValidatedProperty<T>, ValueChangedEventArgs<T>> ValueChanged;

        private string[] _validationErrors;

        public string[] ValidationErrors
        {
            get { return _validationErrors; }
            protected set
            {
                // ValidationError follows only when the array reference changes; ["a","b"] becomes
                // "a", a newline, then "b".
                if (SetProperty(nameof(ValidationErrors), ref _validationErrors, value))
                {
                    if (value is null)
                    {
                        ValidationError = null;
                    }
                    else
                    {
                        ValidationError = String.Join(Environment.NewLine, value);
                    }
                    ValidationErrorsChanged.CallIfNotNull(this);
                }
            }
        }

        private string _validationError;

        public string ValidationError
        {
            get { return _validationError; }
            private set { SetProperty(nameof(ValidationError), ref _validationError, value); }
        }

        public ValidatedProperty(params IValidator<T>[] validators)
        {
            // One validator is used directly; zero or several are wrapped in CombinedValidator, so
            // with none it yields no messages.
            Validator = validators.Length == 1 ? validators[0] : new CombinedValidator<T>(validators);
        }


        public virtual void SetValue(T value, string[] validationErrors)
        {
            var oldValue = _value;
            bool propertySet = SetProperty(nameof(Value), ref _value, value);
            // Errors are applied even if the value is unchanged, but ValueChanged fires only on a
            // real change, and OnValueChanged is never called here.
            ValidationErrors = validationErrors;

            if (propertySet)
            {
                ValueChanged.CallIfNotNull(this, new ValueChangedEventArgs<T>(oldValue, value));
            }
        }

        protected void JustSetValue(T value)
        {
            // Bypasses SetProperty, so no property change, validation or ValueChanged event
            // follows.
            _value = value;
        }
    }
}
