/*
 * Draws a date axis from MinVisibleDate to MaxVisibleDate across the panel width, shading the span
 * from StartDate to EndDate. It labels years and, when space allows, months. Each render reads the
 * inherited font and splits the height into an upper month band and a lower year band. It then
 * sets the days-per-pixel scale and picks how many labels to skip so shown labels get about 35
 * pixels or more. DateToPosition maps dates linearly onto that scale, so it is only meaningful
 * once RenderDateArea has set it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace x.common.WPF.Controls.Internal
{
	internal class DateRangePanel : Panel
	{
		internal DateTime MinVisibleDate { get; set; }
		internal DateTime MaxVisibleDate { get; set; }
		internal DateTime StartDate { get; set; }
		internal DateTime EndDate { get; set; }
		public DateRangePanel()
		{
            _linePen = new Pen(Colors.LightBorderBrush, 1);
			_linePen.Freeze();
        }

		private readonly Pen _linePen;

		private static readonly string[] MonthNames = { "Jan", "Feb", "Mär", "Apr", "Mai", "Jun", "Jul", "Aug", "Sep", "Okt", "Nov", "Dez" };
		/// <summary>
		/// These are static, so all panels share them; each OnRender overwrites them before any
		/// text is formatted.
		/// </summary>
		private static Typeface _currentTypeFace;
		private static double _currentFontSize;

		protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            _currentFontSize = TextElement.GetFontSize(this);
            _currentTypeFace = new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this), TextElement.GetFontWeight(this), TextElement.GetFontStretch(this));
            dc.DrawRectangle(Brushes.White, _linePen,
            new Rect(0.5, 0.5, RenderSize.Width - 1, RenderSize.Height - 1));

			// A height of 41 gives a half area of 19 and a lower area starting at 21, leaving the
			// middle line at 20.5 between them.
			_halfAreaHeight = ((((RenderSize.Height - 1)) / 2.0) - 1);
			_lowerAreaTop = _halfAreaHeight + 2;
			RenderDateArea(dc);
        }

        private double _halfAreaHeight;
		private double _lowerAreaTop;
        private double _daysPerPixel;
        private double? _pixelsPerDip;

        private void RenderDateArea(DrawingContext dc)
        {
			try { 
	            // Width minus one matches the inset border: 730 visible days over a width of 401
	            // give 1.825 days per pixel.
	            _daysPerPixel = (MaxVisibleDate - MinVisibleDate).TotalDays / (RenderSize.Width - 1);

	            var left = DateToPosition(StartDate);
				var right = DateToPosition(EndDate);

				dc.DrawRectangle(Colors.UltraLightWelsarixPetrolBrush, null, new Rect(left, 1, right - left, RenderSize.Height - 2));

				// In that example this is 200 pixels per year and about 16.7 per month.
				_averagePixelsPerYear = 365.25 / _daysPerPixel;
				_averagePixelsPerMonth = _averagePixelsPerYear / 12.0;

				var showEveryXthYear = 1;
				var showEveryXthMonth = 1;

				// Years under 35 pixels show only every n-th label, so 10 pixels per year gives
				// every fourth. Below 105 pixels per year months are dropped (0); otherwise they
				// are thinned the same way, so 16.7 pixels per month gives every third.
				if (_averagePixelsPerYear < 35)
					showEveryXthYear = (int)Math.Ceiling(35 / _averagePixelsPerYear);
				if (_averagePixelsPerYear < 105)
				{
					showEveryXthMonth = 0;
				}
				else if (_averagePixelsPerMonth < 35)
					showEveryXthMonth = (int)Math.Ceiling(35 / _averagePixelsPerMonth);

				RenderYearsAndMonths(dc, showEveryXthYear, showEveryXthMonth);
			} catch (Exception e)
            {
				// Any exception is written to the trace, and the rest of the date area is skipped
				// for this frame.
				Trace.WriteLine("Exception in DateRangePanel.OnRender: " + e);
            }
        }

		private double _averagePixelsPerYear;
		private double _averagePixelsPerMonth;
		private const int YearLabelMinWidth = 35;
		private const int MonthLabelMinWidth = 35;

		private void RenderYearsAndMonths(DrawingContext dc, int showEveryXthYear, int showEveryXthMonth)
        {
            // Starting at step / 2 + 1 decides which labels meet index % step == 0. With a month
            // step of 3 the indices run 2, 3, 4, ..., so Feb, May, Aug and Nov are labelled. A
            // step of 1 labels everything.
            var yearIndex = (showEveryXthYear / 2) + 1;
            for (var year = MinVisibleDate.Year; year <= MaxVisibleDate.Year; year++)
            {
                var left = Math.Round(DateToPosition(new DateTime(year, 1, 1)));
                var right = Math.Round(DateToPosition(new DateTime(year + 1, 1, 1)));
                // Without months the year label is centred over the full height, with months in
                // the lower band; its separator always spans the full height.
                RenderLabel(dc, year.ToString(CultureInfo.InvariantCulture), left, right,
                    (showEveryXthMonth == 0) ? 1 : _lowerAreaTop,
                    (showEveryXthMonth == 0) ? RenderSize.Height - 2 : _halfAreaHeight,
                    1, RenderSize.Height - 2, showEveryXthYear, yearIndex);
                if (showEveryXthMonth > 0)
                {
                    var monthIndex = (showEveryXthMonth / 2) + 1;
                    for (var month = 1; month <= 12; month++)
					{
                        left = Math.Round(DateToPosition(new DateTime(year, month, 1)));
                        right = Math.Round(DateToPosition(new DateTime(year, month, 1).AddMonths(1)));
                        RenderLabel(dc, MonthNames[month - 1],
                            left, right, 1, _halfAreaHeight,
                            1, _halfAreaHeight, showEveryXthMonth, monthIndex);
			            monthIndex++;
					}
				}
                yearIndex++;
            }

            if (showEveryXthMonth > 0)
            {
	            var y = RenderSize.Height / 2.0;
	            dc.DrawLine(_linePen, new Point(1, y), new Point(RenderSize.Width - 1, y));
            }
        }

        private void RenderLabel(DrawingContext dc, string text, double startPos, double endPos,
            double textAreaTop, double textAreaHeight, double lineTop, double lineHeight,
            int showEveryXthValue, int index)
        {
            // With every label shown, a period cut off at an edge is clamped to its visible part
            // so its label centres there; thinned labels get neither clamping nor separator lines.
            if (showEveryXthValue == 1)
            {
	            if (startPos < 0)
		            startPos = 0;
	            if (endPos > RenderSize.Width)
		            endPos = RenderSize.Width;
            }
            if (showEveryXthValue == 1)
				dc.DrawLine(_linePen, new Point(startPos + 0.5, lineTop), new Point(startPos + 0.5, lineTop + lineHeight));
            if (index % showEveryXthValue == 0)
            {
	            var formattedText = GetFormattedText(text.ToString(CultureInfo.InvariantCulture));
	            var textWidth = formattedText.Width;
	            var textHeight = formattedText.Height;
	            var xPos = (startPos + endPos - textWidth) / 2;
                // A label that would cross either edge is skipped rather than cut.
                if (xPos >= 0 && xPos + textWidth < RenderSize.Width)
					dc.DrawText(formattedText, new Point(xPos, textAreaTop + (textAreaHeight - textHeight) / 2));
            }
        }

        private FormattedText GetFormattedText(string text)
        {
	        // The DPI scale is read once per panel and then reused.
	        if (_pixelsPerDip == null)
		        _pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
			return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
		        _currentTypeFace, _currentFontSize, Colors.LightTextBrushOnGray, _pixelsPerDip.Value);
        }

        private double DateToPosition(DateTime date)
        {
			return (date - MinVisibleDate).TotalDays / _daysPerPixel;
        }
    }
}
