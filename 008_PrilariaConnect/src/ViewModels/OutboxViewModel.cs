/*
 * Outbox folder node that adds nothing to OrdnerViewModel and only passes on its constructor
 * arguments.
 */
using Prilaria.Connect.Interfaces;
using Prilaria.Logger;

namespace Prilaria.Connect.ViewModels
{
    public class OutboxViewModel : OrdnerViewModel
    {
        public OutboxViewModel(IKontext kontext, ILogger logger) : base(kontext, logger)
        {
        }
    }
}
