namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the connector information.
	/// </summary>
	[GuidAttribute("D5E117C0-6D04-4818-AE13-0EFD9F917ECB")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKonnektorInfo
	{
		// DFDL: Interfaces
		KonZustand[] arrKonZustand { get; set; }
		string VPNSISConnectionStatus { get; set; }
		/// <summary>
		/// Each VPN connection status carries its own timestamp.
		/// </summary>
		DateTime VPNSISTimestamp { get; set; }
		string VPNTIConnectionStatus { get; set; }
		DateTime VPNTITimestamp { get; set; }
	}
}
