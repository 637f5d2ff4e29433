namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// COM event source of KonnektorClient: each connector event reaches the COM client as KonnektorEreignis.
	/// </summary>
	[Guid("5E0F3C52-2B7A-4C58-9C1E-7B0D6A3F4E21")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKonnektorEvents
	{
		[DispId(1)]
		void KonnektorEreignis(KonEreignis param);
	}
}
