using System;
using System.Threading;

namespace x.common.Net.Tools
{
    public class ExecuteOnceFlag
    {
        private const int _notCalled = 0;
        private const int _called = 1;

        // initialized to _notCalled by CLR
        private Int32 _state = _notCalled;

        /// <summary>
        /// Thanks to the atomic exchange, exactly one caller ever gets true, even across threads.
        /// The flag never resets.
        /// </summary>
        public bool ShallExecute()
        {
            // Only execute the delegate if the flag was cleared before
            return Interlocked.Exchange(ref _state, _called) == _notCalled;
        }
    }
}
