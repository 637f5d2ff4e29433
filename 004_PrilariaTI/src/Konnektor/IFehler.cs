namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of Fehler; only its members are visible to COM clients.
	/// </summary>
	[Guid("0C3243F8-DE1C-4784-8B90-5687B6DCB8FD")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IFehler
	{
		string MessageID { get; set; }
		DateTime Timestamp { get; set; }
		FehlerTrace[] Trace { get; set; }
	}
}
