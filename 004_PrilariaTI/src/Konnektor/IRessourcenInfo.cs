namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of RessourcenInfo; only its members are visible to COM clients.
	/// </summary>
	[Guid("647F3975-D108-4AE6-A1EE-A818B2BE5105")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IRessourcenInfo
	{
		KartenInfo Karte { get; set; }
		KartenTerminal Terminal { get; set; }
		KonnektorInfo KonnektorInfo { get; set; }
	}
}
