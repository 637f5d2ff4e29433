/*
 * Describes one error trace entry for COM clients: its code, component type, severity, error text
 * and type, event and log references, instance, and a detail value paired with its encoding.
 */
namespace Prilaria.TI.Konnektor
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the error trace.
	/// </summary>
	[GuidAttribute("8FBADBCA-645B-4CC9-BFF9-E9AFA38668BE")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IFehlerTrace
	{
		// DFDL: Interfaces
		string Code { get; set; }
		string CompType { get; set; }
		string DetailEncoding { get; set; }
		string DetailValue { get; set; }
		string ErrorText { get; set; }
		string ErrorType { get; set; }
		string EventID { get; set; }
		string Instance { get; set; }
		string LogReference { get; set; }
		string Severity { get; set; }
	}
}
