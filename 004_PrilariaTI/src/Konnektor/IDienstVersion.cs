namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for services version information.
	/// </summary>
	[GuidAttribute("4546A427-47CA-45B4-9DB0-2DA29C7C0010")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IDienstVersion
	{
		// DFDL: Interfaces
		string Abstract { get; set; }
		string Endpunkt { get; set; }
		/// <summary>
		/// EndpunktTls is a separate property from Endpunkt, so each of the two endpoint strings is
		/// stored on its own.
		/// </summary>
		string EndpunktTls { get; set; }
		string TargetNamespace { get; set; }
		string Version { get; set; }
		string WSDL { get; set; }
	}
}
