/*
 * Validates a date typed as text in two modes: immediate, which runs while typing and tolerates
 * unfinished input, and value, which is strict about finished input. GetValidationErrors trims the
 * text and sends it one of two ways. A leading sign goes to ValidateRelativeDate when relative
 * dates are allowed. Text made only of digits and dots passes length checks, is split by
 * GetDateParts into day, month and year, and is range-checked by ValidateDateParts. The result is
 * German messages, or null when there is nothing to report. An optional current-culture parse at
 * the end can clear all errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using x.common.WPF.Interfaces;

namespace x.common.WPF.Validation
{
    public class DateValidator : IExtendedValidator<string>
    {
        /// <summary>
        /// Created once, on first use, and shared by every instance; only the final full-date parse
        /// in ValidateDateParts uses it.
        /// </summary>
        private static readonly Lazy<CultureInfo> _germanCulture =
            new Lazy<CultureInfo>(() => CultureInfo.GetCultureInfo("de-DE"));

        /// <summary>
        /// Read only when the day limit is below 31, which means the month is February, April,
        /// June, September or November, so month - 1 is always in range.
        /// </summary>
        private static readonly string[] MonthNames =
        {
            "Januar", "Februar", "März", "April", "Mai", "Juni",
            "Juli", "August", "September", "Oktober", "November", "Dezember"
        };

        public DateValidator()
        {
            // On by default, so relative-date errors list the allowed time units unless a caller
            // turns this off.
            HasExtendedHelpTexts = true;
        }

        /// <summary>
        /// When set, a day or month of 0 is not reported as an error, in either mode.
        /// </summary>
        public bool AllowZeroDayAndMonth { get; set; }
        /// <summary>
        /// Lets input that starts with "+" or "-" go through ValidateRelativeDate; it also changes
        /// the wording of the invalid-character message.
        /// </summary>
        public bool AllowRelativeDates { get; set; }
        public bool AllowValidDatesInCurrentCultureEvenIfNotGerman { get; set; }

        public bool HasExtendedHelpTexts { get; set; }

        public IEnumerable<string> GetImmediateValidationErrors(string value)
        {
            return GetValidationErrors(value, true);
        }

        public IEnumerable<string> GetValueValidationErrors(string value)
        {
            return GetValidationErrors(value, false);
        }

        /// <summary>
        /// Null, empty or whitespace input returns null. The checks run in a fixed order: relative
        /// form, invalid characters, length limits, then the day, month and year parts.
        /// </summary>
        private IEnumerable<string> GetValidationErrors(string value, bool isImmediateValidation)
        {
            IEnumerable<string> errors = null;
            if (!string.IsNullOrWhiteSpace(value))
            {
                value = value.Trim();
                if (AllowRelativeDates && IsRelativeDate(value))
                {
                    errors = ValidateRelativeDate(value, isImmediateValidation);
                }
                else if (value.Any(v => !Char.IsDigit(v) && v != '.'))
                {
                    if (AllowRelativeDates)
                        errors = new[] { "Das Datum darf nur aus Ziffern und \".\" bestehen oder kann eine relative Angabe mit \"+\" bzw. \"-\" sein." };
                    else
                        errors = new[] { "Das Datum darf nur aus Ziffern und \".\" bestehen." };
                }
                else
                {
                    // Input without a dot counts as the compact digit form: "0102" is day and
                    // month, "010224" adds a two-digit year, "01022024" a four-digit year.
                    bool noSeparator = !value.Contains('.');
                    if (noSeparator && value.Length > 8)
                        errors = new[] { "Das Datum darf aus maximal 8 Ziffern bestehen." };
                    else if (value.Length > 10)
                        errors = new[] { "Das Datum darf aus maximal 10 Zeichen bestehen." };
                    else if (noSeparator && !isImmediateValidation && value.Length != 4 && value.Length != 6 && value.Length != 8)
                        errors = new[] { "Bei Angabe ohne \".\" müssen entweder 4, 6 oder 8 Ziffern angegeben werden." };
                    else
                    {
                        string[] parts = GetDateParts(value, isImmediateValidation);
                        errors = ValidateDateParts(parts, isImmediateValidation, noSeparator);
                    }
                }

                // Runs after all other checks and can only clear errors, including relative-date
                // ones. It clears them when the current culture parses the trimmed text as a date
                // with no time part.
                if (AllowValidDatesInCurrentCultureEvenIfNotGerman)
                {
                    if (DateTime.TryParse(value, out DateTime parsedDate) && parsedDate.TimeOfDay == TimeSpan.Zero)
                    {
                        errors = null;
                    }

                }
            }
            return errors;
        }

        /// <summary>
        /// Callers pass trimmed, non-empty text; only the first character decides.
        /// </summary>
        private bool IsRelativeDate(string value)
        {
            bool result = false;
            if (value.Length > 0)
            {
                char ch = value.ToLower()[0];
                if (ch == '+' || ch == '-') result = true;
            }
            return result;
        }

        /// <summary>
        /// Strips the sign, then a trailing unit letter, and requires digits in between; the last
        /// error assigned wins, so at most one message comes back. "+2W" passes. "+2" fails only in
        /// value mode, because the unit is missing. "+2X" reports that "X" is not a unit. "+W"
        /// keeps its lone "W" and fails the digit check.
        /// </summary>
        private IEnumerable<string> ValidateRelativeDate(string value, bool isImmediateValidation)
        {
            string error = null;
            string startChar = value.Substring(0, 1);
            value = value.Substring(1);
            if (value.Length > 0)
            {
                char lastChar = value[value.Length - 1];
                if (IsValidRelativeLastChar(lastChar))
                {
                    // A lone letter is kept, so the digit check below reports the missing number.
                    if (value.Length > 1)
                        value = value.Substring(0, value.Length - 1);
                }
                else if (!char.IsDigit(lastChar))
                {
                    if (value.Length > 1)
                        value = value.Substring(0, value.Length - 1);
                    error = GetRelativeHelpText(null, $"\"{char.ToUpper(lastChar)}\" ist keine gültige Zeiteinheit.");
                }
                else if (!isImmediateValidation)
                {
                    error = GetRelativeHelpText(null, "Es muss nach der Zahl eine Zeiteinheit angegeben werden.");
                }

                if (value.Length > 0)
                {
                    if (!value.All(char.IsDigit))
                    {
                        error = GetRelativeHelpText(startChar, "Der Zeitraum muss als Zahl mit Zeiteinheit angegeben werden, z.B. \"*2W\"");
                    }
                }
                else if (!isImmediateValidation)
                {
                    error = GetRelativeHelpText(startChar);
                }
            }
            else if (!isImmediateValidation)
            {
                // A bare sign is accepted while typing; in value mode it gets the general period
                // help text.
                error = GetRelativeHelpText(startChar);
            }
            return error == null ? null : new[] { error };
        }

        /// <summary>
        /// Replaces "*" in the example with the sign, so with "-" it shows "-2W"; a null sign
        /// leaves "*" in place.
        /// </summary>
        private string GetRelativeHelpText(string startChar, string initialText = null)
        {
            if (initialText == null)
                initialText = "Es muss der gewünschte Zeitraum angegeben werden, z.B. \"*2W\".";
            if (startChar != null)
                initialText = initialText.Replace("*", startChar);
            string result = initialText;
            if (HasExtendedHelpTexts)
                result += Environment.NewLine + "Mögliche Zeiteinheiten sind:"
                    + Environment.NewLine + "- T: Tage"
                    + Environment.NewLine + "- W: Wochen"
                    + Environment.NewLine + "- M: Monate"
                    + Environment.NewLine + "- J: Jahre"
                    + Environment.NewLine + "- Q: Quartale";
            return result;
        }

        /// <summary>
        /// The letters accepted here match the help list in GetRelativeHelpText, in either letter
        /// case.
        /// </summary>
        internal static bool IsValidRelativeLastChar(char lastChar)
        {
            lastChar = char.ToLower(lastChar);
            switch (lastChar)
            {
                case 't':
                case 'w':
                case 'm':
                case 'j':
                case 'q':
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Splits input without dots into day, month and rest, e.g. "010224" becomes "01", "02",
        /// "24". Four digits give day, month and an empty rest.
        /// </summary>
        private string[] GetDateParts(string value, bool isImmediateValidation)
        {
            string[] parts = value.Split('.');

            // Shorter single parts such as "01" stay unsplit, so ValidateDateParts skips them. The
            // third slice may be empty ("0102") or hold a two- or four-digit year.
            if (parts.Length == 1 && parts[0].Length >= 4)
            {
                parts = new[] { parts[0].Substring(0, 2), parts[0].Substring(2, 2), parts[0].Substring(4) };
            }
            else if (parts.Length == 3 && parts[2].Length == 0 && !isImmediateValidation)
            {
                // In value mode a trailing dot means the current year: "01.02." is checked as 1
                // February of this year.
                parts[2] = DateTime.Now.Year.ToString();
            }

            return parts;
        }

        /// <summary>
        /// Checks the year, then the month, then the day, so the day limit can depend on both. It
        /// may yield several messages. hasError keeps the final full-date parse from adding a
        /// redundant message.
        /// </summary>
        private IEnumerable<string> ValidateDateParts(string[] parts, bool isImmediateValidation, bool onlyDigits)
        {
            bool hasError = false;
            if (parts.Length > 3)
            {
                yield return "Das Datum darf nicht mehr als zwei \".\" enthalten.";
            }
            else if (parts.Length == 1)
            {
                // Fewer than 4 digits (without separator) while typing
            }
            else if (parts.Length == 2 && !isImmediateValidation)
            {
                if (parts[1].Length == 0)
                    yield return "Es muss ein Monat angegeben werden.";
                else
                    yield return "Nach dem Monat muss ein \".\" angegeben werden.";
            }
            else
            {
                // Year 0 means no year. Short years are taken as they are, so in value mode
                // "29.02.23" checks year 23, which is not a leap year.
                int year = 0;
                if (parts.Length > 2)
                {
                    if (parts[2].Length > 0 && !int.TryParse(parts[2], out year))
                    {
                        hasError = true;
                        yield return "Das Jahr muss eine gültige Zahl sein.";
                    }
                    else if (parts[2].Length > 4)
                    {
                        hasError = true;
                        yield return "Das Jahr darf maximal vierstellig sein.";
                    }
                }

                int month = 0;
                if (parts.Length > 1)
                {
                    if (parts[1].Length == 0 && !isImmediateValidation)
                    {
                        hasError = true;
                        yield return "Es muss ein Monat angegeben werden.";
                    }
                    else if (int.TryParse(parts[1], out month))
                    {
                        if (month > 12)
                        {
                            hasError = true;
                            yield return "Der Monat darf maximal 12 sein.";
                        }
                        else if (month == 0 && !AllowZeroDayAndMonth && (!isImmediateValidation || (!onlyDigits && parts.Length > 2)))
                        {
                            hasError = true;
                            yield return "Der Monat darf nicht 0 sein.";
                        }
                    }
                    else if (parts[1].Length > 0)
                    {
                        hasError = true;
                        yield return "Der Monat muss eine gültige Zahl sein.";
                    }
                }

                int day = 0;
                if (parts[0].Length == 0 && !isImmediateValidation)
                {
                    hasError = true;
                    yield return "Es muss ein Tag angegeben werden.";
                }
                else if (int.TryParse(parts[0], out day))
                {
                    // February is capped at 28 only when the year is known, not a leap year, and
                    // settled, meaning value mode or four digits. So "29.02.202" typed so far
                    // keeps 29, and with no month given the limit stays 31.
                    int maxDay = 31;
                    if (month == 4 || month == 6 || month == 9 || month == 11)
                        maxDay = 30;
                    else if (month == 2)
                    {
                        if (year > 0 && (!isImmediateValidation || year > 999) && !DateTime.IsLeapYear(year))
                            maxDay = 28;
                        else
                            maxDay = 29;
                    }

                    if (day > maxDay)
                    {
                        hasError = true;
                        // "29.02.2023" gets the leap-year message, "31.04.2024" the April limit of
                        // 30, and "30.02.2024" the February limit of 29.
                        if (day == 29 && maxDay == 28)
                            yield return $"{year} ist kein Schaltjahr.";
                        else if (maxDay < 31)
                            yield return $"Der Tag kann im {MonthNames[month - 1]} maximal {maxDay} sein.";
                        else
                            yield return $"Der Tag darf maximal {maxDay} sein.";
                    }
                    else if (day == 0 && !AllowZeroDayAndMonth && (!isImmediateValidation || (!onlyDigits && parts.Length > 1)))
                    {
                        hasError = true;
                        yield return "Der Tag darf nicht 0 sein.";
                    }
                }
                else if (parts[0].Length > 0)
                {
                    hasError = true;
                    yield return "Der Tag muss eine gültige Zahl sein.";
                }

                // The full date is parsed only when every part is positive, nothing was flagged,
                // and the year is settled. Day 5, month 3 and year 2024 are formatted as
                // "05.03.2024" and parsed with the German culture.
                if (year > 0 && month > 0 && day > 0 && !hasError && (!isImmediateValidation || year > 999))
                {
                    if (AllowZeroDayAndMonth)
                    {
                        day = day == 0 ? 1 : day;
                        month = month == 0 ? 1 : month;
                    }
                    DateTime date;
                    if (!DateTime.TryParse(string.Format("{0:D2}.{1:D2}.{2}", day, month, year), _germanCulture.Value, DateTimeStyles.None, out date))
                    {
                        yield return "Das angegebene Datum ist ungültig.";
                    }
                }
            }
        }
    }
}
