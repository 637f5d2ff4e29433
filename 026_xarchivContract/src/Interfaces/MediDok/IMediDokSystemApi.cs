/*
 * Declares MediDok system checks: an echo of a text and two ping forms.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace  x.archiv.Contract.Interfaces.MediDok
{
	public interface IMediDokSystemApi
	{
		Task<(HttpStatusCode, string)> EchoAsync(string text);
		Task<HttpStatusCode> PingAsync();
		/// <summary>
		/// This overload targets a given address and port and can be cancelled through the token.
		/// </summary>
		Task<HttpStatusCode> PingAsync(string ipAdresse, int port, CancellationToken cancellationToken);
	}
}
