/*
 * Declares create and update calls for MediDok users, each returning the HTTP status with a
 * MediDokUserDto.
 */
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.MediDok;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokUsersApi
	{
		Task<(HttpStatusCode, MediDokUserDto)> CreateUserAsync(MediDokUserDto dto);
		Task<(HttpStatusCode, MediDokUserDto)> UpdateUserAsync(MediDokUserDto dto);
	}
}
