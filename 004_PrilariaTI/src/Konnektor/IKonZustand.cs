namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the connector status.
	/// </summary>
	[GuidAttribute("038D5070-A16B-4BC3-B7C3-D05FADAA9D8A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKonZustand
	{
		// DFDL: Interfaces
		string ErrorCondition { get; set; }
		string ErrorStateSeverity { get; set; }
		string ErrorStateType { get; set; }
		DateTime ValidFrom { get; set; }
		/// <summary>
		/// Value is a plain bool, so every state is either set or not set, with ValidFrom marking
		/// its start.
		/// </summary>
		bool Value { get; set; }
	}
}
