/*
 * Groups six MediDok API facets behind one adapter, set up by Init from pairing info and a PVS
 * name.
 */
using x.archiv.Contract.Dtos.xArchiv;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokRestAdapter
	{
		/// <summary>
		/// IsConnectionInitialized lets a caller check connection state before using the API
		/// properties.
		/// </summary>
		bool IsConnectionInitialized { get; }
		void Init(PairingInfoDto connection, string pvsName);

		IMediDokClientsApi ClientApi { get; }
		IMediDokDocumentsApi DocumentsApi { get; }
		IMediDokExaminationsApi ExaminationsApi { get; }
		IMediDokPatientsApi PatientsApi { get; }
		IMediDokSystemApi SystemApi { get; }
		IMediDokUsersApi UsersApi { get; }
	}
}
