using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// A date picker with a choice between calendar entry (IsCalendarSelected) and one of the
	/// predefined items in AlternativesSource (SelectedAlternative). The callbacks keep these two
	/// modes mutually exclusive.
	/// </summary>
	public class DatePickerWithSelection : AdvancedDatePicker
	{
		/// <summary>
		/// Indicates if SelectedDate dependency property should be changed
		/// directly and without resetting SelectedAlternative.
		/// </summary>
		private bool _ignoreSelectedDateChange = false;

		/// <summary>
		/// See <see cref="DatePickerWithSelection"/>
		/// </summary>
		static DatePickerWithSelection()
		{
			// Override the metadata key so that the style is applied
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(DatePickerWithSelection),
				new FrameworkPropertyMetadata(typeof(DatePickerWithSelection)));
		}

		/// <summary>
		/// <see cref="IsCalendarSelected"/>
		/// </summary>
		public static readonly DependencyProperty IsCalendarSelectedProperty =
			DependencyProperty.Register(
			nameof(IsCalendarSelected),
			typeof(bool),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(false, (o, e) =>
			{
				// if calendar selection value changes to true,
				// reset alternative selection to null and select
				// today on calendar if no date is already selected
				if ((bool)e.NewValue)
				{
					((DatePickerWithSelection)o).SetCurrentValue(SelectedAlternativeProperty, null);
					// SetCurrentValue keeps any bindings on these properties. Setting today raises
					// OnSelectedDateChanged, which clears the alternative again and confirms
					// calendar mode.
					if (!((DatePickerWithSelection)o).SelectedDate.HasValue)
					{
						((DatePickerWithSelection)o).SetCurrentValue(SelectedDateProperty, DateTime.Today);
					}
				}
			}));

		/// <summary>
		/// Indicates if the <see cref="DatePickerWithSelection"/>'s value has to be selected.
		/// </summary>
		public static readonly DependencyProperty IsValueRequiredProperty =
			DependencyProperty.Register(
			nameof(IsValueRequired),
			typeof(bool),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(false));

		/// <summary>
		/// <see cref="TextForCalendarSelection"/>
		/// </summary>
		public static readonly DependencyProperty TextForCalendarSelectionProperty =
			DependencyProperty.Register(
			nameof(TextForCalendarSelection),
			typeof(string),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata("Datum"));

		/// <summary>
		/// <see cref="TextForNoSelection"/>
		/// </summary>
		public static readonly DependencyProperty TextForNoSelectionProperty =
			DependencyProperty.Register(
			nameof(TextForNoSelection),
			typeof(string),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(null));

		/// <summary>
		/// <see cref="AlternativesSource"/>
		/// </summary>
		public static readonly DependencyProperty AlternativesSourceProperty =
			DependencyProperty.Register(
			nameof(AlternativesSource),
			typeof(IEnumerable),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(null));

		/// <summary>
		/// <see cref="SelectedAlternative"/>
		/// </summary>
		public static readonly DependencyProperty SelectedAlternativeProperty =
			DependencyProperty.Register(
			nameof(SelectedAlternative),
			typeof(object),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(null, new PropertyChangedCallback((o, e) =>
			{
				// if SelectedAlternative is null, clear binding, otherwise
				// set binding to the value for date in respective property path
				if (e.NewValue == null)
				{
					// With the binding cleared, SelectedDateOfSelectedAlternative falls back to
					// null. Null is not copied, so SelectedDate keeps its last date.
					BindingOperations.ClearBinding(o, DatePickerWithSelection.SelectedDateOfSelectedAlternativeProperty);
				}
				else
				{
					// AlternativeItemDatePropertyPath is read only here and is not observed later.
					// It must be set before an alternative is chosen. The bound date reaches
					// SelectedDate through the SelectedDateOfSelectedAlternative callback.
					BindingOperations.SetBinding(
						o,
						DatePickerWithSelection.SelectedDateOfSelectedAlternativeProperty,
						new Binding(((DatePickerWithSelection)o).AlternativeItemDatePropertyPath)
						{ Source = e.NewValue });

					// reset IsCalendarSelected
					((DatePickerWithSelection)o).SetCurrentValue(IsCalendarSelectedProperty, false);
				}
			})));

		/// <summary>
		/// <see cref="AlternativeItemTemplate"/>
		/// </summary>
		public static readonly DependencyProperty AlternativeItemTemplateProperty =
			DependencyProperty.Register(
			nameof(AlternativeItemTemplate),
			typeof(DataTemplate),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(null));

		/// <summary>
		/// Value bound to the SelectedAlternative's property path pointing to
		/// the date it represents.
		/// </summary>
		public static readonly DependencyProperty SelectedDateOfSelectedAlternativeProperty =
			DependencyProperty.Register(
			nameof(SelectedDateOfSelectedAlternative),
			typeof(DateTime?),
			typeof(DatePickerWithSelection),
			new UIPropertyMetadata(null, new PropertyChangedCallback((o, e) =>
			{
				// if value is not null, transfer the new value to SelectedDateProperty
				if (e.NewValue != null)
				{
					((DatePickerWithSelection)o)._ignoreSelectedDateChange = true;
					((DatePickerWithSelection)o).SetCurrentValue(AdvancedDatePicker.SelectedDateProperty, e.NewValue);
					((DatePickerWithSelection)o)._ignoreSelectedDateChange = false;
				}
			})));

		/// <summary>
		/// New way of handling a changed selection, base property is overridden in order to reset
		/// the selected alternative whenever a new date is selected in the calendar.
		/// </summary>
		protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
		{
			// The base handling runs first, then the selection state is adjusted.
			base.OnSelectedDateChanged(e);
			// The flag is set while a date is copied from the alternative. Otherwise this change
			// would clear the alternative it came from.
			if (!_ignoreSelectedDateChange)
			{
				// reset the alternative if a date is set either
				// by selection in calendar or as initial value
				base.SetCurrentValue(SelectedAlternativeProperty, null);
				// Calendar mode follows whether a date exists, so clearing the date also leaves
				// calendar mode.
				SetCurrentValue(IsCalendarSelectedProperty, SelectedDate.HasValue);
			}
		}

		/// <summary>
		/// Indicates if the date is entered via calendar selection.
		/// </summary>
		public bool IsCalendarSelected
		{
			get { return (bool)GetValue(IsCalendarSelectedProperty); }
			set { SetValue(IsCalendarSelectedProperty, value); }
		}

		/// <summary>
		/// Indicates if the <see cref="DatePickerWithSelection"/>'s value has to be selected.
		/// </summary>
		public bool IsValueRequired
		{
			get { return (bool)GetValue(IsValueRequiredProperty); }
			set { SetValue(IsValueRequiredProperty, value); }
		}

		/// <summary>
		/// Text to be displayed on the calendar selection item.
		/// </summary>
		public string TextForCalendarSelection
		{
			get { return (string)GetValue(TextForCalendarSelectionProperty); }
			set { SetValue(TextForCalendarSelectionProperty, value); }
		}

		/// <summary>
		/// Text to be displayed if neither calendar selection nor an alternative is selected
		/// and DatePicker's value is null.
		/// </summary>
		public string TextForNoSelection
		{
			get { return (string)GetValue(TextForNoSelectionProperty); }
			set { SetValue(TextForNoSelectionProperty, value); }
		}

		/// <summary>
		/// Alternatively selectable date values items.
		/// </summary>
		public IEnumerable AlternativesSource
		{
			get { return (IEnumerable)GetValue(AlternativesSourceProperty); }
			set { SetValue(AlternativesSourceProperty, value); }
		}

		/// <summary>
		/// Represents which of the alternatives given in <see cref="AlternativesSource"/>
		/// is selected.
		/// </summary>
		public Object SelectedAlternative
		{
			get { return GetValue(SelectedAlternativeProperty); }
			set { SetValue(SelectedAlternativeProperty, value); }
		}

		/// <summary>
		/// Template for displaying alternative values.
		/// </summary>
		public DataTemplate AlternativeItemTemplate
		{
			get { return (DataTemplate)GetValue(AlternativeItemTemplateProperty); }
			set { SetValue(AlternativeItemTemplateProperty, value); }
		}

		/// <summary>
		/// Value bound to the SelectedAlternative's property path pointing to
		/// the date it represents.
		/// </summary>
		public DateTime? SelectedDateOfSelectedAlternative
		{
			get { return (DateTime?)GetValue(SelectedDateOfSelectedAlternativeProperty); }
			set { SetValue(SelectedDateOfSelectedAlternativeProperty, value); }
		}

		/// <summary>
		/// Property path pointing to DateTime? item property in <see cref="AlternativesSource"/>.
		/// </summary>
		public string AlternativeItemDatePropertyPath { get; set; }
	}
}
