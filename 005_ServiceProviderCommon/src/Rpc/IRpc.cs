namespace ServiceProvider.Common.Rpc;

/// <summary>
/// Eine RPC-Verbindung zur Gegenstelle: Notifications ohne Antwort, Requests mit Antwort.
/// </summary>
internal interface IRpc
{
    void Notify(string method, byte[] parameters);

    Task<byte[]> Request(string method, byte[] parameters, CancellationToken ct);
}
