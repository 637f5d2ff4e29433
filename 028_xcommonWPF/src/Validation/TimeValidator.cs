/*
 * Checks text meant as an hours:minutes time, either as a final check or immediately while typing,
 * where unfinished input is tolerated. Null or whitespace-only input yields null, meaning no
 * errors. Other input is trimmed and then goes through character and colon rules. It is then split
 * into hour and minute parts, where allowed colonless input is cut before its last two digits, and
 * each part is range-checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class TimeValidator : IExtendedValidator<string>
    {
        public bool IsInputWithoutColonAllowed { get; set; }

        public IEnumerable<string> GetValueValidationErrors(string value)
        {
            return GetValidationErrors(value, false);
        }

        public IEnumerable<string> GetImmediateValidationErrors(string value)
        {
            return GetValidationErrors(value, true);
        }

        private IEnumerable<string> GetValidationErrors(string value, bool isImmediateValidation)
        {
            // Stays null when nothing is checked; callers get null rather than an empty sequence.
            IEnumerable<string> errors = null;

            if (!String.IsNullOrWhiteSpace(value))
            {
                value = value.Trim();

                bool hasColon = value.Contains(':');

                // The branches are exclusive, so the first failing rule gives the only error and
                // the parts are not checked.
                if (value.Any(c => !Char.IsDigit(c) && c != ':'))
                {
                    errors = new[] { "Die Uhrzeit darf nur aus Ziffern und \":\" bestehen." };
                }
                else if (!isImmediateValidation && !IsInputWithoutColonAllowed && !hasColon)
                {
                    errors = new[] { "Die Uhrzeit muss einen \":\" enthalten." };
                }
                else if (!isImmediateValidation && !hasColon && value.Length < 3)
                {
                    // Reached only when colonless input is allowed, because otherwise the previous
                    // branch already fired: "930" passes, "93" fails.
                    errors = new[] { "Die Uhrzeit muss mindestens dreistellig angegeben werden." };
                }
                else if (!hasColon && value.Length > 4)
                {
                    // Applies while typing too, so a fifth colonless digit is rejected as soon as
                    // it is entered.
                    errors = new[] { "Die Uhrzeit darf maximal vierstellig sein." };
                }
                else
                {
                    // Colonless input in immediate validation with the option off stays one part,
                    // so only the hour check applies.
                    string[] parts = GetTimeParts(value, IsInputWithoutColonAllowed);
                    errors = ValidateTimeParts(parts, isImmediateValidation, hasColon);
                }

            }

            return errors;
        }

        /// <summary>
        /// Splits at colons; allowed colonless input of three or more characters becomes all but
        /// the last two digits and then the last two, e.g. "930" → "9","30" and "1245" → "12","45",
        /// while shorter input stays one part.
        /// </summary>
        internal static string[] GetTimeParts(string value, bool isInputWithoutColonAllowed)
        {
            var parts = value.Split(':');
            if (parts.Length is 1 && isInputWithoutColonAllowed)
            {
                if (value.Length >= 3)
                {
                    parts = new[] { value.Substring(0, value.Length - 2), value.Substring(value.Length - 2) };
                }
            }

            return parts;
        }

        private IEnumerable<string> ValidateTimeParts(string[] parts, bool isImmediateValidation, bool hasColon)
        {
            if (parts.Length > 2)
            {
                // Checking goes on with the first two parts, so "1:2:3" reports only this error.
                yield return "Die Uhrzeit darf nur genau einen \":\" enthalten.";
            }

            // An empty hour is not invalid on immediate validation
            if (!isImmediateValidation || parts[0].Length > 0 || parts.Length > 1)
            {
                // Digit strings too large for int fail TryParse and get the invalid-number message
                // rather than the range message.
                if (Int32.TryParse(parts[0], out int hour))
                {
                    // in immediate validation without colon, when we have only one part, we wait with check because more digits are coming
                    if (isImmediateValidation && !hasColon && parts.Length == 1)
                    {
                        // wait
                    }
                    else
                    {
                        // "24:00" fails here, and "23:59" passes.
                        if (hour >= 24)
                        {
                            yield return "Die Stunde muss kleiner als 24 sein.";
                        }
                    }
                }
                else
                {
                    yield return "Die Stunde muss eine gültige Zahl sein.";
                }
            }

            // An empty minute is not invalid on immediate validation
            if (parts.Length > 1 && (!isImmediateValidation || parts[1].Length > 0))
            {
                // While typing colonless "123", the split is "1","23" with three digits, so this
                // check waits; "1275" has four digits and reports the minute error at once.
                if (Int32.TryParse(parts[1], out int minute))
                {
                    // in immediate validation without colon, when we have 4 total digits, we can test already
                    if (isImmediateValidation && !hasColon && (parts[0].Length + parts[1].Length != 4))
                    {
                        // wait
                    }
                    else
                    {
                        // "12:60" fails, and "12:59" passes.
                        if (minute >= 60)
                        {
                            yield return "Die Minute muss kleiner als 60 sein.";
                        }
                    }
                }
                else
                {
                    // Reached by an empty minute in a final check, e.g. "12:".
                    yield return "Die Minute muss eine gültige Zahl sein.";
                }
            }
        }
    }
}
