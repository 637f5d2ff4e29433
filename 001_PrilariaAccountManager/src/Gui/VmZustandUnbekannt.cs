/*
 * View model for an account in the Unbekannt state; built from an Aktionen instance, it only sets
 * the account status to Unbekannt.
 */
using Prilaria.AccountManager;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Daten;


namespace Prilaria.AccountManager.Gui
{
    /// <summary>
    /// Darstellung für ein unbekanntes Konto
    /// </summary>
    internal class VmZustandUnbekannt : VmZustand
    {
        public VmZustandUnbekannt(Aktionen aktionen) : base(aktionen)
        {
            AktuellesKonto.Status = ErstellungStatusTyp.Unbekannt;
        }
    }
}
