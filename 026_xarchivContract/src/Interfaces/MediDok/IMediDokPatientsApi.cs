/*
 * Declares MediDok patient operations: create and update, examination queries and counts, and
 * triggering a named action with a session context.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokPatientsApi
	{
		/// <summary>
		/// throwOnConflict defaults to false when the caller does not pass it.
		/// </summary>
		Task<(HttpStatusCode, MediDokPatientDto)> CreatePatientAsync(MediDokPatientDto dto, bool throwOnConflict = false);
		Task<(HttpStatusCode, IList<MediDokExaminationInformationDto>)> GetExaminationInformationAsync(string id, MediDokExaminationQueryDto dto);
		/// <summary>
		/// The count query takes a MediDokPatientsDto rather than the MediDokExaminationQueryDto
		/// used for the list query.
		/// </summary>
		Task<(HttpStatusCode, int)> GetExaminationsCountAsync(string id, MediDokPatientsDto dto);

		/// <summary>
		/// The action is named by a string and the call returns only a status, with no result body.
		/// </summary>
		Task<HttpStatusCode> PutActionAsync(string feature, XarchivContext sessionContext, MediDokPatientActionParametersDto dto);
		Task<(HttpStatusCode, MediDokPatientDto)> UpdatePatientAsync(MediDokPatientDto dto);
	}
}
