/*
 * Draws an analog clock whose hand angles follow Hour and Minute, and whose ring of selectable
 * numbers depends on Mode. Changing Mode or FirstHourOutside rebuilds OuterNumbers, then reruns
 * the minute and hour updates so the angles and the selection match the new ring. Selecting an
 * OuterNumber writes its Number back into Minute or Hour with SetCurrentValue. The change callback
 * for that property then leaves only the matching number selected. Angles are degrees measured
 * clockwise from twelve o'clock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using x.common.WPF.ViewModel;

namespace x.common.WPF.Controls.Internal
{
	internal class ClockControl : Control
    {
		#region Constructors
		static ClockControl()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ClockControl), new FrameworkPropertyMetadata(typeof(ClockControl)));
		}
        #endregion

        #region HandBrush DependencyProperty
        public static readonly DependencyProperty HandBrushProperty =
            DependencyProperty.Register(nameof(HandBrush),
                typeof(Brush), typeof(ClockControl),
                new UIPropertyMetadata(Colors.WelsarixPetrolBrush));

        public Brush HandBrush
        {
            get { return (Brush)GetValue(HandBrushProperty); }
            set { SetValue(HandBrushProperty, value); }
        }
        #endregion

        #region Mode DependencyProperty
        /// <summary>
        /// Each change rebuilds OuterNumbers through the static UpdateOuterNumbers callback;
        /// Undefined produces an empty ring.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(nameof(Mode),
                typeof(ClockControlMode), typeof(ClockControl),
                new UIPropertyMetadata(ClockControlMode.Undefined, UpdateOuterNumbers));

        public ClockControlMode Mode
        {
            get { return (ClockControlMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }
        #endregion

        #region FirstHourOutside DependencyProperty
        /// <summary>
        /// In Hour mode this hour and the eleven after it go on the outer ring and all others
        /// inside; with the default 7, hours 7 to 18 are outside.
        /// </summary>
        public static readonly DependencyProperty FirstHourOutsideProperty =
            DependencyProperty.Register(nameof(FirstHourOutside),
                typeof(int), typeof(ClockControl),
                new UIPropertyMetadata(7, UpdateOuterNumbers));

        public int FirstHourOutside
        {
            get { return (int)GetValue(FirstHourOutsideProperty); }
            set { SetValue(FirstHourOutsideProperty, value); }
        }
        #endregion

        #region Minute DependencyProperty
        public static readonly DependencyProperty MinuteProperty =
            DependencyProperty.Register(nameof(Minute),
                typeof(int), typeof(ClockControl),
                new UIPropertyMetadata(0, MinuteChanged));

        public int Minute
        {
            get { return (int)GetValue(MinuteProperty); }
            set { SetValue(MinuteProperty, value); }
        }

        /// <summary>
        /// The hour angle is refreshed too, because outside Hour mode the hour hand advances with
        /// the minutes.
        /// </summary>
        private static void MinuteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ClockControl)d;
            control.UpdateMinute();
            control.UpdateHour();
        }
        #endregion

        #region Hour DependencyProperty
        public static readonly DependencyProperty HourProperty =
            DependencyProperty.Register(nameof(Hour),
                typeof(int), typeof(ClockControl),
                new UIPropertyMetadata(0, HourChanged));

        public int Hour
        {
            get { return (int)GetValue(HourProperty); }
            set { SetValue(HourProperty, value); }
        }

        private static void HourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ClockControl)d;
            control.UpdateHour();
        }
        #endregion

        #region MinuteAngle DependencyProperty
        /// <summary>
        /// Read-only outputs for the template; only UpdateMinute and UpdateHour set the two angles.
        /// </summary>
        private static readonly DependencyPropertyKey MinuteAnglePropertyKey =
	        DependencyProperty.RegisterReadOnly(nameof(MinuteAngle),
                typeof(double), typeof(ClockControl),
		        new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty MinuteAngleProperty = MinuteAnglePropertyKey.DependencyProperty;

		public double MinuteAngle
        {
			get { return (double)GetValue(MinuteAngleProperty); }
			private set { SetValue(MinuteAnglePropertyKey, value); }
		}
        #endregion

        #region HourAngle DependencyProperty
        private static readonly DependencyPropertyKey HourAnglePropertyKey =
	        DependencyProperty.RegisterReadOnly(nameof(HourAngle),
                typeof(double), typeof(ClockControl),
		        new UIPropertyMetadata(0.0));

		public static readonly DependencyProperty HourAngleProperty = HourAnglePropertyKey.DependencyProperty;

		public double HourAngle
        {
			get { return (double)GetValue(HourAngleProperty); }
			private set { SetValue(HourAnglePropertyKey, value); }
		}
        #endregion

        #region OuterNumbers DependencyProperty
        /// <summary>
        /// Stays null until the first rebuild, which happens only when Mode or FirstHourOutside
        /// changes; the update methods check for null before walking it.
        /// </summary>
        private static readonly DependencyPropertyKey OuterNumbersPropertyKey =
	        DependencyProperty.RegisterReadOnly(nameof(OuterNumbers),
                typeof(ReadOnlyCollection<OuterNumber>), typeof(ClockControl),
		        new UIPropertyMetadata(null));

		public static readonly DependencyProperty OuterNumbersProperty = OuterNumbersPropertyKey.DependencyProperty;

		public ReadOnlyCollection<OuterNumber> OuterNumbers
		{
			get
			{
				return (ReadOnlyCollection<OuterNumber>)GetValue(OuterNumbersProperty);
			}
			private set
			{
				SetValue(OuterNumbersPropertyKey, value);
			}
		}
        #endregion

		#region UpdateMethods (Set Angle values)
		/// <summary>
		/// In Hour mode only whole hours count, so Hour 3 gives 90. Otherwise the minutes move the
		/// hand between hours: Hour 3 and Minute 30 give (3 + 0.5) / 12 * 360 = 105. Hours 12 to 23
		/// give 360 or more, so 15 gives 450.
		/// </summary>
		private void UpdateHour()
        {
	        if (Mode == ClockControlMode.Hour)
	        {
				HourAngle = ((double)Hour / 12) * 360.0;
	        }
	        else 
				HourAngle = (Hour + ((double)Minute / 60)) / 12 * 360.0;

			// Only the number equal to Hour ends up selected; turning the others false never
			// writes back to Hour.
			if (Mode == ClockControlMode.Hour && OuterNumbers != null)
			{
				foreach (var outerNumber in OuterNumbers)
				{
					outerNumber.IsSelected = outerNumber.Number == Hour;
				}
			}
		}

        private void UpdateMinute()
        {
			// Six degrees per minute, so Minute 15 gives 90.
			MinuteAngle = ((double)Minute / 60) * 360.0;

			// In Minute mode only the label equal to Minute is selected; a Minute that is not a
			// multiple of five selects none.
			if (Mode == ClockControlMode.Minute && OuterNumbers != null)
			{
				foreach (var outerNumber in OuterNumbers)
				{
					outerNumber.IsSelected = outerNumber.Number == Minute;
				}
			}
		}
		#endregion

		#region UpdateOuterNumbers
		private static void UpdateOuterNumbers(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			((ClockControl)d).UpdateOuterNumbers();
        }
        /// <summary>
        /// Builds a fresh list for the current Mode and publishes it as a new read-only collection.
        /// It then reruns both updates, so the new items get their IsSelected state and the angles
        /// are recomputed for the new Mode.
        /// </summary>
        private void UpdateOuterNumbers()
        {
			var newNumbers = new List<OuterNumber>();
			switch (Mode)
			{
				case ClockControlMode.Minute:
					// Twelve labels 0, 5, ..., 55, spaced 30 degrees apart.
					for (var i = 0; i < 60; i += 5)
					{
						var outerNumber = new OuterNumber()
						{
							Number = i,
							Angle = (double)i / 60 * 360.0,
							Control = this
						};
						newNumbers.Add(outerNumber);
					}
					break;
                case ClockControlMode.Hour:
                    // Twenty-four labels at 30 degrees per hour, so 3 and 15 share the 90 degree
                    // spot and are told apart by IsInside. With FirstHourOutside 7, hour 3 is
                    // inside (3 < 7) and 15 is outside (7 <= 15 < 19).
                    for (var i = 0; i < 24; i++)
                    {
						var outerNumber = new OuterNumber()
						{
							Number = i,
							Angle = (double)i / 12 * 360.0,
							IsInside = i < FirstHourOutside || !(i < FirstHourOutside + 12),
							Control = this
						};
						newNumbers.Add(outerNumber);
					}
	                break;
			}
			OuterNumbers = new ReadOnlyCollection<OuterNumber>(newNumbers);
			UpdateMinute();
			UpdateHour();
        }

		/// <summary>
		/// Label layout around a centre at (75, 75), with radii of 71 for the outer ring and 47 for
		/// the inner ring.
		/// </summary>
		private const double CenterX = 75.0;
        private const double CenterY = 75.0;
        private const double OuterTextRadius = 47.0 + 24;
        private const double InnerTextRadius = 47.0;
        /// <summary>
        /// View model for one ring label. Control must be set before IsSelected turns true, because
        /// the setter reads Mode from it and writes back into it.
        /// </summary>
        internal class OuterNumber : ViewModelBase
        {
			internal ClockControl Control { get; set; }
			public bool IsInside { get; set; }
			public double Angle { get; set; }
			public int Number { get; set; }
			private double AngleRad => Angle * 2.0 * Math.PI / 360.0;
			/// <summary>
			/// Converts polar to screen coordinates, with zero at the top and angles growing
			/// clockwise. Angle 0 on the outer ring gives (75, 4) and angle 90 gives (146, 75); Top
			/// subtracts because screen y grows downward.
			/// </summary>
			public double Left => CenterX + (Math.Sin(AngleRad) * (IsInside ? InnerTextRadius : OuterTextRadius));
			public double Top => CenterY - (Math.Cos(AngleRad) * (IsInside ? InnerTextRadius : OuterTextRadius));

            private bool _isSelected;
			public bool IsSelected
			{
				get { return _isSelected; }
				set
				{
					// Acts only when SetProperty reports a change to true. A label selected by
					// UpdateMinute or UpdateHour already equals the control's value, so the Number
					// check keeps it from writing that value back. Only a selection made any other
					// way changes the control.
					if (SetProperty(nameof(IsSelected), ref _isSelected, value))
                    {
                        if (value)
                        {
	                        if (Control.Mode == ClockControlMode.Minute && Control.Minute != Number)
	                        {
		                        Control.SetCurrentValue(MinuteProperty, Number);
	                        }
	                        else if (Control.Mode == ClockControlMode.Hour && Control.Hour != Number)
	                        {
								Control.SetCurrentValue(HourProperty, Number);
	                        }
                        }
					}
				}
			}
		}
        #endregion

        public enum ClockControlMode
		{
			Undefined,
			Hour,
			Minute
		}
	}
}
