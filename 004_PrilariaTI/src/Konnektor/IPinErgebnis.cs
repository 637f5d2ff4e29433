namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of PinErgebnis; only its members are visible to COM clients.
	/// </summary>
	[Guid("9FD63629-A41F-41B4-8983-3DD91428767A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPinErgebnis
	{
		string VerbleibendeVersuche { get; set; }
		string PinResult { get; set; }
	}
}
