/*
 * Wraps a plain Action as a UIControlledOperation that cannot be cancelled, skipped or replaced,
 * does not block and has no display text. PerformOperation runs the action and passes any
 * exception's full text to HandleError. The UI-status and finish hooks do nothing.
 */
using System;

namespace x.common.WPF.Threading
{
    internal class PriorityBackendOperation : UIControlledOperation
    {
        private Action _action;

        public PriorityBackendOperation(Action action)
        {
            _action = action;
        }

        public override string ReplacementID => null;

        public override bool IsBlockingOperation => false;

        public override bool IsCancellable => false;

        public override bool IsSkippable => false;

        public override string DisplayText => null;

        protected override bool PerformOperation()
        {
            try
            {
                _action();
            }
            catch (Exception exc)
            {
                // This method is "top-most" and runs outside try-catch-blocks, so catch any error here and present it.
                HandleError("Ein unerwarteter Fehler ist aufgetreten.\r\n\r\n" + exc.ToString(), "Fehler");
            }

            // Returns false whether or not the action threw.
            return false;
        }

        protected override void PerformUpdateUIStatus(object status)
        {
        }

        protected override void PerformOnFinish()
        {
        }

        protected override void PerformAfterFinish()
        {
        }
    }
}
