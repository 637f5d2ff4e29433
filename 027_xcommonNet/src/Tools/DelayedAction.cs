using System;

namespace x.common.Net.Tools
{
    public class DelayedAction
    {
        private Action _doWhenReady;
        private Action _doWhenCancelled;

        /// <summary>
        /// The readiness check is called on every DoWhenReady and CheckIfIsReady. It must not be
        /// null.
        /// </summary>
        private readonly Func<bool> _isReady;

        // the constructor initializes the value that is checked to know if the delayed action has to be done
        public DelayedAction(Func<bool> isReady)
        {
            _isReady = isReady;
        }

        /// <summary>
        /// cancels the action registered with DoWhenReady() or DelayedCancel() and cleanly calls cancel callback (if registered with DoWhenReady())
        /// </summary>
        public void Cancel()
        {
            // The callback is captured and the fields are cleared before the call. A callback that
            // registers again is kept and is not wiped out.
            Action doWhenCancelled = _doWhenCancelled;
            _doWhenReady = null; //do not wait for until IsReady is true
            _doWhenCancelled = null;
            if (doWhenCancelled != null)
                doWhenCancelled();
        }

        public void DoWhenReady(Action whenReady, Action whenCancelled = null)
        {
            if (whenReady != null)
            {
                // The callbacks are combined multicast delegates, so multiple registrations all
                // run, in the order they were registered.
                _doWhenReady += whenReady;
            }
            if (whenCancelled != null)
            {
                _doWhenCancelled += whenCancelled;
            }
            CheckIfIsReady();
        }

        /// <summary>
        /// This discards the pending ready actions and substitutes the cancel callbacks. They will
        /// run on the next ready check, not immediately.
        /// </summary>
        public void DelayedCancel()
        {
            _doWhenReady = _doWhenCancelled;
        }

        // the function that can be called by something that knows that something has changed

        public void CheckIfIsReady()
        {
            if (_isReady())
            {
                Action doWhenReady = _doWhenReady;
                _doWhenReady = null; //do not run twice in the eventuality that this function is accidentally called twice
                _doWhenCancelled = null;
                if (doWhenReady != null)
                    doWhenReady();
            }
        }
    }
}
