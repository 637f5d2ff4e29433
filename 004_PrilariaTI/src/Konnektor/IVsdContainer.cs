/*
 * COM-visible IDispatch interface that carries general, protected and personal insured data and a
 * check proof, plus status, timestamp and version.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM interface of VsdContainer; only its members are visible to COM clients.
	/// </summary>
	[Guid("3416B210-0259-447C-B3C4-5B1282860439")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IVsdContainer
	{
		/// <summary>
		/// Each data block appears twice, as bytes and as a string; nothing in this interface keeps
		/// the two forms in step.
		/// </summary>
		byte[] AllgemeineVersicherungsdaten { get; set; }
		string AllgemeineVersicherungsdatenString { get; set; }
		byte[] GeschuetzteVersichertendaten { get; set; }
		string GeschuetzteVersichertendatenString { get; set; }
		byte[] PersoenlicheVersichertendaten { get; set; }
		string PersoenlicheVersichertendatenString { get; set; }
		byte[] Pruefungsnachweis { get; set; }
		string PruefungsnachweisString { get; set; }
		string Vsd_Status { get; set; }
		DateTime Vsd_Timestamp { get; set; }
		string Vsd_Version { get; set; }
	}
}
