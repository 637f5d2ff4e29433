/*
 * Validates e-mail address text in two stages. Immediate checks cover spaces, length, several "@",
 * a leading "@" and a dot right after "@". GetValueValidationErrors repeats those and adds checks
 * that only suit finished input: a domain ending of at least two characters, a required "@", no
 * trailing "@" and a dot after "@". Null or whitespace input yields nothing in both, and messages
 * are produced lazily as the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class EmailValidator : IExtendedValidator<string>
    {
        public EmailValidator()
        {
            // int.MaxValue means the length check never fires until a caller lowers it.
            MaxLength = int.MaxValue;
        }

        public int MaxLength { get; set; }

        public virtual IEnumerable<string> GetValueValidationErrors(string value)
        {
            // Immediate messages come first, so value mode reports a superset of them.
            IEnumerable<string> immediateErrors = GetImmediateValidationErrors(value);
            foreach (string item in immediateErrors)
            {
                yield return item;
            }

            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.Trim();
                if (HasDotInLastTwoPlaces(value))
                {
                    yield return "Die Domain-Endung muss mindestens zweistellig sein (z.B. „.de“).";
                }
                // Only the first "@" is examined; several "@" are reported by the immediate
                // checks. The else-if chain gives at most one of these three messages.
                int atPosition = value.IndexOf('@');
                if (atPosition == -1)
                {
                    yield return "Die Adresse muss ein „@“ enthalten.";
                }
                else if (atPosition == value.Length - 1)
                {
                    yield return "Die Adresse darf nicht mit „@“ enden.";
                }
                else if (value.IndexOf('.', atPosition + 1) == -1)
                {
                    yield return "Die Adresse muss nach dem „@“ einen „.“ enthalten.";
                }
            }
        }

        private static bool HasDotInLastTwoPlaces(string s)
        {
            // Strings of one character or less return false, so the second-to-last index is never
            // read out of range.
            if (s.Length <= 1)
            {
                return false;
            }
            return s[s.Length - 1] == '.' || s[s.Length - 2] == '.';
        }

        public virtual IEnumerable<string> GetImmediateValidationErrors(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.Trim();
                if (value.Contains(' '))
                {
                    yield return "Die Adresse darf kein Leerzeichen enthalten.";
                }
                if (value.Length > MaxLength)
                {
                    yield return "Die Adresse darf maximal " + MaxLength + " Zeichen enthalten.";
                }
                int atPosition = value.IndexOf('@');
                // At most one "@" message comes out: "a@@b" counts as several, "@b" as a leading
                // "@", and "a@.b" as a dot right after "@".
                if (atPosition >= 0 && value.IndexOf('@', atPosition + 1) >= 0)
                {
                    yield return "Die Adresse darf nicht mehrere „@“ enthalten.";
                }
                else if (atPosition == 0)
                {
                    yield return "Die Adresse darf nicht mit „@“ beginnen.";
                }
                else if (atPosition >= 0 && atPosition < value.Length - 1 && value[atPosition + 1] == '.')
                {
                    yield return "Der „.“ darf nicht direkt nach dem „@“ kommen.";
                }
            }
        }
    }
}
