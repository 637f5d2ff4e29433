/*
 * Counts down whole seconds on a System.Timers.Timer. Each second it raises a tick event with the
 * remaining seconds as text, then raises an expiry event once. Because no SynchronizingObject is
 * set, both events are raised on a thread-pool thread, so handlers that touch WPF controls must go
 * through the dispatcher.
 */
using System;
using System.Timers;

namespace Prilaria.MessageBox.Controller
{
    internal class TastenTimer
    {
        private Timer tastenTimer;
        private int timerZeit;

        internal TastenTimer()
        {
            tastenTimer = new Timer();
            tastenTimer.Elapsed += TimerSekundenSchrittEvent;
            tastenTimer.Interval = 1000;
        }

        internal void Start(int ZeitInSekunden)
        {
            // One is subtracted so that expiry falls on the N-th tick. For example, Start(3) ticks
            // "2", then "1", then stops and raises TastenTimerAbgelaufen after about three
            // seconds. Calling Start again resets the count.
            timerZeit = ZeitInSekunden - 1;
            tastenTimer.Start();
        }

        public event EventHandler<TimerEventArgs> TastenTimerSekundenTick;

        public event EventHandler TastenTimerAbgelaufen;

        private void TimerSekundenSchrittEvent(object source, ElapsedEventArgs e)
        {
            // A start value of 0 or less makes timerZeit negative, so the first tick raises
            // Abgelaufen.
            if (timerZeit <= 0)
            {
                tastenTimer.Stop();
                TastenTimerAbgelaufen?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                TimerEventArgs args = new TimerEventArgs();
                args.TimerZeitRest = timerZeit.ToString();
                TastenTimerSekundenTick?.Invoke(this, args);
                timerZeit--;
            }
        }
    }

    public class TimerEventArgs : EventArgs
    {
        public string TimerZeitRest { get; set; }
    }
}
