/*
 * COM-visible IDispatch interface for the context of connector calls: client system, mandant, user
 * and workplace IDs, certificate files and password, connector address and versions.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>
	/// COM interface of KonnektorKontext; only its members are visible to COM clients.
	/// </summary>
	[Guid("9A87E78E-5437-4891-9518-9788DA39AEF0")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKonnektorKontext
	{
		string ClientSystemId { get; set; }
		string MandantId { get; set; }
		string UserId { get; set; }
		string WorkplaceId { get; set; }
		string ZertifikatsDatei { get; set; }
		string ZertifikatsKennwort { get; set; }
		string ServerZertifikatsDatei { get; set; }
		string Konnektoradresse { get; set; }
		string ServiceVersion { get; set; }
		string ProduktTypVersion { get; set; }
		/// <summary>
		/// Builds an XML element from the context; the element's shape comes from the implementing
		/// class.
		/// </summary>
		XElement ToXmlElement();
	}
}
