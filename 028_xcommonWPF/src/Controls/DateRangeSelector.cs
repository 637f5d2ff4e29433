/*
 * A WPF control for choosing a date range by dragging two markers along a horizontal timeline,
 * where the visible span is recomputed to fit the selection. StartDate and EndDate are the live
 * values moved while dragging. FinalStartDate and FinalEndDate are the committed values, bound
 * two-way by default; they are written when a drag ends and copied back into the live pair when
 * changed from outside. UpdatePositions drives layout: CalculateMinMaxDate picks the visible date
 * window, CalculatePositions derives days per pixel, and the marker lines and date-picker panels
 * get left margins from that scale. Dragging past either edge starts a timer that keeps shifting
 * the dragged date.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    public class DateRangeSelector : Control
    {
        /// <summary>
        /// Default bounds for MinDate and MaxDate; the coercion callbacks keep StartDate and
        /// EndDate inside MinDate..MaxDate.
        /// </summary>
        private static readonly DateTime MinSaneDate = new DateTime(1900, 1, 1);
        private static readonly DateTime MaxSaneDate = new DateTime(2999, 12, 31);

        /// <summary>
        /// Live start of the range, changed on each mouse move during a drag and coerced into
        /// MinDate..MaxDate.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register("StartDate", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(new DateTime(2000, 1, 1), StartDateChanged, CoerceStartDate));

        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(new DateTime(2099, 12, 31), EndDateChanged, CoerceEndDate));

        /// <summary>
        /// Committed start, bound two-way by default; it follows StartDate only when a drag
        /// finishes or when StartDate changes outside a drag.
        /// </summary>
        public static readonly DependencyProperty FinalStartDateProperty =
            DependencyProperty.Register("FinalStartDate", typeof(DateTime), typeof(DateRangeSelector),
                new FrameworkPropertyMetadata(new DateTime(2000, 1, 1), FinalStartDateChanged)
                    { BindsTwoWayByDefault = true });

        public static readonly DependencyProperty FinalEndDateProperty =
            DependencyProperty.Register("FinalEndDate", typeof(DateTime), typeof(DateRangeSelector),
                new FrameworkPropertyMetadata(new DateTime(2099, 12, 31), FinalEndDateChanged)
                    { BindsTwoWayByDefault = true });

        /// <summary>
        /// Dates the visible window must include. The defaults have no effect: MinDateTime(x,
        /// DateTime.MaxValue) and MaxDateTime(x, DateTime.MinValue) both return x, so nothing is
        /// added until these are set.
        /// </summary>
        public static readonly DependencyProperty MinDateToBeShownProperty =
            DependencyProperty.Register("MinDateToBeShown", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(DateTime.MaxValue, UpdatePositions));

        public static readonly DependencyProperty MaxDateToBeShownProperty =
            DependencyProperty.Register("MaxDateToBeShown", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(DateTime.MinValue, UpdatePositions));

        public static readonly DependencyProperty MinDateProperty =
            DependencyProperty.Register("MinDate", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(MinSaneDate, MinDateChanged));

        public static readonly DependencyProperty MaxDateProperty =
            DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(DateRangeSelector),
                new UIPropertyMetadata(MaxSaneDate, MaxDateChanged));

        /// <summary>
        /// Width in pixels of the start and end panels; half of it is reserved at each edge of the
        /// control, and it is used to centre a panel on its line.
        /// </summary>
        public static readonly DependencyProperty DatePickerWidthProperty =
            DependencyProperty.Register("DatePickerWidth", typeof(double), typeof(DateRangeSelector),
                new UIPropertyMetadata(10.0));

        public static readonly DependencyProperty HasTodayLinksProperty =
            DependencyProperty.Register("HasTodayLinks", typeof(bool), typeof(DateRangeSelector),
                new UIPropertyMetadata(true));

        private Border _startBorder;
        private Border _endBorder;
        private Panel _startPanel;
        private Panel _endPanel;
        private Border _startLine;
        private Border _endLine;
        private DateRangePanel _dateRangePanel;
        /// <summary>
        /// Dates at pixel 0 and at the last pixel of the control, recomputed by
        /// CalculateMinMaxDate.
        /// </summary>
        private DateTime _minVisibleDate = DateTime.MinValue;
        private DateTime _maxVisibleDate = DateTime.MaxValue;
        /// <summary>
        /// Days added to the dragged date on each auto-scroll tick: positive for the end past the
        /// right edge, negative for the start past the left edge, and zero when idle.
        /// </summary>
        private int _autoScrollByDays;
        private readonly DispatcherTimer _autoScrollTimer;
        /// <summary>
        /// True between a successful mouse capture and FinishDragging; it changes how the visible
        /// window is computed and keeps StartDate and EndDate changes from reaching the final
        /// properties.
        /// </summary>
        private bool _inMouseMove;
        private bool _isMovingEnd;
        /// <summary>
        /// Offset from the pointer X to the grabbed marker's position, so the marker does not jump
        /// to the pointer when a drag starts.
        /// </summary>
        private double _mousePositionDifference;
        /// <summary>
        /// Scale of the timeline, set by CalculatePositions as the visible span divided by (width -
        /// 1).
        /// </summary>
        private double _daysPerPixel;
        /// <summary>
        /// Set while StartDateChanged or EndDateChanged copy into the final properties, so the
        /// final-changed callbacks don't write the same value back.
        /// </summary>
        private bool _ignoreFinalDateChange;
        /// <summary>
        /// True after DataContext goes from an object to null; while it is set, live and final
        /// values don't propagate to each other.
        /// </summary>
        private bool _isDetachedFromDataContext;

        public DateRangeSelector()
        {
            // Fires every 50 ms while a dragged marker is held past an edge; SetAutoScroll starts
            // and stops it.
            _autoScrollTimer = new DispatcherTimer();
            _autoScrollTimer.Interval = TimeSpan.FromMilliseconds(50);
            _autoScrollTimer.IsEnabled = false;
            _autoScrollTimer.Tick += AutoScrollTimerOnTick;
            DataContextChanged += OnDataContextChanged;
        }

        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        public DateTime EndDate
        {
            get => (DateTime)GetValue(EndDateProperty);
            set => SetValue(EndDateProperty, value);
        }

        public DateTime FinalStartDate
        {
            get => (DateTime)GetValue(FinalStartDateProperty);
            set => SetValue(FinalStartDateProperty, value);
        }

        public DateTime FinalEndDate
        {
            get => (DateTime)GetValue(FinalEndDateProperty);
            set => SetValue(FinalEndDateProperty, value);
        }

        public DateTime MinDateToBeShown
        {
            get => (DateTime)GetValue(MinDateToBeShownProperty);
            set => SetValue(MinDateToBeShownProperty, value);
        }

        public DateTime MaxDateToBeShown
        {
            get => (DateTime)GetValue(MaxDateToBeShownProperty);
            set => SetValue(MaxDateToBeShownProperty, value);
        }

        public DateTime MinDate
        {
            get => (DateTime)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public DateTime MaxDate
        {
            get => (DateTime)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        public double DatePickerWidth
        {
            get => (double)GetValue(DatePickerWidthProperty);
            set => SetValue(DatePickerWidthProperty, value);
        }

        public bool HasTodayLinks
        {
            get => (bool)GetValue(HasTodayLinksProperty);
            set => SetValue(HasTodayLinksProperty, value);
        }

        static DateRangeSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateRangeSelector),
                new FrameworkPropertyMetadata(typeof(DateRangeSelector)));
        }

        /// <summary>
        /// Template parts are optional. Mouse handlers are attached only when both parts of a
        /// start/end pair exist, and lines and panels are used only behind null checks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _startBorder = GetTemplateChild("PART_StartBorder") as Border;
            _endBorder = GetTemplateChild("PART_EndBorder") as Border;

            _startPanel = GetTemplateChild("PART_StartPanel") as Panel;
            _endPanel = GetTemplateChild("PART_EndPanel") as Panel;

            _startLine = GetTemplateChild("PART_StartLine") as Border;
            _endLine = GetTemplateChild("PART_EndLine") as Border;

            _dateRangePanel = GetTemplateChild("PART_DateRangePanel") as DateRangePanel;

            if (_startBorder != null && _endBorder != null)
            {
                _startBorder.MouseLeftButtonDown += HandleButtonDown;
                _endBorder.MouseLeftButtonDown += HandleButtonDown;
                _startBorder.MouseLeftButtonUp += HandleButtonUp;
                _endBorder.MouseLeftButtonUp += HandleButtonUp;
                _startBorder.LostMouseCapture += HandleLostMouseCapture;
                _endBorder.LostMouseCapture += HandleLostMouseCapture;
                _startBorder.MouseMove += HandleMouseMove;
                _endBorder.MouseMove += HandleMouseMove;
            }

            if (_startLine != null && _endLine != null)
            {
                _startLine.MouseLeftButtonDown += HandleButtonDown;
                _endLine.MouseLeftButtonDown += HandleButtonDown;
                _startLine.MouseLeftButtonUp += HandleButtonUp;
                _endLine.MouseLeftButtonUp += HandleButtonUp;
                _startLine.LostMouseCapture += HandleLostMouseCapture;
                _endLine.LostMouseCapture += HandleLostMouseCapture;
                _startLine.MouseMove += HandleMouseMove;
                _endLine.MouseMove += HandleMouseMove;
            }

            UpdatePositions();
        }


        /// <summary>
        /// Any non-null new context clears the flag.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null && e.NewValue == null)
                _isDetachedFromDataContext = true;
            else if (e.NewValue != null) _isDetachedFromDataContext = false;
        }

        /// <summary>
        /// Chooses the dragged marker from the sender and stores the offset between its current
        /// position and the pointer. If Capture returns false the drag is cancelled, so move events
        /// don't act without capture.
        /// </summary>
        private void HandleButtonDown(object sender, MouseButtonEventArgs args)
        {
            _inMouseMove = true;
            _isMovingEnd = sender == _endBorder || sender == _endLine;
            var point = args.GetPosition(this);
            double datePosition;
            if (_isMovingEnd)
                datePosition = DateToPosition(EndDate);
            else
                datePosition = DateToPosition(StartDate);
            _mousePositionDifference = datePosition - point.X;
            var captured = args.MouseDevice.Capture(sender as IInputElement);
            if (!captured) _inMouseMove = false; 
            args.Handled = true;
        }

        /// <summary>
        /// Ends the drag whenever capture is lost, including the release done in HandleButtonUp.
        /// </summary>
        protected void HandleLostMouseCapture(object sender, MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            FinishDragging();
        }

        /// <summary>
        /// FinishDragging runs before the release; the LostMouseCapture raised by the release then
        /// finds _inMouseMove false and does nothing.
        /// </summary>
        private void HandleButtonUp(object sender, MouseButtonEventArgs args)
        {
            FinishDragging();
            ((UIElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// Only the first call after a drag acts. Clearing _inMouseMove before UpdatePositions lets
        /// the window be recomputed in non-drag mode: clamped, at least 180 days, and fitted to the
        /// selection. The final properties are set last, so bound sources see only the end result
        /// of the drag.
        /// </summary>
        private void FinishDragging()
        {
            if (_inMouseMove)
            {
                SetAutoScroll(0);
                _inMouseMove = false;
                UpdatePositions();
                SetCurrentValue(FinalStartDateProperty, StartDate);
                SetCurrentValue(FinalEndDateProperty, EndDate);
            }
        }

        /// <summary>
        /// Converts the pointer to a candidate position for the grabbed marker, never past the
        /// other marker. Beyond the edge limit it sets an auto-scroll step instead of a date: half
        /// the overshoot converted to days, at least one day. With 0.5 days per pixel and the
        /// pointer 20 px past the limit, (int)(0.25 * 20) = 5 days per tick. Inside the limits, the
        /// date is truncated to midnight and clamped to MaxDate or MinDate.
        /// </summary>
        private void HandleMouseMove(object sender, MouseEventArgs args)
        {
            if (_inMouseMove)
            {
                var autoScrollByDays = 0;
                var point = args.GetPosition(this);
                var newDatePosition = point.X + _mousePositionDifference;
                if (_isMovingEnd)
                {
                    var startDatePosition = DateToPosition(StartDate);
                    var maxPosition = RenderSize.Width - Math.Ceiling(DatePickerWidth/2);
                    if (newDatePosition < startDatePosition) 
                        newDatePosition = startDatePosition;
                    if (newDatePosition > maxPosition)
                        autoScrollByDays = Math.Max((int)(_daysPerPixel / 2 * (newDatePosition - maxPosition)), 1);
                    else
                    {
                        var newEndDate = PositionToDate(newDatePosition);
                        // MinValue is PositionToDate's failure result; the end date is then left
                        // unchanged.
                        if (newEndDate != DateTime.MinValue)
                        {
                            newEndDate = MinDateTime(newEndDate, MaxDate);
                            SetCurrentValue(EndDateProperty, newEndDate.Date);
                        }
                    }
                }
                else
                {
                    var endDatePosition = DateToPosition(EndDate);
                    if (newDatePosition > endDatePosition)
                        newDatePosition = endDatePosition;
                    var minPosition = Math.Floor(DatePickerWidth / 2);
                    if (newDatePosition < minPosition)
                        autoScrollByDays = Math.Min((int)(_daysPerPixel / 2 * (newDatePosition - minPosition)), -1);
                    else
                    {
                        var newStartDate = PositionToDate(newDatePosition);
                        if (newStartDate != DateTime.MinValue)
                        {
                            newStartDate = MaxDateTime(newStartDate, MinDate);
                            SetCurrentValue(StartDateProperty, newStartDate.Date);
                        }
                    }
                }
                // Passing 0 stops a running auto-scroll once the pointer is back inside the
                // limits.
                SetAutoScroll(autoScrollByDays);
                UpdatePositions();
            }
        }

        /// <summary>
        /// Returns DateTime.MinValue when AddDays leaves the DateTime range, and callers treat that
        /// as no result.
        /// </summary>
        private DateTime PositionToDate(double position)
        {
            try
            {
                return _minVisibleDate.AddDays(position * _daysPerPixel);
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine("Exception in DateRangeSelector.PositionToDate: " + exc);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Inverse of PositionToDate, using the same _minVisibleDate and _daysPerPixel; at 0.5 days
        /// per pixel, a date 10 days after _minVisibleDate sits at x = 20.
        /// </summary>
        private double DateToPosition(DateTime date)
        {
            return (date - _minVisibleDate).TotalDays / _daysPerPixel;
        }

        /// <summary>
        /// Hands the range and the visible window to the DateRangePanel part and forces it to
        /// redraw.
        /// </summary>
        private void UpdateDateRangePanel()
        {
            if (_dateRangePanel != null)
            {
                _dateRangePanel.StartDate = StartDate;
                _dateRangePanel.EndDate = EndDate;
                _dateRangePanel.MinVisibleDate = _minVisibleDate;
                _dateRangePanel.MaxVisibleDate = _maxVisibleDate;
                _dateRangePanel.InvalidateVisual();
            }
        }

        /// <summary>
        /// Outside a drag, and while attached to a DataContext, mirrors the new start into
        /// FinalStartDate under the guard flag. A start later than the end drags the end along,
        /// which re-enters EndDateChanged; its StartDate check is then false, so the recursion
        /// stops there.
        /// </summary>
        private static void StartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (DateRangeSelector)d;
            if (!selector._inMouseMove && !selector._isDetachedFromDataContext)
            {
                selector._ignoreFinalDateChange = true;
                selector.SetCurrentValue(FinalStartDateProperty, selector.StartDate);
                selector._ignoreFinalDateChange = false;
            }
            if (selector.StartDate > selector.EndDate)
                selector.SetCurrentValue(EndDateProperty, selector.StartDate);
            selector.UpdatePositions();
        }

        /// <summary>
        /// Mirror of StartDateChanged for the end of the range.
        /// </summary>
        private static void EndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (DateRangeSelector)d;
            if (!selector._inMouseMove && !selector._isDetachedFromDataContext)
            {
                selector._ignoreFinalDateChange = true;
                selector.SetCurrentValue(FinalEndDateProperty, selector.EndDate);
                selector._ignoreFinalDateChange = false;
            }
            if (selector.EndDate < selector.StartDate)
                selector.SetCurrentValue(StartDateProperty, selector.EndDate);
            selector.UpdatePositions();
        }

        /// <summary>
        /// An outside change to the committed start moves the live start through CoerceStartDate.
        /// While StartDateChanged is writing FinalStartDate, the guard skips this step.
        /// </summary>
        private static void FinalStartDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (DateRangeSelector)d;
            if (!selector._ignoreFinalDateChange && !selector._isDetachedFromDataContext)
                selector.SetCurrentValue(StartDateProperty, selector.FinalStartDate);
        }

        private static void FinalEndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (DateRangeSelector)d;
            if (!selector._ignoreFinalDateChange && !selector._isDetachedFromDataContext)
                selector.SetCurrentValue(EndDateProperty, selector.FinalEndDate);
        }

        /// <summary>
        /// Re-runs coercion so StartDate and EndDate are clamped into the new bounds.
        /// </summary>
        private static void MinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(StartDateProperty);
            d.CoerceValue(EndDateProperty);
        }

        private static void MaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(StartDateProperty);
            d.CoerceValue(EndDateProperty);
        }

        private static void UpdatePositions(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateRangeSelector)d).UpdatePositions();
        }

        /// <summary>
        /// width defaults to ActualWidth, and nothing is laid out at zero width. Panels closer than
        /// DatePickerWidth are spread apart evenly about their midpoint, then centred on their
        /// lines by subtracting half the picker width. A panel pushed past the left or right edge
        /// is shifted back by a correction. Outside a drag, the window is also recomputed with that
        /// much extra space on the same side, so the lines move with the panels.
        /// </summary>
        private void UpdatePositions(double width = Double.NaN)
        {
            if (Double.IsNaN(width))
                width = ActualWidth;
            if (width > 0)
            {
                CalculateMinMaxDate(width);

                double leftPosition, rightPosition;
                CalculatePositions(width, out leftPosition, out rightPosition);
                var panelLeftMargin = leftPosition;
                var panelRightMargin = rightPosition;
                // Example: lines at 100 and 102 with DatePickerWidth 10 give additionalMargin (10
                // - 102 + 100 - 1) / 2 = 3.5, so the panels start at 96.5 and 105.5 before
                // centring.
                if (panelRightMargin - panelLeftMargin < DatePickerWidth)
                {
                    var additionalMargin = (DatePickerWidth - panelRightMargin + panelLeftMargin - 1) / 2;
                    panelLeftMargin -= additionalMargin;
                    panelRightMargin += additionalMargin;
                }
                panelLeftMargin -= Math.Floor(DatePickerWidth / 2);
                panelRightMargin -= Math.Floor(DatePickerWidth / 2);
                var correction = 0D;
                if (panelLeftMargin < 0)
                {
                    correction = -panelLeftMargin;
                    if (!_inMouseMove)
                    {
                        CalculateMinMaxDate(width, correction, 0);
                        CalculatePositions(width, out leftPosition, out rightPosition);
                    }
                }
                else if (panelRightMargin > width - DatePickerWidth)
                {
                    // correction is negative here, so both panels shift left.
                    correction = width - panelRightMargin - DatePickerWidth;
                    if (!_inMouseMove)
                    {
                        CalculateMinMaxDate(width, 0, -correction);
                        CalculatePositions(width, out leftPosition, out rightPosition);
                    }
                }
                panelLeftMargin += correction;
                panelRightMargin += correction;
                if (_startLine != null)
                    _startLine.Margin = new Thickness(leftPosition, 0, 0, 0);
                if (_endLine != null)
                    _endLine.Margin = new Thickness(rightPosition, 0, 0, 0);
                if (_startPanel != null)
                    _startPanel.Margin = new Thickness(panelLeftMargin, 0, 0, 0);
                if (_endPanel != null)
                    _endPanel.Margin = new Thickness(panelRightMargin, 0, 0, 0);
                UpdateDateRangePanel();
            }
        }

        /// <summary>
        /// Must follow CalculateMinMaxDate, since the scale comes from the window it just set.
        /// </summary>
        private void CalculatePositions(double width, out double leftPosition, out double rightPosition)
        {
            _daysPerPixel = (_maxVisibleDate - _minVisibleDate).TotalDays / (width - 1);
            leftPosition = DateToPosition(StartDate);
            rightPosition = DateToPosition(EndDate);
        }

        /// <summary>
        /// Chooses the visible window so the range spans pixels leftLimit..rightLimit. During a
        /// drag the window only grows: it keeps the dates at the current edge limits, so the scale
        /// stays still under the pointer. Outside a drag it is clamped to MinDate..MaxDate and
        /// widened to at least 180 days. On an exception the previous window is kept.
        /// </summary>
        private void CalculateMinMaxDate(double width, double additionalSpaceLeft = 0, double additionalSpaceRight = 0)
        {
            try
            {
                var leftLimit = Math.Floor(DatePickerWidth / 2 + additionalSpaceLeft);
                var rightLimit = width - Math.Ceiling(DatePickerWidth / 2 + additionalSpaceRight);

                var minDate = StartDate;
                var maxDate = EndDate;
                if (_inMouseMove)
                {
                    minDate = MinDateTime(minDate, PositionToDate(leftLimit));
                    maxDate = MaxDateTime(maxDate, PositionToDate(rightLimit - 1));
                }
                minDate = MinDateTime(minDate, MinDateToBeShown);
                maxDate = MaxDateTime(maxDate, MaxDateToBeShown);
                if (!_inMouseMove)
                {
                    minDate = MaxDateTime(minDate, MinDate);
                    maxDate = MinDateTime(maxDate, MaxDate);
                    // Example: StartDate equal to EndDate gives additional = 180, so the window
                    // runs 90 days on either side; if that crosses MinDate, it becomes MinDate to
                    // MinDate + 180 days instead.
                    if ((maxDate - minDate).TotalDays < 180)
                    {
                        var additional = 180 - (maxDate - minDate).TotalDays;
                        minDate = minDate.AddDays(-additional / 2);
                        maxDate = maxDate.AddDays(additional / 2);
                        if (minDate < MinDate)
                        {
                            minDate = MinDate;
                            maxDate = MinDate.AddDays(180);
                        }
                        if (maxDate > MaxDate)
                        {
                            maxDate = MaxDate;
                            minDate = MaxDate.AddDays(-180);
                        }
                    }
                }
                // Days per pixel across the inner span. Extending by leftLimit pixels on the left
                // and width - rightLimit on the right makes the whole window dayLength * (width -
                // 1), which is the _daysPerPixel that CalculatePositions then derives. For width
                // 400 and DatePickerWidth 10, leftLimit is 5 and rightLimit is 395, so a 180-day
                // span gives 180 / 389 days per pixel.
                var dayLength = (maxDate - minDate).TotalDays / (rightLimit - leftLimit - 1);
                _minVisibleDate = minDate.AddDays(-dayLength * leftLimit);
                _maxVisibleDate = maxDate.AddDays(dayLength * (width - rightLimit));
            }
            catch (Exception exc)
            {
                System.Diagnostics.Trace.WriteLine("Exception in DateRangeSelector.UpdatePositions: " + exc);
            }
        }

        /// <summary>
        /// Static coercion hooks forward to the instance methods, which clamp into
        /// MinDate..MaxDate; if MinDate is later than MaxDate, the second check wins and MaxDate is
        /// returned.
        /// </summary>
        private static object CoerceStartDate(DependencyObject d, object basevalue)
        {
            return ((DateRangeSelector)d).CoerceStartDate((DateTime)basevalue);
        }

        private static object CoerceEndDate(DependencyObject d, object basevalue)
        {
            return ((DateRangeSelector)d).CoerceEndDate((DateTime)basevalue);
        }

        private DateTime CoerceEndDate(DateTime basevalue)
        {
            if (basevalue < MinDate) 
                basevalue = MinDate;
            if (basevalue > MaxDate) 
                basevalue = MaxDate;
            return basevalue;
        }

        private DateTime CoerceStartDate(DateTime basevalue)
        {
            if (basevalue < MinDate) 
                basevalue = MinDate;
            if (basevalue > MaxDate) 
                basevalue = MaxDate;
            return basevalue;
        }

        /// <summary>
        /// An infinite constraint width maps to NaN, so UpdatePositions falls back to ActualWidth.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            UpdatePositions(Double.IsInfinity(constraint.Width) ? Double.NaN : constraint.Width);
            return base.MeasureOverride(constraint);
        }
        /// <summary>
        /// Starts the timer only on a change from 0 to non-zero and stops it on a change to 0; a
        /// new non-zero step just replaces the old one while the timer runs.
        /// </summary>
        private void SetAutoScroll(int byDays)
        {
            if (byDays != _autoScrollByDays)
            {
                if (byDays == 0)
                    _autoScrollTimer.Stop();
                else if (_autoScrollByDays == 0)
                    _autoScrollTimer.Start();
                _autoScrollByDays = byDays;
            }
        }

        /// <summary>
        /// Each tick moves the dragged date by the step, truncates it to midnight and clamps it to
        /// MaxDate or MinDate. The property change runs the changed callback and UpdatePositions,
        /// which in drag mode widens the window to follow.
        /// </summary>
        private void AutoScrollTimerOnTick(object sender, EventArgs eventArgs)
        {
            try
            {
                DateTime newValue;
                if (_isMovingEnd)
                {
                    newValue = EndDate.AddDays(_autoScrollByDays);
                    newValue = newValue.Date;
                    newValue = MinDateTime(newValue, MaxDate);
                    SetCurrentValue(EndDateProperty, newValue);
                }
                else
                {
                    newValue = StartDate.AddDays(_autoScrollByDays);
                    DateTime dateTime = newValue.Date;
                    dateTime = MaxDateTime(dateTime, MinDate);
                    SetCurrentValue(StartDateProperty, dateTime);
                }

            }
            catch (ArgumentOutOfRangeException)
            {
                // AddDays threw because the result left the DateTime range, so the dragged date
                // goes straight to its bound.
                if (_isMovingEnd)
                    SetCurrentValue(EndDateProperty, MaxDate);
                else
                    SetCurrentValue(StartDateProperty, MinDate);
            }
        }

        /// <summary>
        /// Return the earlier and the later of two dates; on equal dates the second argument is
        /// returned.
        /// </summary>
        private DateTime MinDateTime(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 < dateTime2 ? dateTime1 : dateTime2;
        }

        private DateTime MaxDateTime(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1 > dateTime2 ? dateTime1 : dateTime2;
        }

    }
}
