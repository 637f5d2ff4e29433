/*
 * View model for an account in the Gekuendigt state; beyond VmZustand it only sets the current
 * account's status to Gekuendigt when constructed.
 */
using Prilaria.AccountManager;
using Prilaria.AccountManager.Bo;
using Prilaria.AccountManager.Interface.Logging;


namespace Prilaria.AccountManager.Gui
{
    internal class VmZustandGekuendigt : VmZustand
    {
        public VmZustandGekuendigt(ViewZustandParameter parameter, IAccountLogger logger) : base(parameter, logger)
        {
            AktuellesKonto.Status = ErstellungStatusTyp.Gekuendigt;
        }
    }
}
