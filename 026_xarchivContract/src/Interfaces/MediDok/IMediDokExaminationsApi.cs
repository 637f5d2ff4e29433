/*
 * Declares lookups on a single examination by id: the information for its documents, its own
 * examination information and its thumbnail stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.MediDok;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokExaminationsApi
	{
		/// <summary>
		/// An examination can yield several documents, so this returns a list, while the
		/// examination information is a single DTO.
		/// </summary>
		Task<(HttpStatusCode, IList<MediDokDocumentInformationDto>)> GetDocumentInformationAsync(string id);
		Task<(HttpStatusCode, MediDokExaminationInformationDto)> GetExaminationInformationAsync(string id);
		Task<(HttpStatusCode, Stream)> GetThumbAsync(string id);
	}
}
