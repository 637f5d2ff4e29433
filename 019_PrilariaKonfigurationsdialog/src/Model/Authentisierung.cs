namespace Prilaria.Konfigurationsdialog.Model
{
    /// <summary>
    /// Value 0 is Keine; KonnektorManager compares against 0 directly, so Keine must stay first.
    /// </summary>
    public enum Authentisierung
    {
        Keine,
        TlsServerUndClient
    }
}
