/*
 * Makes key bindings declared on a control act across its whole window. Once an element with
 * HasWindowWideKeys has loaded into a window, each of its KeyBindings marked IsWindowWide is
 * registered as a window-level binding with a ProxyCommand. Controls that bind the same key and
 * modifiers share one proxy. On unload the control's entries are removed, empty proxies are
 * dropped, and the control registers again on its next load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace x.common.WPF.Tools
{
	public static class KeyHelper
	{
		public static readonly DependencyProperty IsWindowWideProperty =
			DependencyProperty.RegisterAttached("IsWindowWide", typeof(bool), typeof(KeyHelper), new PropertyMetadata(false));


		public static bool GetIsWindowWide(KeyBinding obj)
		{
			return (bool) obj.GetValue(IsWindowWideProperty);
		}

		public static void SetIsWindowWide(KeyBinding obj, bool value)
		{
			obj.SetValue(IsWindowWideProperty, value);
		}


		/// <summary>
		/// A context-free binding runs even when its control is hidden or disabled, and it does not
		/// move focus.
		/// </summary>
		public static readonly DependencyProperty IsContextFreeProperty =
			DependencyProperty.RegisterAttached("IsContextFree", typeof(bool), typeof(KeyHelper), new PropertyMetadata(false));


		public static bool GetIsContextFree(KeyBinding obj)
		{
			return (bool) obj.GetValue(IsContextFreeProperty);
		}

		public static void SetIsContextFree(KeyBinding obj, bool value)
		{
			obj.SetValue(IsContextFreeProperty, value);
		}


		// Using a DependencyProperty as the backing store for HasWindowWideKeys.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty HasWindowWideKeysProperty =
			DependencyProperty.RegisterAttached("HasWindowWideKeys", typeof(bool), typeof(KeyHelper), new PropertyMetadata(false, OnHasWindowWideKeysChanged));

		public static bool GetHasWindowWideKeys(FrameworkElement obj)
		{
			return (bool) obj.GetValue(HasWindowWideKeysProperty);
		}

		public static void SetHasWindowWideKeys(FrameworkElement obj, bool value)
		{
			obj.SetValue(HasWindowWideKeysProperty, value);
		}

		/// <summary>
		/// Only a change to true hooks Loaded; registration waits until the element is in a window.
		/// </summary>
		private static void OnHasWindowWideKeysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = d as FrameworkElement;
			if(element != null && (bool) e.NewValue)
			{
				element.Loaded += OnControlLoaded;
			}
		}

		/// <summary>
		/// If no window is found yet, the handler stays attached and tries again on the next
		/// Loaded.
		/// </summary>
		private static void OnControlLoaded(object sender, RoutedEventArgs e)
		{
			var sourceControl = (FrameworkElement) sender;
			var window = Window.GetWindow(sourceControl);
			if(window != null)
			{
				sourceControl.Loaded -= OnControlLoaded;
				sourceControl.Unloaded += OnControlUnloaded;
				sourceControl.SetValue(BoundWindowProperty, window);
				AddBindings(window, sourceControl);
			}
		}

		private class ProxyCommand : ICommand
		{
			public List<(FrameworkElement, KeyBinding)> Sources { get; }

			public event EventHandler CanExecuteChanged;

			public ProxyCommand(FrameworkElement source, KeyBinding sourceBinding)
			{
				Sources = new List<(FrameworkElement, KeyBinding)> { (source, sourceBinding) };
			}

			/// <summary>
			/// Window-wide keys are disabled while keyboard focus is inside a popup.
			/// </summary>
			public bool CanExecute(object parameter)
			{
				// Liegt der Fokus in einem Popup, sind die fensterweiten Tasten inaktiv.
				return !PopupHelper.IsInPopup(Keyboard.FocusedElement as DependencyObject);
			}

			/// <summary>
			/// Sources are tried in registration order. The first one whose control may act and
			/// whose command can execute runs, after focus has moved into its control unless the
			/// binding is context-free.
			/// </summary>
			public void Execute(object parameter)
			{
				foreach(var (element, keyBinding) in Sources)
				{
					var contextFree = GetIsContextFree(keyBinding);
					if((contextFree || (element.IsVisible && element.IsEnabled)) && keyBinding.Command?.CanExecute(keyBinding.CommandParameter) == true)
					{
						if(!contextFree)
						{
							if(!element.IsKeyboardFocusWithin)
							{
								// Der Input-Fokus ist an einer anderen Stelle:
								FocusHelper.SetFocusTo(element);
							}
						}
						keyBinding.Command?.Execute(keyBinding.CommandParameter);
						break;
					}
				}
			}

			/// <summary>
			/// Iterates backwards so that removals do not shift unvisited indices; returns true
			/// when the proxy is left without sources.
			/// </summary>
			public bool RemoveAndReturnIfIsEmpty(FrameworkElement element)
			{
				for(var i = Sources.Count - 1; i >= 0; i--)
				{
					if(Sources[i].Item1 == element)
					{
						Sources.RemoveAt(i);
					}
				}
				return Sources.Count == 0;
			}
		}

		/// <summary>
		/// An existing window binding is reused only if it has the same key and modifiers and
		/// already uses a ProxyCommand; other window bindings are left alone.
		/// </summary>
		private static void AddBindings(Window window, FrameworkElement sender)
		{
			foreach(var keyBinding in sender.InputBindings.OfType<KeyBinding>())
			{
				if(GetIsWindowWide(keyBinding))
				{
					// Prüfen, ob es für diese Taste schon ein fensterweites Binding gibt:
					var exisingBinding = window.InputBindings.OfType<KeyBinding>().FirstOrDefault(b =>
						b.Key == keyBinding.Key && b.Modifiers == keyBinding.Modifiers && b.Command is ProxyCommand);
					if(exisingBinding != null)
					{
						((ProxyCommand) exisingBinding.Command).Sources.Add((sender, keyBinding));
					}
					else
					{
						window.InputBindings.Add(new KeyBinding(new ProxyCommand(sender, keyBinding),
							keyBinding.Key, keyBinding.Modifiers));
					}
				}
			}
		}

		/// <summary>
		/// Swaps the handlers back, so a control that is moved or reloaded registers its keys
		/// again.
		/// </summary>
		private static void OnControlUnloaded(object sender, RoutedEventArgs e)
		{
			var sourceControl = ((FrameworkElement) sender);
			sourceControl.Unloaded -= OnControlUnloaded;
			sourceControl.Loaded += OnControlLoaded;
			RemoveBindings(sourceControl);
		}

		// Window that holds the proxy bindings of a control, kept until the control unloads.
		private static readonly DependencyProperty BoundWindowProperty =
			DependencyProperty.RegisterAttached("BoundWindow", typeof(Window), typeof(KeyHelper), new PropertyMetadata(null));

		private static void RemoveBindings(FrameworkElement sender)
		{
			// The stored window is used first, since an unloaded element may no longer be attached
			// to a window.
			var window = sender.GetValue(BoundWindowProperty) as Window ?? Window.GetWindow(sender);
			sender.ClearValue(BoundWindowProperty);
			if(window != null)
			{
				for(var i = window.InputBindings.Count - 1; i >= 0; i--) // Rückwärtszählen nur für Löschen
				{
					if(window.InputBindings[i] is KeyBinding keyBinding && keyBinding.Command is ProxyCommand proxyCommand
						&& proxyCommand.RemoveAndReturnIfIsEmpty(sender))
					{
						window.InputBindings.RemoveAt(i);
					}
				}
			}
		}
	}
}
