/*
 * Derives from OrdnerViewModel without adding members, so all behaviour comes from the base class.
 */
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect.ViewModels
{
    public class InboxViewModel : OrdnerViewModel
    {
        /// <summary>
        /// Passes both dependencies unchanged to the base constructor.
        /// </summary>
        public InboxViewModel(IKontext kontext, ILogger logger) : base(kontext, logger)
        {
        }
    }
}
