/*
 * Adds ImmediateValue next to the base Value. Setting ImmediateValue to a different value runs
 * PerformImmediateValidation. Whenever Value changes, by assignment or through SetValue, the
 * resulting ValidationErrors are stored in _lastFinalValidationErrors and Value is copied into
 * ImmediateValue.
 */
using System;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public partial class ExtendedValidatedProperty<T> : ValidatedProperty<T>
    {
        private T _immediateValue;

        public T ImmediateValue
        {
            get { return _immediateValue; }
            set
            {
                if (SetProperty(nameof(ImmediateValue), ref _immediateValue, value))
                {
                    PerformImmediateValidation();
                }
            }
        }

        /// <summary>
        /// The base gets no validators; they are set here instead. A single validator is used as it
        /// is, while zero or several are wrapped so their immediate errors can be gathered.
        /// </summary>
        public ExtendedValidatedProperty(params IValidator<T>[] validators)
            : base(Array.Empty<IValidator<T>>())
        {
            if (validators.Length == 1)
                Validator = validators[0];
            else
                Validator = new CombinedExtendedValidator<T>(validators);
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            _lastFinalValidationErrors = ValidationErrors;
            // Writes the field through SetProperty rather than the setter, which raises change
            // notification without running immediate validation again.
            SetProperty(nameof(ImmediateValue), ref _immediateValue, Value);
        }

        public override void SetValue(T value, string[] validationErrors)
        {
            base.SetValue(value, validationErrors);
            _lastFinalValidationErrors = ValidationErrors;
            SetProperty(nameof(ImmediateValue), ref _immediateValue, Value);
        }

        private bool IsNullOrEmpty(string[] stringArray)
        {
            return stringArray == null || stringArray.Length == 0;
        }

        private string[] _lastFinalValidationErrors;
    }
}
