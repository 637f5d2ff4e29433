/*
 * Declares MediDok document retrieval by id as a full document, an image or a thumbnail, each
 * returned as a stream with its HTTP status.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokDocumentsApi
	{
		Task<(HttpStatusCode, Stream)> GetDocumentAsync(string id);
		/// <summary>
		/// desiredmimetype defaults to null, so callers may leave the image format unspecified.
		/// </summary>
		Task<(HttpStatusCode, Stream)> GetImageAsync(string id, string desiredmimetype = null);
		Task<(HttpStatusCode, Stream)> GetThumbAsync(string id);
	}
}
