/*
 * Every TiAdapter connection type except KeinTls reads as TlsServerUndClient.
 */
namespace Prilaria.Konfigurationsdialog.Model
{
    public enum Authentisierung
    {
        Keine,
        TlsServerUndClient
    }
}
