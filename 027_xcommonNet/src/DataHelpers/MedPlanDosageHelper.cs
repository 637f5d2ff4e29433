using System.Text.RegularExpressions;

namespace x.common.Net.DataHelpers
{
    /// <summary>
    /// Regeln für einen Teil der strukturierten Dosierung des Medikationsplans (morgens-mittags-abends-nachts):
    /// eine Zahl (auch mit Komma), ein Bruch wie "1/2" oder ein Bruchzeichen wie "½". Ein leerer Teil ist erlaubt.
    /// </summary>
    public static class MedPlanDosageHelper
    {
        private static readonly Regex _valid = new Regex(@"^(\d{1,4}([.,]\d{1,3})?|\d{1,2}/\d{1,2}|[½¼¾⅓⅔⅛])?$");
        private static readonly Regex _potentiallyValid = new Regex(@"^(\d{0,4}([.,]\d{0,3})?|\d{1,2}/\d{0,2}|[½¼¾⅓⅔⅛])$");

        /// <summary>Ist der Teil eine vollständige, gültige Angabe?</summary>
        public static bool IsValidStructuredPart(string part)
        {
            return _valid.IsMatch((part ?? string.Empty).Trim());
        }

        /// <summary>Kann der Teil durch Weitertippen noch eine gültige Angabe werden (z.B. "1/" oder "0,")?</summary>
        public static bool IsPotentiallyValidStructuredPart(string part)
        {
            return _potentiallyValid.IsMatch((part ?? string.Empty).Trim());
        }
    }
}
