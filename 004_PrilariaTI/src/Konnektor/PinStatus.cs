/*
 * Holds a PIN status: the status text and the remaining attempts, both as strings, plus a text
 * form for display.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("D8A4A426-AB4E-431C-8757-8D7D4D5C07E1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class PinStatus : IPinStatus
    {
        public string VerbleibendeVersuche { get; set; }
        public string PinStatusString { get; set; }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("PinStatusString: " + this.PinStatusString);

            // As in PinErgebnis, the remaining-attempts line is written only for a value that is
            // not blank, so a status with no count prints one line.
            if (!string.IsNullOrWhiteSpace(this.VerbleibendeVersuche))
                sb.AppendLine("Verbleibende Versuche: " + this.VerbleibendeVersuche);

            return sb.ToString();
        }

    }
}
