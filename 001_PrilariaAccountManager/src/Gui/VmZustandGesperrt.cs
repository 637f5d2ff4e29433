/*
 * View model for an account in the Gesperrt state; beyond VmZustand it only sets the current
 * account's status to Gesperrt when constructed.
 */
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;


namespace Prilaria.AccountManager.Gui
{
    internal class VmZustandGesperrt : VmZustand
    {
        public VmZustandGesperrt(ViewZustandParameter parameter, IAccountLogger logger) : base(parameter, logger)
        {
            AktuellesKonto.Status = ErstellungStatusTyp.Gesperrt;
        }
    }
}
