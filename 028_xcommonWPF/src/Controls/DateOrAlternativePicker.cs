namespace x.common.WPF.Controls
{
    using System.Windows;
    using System.Collections;

    /// <summary>
    /// Date picker with alternatives
    /// </summary>
    public class DateOrAlternativePicker : AdvancedDatePicker
    {
        /// <summary>
        /// Identifies the AlternativesSource dependency property.
        /// </summary>
        public static readonly DependencyProperty AlternativesSourceProperty = DependencyProperty.Register(
            "AlternativesSource",
            typeof(IEnumerable),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Identifies the SelectedAlternative dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedAlternativeProperty = DependencyProperty.Register(
            "SelectedAlternative",
            typeof(object),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata(
                null,
                (o, e) =>
                {
                    ((DateOrAlternativePicker)o).IsAlternativeSelected = ((DateOrAlternativePicker)o).SelectedAlternative != null;
                    // Setting an alternative clears the date; clearing the alternative leaves the
                    // date alone, so the two are never set together from here.
                    if (e.NewValue != null)
                    {
                        ((DateOrAlternativePicker)o).SelectedDate = null;
                    }
                }));

        /// <summary>
        /// Identifies the AlternativeItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty AlternativeItemTemplateProperty = DependencyProperty.Register(
            "AlternativeItemTemplate",
            typeof(DataTemplate),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Identifies the AlternativeHeaderTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty AlternativeHeaderTemplateProperty = DependencyProperty.Register(
            "AlternativeHeaderTemplate",
            typeof(DataTemplate),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Identifies the IsAlternativeSelected dependency property.
        /// </summary>
        public static readonly DependencyProperty IsAlternativeSelectedProperty = DependencyProperty.Register(
            "IsAlternativeSelected",
            typeof(bool),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Identifies the FixedDateText dependency property.
        /// </summary>
        public static readonly DependencyProperty FixedDateTextProperty = DependencyProperty.Register(
            "FixedDateText",
            typeof(string),
            typeof(DateOrAlternativePicker),
            new UIPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Initializes static members of the <see cref="DateOrAlternativePicker"/> class. Static constructor.
        /// </summary>
        static DateOrAlternativePicker()
        {
            // Points the default style lookup at this type so its own template, with the
            // alternatives list, is used.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateOrAlternativePicker), new FrameworkPropertyMetadata(typeof(DateOrAlternativePicker)));
        }

        /// <summary>
        /// SelectedDate changed
        /// Set Alternative to null if we have a date
        /// </summary>
        /// <param name="e">event arguments.</param>
        protected override void OnSelectedDateChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);

            // Choosing a date clears the alternative; a date cleared to null keeps the current
            // alternative. Together with the alternative's callback, at most one of the two holds
            // a value.
            if (this.SelectedDate.HasValue)
            {
                this.SelectedAlternative = null;
            }
        }

        /// <summary>
        /// Gets or sets the AlternativesSource.
        /// </summary>
        public IEnumerable AlternativesSource
        {
            get
            {
                return (IEnumerable)this.GetValue(AlternativesSourceProperty);
            }

            set
            {
                this.SetValue(AlternativesSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SelectedAlternative.
        /// </summary>
        public object SelectedAlternative
        {
            get
            {
                return this.GetValue(SelectedAlternativeProperty);
            }

            set
            {
                this.SetValue(SelectedAlternativeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AlternativeItemTemplate.
        /// </summary>
        public DataTemplate AlternativeItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(AlternativeItemTemplateProperty);
            }

            set
            {
                this.SetValue(AlternativeItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the AlternativeHeaderTemplate.
        /// </summary>
        public DataTemplate AlternativeHeaderTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(AlternativeHeaderTemplateProperty);
            }

            set
            {
                this.SetValue(AlternativeHeaderTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether IsAlternativeSelected.
        /// </summary>
        public bool IsAlternativeSelected
        {
            get
            {
                return (bool)this.GetValue(IsAlternativeSelectedProperty);
            }

            // IsAlternativeSelected is only set from the SelectedAlternative callback, so it
            // always matches whether an alternative is chosen.
            private set
            {
                this.SetValue(IsAlternativeSelectedProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the fixed date text.
        /// </summary>
        public string FixedDateText
        {
            get
            {
                return (string)this.GetValue(FixedDateTextProperty);
            }

            set
            {
                this.SetValue(FixedDateTextProperty, value);
            }
        }
    }
}
