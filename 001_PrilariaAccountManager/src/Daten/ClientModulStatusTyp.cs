/*
 * Names the states a client-module check can report, from a missing folder, module or process ID
 * to started or not started.
 */
namespace Prilaria.AccountManager.Daten
{
    /// <summary>
    /// Typisierungen des Konnektor-Status
    /// </summary>
    internal enum ClientModulStatusTyp
    {
        Unbekannt,
        OrdnerNichtVorhanden,
        ModulNichtVorhanden,
        PidNichtVorhanden,
        ModulGestartet,
        ModulNichtGestartet
    }
}
