namespace ServiceProvider.Common.Rpc;

/// <summary>
/// Ein Byte-Kanal in beide Richtungen, über den die RpcConnection ihre Frames schreibt und liest.
/// </summary>
internal interface IDuplexPipe
{
    Task WriteAsync(ArraySegment<byte> toWrite, CancellationToken cancellationToken);

    /// <summary>
    /// Liest genau toRead.Count Bytes.
    /// </summary>
    Task ReadExactlyAsync(ArraySegment<byte> toRead, CancellationToken cancellationToken);
}
