/*
 * Describes one connector event to COM clients as a topic, a subscription ID and a parameter
 * string, plus a severity and an event type taken from types nested in KonEreignis.
 */
namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the connector notification.
	/// </summary>
	[GuidAttribute("B84930A7-000F-4D91-BD51-5AB4A493DEF6")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IKonEreignis
	{
		// DFDL: Interfaces
		string Parameter
		{
			get;
			set;
		}

		KonEreignis.SeverityType Severity
		{
			get;
			set;
		}

		string SubscriptionID
		{
			get;
			set;
		}

		string Topic
		{
			get;
			set;
		}

		KonEreignis.EventType Type
		{
			get;
			set;
		}
	}
}
