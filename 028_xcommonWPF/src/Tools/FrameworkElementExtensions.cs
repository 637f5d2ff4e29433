using System;
using System.Windows;

namespace x.common.WPF.Tools
{
	public static class FrameworkElementExtensions
	{
		/// <summary>
		/// Runs the action once after the element has stayed unloaded for two seconds; a reload
		/// within that time skips it for that unload.
		/// </summary>
		public static void DoAfterUnload(this FrameworkElement frameworkElement, Action action)
		{
			// Erst nach zwei Sekunden prüfen, ob das Element nicht wieder geladen wurde.
			RoutedEventHandler? handler = null;
			handler = (sender, arguments) => DispatcherTools.DoIn(TimeSpan.FromSeconds(2), () =>
			{
				if(!frameworkElement.IsLoaded)
				{
					action();
					frameworkElement.Unloaded -= handler;
				}
			});
			frameworkElement.Unloaded += handler;
		}
	}
}
