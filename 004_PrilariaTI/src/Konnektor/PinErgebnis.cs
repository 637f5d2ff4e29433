/*
 * Holds the result of a PIN operation: the result text and the remaining attempts, both as
 * strings, plus a text form for display.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("D0EE2E46-6969-45A6-84CB-8489E7E14FEC")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PinErgebnis : IPinErgebnis
    {
        public string VerbleibendeVersuche { get; set; }
        public string PinResult { get; set; }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("PinResult: " + this.PinResult);

            // The remaining-attempts line is left out when the value is null, empty or only
            // whitespace, so the text may be a single line.
            if (!string.IsNullOrWhiteSpace(this.VerbleibendeVersuche))
                sb.AppendLine("Verbleibende Versuche: " + this.VerbleibendeVersuche);

            return sb.ToString();
        }
    }
}
