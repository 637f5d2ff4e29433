/*
 * Declares create and update calls for MediDok clients.
 */
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.MediDok;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokClientsApi
	{
		/// <summary>
		/// Each call returns the HTTP status together with a MediDokClientDto.
		/// </summary>
		Task<(HttpStatusCode, MediDokClientDto)> CreateClientAsync(MediDokClientDto dto);
		Task<(HttpStatusCode, MediDokClientDto)> UpdateClientAsync(MediDokClientDto dto);
	}
}
