namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of DienstInformation; only its members are visible to COM clients.
	/// </summary>
	[Guid("FEB334A6-4477-4687-A107-857C44F73705")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IDienstInformation
	{
		string Abstract { get; set; }
		string Name { get; set; }
		DienstVersion[] arrVersionen { get; set; }
	}
}
