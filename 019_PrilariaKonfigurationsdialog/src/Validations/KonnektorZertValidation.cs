/*
 * WPF validation rule for the certificate path field. Null, an empty string and any non-string
 * value (which "as string" turns into null) fail with a message asking for a path.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Prilaria.Konfigurationsdialog.Validations
{
    internal class KonnektorZertValidation : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var val = value as string;
            if (string.IsNullOrEmpty(val))
            {
                return new ValidationResult(false, "Bitte tragen Sie einen Zertifikatspfad ein, um die Mandantdaten bearbeiten zu können");
            }

            return ValidationResult.ValidResult;
        }
    }
}
