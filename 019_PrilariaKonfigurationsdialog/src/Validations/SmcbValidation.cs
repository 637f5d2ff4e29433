/*
 * WPF validation rule for an SMC-B number: the text must consist only of the ASCII digits 0–9 and
 * must be exactly 20 characters long.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Prilaria.Konfigurationsdialog.Validations
{
    internal class SmcbValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var val = value as string;

            var regex = new Regex("^[0-9]+$");
            // The digit check runs first, so "12a" reports the digits message even though its
            // length is also wrong. An empty string fails the regex because "+" needs at least one
            // digit.
            if (!regex.IsMatch(val))
            {
                return new ValidationResult(false, $"Eine SMCB darf nur aus Ziffern bestehen.");
            }
            // Reached only with digits only, so "1234" passes the first check and fails here.
            if (val.Length != 20)
            {
                return new ValidationResult(false, $"Eine SMCB muss aus genau 20 Ziffern bestehen.");
            }

            return ValidationResult.ValidResult;
        }
    }
}
