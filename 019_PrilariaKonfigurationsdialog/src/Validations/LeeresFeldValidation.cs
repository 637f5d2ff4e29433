/*
 * WPF validation rule that fails for a null or empty string and passes any other text.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Prilaria.Konfigurationsdialog.Validations
{
    internal class LeeresFeldValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The direct cast throws for a bound value that is not a string; null passes the cast
            // and is then rejected as empty.
            var val = (string)(value);

            if (string.IsNullOrEmpty(val))
            {
                return new ValidationResult(false, $"Dieses Feld darf nicht leer sein.");
            }

            return ValidationResult.ValidResult;
        }
    }
}
