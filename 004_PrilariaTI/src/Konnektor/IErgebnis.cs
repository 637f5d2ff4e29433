namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of Ergebnis; only its members are visible to COM clients.
	/// </summary>
	[Guid("780AEE83-DA44-4D36-B89E-5C795248534C")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IErgebnis
	{
		object Objekt { get; set; }
		string Typ { get; set; }
		Fehler StatusError { get; set; }
		string StatusResult { get; set; }
	}
}
