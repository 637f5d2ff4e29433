/*
 * A decorator that applies DesiredVisibility to its own Visibility after a delay: SecondsToAppear
 * when the target is Visible, SecondsToDisappear for Hidden or Collapsed. Each change cancels any
 * pending switch, so a target that flips back before the delay ends leaves Visibility unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace x.common.WPF.Controls
{
    public class DelayedVisibilityPanel : Decorator
    {
        /// <summary>
        /// Both delays default to 0, so until they are set the panel switches at once.
        /// </summary>
        public static readonly DependencyProperty SecondsToAppearProperty =
            DependencyProperty.Register("SecondsToAppear", typeof(double), typeof(DelayedVisibilityPanel),
                                        new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty SecondsToDisappearProperty =
            DependencyProperty.Register("SecondsToDisappear", typeof(double), typeof(DelayedVisibilityPanel),
                                        new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty DesiredVisibilityProperty = 
            DependencyProperty.Register("DesiredVisibility", typeof(Visibility), typeof(DelayedVisibilityPanel),
                                        new UIPropertyMetadata(Visibility.Collapsed, DesiredVisibilityChanged));
        /// <summary>
        /// One-shot timer, enabled by DesiredVisibilityChanged and disabled again in its own tick.
        /// </summary>
        private readonly DispatcherTimer _timer;

        public double SecondsToAppear
        {
            get { return (double)GetValue(SecondsToAppearProperty); }
            set { SetValue(SecondsToAppearProperty, value); }
        }

        public double SecondsToDisappear
        {
            get { return (double)GetValue(SecondsToDisappearProperty); }
            set { SetValue(SecondsToDisappearProperty, value); }
        }

        public Visibility DesiredVisibility
        {
            get { return (Visibility)GetValue(DesiredVisibilityProperty); }
            set { SetValue(DesiredVisibilityProperty, value); }
        }

        private static void DesiredVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DelayedVisibilityPanel) d).DesiredVisibilityChanged();
        }

        public DelayedVisibilityPanel()
        {
            _timer = new DispatcherTimer {IsEnabled = false};
            _timer.Tick += TimerOnTick;
        }

        /// <summary>
        /// Reads DesiredVisibility at tick time, not the value it had when the timer started.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            _timer.IsEnabled = false;
            Visibility = DesiredVisibility;
        }

        /// <summary>
        /// Delays under 0.01 s in magnitude apply at once. Example: with SecondsToAppear 0.5,
        /// setting Visible while Collapsed switches after half a second; setting Collapsed again
        /// before then stops the timer, and since Visibility already matches, nothing else happens.
        /// </summary>
        private void DesiredVisibilityChanged()
        {
            _timer.IsEnabled = false;
            if (Visibility != DesiredVisibility)
            {
                var secondsDelay = DesiredVisibility == Visibility.Visible ? 
                    SecondsToAppear : SecondsToDisappear;
                if (Math.Abs(secondsDelay) < 0.01)
                    Visibility = DesiredVisibility;
                else
                {
                    _timer.Interval = TimeSpan.FromSeconds(secondsDelay);
                    _timer.IsEnabled = true;
                }
            }
        }
    }
}
