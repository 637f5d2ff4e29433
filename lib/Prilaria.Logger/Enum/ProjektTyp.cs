namespace Prilaria.Logger.Enum
{
    /// <summary>
    /// Projekt, für das geloggt wird. Bestimmt Ordner und Namen der Logdatei unter ElPfad\Logs.
    /// </summary>
    public enum ProjektTyp
    {
        AccountManager,
        AdapterXml,
        AMTS,
        EArztBrief,
        KonnektorClient,
        LogundLP
    }
}
