namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of PinStatus; only its members are visible to COM clients.
	/// </summary>
	[Guid("AB04C58A-3D35-4B8F-960A-D2A84CCB2A84")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPinStatus
	{
		string VerbleibendeVersuche { get; set; }
		string PinStatusString { get; set; }
	}
}
