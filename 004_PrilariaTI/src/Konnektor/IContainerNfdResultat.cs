namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the nfd result container.
	/// </summary>
	[GuidAttribute("EA1C6E09-EC16-48A0-9469-7E74B496BD9A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerNfdResultat
	{
		// DFDL: Interfaces
		string NFDDokument { get; set; }
		string VRHighLevelResult { get; set; }
		/// <summary>
		/// VRTimestamp is a non-nullable DateTime, so a result without a timestamp shows
		/// DateTime.MinValue.
		/// </summary>
		DateTime VRTimestamp { get; set; }
		string VRTimestampType { get; set; }
	}
}
