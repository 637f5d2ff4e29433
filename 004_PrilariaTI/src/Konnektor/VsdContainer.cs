/*
 * Holds the insurance data read from a card as four byte arrays, each with a string partner, plus
 * status, timestamp and version. ToString turns each byte array into text through
 * Konvertiere.GetXmlFromBase64Gzip and appends status, timestamp and version.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("7B354719-6E18-4797-8568-CDD3C41255DD")]
    [ClassInterface(ClassInterfaceType.None)]
    public class VsdContainer : IVsdContainer
    {
        /// <summary>
        /// Each byte array has a string property of its own; the two are set independently and
        /// neither is filled from the other here.
        /// </summary>
        public byte[] AllgemeineVersicherungsdaten { get; set; }
        public string AllgemeineVersicherungsdatenString { get; set; }

        public byte[] GeschuetzteVersichertendaten { get; set; }
        public string GeschuetzteVersichertendatenString { get; set; }

        public byte[] PersoenlicheVersichertendaten { get; set; }
        public string PersoenlicheVersichertendatenString { get; set; }

        public byte[] Pruefungsnachweis { get; set; }
        public string PruefungsnachweisString { get; set; }


        public string Vsd_Status { get; set; }       
        public DateTime Vsd_Timestamp { get; set; }
        public string Vsd_Version { get; set; }


        /// <summary>
        /// Uses only the byte arrays, never the String properties, so a container filled only with
        /// strings prints whatever GetXmlFromBase64Gzip returns for unset arrays.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
                
            // Every array goes through GetXmlFromBase64Gzip with an empty string as the second
            // argument; the four lines always come in this order.
            sb.AppendLine("AllgemeineVersicherungsdaten: " + Konvertiere.GetXmlFromBase64Gzip(this.AllgemeineVersicherungsdaten, ""));
            sb.AppendLine("GeschuetzteVersichertendaten: " + Konvertiere.GetXmlFromBase64Gzip(this.GeschuetzteVersichertendaten, ""));
            sb.AppendLine("PersoenlicheVersichertendaten: " + Konvertiere.GetXmlFromBase64Gzip(this.PersoenlicheVersichertendaten, ""));
            sb.AppendLine("Pruefungsnachweis: " + Konvertiere.GetXmlFromBase64Gzip(this.Pruefungsnachweis, ""));
            sb.AppendLine("Vsd_Status: " + this.Vsd_Status);
            // DateTime.ToString without a format uses the current culture, and an unset timestamp
            // prints DateTime.MinValue.
            sb.AppendLine("Vsd_Timestamp: " + this.Vsd_Timestamp.ToString());
            sb.AppendLine("Vsd_Version: " + this.Vsd_Version);
      
            return sb.ToString();
        }

    }
}
