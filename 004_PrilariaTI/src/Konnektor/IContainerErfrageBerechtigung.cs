/*
 * Holds the COM-visible inputs of an EPA authorization request. Beyond the IEpaContainer members,
 * it adds a card handle, a non-nullable expiry date, the insured person's name, an organization
 * name, per-source document flags and a list of document categories.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using Prilaria.TI.Ihe;

	/// <summary>
	/// Provides the interface for the epa inquire authorization container.
	/// </summary>
	[GuidAttribute("D716AC12-958B-4E9A-B0BF-760B43652859")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerErfrageBerechtigung : IEpaContainer
	{
		// DFDL: Interfaces
		string EhcHandle { get; set; }
		DateTime ExpirationDate { get; set; }
		bool KTR_Docs { get; set; }
		bool LE_Docs { get; set; }
		string OrganizationName { get; set; }
		bool Vers_Docs { get; set; }
		string VersNachname { get; set; }
		string VersVorname { get; set; }
		bool Vertraulich { get; set; }
		List<DmDokumentkategorie> Dokumentkategorien { get; set; }
	}
}
