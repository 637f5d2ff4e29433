namespace Prilaria.TI.Konnektor
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Provides the interface for the verify certificate result container.
	/// </summary>
	[GuidAttribute("B2ABBFCA-FF99-4BCD-80D1-E67AA224B164")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IContainerVerifyCertificateResultat
	{
		// DFDL: Interfaces
		string ErrorID { get; }
		/// <summary>
		/// All members are read-only, so COM clients can read the result but cannot change it.
		/// </summary>
		DateTime ErrorTimestamp { get; }
		/// <summary>
		/// ErrorTraces is an array of FehlerTrace, so a single error can carry several trace
		/// entries.
		/// </summary>
		FehlerTrace[] ErrorTraces { get; }
		string[] RoleList { get; }
		string VerificationResult { get; }
	}
}
