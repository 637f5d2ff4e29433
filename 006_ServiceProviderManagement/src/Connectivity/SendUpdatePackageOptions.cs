namespace ServiceProvider.Management.Connectivity
{
    /// <summary>
    /// The <see cref="IConnectionEndpoint.SendUpdatePackage(string, string, UpdatePackage?, SendUpdatePackageOptions?)"/> options.
    /// </summary>
    /// <param name="PassUniqueIdentifier">
    /// If <see langword="true"/>, the update package provider is requested to pass
    /// the unique identifier of the message into the <see cref="UpdatePackage"/>
    /// (for example, in the headers), to ensure that the sender would be able to match
    /// the received package to the message.
    /// </param>
    public sealed record SendUpdatePackageOptions(bool? PassUniqueIdentifier = default);
}
