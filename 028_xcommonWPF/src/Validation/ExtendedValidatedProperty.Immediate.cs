using x.common.Net.Extensions;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public partial class ExtendedValidatedProperty<T>
    {
        /// <summary>
        /// Prüft die noch unfertige Eingabe: gleicht sie dem endgültigen Wert, gelten dessen Fehler; sonst die
        /// Sofortfehler eines IExtendedValidator (ein einfacher Validator meldet während der Eingabe nichts).
        /// </summary>
        private void PerformImmediateValidation()
        {
            string[] errors = null;
            if (Equals(_immediateValue, Value))
            {
                errors = _lastFinalValidationErrors;
            }
            else if (Validator is IExtendedValidator<T> extendedValidator)
            {
                errors = extendedValidator.GetImmediateValidationErrors(_immediateValue).ToArrayOrNull();
            }
            ValidationErrors = IsNullOrEmpty(errors) ? null : errors;
        }
    }
}
