using System;
using System.Diagnostics.CodeAnalysis;

namespace ServiceProvider.Management.BusinessObjects;

/// <summary>
/// Immutable once built through the parameterized constructor, since the property setters are
/// marked obsolete; the parameterless path exists for XML deserialization, so an instance read from
/// XML may hold any values and should be checked with IsValid.
/// </summary>
public sealed class ConnectionInformation
{
    /// <summary>
    /// Backing fields are separate from the properties so the setters can carry the obsolete
    /// attribute while the serializer can still assign them.
    /// </summary>
    private string hostName;

    private int tcpPort;

    private string instanzName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionInformation"/> class.
    /// Wird von XML-Deserialisierung benutzt.
    /// </summary>
    [Obsolete("Konstruktor mit Parametern benutzen")]
    public ConnectionInformation()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConnectionInformation"/> class.
    /// </summary>
    /// <param name="hostName">Ein hostName desst ip-Adresse vom Diensteanbieter beantwortet wird.</param>
    /// <param name="tcpPort">Eine TCP-Post zwischen 1024 und 49151.</param>
    /// <param name="instanzName">Name eines Nucleus-Plugin-Servers.</param>
    public ConnectionInformation(string hostName, int tcpPort, string instanzName)
    {
        // The same rule as IsConnectionInformationValid, so a constructed instance always has a
        // non-empty host, a non-empty instance name and a port from 1024 to 49151.
        if (!IsConnectionInformationValid(hostName, tcpPort, instanzName))
        {
            throw new ArgumentException("Keine Gültige ConnectionInformation.");
        }

        // Assigning through the obsolete setters here is deliberate; validation has already
        // passed, so the stored values satisfy IsValid.
        HostName = hostName;
        TCPPort = tcpPort;
        InstanzName = instanzName;
    }

    /// <summary>
    /// Gets or sets of hostName desst ip-Adresse vom Diensteanbieter beantwortet wird.
    /// </summary>
    public string HostName
    {
        get => hostName;

        // Marked obsolete but not as an error, so XML deserialization keeps compiling and working
        // while other callers get a warning.
        [Obsolete("Konstruktor mit Parametern benutzen", false)]
        set => hostName = value;
    }

    /// <summary>
    /// Gets or sets TCP-Post zwischen 1024 und 49151.
    /// </summary>
    public int TCPPort
    {
        get => tcpPort;

        [Obsolete("Konstruktor mit Parametern benutzen", false)]
        set => tcpPort = value;
    }

    /// <summary>
    /// Gets or sets name eines Nucleus-Plugin-Servers.
    /// </summary>
    public string InstanzName
    {
        get => instanzName;

        [Obsolete("Konstruktor mit Parametern benutzen", false)]
        set => instanzName = value;
    }

    /// <summary>
    /// Gets, prüft ConnectionInformation.
    /// </summary>
    public bool IsValid => IsConnectionInformationValid(HostName, TCPPort, InstanzName);

    /// <summary>
    /// Prüft ConnectionInformation.
    /// </summary>
    /// <param name="hostName">Ein hostName desst ip-Adresse vom Diensteanbieter beantwortet wird.</param>
    /// <param name="tcpPort">Eine TCP-Post zwischen 1024 und 49151.</param>
    /// <param name="instanzName">Name eines Nucleus-Plugin-Servers.</param>
    /// <returns>true valid ist.</returns>
    public static bool IsConnectionInformationValid([NotNullWhen(true)] string hostName, int tcpPort, [NotNullWhen(true)] string instanzName)
    {
        // Both bounds are inclusive: 1024 and 49151 are accepted, 1023 and 49152 are rejected;
        // whitespace-only names still pass because only null and empty are tested.
        return !string.IsNullOrEmpty(hostName) && !string.IsNullOrEmpty(instanzName) && tcpPort >= 1024 && tcpPort <= 49151;
    }

    /// <summary>
    /// Erstellt eine ConnectionInformation.
    /// </summary>
    /// <param name="hostName">Ein hostName desst ip-Adresse vom Diensteanbieter beantwortet wird.</param>
    /// <param name="tcpPort">Eine TCP-Post zwischen 1024 und 49151.</param>
    /// <param name="instanzName">Name eines Nucleus-Plugin-Servers.</param>
    /// <param name="connectionInformation">Eien Gültige ConnectionInformation.</param>
    /// <returns>Ob connectionInformation gültig ist.</returns>
    public static bool TryGetConnectionInformation([NotNullWhen(true)] string hostName, int tcpPort, [NotNullWhen(true)] string instanzName, [NotNullWhen(true)] out ConnectionInformation connectionInformation)
    {
        // Checking first avoids the ArgumentException the constructor would throw, so this path
        // never throws for invalid input.
        if (IsConnectionInformationValid(hostName, tcpPort, instanzName))
        {
            connectionInformation = new ConnectionInformation(hostName, tcpPort, instanzName);
            return true;
        }

        // The out value is null whenever the result is false, matching the NotNullWhen(true)
        // contract.
        connectionInformation = null;
        return false;
    }

    /// <summary>
    /// Erstellt ein Debug freundlichen String.
    /// </summary>
    /// <returns>String im Format: HostName:Port/Instanz.</returns>
    public override string ToString()
    {
        // Null fields from a deserialized instance print as "null", for example "host:8080/null",
        // so the method never throws.
        return $"{HostName ?? "null"}:{TCPPort}/{InstanzName ?? "null"}";
    }
}
