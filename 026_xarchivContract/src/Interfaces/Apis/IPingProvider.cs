/*
 * Declares reachability checks that return HTTP status codes: a ping with no arguments or to a
 * given address and port, and an echo that also returns optional text.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace x.archiv.Contract.Interfaces.Apis
{
    public interface IPingProvider
    {
        Task<HttpStatusCode> PingAsync();

        Task<HttpStatusCode> PingAsync(string ipAddress, int port, CancellationToken cancellationToken);

        Task<(HttpStatusCode, string?)> EchoAsync(string text);

    }
}
