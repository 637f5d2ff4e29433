/*
 * Answers a context request by asking the attached IHasContext for its text and returning it as
 * UTF-8 bytes without a byte order mark. With no attached object, or with a null answer, it
 * returns an empty array. ServiceProviderRequests sends a "status" notification over an RPC
 * connection.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceProvider.Common.Rpc;

namespace ServiceProvider.Common.Hosting;

internal sealed class ContextHandler
{
    private readonly Encoding _encoding = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: false);

    public IHasContext? PluginWithContext { get; set; }

    public ContextHandler()
    {
    }

    public ContextHandler(IHasContext context)
        => PluginWithContext = context;

    public async Task<byte[]> HandleContextRequestAsync(byte[] parameter, CancellationToken cancellationToken)
    {
        // The property is copied to a local so the null check and the call below use the same
        // object, even if the property is reassigned in between.
        IHasContext? processingClass = PluginWithContext;

        if (processingClass is null)
            return Array.Empty<byte>();

        string? result = await processingClass.GetContextAsync(cancellationToken);

        if (result is null)
            return Array.Empty<byte>();

        return _encoding.GetBytes(result);
    }
}

internal static class ServiceProviderRequests
{
    public static void NotifyStatus<TRpc>(this TRpc connection, Enums.State status) where TRpc : Rpc.IRpc => connection.Notify("status", status);
}
