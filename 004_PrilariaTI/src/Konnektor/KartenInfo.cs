/*
 * Holds the data of one inserted card: handle, holder, card type, several version strings,
 * certificate expiry, terminal and slot ids, serial number, insert time and insurance number.
 * ToString writes every property as a "Name: value" line in a fixed order, ready for logging or
 * display.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("B99B9A09-3323-48FD-BF46-6E438C43DE18")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KartenInfo : IKartenInfo
    {
        /// <summary>
        /// The first line of ToString; every property added here must also be added there to show
        /// up in the text.
        /// </summary>
        public string CardHandle { get; set; }

        public string CardHolderName { get; set; }

        public string CardType { get; set; }

        public string ATRVersion { get; set; }

        public string CardPTPersVersion { get; set; }

        public string COSVersion { get; set; }

        public string DataStructureVersion { get; set; }

        public string GDOVersion { get; set; }
      
        public string KeyInfoVersion { get; set; }

        public string LoggingVersion { get; set; }
       
        public string ObjectSystemVersion { get; set; }

        /// <summary>
        /// A DateTime and not a string, so it is DateTime.MinValue until set, and ToString then
        /// prints that minimum date.
        /// </summary>
        public DateTime CertificateExpirationDate { get; set; }

        public string CtId { get; set; }

        public string Iccsn { get; set; }

        public DateTime InsertTime { get; set; }

        public string Kvnr { get; set; }

        public string SlotId { get; set; }

        /// <summary>
        /// Builds one line per property with AppendLine, so the result ends with a line break. A
        /// null string property adds nothing after its label, so "Kvnr: " alone means the value is
        /// null or empty.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("CardHandle: " + this.CardHandle);
            sb.AppendLine("CardHolderName: " + this.CardHolderName);
            sb.AppendLine("CardType: " + this.CardType);
            sb.AppendLine("ATRVersion: " + this.ATRVersion);
            sb.AppendLine("CardPTPersVersion: " + this.CardPTPersVersion);
            sb.AppendLine("COSVersion: " + this.COSVersion);
            sb.AppendLine("DataStructureVersion: " + this.DataStructureVersion);
            sb.AppendLine("GDOVersion: " + this.GDOVersion);
            sb.AppendLine("KeyInfoVersion: " + this.KeyInfoVersion);
            sb.AppendLine("LoggingVersion: " + this.LoggingVersion);
            sb.AppendLine("ObjectSystemVersion: " + this.ObjectSystemVersion);
            // DateTime.ToString without a format uses the current culture, so the printed dates
            // differ between machines with different regional settings.
            sb.AppendLine("CertificateExpirationDate: " + this.CertificateExpirationDate.ToString());
            sb.AppendLine("CtId: " + this.CtId);
            sb.AppendLine("Iccsn: " + this.Iccsn);
            // Same culture-dependent formatting as the expiry date above.
            sb.AppendLine("InsertTime: " + this.InsertTime.ToString());
            sb.AppendLine("Kvnr: " + this.Kvnr);
            sb.AppendLine("SlotId: " + this.SlotId);

            return sb.ToString();
        }

    }
}
