/*
 * Edits a nullable time of day held in three views: the Text string, the Time value, and separate
 * Hour and Minute integers. Each change callback writes the other views, and _ignoreUpdate stops
 * those writes from echoing back. Edits flow Text → Time → Text/Hour/Minute, or Hour/Minute → Time
 * → Text. Template parts supply a validating text box and a button that opens a flyout. Errors
 * from the text box and CustomValidationError are merged in a ValidationAdorner, which reports
 * them back into the read-only ValidationErrors and HasValidationErrors.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.Net.Extensions;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Controls.Internal;
using x.common.WPF.Interfaces;
using x.common.WPF.Tools;
using x.common.WPF.Validation;

namespace x.common.WPF.Controls
{
	public class TimePicker : Control, IAdvancedValidationControl
	{
		// ------------------------------------------------------------------------------------------------
		// --- Variables
		// ------------------------------------------------------------------------------------------------

		private bool _ignoreClick;
		/// <summary>
		/// While true, the change callbacks do nothing, so a write made inside one callback does
		/// not trigger the others again.
		/// </summary>
		private bool _ignoreUpdate;

		/// <summary>
		/// Both fields stay null if the template lacks the matching part, and every use checks for
		/// that.
		/// </summary>
		private FlyoutBase _flyout;
		private AdvancedTextBox _textBox;

		// ------------------------------------------------------------------------------------------------
		// --- Dependency properties
		// ------------------------------------------------------------------------------------------------

		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TimePicker), new UIPropertyMetadata(null, TextChanged));
		public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(TimeSpan?), typeof(TimePicker), new UIPropertyMetadata(null, TimeChanged));
		/// <summary>
		/// Starts true and is updated only by the text box's TextChanged handler, through
		/// SetCurrentValue.
		/// </summary>
		public static readonly DependencyProperty IsFieldEmptyProperty = DependencyProperty.Register("IsFieldEmpty", typeof(bool), typeof(TimePicker), new UIPropertyMetadata(true));
		/// <summary>
		/// Hour and Minute share one callback, so changing either rebuilds Time from both.
		/// </summary>
		public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(int), typeof(TimePicker), new UIPropertyMetadata(0, MinuteHourChanged));
		public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(int), typeof(TimePicker), new UIPropertyMetadata(0, MinuteHourChanged));

		// ------------------------------------------------------------------------------------------------

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public TimeSpan? Time
		{
			get => (TimeSpan?)GetValue(TimeProperty);
			set => SetValue(TimeProperty, value);
		}

		public bool IsFieldEmpty
		{
			get => (bool)GetValue(IsFieldEmptyProperty);
			set => throw new Exception("Property IsFieldEmpty is read only");
		}

		public int Minute
		{
			get => (int)GetValue(MinuteProperty);
			set => SetValue(MinuteProperty, value);
		}

		public int Hour
		{
			get => (int)GetValue(HourProperty);
			set => SetValue(HourProperty, value);
		}

		// ------------------------------------------------------------------------------------------------

		private static void MinuteHourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var picker = (TimePicker)d;
			if (!picker._ignoreUpdate)
			{
				// Out-of-range parts leave Time unchanged. For example, Hour 25 with Minute 10
				// keeps the previous Time.
				if (picker.Hour >= 0 && picker.Hour < 24 && picker.Minute >= 0 && picker.Minute < 60)
				{
					picker.Time = new TimeSpan(picker.Hour, picker.Minute, 0);
				}
			}
		}

		private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var picker = (TimePicker)d;

			if (!picker._ignoreUpdate)
			{
				if (picker.Text == null)
				{
					picker.Time = null;
				}
				else
				{
					// Trimmed text is split into parts; only exactly two integer parts within 0–23
					// and 0–59 produce a time.
					var parts = TimeValidator.GetTimeParts(picker.Text.Trim(), true);
					if (parts.Length == 2 && int.TryParse(parts[0], out var h) && int.TryParse(parts[1], out var m) && h >= 0 && h < 24 && m >= 0 && m < 60)
					{
						picker.Time = new TimeSpan(h, m, 0);
						// Normalizes to two-digit form. Parts "9" and "5" give Time 09:05 and text
						// "09:05".
						var txt = picker.Time.Value.ToString(@"hh\:mm");
						// Setting Time normally rewrites Text through TimeChanged. When the parsed
						// time equals the current Time, though, no change fires and the typed form
						// stays. The deferred assignment then normalizes it, and its own
						// TextChanged finds the text already matches, which ends the loop.
						if (picker.Text != txt)
						{
							// little bit dirty, but works
							picker.Dispatcher.BeginInvoke(new Action(() => picker.Text = txt), DispatcherPriority.Normal);
						}
					}
					else
					{
						// Clears Time without letting TimeChanged run, because that would set Text
						// to null and erase what the user typed.
						picker._ignoreUpdate = true;
						picker.Time = null;
						picker._ignoreUpdate = false;
					}
				}
			}
		}

		private static void TimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var picker = (TimePicker)d;
			if (!picker._ignoreUpdate)
			{
				// Guards the Text, Minute and Hour writes so their callbacks do not parse or
				// rebuild Time again.
				picker._ignoreUpdate = true;
				if (!picker.Time.HasValue)
				{
					// A null time shows as empty text with Hour and Minute at 0. Because of the
					// guard, those zeros do not turn into midnight.
					picker.Text = null;
					picker.Minute = 0;
					picker.Hour = 0;
				}
				else
				{
					picker.Text = picker.Time.Value.ToString(@"hh\:mm");
					picker.Minute = picker.Time.Value.Minutes;
					picker.Hour = picker.Time.Value.Hours;
				}
				picker._ignoreUpdate = false;
			}
		}

		// ------------------------------------------------------------------------------------------------
		// --- Validation
		// ------------------------------------------------------------------------------------------------

		private ValidationAdorner _validationAdorner;

		public static readonly DependencyProperty ValidateWithBubbleProperty = DependencyProperty.Register(nameof(ValidateWithBubble), typeof(bool), typeof(TimePicker), new UIPropertyMetadata(true, (o, e) => ((TimePicker)o).UpdateValidateWithBubble()));
		public static readonly DependencyProperty InnerValidationErrorsProperty = DependencyProperty.Register(nameof(InnerValidationErrors), typeof(string[]), typeof(TimePicker), new UIPropertyMetadata(null, (o, e) => ((TimePicker)o).UpdateValidationErrors()));
		public static readonly DependencyProperty CustomValidationErrorProperty = DependencyProperty.Register(nameof(CustomValidationError), typeof(string), typeof(TimePicker), new UIPropertyMetadata(null, (o, e) => ((TimePicker)o).UpdateValidationErrors()));
		public static readonly DependencyProperty HasValidationErrorsProperty = DependencyProperty.Register(nameof(HasValidationErrors), typeof(bool), typeof(TimePicker), new UIPropertyMetadata(false));
		public static readonly DependencyProperty ValidationErrorsProperty = DependencyProperty.Register(nameof(ValidationErrors), typeof(string[]), typeof(TimePicker), new UIPropertyMetadata(new string[0]));

		// ------------------------------------------------------------------------------------------------

		public bool ValidateWithBubble
		{
			get => (bool)GetValue(ValidateWithBubbleProperty);
			set => SetValue(ValidateWithBubbleProperty, value);
		}
		public string[] InnerValidationErrors
		{
			get => (string[])GetValue(InnerValidationErrorsProperty);
			set => SetValue(InnerValidationErrorsProperty, value);
		}
		public string CustomValidationError
		{
			get => (string)GetValue(CustomValidationErrorProperty);
			set => SetValue(CustomValidationErrorProperty, value);
		}
		public bool HasValidationErrors
		{
			get => (bool)GetValue(HasValidationErrorsProperty);
			set => throw new Exception("Property HasValidationErrors is read only");
		}
		public string[] ValidationErrors
		{
			get => (string[])GetValue(ValidationErrorsProperty);
			set => throw new Exception("Property ValidationErrors is read only");
		}

		// ------------------------------------------------------------------------------------------------

		private void UpdateValidationErrors()
		{
			// With no text-box errors, the custom error is passed on its own as a one-element
			// array.
			if (InnerValidationErrors == null || InnerValidationErrors.Length == 0)
			{
				_validationAdorner.SetCustomValidationErrors(new []{ CustomValidationError });
			}
			else if (String.IsNullOrEmpty(CustomValidationError))
			{
				_validationAdorner.SetCustomValidationErrors(InnerValidationErrors);
			}
			else
			{
				// When both sources have errors, the inner errors and the custom error are passed
				// together.
				_validationAdorner.SetCustomValidationErrors(InnerValidationErrors.And(CustomValidationError).ToArray());
			}
		}

		private void UpdateValidateWithBubble()
		{
			_validationAdorner.ValidateWithBubbleChanged();
		}

		// ------------------------------------------------------------------------------------------------

		static TimePicker()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
		}

		public TimePicker()
		{
			// The adorner is created here, before any property callback can use it. Its callback
			// writes the read-only error properties through SetCurrentValue, which skips the
			// throwing CLR setters and keeps bindings in place.
			_validationAdorner = ValidationAdorner.Create(this, errors =>
			{
				SetCurrentValue(ValidationErrorsProperty, errors);
				SetCurrentValue(HasValidationErrorsProperty, errors.Length != 0);
			});
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The as casts return null for a missing or mistyped part, and the wiring below is
			// skipped for it.
			var btn = GetTemplateChild("PART_Button") as Button;
			_flyout = GetTemplateChild("PART_Flyout") as FlyoutBase;
			_textBox = GetTemplateChild("PART_TextBox") as AdvancedTextBox;

			if (btn != null && _flyout != null)
			{
				_flyout.Closed += () =>
				{
					// For 200 ms after the flyout closes, button clicks are ignored, so a click
					// that closes the flyout by dismissal does not reopen it at once.
					_ignoreClick = true;
					DispatcherTools.DoIn(TimeSpan.FromMilliseconds(200), () => _ignoreClick = false);
				};

				btn.Click += (o, e) =>
				{
					if (!_ignoreClick)
					{
						_flyout.IsOpen = true;
					}
				};
			}

			if (_textBox != null)
			{
				_textBox.Validator = new TimeValidator { IsInputWithoutColonAllowed = true };
				// OneWayToSource pushes the text box's validation errors into
				// InnerValidationErrors, whose callback merges them into the adorner.
				_textBox.SetBinding(AdvancedTextBox.ValidationErrorsProperty, new Binding(nameof(InnerValidationErrors)) { Source = this, Mode = BindingMode.OneWayToSource });

				// Runs this control's lost-focus handling whenever the inner text box loses focus.
				_textBox.LostFocus += (o, e) => OnLostFocus(e);
				_textBox.KeyDown += (o, e) => OnTextBoxKeyDown(e);
				_textBox.TextChanged += (o, e) => SetCurrentValue(IsFieldEmptyProperty, String.IsNullOrWhiteSpace(_textBox.Text));
			}
		}

		private void OnTextBoxKeyDown(KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Return commits the text, then goes through the same path as losing focus.
				// Marking the key handled stops further handling of Return.
				_textBox.UpdateFinalText();

				e.Handled = true;
				OnLostFocus(new RoutedEventArgs(LostFocusEvent, this));
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (_flyout != null)
			{
				// With Alt held, arrow keys arrive as Key.System, and the real key is in
				// SystemKey. So Alt+Up or Alt+Down, or F4 with no modifiers, opens the flyout.
				bool altDown = e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt;
				bool noModifierKeys = e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.None;
				bool arrowSystemKeys = e.SystemKey == System.Windows.Input.Key.Up || e.SystemKey == System.Windows.Input.Key.Down;
				bool f4Key = e.Key == System.Windows.Input.Key.F4;

				if (altDown && e.Key == System.Windows.Input.Key.System && arrowSystemKeys || noModifierKeys && f4Key)
				{
					_flyout.IsOpen = true;
				}
			}

			// The base handler runs for every key, whether or not the flyout was opened.
			base.OnPreviewKeyDown(e);
		}
	}
}
