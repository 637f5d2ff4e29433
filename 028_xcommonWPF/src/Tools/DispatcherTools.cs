using System;
using System.Windows;
using System.Windows.Threading;

namespace x.common.WPF.Tools
{
    /// <summary>
    /// Helpers for delaying work on the dispatcher and for processing pending work.
    /// </summary>
    public static class DispatcherTools
    {
        /// <summary>
        /// Führt eine Aktion nach einer definierten Zeit aus
        /// wird der Dispatcherthread blockiert, wird die Aktion erst nach der Blockade
        /// ausgeführt!
        /// </summary>
        /// <param name="what">die szuführende Aktion</param>
        /// <param name="timeSpan">die Zeit</param>
        public static void DoIn(TimeSpan timeSpan, Action what)
        {
            // The timer runs on the calling thread's dispatcher, so this must be called from a
            // thread that has one.
            var _dispatcherTimer = new DispatcherTimer() { Interval = timeSpan };
            _dispatcherTimer.Tick += ((o, e) =>
            {
                // Stopped before the action runs, so it fires only once even if the action throws
                // or takes long.
                _dispatcherTimer.Stop();
                what.Invoke();
            });
            _dispatcherTimer.Start();
        }

        /// <summary>
        /// Processes all queued work down to Background priority before returning, by running a
        /// nested frame that ends once the low-priority item runs.
        /// </summary>
        public static void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new
            System.Threading.SendOrPostCallback(arg =>
            {
                var f = arg as DispatcherFrame;
                f.Continue = false;
            }), frame);

            // Blocks until the frame ends; queued handlers can re-enter calling code meanwhile.
            Dispatcher.PushFrame(frame);
        }
    }
}
