namespace Prilaria.TI.Konnektor
{
	using System.Runtime.InteropServices;
	using System.Xml.Linq;

	/// <summary>
	/// Provides the interface for the epa container.
	/// </summary>
	[GuidAttribute("77D3B424-F6D7-4063-A356-D03C25580B6B")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IEpaContainer
	{
		// DFDL: Interfaces
		string EntryUuid { get; set; }
		string HomeCommunityId { get; set; }
        string Kommentare { get; set; }
		string KVNR { get; set; }

		/// <summary>
		/// The patient id is exposed as a method rather than a property, so late-bound callers must
		/// invoke it with parentheses.
		/// </summary>
		string getIhePatientId();
		/// <summary>
		/// Every search and submission container implements this so the client can build its
		/// request XML from the given context.
		/// </summary>
		XElement ToXmlElement(KonnektorKontext kontext);
	}
}
