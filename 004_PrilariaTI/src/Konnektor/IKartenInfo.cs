/*
 * Describes one smart card to COM clients: its handle, terminal and slot location, holder, type,
 * insert time, certificate expiry and a set of version strings.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for a cards' information.
	/// </summary>
	[GuidAttribute("C904BA76-17A4-4D1B-A0FB-A3F842E43B32")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKartenInfo
	{
		// DFDL: Interfaces
		string ATRVersion { get; set; }
		string CardHandle { get; set; }
		string CardHolderName { get; set; }
		string CardPTPersVersion { get; set; }
		string CardType { get; set; }
		DateTime CertificateExpirationDate { get; set; }
		string COSVersion { get; set; }
		string CtId { get; set; }
		string DataStructureVersion { get; set; }
		string GDOVersion { get; set; }
		string Iccsn { get; set; }
		DateTime InsertTime { get; set; }
		string KeyInfoVersion { get; set; }
		string Kvnr { get; set; }
		string LoggingVersion { get; set; }
		string ObjectSystemVersion { get; set; }
		string SlotId { get; set; }

		/// <summary>
		/// Redeclaring ToString puts it into the dispatch interface, so late-bound COM clients can
		/// call it. Implementations satisfy it with their own or inherited Object.ToString.
		/// </summary>
		string ToString();
	}
}
