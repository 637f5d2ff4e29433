namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of DienstVerzeichnis; only its members are visible to COM clients.
	/// </summary>
	[Guid("E665E49A-7C75-48B8-BBDA-52A25EED9CDA")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IDienstVerzeichnis
	{
		bool IsClientAutMandatory { get; set; }
		bool IsTlsMandatory { get; set; }
		ProduktInformation ProduktInformation { get; set; }
		DienstInformation[] arrDienste { get; set; }
	}
}
