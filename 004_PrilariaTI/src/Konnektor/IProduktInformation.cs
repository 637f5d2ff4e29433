namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of ProduktInformation; only its members are visible to COM clients.
	/// </summary>
	[Guid("FB1EBFEA-2905-41CC-82B6-EE3C4AD293A3")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IProduktInformation
	{
		string CentralVersion { get; set; }
		DateTime InformationDate { get; set; }
		string LocalFwVersion { get; set; }
		string LocalHwVersion { get; set; }
		string ProductCode { get; set; }
		string ProductName { get; set; }
		string Typ { get; set; }
		string TypVersion { get; set; }
		string VendorId { get; set; }
		string VendorName { get; set; }
	}
}
