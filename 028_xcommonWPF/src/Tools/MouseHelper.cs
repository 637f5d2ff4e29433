/*
 * Runs the action right away when no mouse button is held; otherwise it polls every 100 ms on the
 * dispatcher and runs it once all buttons are released.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace x.common.WPF.Tools
{
	public static class MouseHelper
	{
		public static void DelayIfMouseIsPressed(Action action)
		{
			DispatcherTimer timer = null;

			void TryRun()
			{
				if (Mouse.LeftButton != MouseButtonState.Pressed
				    && Mouse.RightButton != MouseButtonState.Pressed
				    && Mouse.MiddleButton != MouseButtonState.Pressed)
				{
					// Stopping before the action keeps later ticks from running it again. On the
					// first call the timer is still null.
					timer?.Stop();
					action();
				}
				else
				{
					if (timer == null)
					{
						timer = new DispatcherTimer(DispatcherPriority.Normal);
						timer.Interval = TimeSpan.FromMilliseconds(100);
						timer.Tick += (o,
						               e) => TryRun();
						timer.Start();
					}
				}
			}

			TryRun();
		}
	}
}
