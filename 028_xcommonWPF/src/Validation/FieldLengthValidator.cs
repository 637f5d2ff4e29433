/*
 * Reports one error when the text is longer than MaxLength, the same way in immediate and value
 * mode; the default -1 turns the check off, and null or text within the limit yields null.
 */
using System.Collections.Generic;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class FieldLengthValidator : IExtendedValidator<string>
    {
        public int MaxLength { get; set; } = -1;

        public IEnumerable<string> GetImmediateValidationErrors(string value)
        {
            return GetValueValidationErrors(value);
        }

        public IEnumerable<string> GetValueValidationErrors(string value)
        {
            if (value != null && MaxLength > -1 && value.Length > MaxLength)
            {
                // A limit of 10 and 13 characters gives diff 3.
                int diff = value.Length - MaxLength;
                return new[] { $"Bitte geben Sie maximal {MaxLength} Zeichen an (aktuell {diff} zu viel)." };
            }
            return null;
        }
    }
}
