/*
 * Validates text meant as a non-negative decimal, using the separators of the culture current at
 * construction. Immediate mode runs an ordered else-if chain and returns at most one message, or
 * null. Value mode reruns it and, only if it passed, rejects a trailing separator and anything
 * decimal.TryParse refuses or finds negative.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class PositiveDecimalValidator : IExtendedValidator<string>
    {
        /// <summary>
        /// 0 or less turns these limits off.
        /// </summary>
        public int MaxLength { get; set; }
        public int MaxLengthAfterDecimalSeparator { get; set; }
        private readonly string _decimalSeparator;
        private readonly string _decimalSeparatorName;
        private readonly string _thousandsSeparator;

        public PositiveDecimalValidator()
        {
            // Captured once, so later culture changes do not affect an existing instance.
            _decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            _thousandsSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
            _decimalSeparatorName = _decimalSeparator == "," ? "Komma" : "Dezimaltrennzeichen";
        }

        public IEnumerable<string> GetImmediateValidationErrors(string value)
        {
            string error = null;
            value = value?.Trim();

            if (string.IsNullOrEmpty(value))
            {
                // Nothing to validate
            }
            else if (MaxLength > 0 && value.Length > MaxLength)
            {
                error = $"Der Wert darf maximal {MaxLength} Zeichen lang sein.";
            }
            else if (value.StartsWith(_decimalSeparator))
            {
                error = $"Der Wert darf nicht mit einem {_decimalSeparatorName} beginnen.";
            }
            else if (value.StartsWith("-") || value.EndsWith("-"))
            {
                error = "Der Wert darf nicht negativ sein.";
            }
            else if (value.Contains(_thousandsSeparator))
            {
                if (_decimalSeparator == "," && _thousandsSeparator == ".")
                {
                    error = "Der Wert darf keinen Punkt enthalten. Bitte verwenden Sie ggf. ein Komma als Dezimaltrennzeichen.";
                }
                else
                {
                    error = $"Der Wert darf nur Ziffern und ein {_decimalSeparatorName} enthalten.";
                }
            }
            else if (MaxLengthAfterDecimalSeparator > 0
                && value.IndexOf(_decimalSeparator) >= 0
                && value.Length > value.IndexOf(_decimalSeparator) + MaxLengthAfterDecimalSeparator + _decimalSeparator.Length
                && !HasMoreThanOneDecimalSeparator(value)
                && !ContainsInvalidChar(value))
            {
                error = "Der Wert darf maximal " + MaxLengthAfterDecimalSeparator + " Nachkommastellen enthalten.";
            }
            else if (!decimal.TryParse(value, out decimal output))
            {
                if (ValueIsTooLarge(value))
                    error = "Der angegebene Wert ist zu groß.";
                else if (HasMoreThanOneDecimalSeparator(value))
                    error = $"Der Wert darf nicht mehr als ein {_decimalSeparatorName} enthalten.";
                else if (ContainsInvalidChar(value))
                    error = $"Der Wert darf nur Ziffern und ein {_decimalSeparatorName} enthalten.";
            }
            return error != null ? new string[] { error } : null;
        }

        private bool HasMoreThanOneDecimalSeparator(string value)
        {
            int separatorPos = value.IndexOf(_decimalSeparator);
            // A separator in the last place is not counted as a second one: "1,2," is true, but
            // "1," is false.
            if (separatorPos == -1 || separatorPos == (value.Length - 1))
                return false;
            return value.IndexOf(_decimalSeparator, separatorPos + 1) != -1;
        }

        private bool ContainsInvalidChar(string value)
        {
            return value.Any(c => !_decimalSeparator.Contains(c) && !char.IsDigit(c));
        }

        /// <summary>
        /// Only digit-only text is compared, against the invariant digit string of
        /// decimal.MaxValue.
        /// </summary>
        private bool ValueIsTooLarge(string value)
        {
            return value.All(char.IsDigit) && CompareStringsAsNumbers(value, decimal.MaxValue.ToString(CultureInfo.InvariantCulture)) > 0;
        }

        private int CompareStringsAsNumbers(string string1, string string2)
        {
            // Zero-padding to equal length makes the text comparison match numeric order: "999"
            // versus "1000" becomes "0999" versus "1000".
            int maxLength = Math.Max(string1.Length, string2.Length);
            return string.Compare(string1.PadLeft(maxLength, '0'), string2.PadLeft(maxLength, '0'));
        }

        public IEnumerable<string> GetValueValidationErrors(string value)
        {
            value = value?.Trim();
            IEnumerable<string> error = GetImmediateValidationErrors(value);
            if (error == null)
            {
                // These checks run only when immediate validation found nothing.
                if (string.IsNullOrEmpty(value))
                {
                    // Nothing to validate
                }
                else if (value?.EndsWith(_decimalSeparator) == true)
                {
                    error = new[] { $"Der Wert darf nicht mit einem {_decimalSeparatorName} enden." };
                }
                else if (!decimal.TryParse(value, out decimal output) || output < decimal.Zero)
                {
                    error = new[] { "Der Wert hat ein ungültiges Format." };
                }
            }
            return error;
        }
    }
}
