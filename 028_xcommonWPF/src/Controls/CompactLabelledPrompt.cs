using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// A labelled Prompt whose focused look (IsAppearingFocused) outlasts the loss of keyboard
	/// focus for as long as any mouse button is held.
	/// </summary>
	public class CompactLabelledPrompt : Prompt
	{
		/// <summary>
		/// Timer which resets <see cref="IsAppearingFocused"/> as soon as
		/// no mouse button is pressed anymore after the keyboard focus was lost.
		/// </summary>
		private DispatcherTimer _lostFocusTimer;

		#region dependency properties

		/// <summary>
		/// Defines the label on the control.
		/// </summary>
		public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register(
			nameof(LabelText),
			typeof(string),
			typeof(CompactLabelledPrompt),
			new PropertyMetadata(null));

		/// <summary>
		/// Defines the label automation id on the control.
		/// </summary>
		public static readonly DependencyProperty LabelAutomationIdProperty = DependencyProperty.Register(
			nameof(LabelAutomationId),
			typeof(string),
			typeof(CompactLabelledPrompt),
			new PropertyMetadata("Label"));

		/// <summary>
		/// Defines the label on the control.
		/// </summary>
		public string LabelText
		{
			get { return (string)GetValue(LabelTextProperty); }
			set { SetValue(LabelTextProperty, value); }
		}

		/// <summary>
		/// Defines the label automation id on the control.
		/// </summary>
		public string LabelAutomationId
		{
			get { return (string)GetValue(LabelAutomationIdProperty); }
			set { SetValue(LabelAutomationIdProperty, value); }
		}

		/// <summary>
		/// See <see cref="ResetButtonOnClick"/>.
		/// </summary>
		protected override void ResetButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
		{
			// make sure, the content presenter gets the keyboard focus after the reset button is pressed
			// this way, focusing is set correctly for consecutive resetting of sub class implementations    
			if (GetTemplateChild("PART_ContentPresenter") is ContentPresenter ctrl)
			{
				// Focus is moved before the base reset runs. Without PART_ContentPresenter in the
				// template, only the base reset happens.
				FocusHelper.SetFocusTo(ctrl);
			}
			base.ResetButtonOnClick(sender, routedEventArgs);
		}

		/// <summary>
		/// Content which is displayed if displayed content is not null or empty,
		/// otherwise <see cref="Prompt.PromptedContent"/> is displayed.
		/// </summary>
		public static readonly DependencyProperty AdditionalContentIfFilledProperty =
			DependencyProperty.Register(nameof(AdditionalContentIfFilled),
			typeof(object),
			typeof(CompactLabelledPrompt),
			new PropertyMetadata(null, AdditionalContentChanged));

		/// <summary>
		/// Content which is displayed if displayed content is not null or empty,
		/// otherwise <see cref="Prompt.PromptedContent"/> is displayed.
		/// </summary>
		public object AdditionalContentIfFilled
		{
			get { return GetValue(AdditionalContentIfFilledProperty); }
			set { SetValue(AdditionalContentIfFilledProperty, value); }
		}

		/// <summary>
		/// Read only dependency property which is implemented so that the default
		/// style in Generic.xaml can be used. Indicates if the control is currently
		/// displayed in a focused way.
		/// </summary>
		private static readonly DependencyPropertyKey IsAppearingFocusedPropertyKey =
			DependencyProperty.RegisterReadOnly(
			nameof(IsAppearingFocused),
			typeof(bool),
			typeof(CompactLabelledPrompt),
			new PropertyMetadata(false));

		/// <summary>
		/// Read only dependency property which is implemented so that the default
		/// style in Generic.xaml can be used. Indicates if the control is currently
		/// displayed in a focused way, either because it contains the current keyboard
		/// focus or because a mouse button is still pressed after losing it.
		/// </summary>
		public static readonly DependencyProperty IsAppearingFocusedProperty =
			IsAppearingFocusedPropertyKey.DependencyProperty;

		/// <summary>
		/// Indicates if the control is currently displayed in a focused way, either
		/// because it contains the current keyboard focus or because a mouse button
		/// is still pressed after losing it.
		/// </summary>
		public bool IsAppearingFocused
		{
			get { return (bool)GetValue(IsAppearingFocusedProperty); }
			private set { SetValue(IsAppearingFocusedPropertyKey, value); }
		}

		#endregion dependency properties

		#region constructor

		/// <summary>
		/// See <see cref="CompactLabelledPrompt"/>
		/// </summary>
		static CompactLabelledPrompt()
		{
			// Override the metadata key so that the style is applied for a CompactLabelledPrompt
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(CompactLabelledPrompt),
				new FrameworkPropertyMetadata(typeof(CompactLabelledPrompt)));
		}

		#endregion constructor

		#region event handling

		/// <summary>
		/// <see cref="UIElement.OnIsKeyboardFocusWithinChanged"/>
		/// </summary>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			// IsAppearingFocused is written only on a real transition, to avoid redundant property
			// changes for the style triggers.
			base.OnIsKeyboardFocusWithinChanged(e);

			// if "focus" is newly set
			if (IsKeyboardFocusWithin && !IsAppearingFocused)
			{
				IsAppearingFocused = true;
			}

			// if this is newly NOT having focus anymore
			else if (!IsKeyboardFocusWithin && IsAppearingFocused)
			{
				// if any mouse button is still pressed when this "loses focus",
				// keep it focused while mouse buttons are pressed
				if (IsMouseButtonDown())
				{
					// we need to know when the lose of the focus was triggered by a mouse event
					// mouse events are first raised on the current focus element
					// if we know, this is focused but doesn't have the keyboard focus anymore, there was a mouse event
					// on the currently focused control, which, most likely is another prompt

					// delay resetting the focused appearance until mouse events are completely processed
					if (_lostFocusTimer == null)
					{
						// The timer is created once and reused. ApplicationIdle priority means
						// ticks run only after pending input has been processed.
						_lostFocusTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle)
						{
							Interval = TimeSpan.FromMilliseconds(50)
						};

						// we listen for Ticks to make sure the timer only gets stopped if a tick has passed without
						// any mouse button being pressed
						_lostFocusTimer.Tick += (o, evt) =>
						{
							// turn off focus mode when none of the mouse buttons are down anymore
							if (!IsMouseButtonDown())
							{
								// While a button stays pressed, the timer keeps ticking every 50
								// ms. The focused look ends on the first tick with all buttons
								// released.
								IsAppearingFocused = false;

								// stop the timer
								_lostFocusTimer?.Stop();
							}
						};
					}

					// start timer if it is not already running
					if (!_lostFocusTimer.IsEnabled)
					{
						// A repeated focus loss while the timer runs does not restart it.
						_lostFocusTimer.Start();
					}
				}
				else
				{
					// if no mouse button is down (any more), stop timer directly
					IsAppearingFocused = false;
					// Any pending timer is stopped so a later tick cannot act on this state.
					_lostFocusTimer?.Stop();
				}
			}
		}

		#endregion event handling

		#region helper methods

		/// <summary>
		/// Human UI interactions with PC might or might not generate real mouse down events,
		/// therefore we check the button states directly instead of listening for down events.
		/// </summary>
		private bool IsMouseButtonDown()
		{
			// Only the left, right and middle buttons are checked; XButton1 and XButton2 are not.
			return Mouse.LeftButton == MouseButtonState.Pressed || Mouse.RightButton == MouseButtonState.Pressed || Mouse.MiddleButton == MouseButtonState.Pressed;
		}

		/// <summary>
		/// Callback for <see cref="AdditionalContentIfFilledProperty"/>.
		/// </summary>
		private static void AdditionalContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			((CompactLabelledPrompt)obj).AdditionalContentChanged(args.OldValue, args.NewValue);
		}

		/// <summary>
		/// Replaces the old value of <see cref="AdditionalContentIfFilledProperty"/>
		/// by the new one in the logical tree.
		/// </summary>
		private void AdditionalContentChanged(Object oldValue, Object newValue)
		{
			RemoveLogicalChild(oldValue);
			// Adding the content to the logical tree lets inherited properties and resource lookup
			// reach content that is not a visual child yet.
			AddLogicalChild(newValue);
		}

		/// <summary>
		/// <see cref="ContentControl.LogicalChildren"/>
		/// </summary>
		protected override IEnumerator LogicalChildren
		{
			get
			{
				// The base enumerator may be null when there is no content.
				IEnumerator enumerator = base.LogicalChildren;
				while (enumerator != null && enumerator.MoveNext())
				{
					yield return enumerator.Current;
				}
				// AdditionalContentIfFilled is always appended after the base children, matching
				// AddLogicalChild in AdditionalContentChanged.
				yield return AdditionalContentIfFilled;
			}
		}

		#endregion helper methods
	}
}
