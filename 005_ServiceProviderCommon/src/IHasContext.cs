/*
 * Supplies an optional context text on request; ContextHandler turns null into an empty reply.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ServiceProvider.Common;

public interface IHasContext
{
    Task<string?> GetContextAsync(CancellationToken cancellationToken);
}
