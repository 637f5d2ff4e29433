/*
 * Holds the connection status and timestamp of two VPN links, plus a list of KonZustand state
 * entries.
 */
using System;
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("D733F6B6-2659-4A83-BEBB-520EC5BCD2A9")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KonnektorInfo : IKonnektorInfo
    {
        public string VPNSISConnectionStatus { get; set; }
        public DateTime VPNSISTimestamp { get; set; }

        public string VPNTIConnectionStatus { get; set; }
        public DateTime VPNTITimestamp { get; set; }

        /// <summary>
        /// Stays null until assigned, so callers must check it before walking the entries.
        /// </summary>
        public KonZustand[] arrKonZustand { get; set; }

	}
}
