using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace x.common.WPF.Controls
{
	/// <summary>
	/// Circle diagram, which needs <see cref="Percentage"/> and <see cref="TargetPercentage"/>
	/// to be specified.
	/// </summary>
	public class CircleDiagramControl : Control
	{
		#region private vars

		/// <summary>
		/// Canvas element on which all UI elements for the diagram are created and placed.
		/// </summary>
		private Canvas _canvas;

		/// <summary>
		/// Size available on <see cref="_canvas"/>.
		/// </summary>
		private Size _availableSize;

		/// <summary>
		/// Element for the outer circle.
		/// </summary>
		private Ellipse _outerCircle;

		/// <summary>
		/// Element for the inner circle.
		/// </summary>
		private Ellipse _innerCircle;

		/// <summary>
		/// Element for the filled circle segment on top of the outer circle.
		/// </summary>
		private Path _filledPercentageRing;

		/// <summary>
		/// Element for the line which starts at the target percentage position
		/// on the inner circle and leads to the text area. Only shown if there
		/// is enough space for it next to or below <see cref="_innerCircleTextPanel"/>.
		/// </summary>
		private Path _targetPercentageLabelLine;

		/// <summary>
		/// Element for the line which starts at the center point of the circles
		/// and has it's target at the position corresponding to the value
		/// of <see cref="TargetPercentage"/>.
		/// </summary>
		private Line _targetPercentageIndicator;

		/// <summary>
		/// Panel which contains <see cref="_percentageText"/> and
		/// <see cref="_targetPercentageText"/>.
		/// </summary>
		private StackPanel _innerCircleTextPanel;

		/// <summary>
		/// Element which displays <see cref="Percentage"/>
		/// </summary>
		private TextBlock _percentageText;

		/// <summary>
		/// Element which displays <see cref="TargetPercentage"/>
		/// </summary>
		private TextBlock _targetPercentageText;

		/// <summary>
		/// Simple solid gray color brush, which is used for coloring
		/// <see cref="_outerCircle"/>'s fill on percentages less than 100.
		/// </summary>
		private SolidColorBrush _graySolidColorBrush;

		/// <summary>
		/// Indicates if all UI elements have been created on the canvas.
		/// </summary>
		private bool _hasCreatedUiElements;

		#endregion private vars

		#region dependency properties

		/// <summary>
		/// <see cref="Percentage"/>
		/// </summary>
		public static readonly DependencyProperty PercentageProperty =
			DependencyProperty.Register(
			nameof(Percentage),
			typeof(int),
			typeof(CircleDiagramControl),
			new PropertyMetadata(0, ValueChanged));

		/// <summary>
		/// Current percentage value.
		/// </summary>
		public int Percentage
		{
			get { return (int)GetValue(PercentageProperty); }
			set { SetValue(PercentageProperty, value); }
		}

		/// <summary>
		/// <see cref="TargetPercentage"/>
		/// </summary>
		public static readonly DependencyProperty TargetPercentageProperty =
			DependencyProperty.Register(
			nameof(TargetPercentage),
			typeof(int),
			typeof(CircleDiagramControl),
			new PropertyMetadata(0, ValueChanged));

		/// <summary>
		/// Target percentage value.
		/// </summary>
		public int TargetPercentage
		{
			get { return (int)GetValue(TargetPercentageProperty); }
			set { SetValue(TargetPercentageProperty, value); }
		}

		/// <summary>
		/// Callback for <see cref="PercentageProperty"/> and <see cref="TargetPercentageProperty"/>.
		/// </summary>
		private static void ValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
		{
			// Both percentage properties share this callback, so a change to either one redraws
			// the texts, the colors and the geometry.
			var ctrl = (CircleDiagramControl)dependencyObject;

			// call methods for updating the UI
			ctrl?.UpdatePercentageAndTargetPercentageRepresentations();
			// The representations are updated first because they force a layout of the text panel.
			// UpdateUiElements then positions that panel by its ActualWidth and ActualHeight.
			ctrl?.UpdateUiElements();
		}

		/// <summary>
		/// Indicates if <see cref="Percentage"/> and <see cref="TargetPercentage"/> currently
		/// have valid values.
		/// </summary>
		private bool HasValidPercentageValues()
		{
			// Both values must lie in 0..100 inclusive. Outside that range both update methods
			// return early, so the diagram keeps showing the last valid state.
			return Percentage <= 100 && TargetPercentage <= 100 && Percentage >= 0 && TargetPercentage >= 0;
		}

		#endregion dependency properties

		#region constructor

		/// <summary>
		/// <see cref="CircleDiagramControl"/>
		/// </summary>
		static CircleDiagramControl()
		{
			// Override the metadata key so that the style is applied for a CircleDiagramControl.
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof(CircleDiagramControl),
				new FrameworkPropertyMetadata(typeof(CircleDiagramControl)));
		}

		#endregion constructor

		/// <summary>
		/// Called when applying the template of the control.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// Nothing is drawn unless the template contains a Canvas named
			// PART_CircleDiagramCanvas.
			base.OnApplyTemplate();

			// try to fetch the canvas element from the control template
			_canvas = GetTemplateChild("PART_CircleDiagramCanvas") as Canvas;

			// continue if the canvas element has been found in the control template
			if (_canvas != null)
			{
				// create simple gray brush and freeze it to enhance performance
				_graySolidColorBrush = new SolidColorBrush(Color.FromRgb(206, 206, 206));
				// A frozen brush can no longer be modified. WPF can then share it without change
				// tracking.
				if (_graySolidColorBrush.CanFreeze)
				{
					_graySolidColorBrush.Freeze();
				}

				// create UI elements on the canvas
				CreateUiElementsOnCanvas();

				// update the percentage and target percentages representations once
				// to initialize the UI and prepare it for being displayed
				UpdatePercentageAndTargetPercentageRepresentations();

				// update the UI initially to adjust it to the available space
				UpdateUiElements();

				// the UI elements are updated when the size of the canvas changes,
				// for example when the control is initially displayed
				_canvas.SizeChanged += (o, e) =>
				{
					// save the new available size for the canvas
					_availableSize = e.NewSize;

					// update UI elements
					UpdateUiElements();
				};
			}
		}

		#region helper methods

		/// <summary>
		/// Creates the UI elements on the canvas (prepares them for displaying).
		/// </summary>
		private void CreateUiElementsOnCanvas()
		{
			// create UI element for outer circle
			_outerCircle = new Ellipse
			{
				Stroke = Brushes.Black,
				StrokeThickness = 2,
			};
			// Children are layered in the order they are added. The outer circle is the bottom
			// layer, and the ring and indicator are drawn over it.
			_canvas.Children.Add(_outerCircle);

			// create UI element for filled percentage ring
			_filledPercentageRing = new Path
			{
				Stroke = Brushes.Black,
				StrokeThickness = 2,
			};
			_canvas.Children.Add(_filledPercentageRing);

			// create UI element for target percentage indicator
			_targetPercentageIndicator = new Line
			{
				Stroke = Brushes.Black,
				StrokeThickness = 2,
			};
			_canvas.Children.Add(_targetPercentageIndicator);

			// create UI element for inner circle
			_innerCircle = new Ellipse
			{
				Fill = Brushes.White,
				Stroke = Brushes.Black,
				StrokeThickness = 2,
			};
			// The inner circle is added after the ring and the indicator so that its white fill
			// covers their middle part. Only a ring and the indicator's outer end stay visible.
			_canvas.Children.Add(_innerCircle);

			// create UI element for target percentage label line
			_targetPercentageLabelLine = new Path
			{
				Stroke = Brushes.DarkGray,
				StrokeThickness = 1,
			};
			_canvas.Children.Add(_targetPercentageLabelLine);

			// create UI element to display the value of Percentage
			_percentageText = new TextBlock
			{
				FontSize = 29,
				HorizontalAlignment = HorizontalAlignment.Center
			};

			// create UI element to display the value of TargetPercentage
			_targetPercentageText = new TextBlock
			{
				FontSize = 12,
				HorizontalAlignment = HorizontalAlignment.Center,
			};

			// create a stack panel which contains the percentage and target percentage text block
			_innerCircleTextPanel = new StackPanel();
			_innerCircleTextPanel.Children.Add(_percentageText);
			_innerCircleTextPanel.Children.Add(_targetPercentageText);
			// The text panel is added last so it is drawn above the inner circle.
			_canvas.Children.Add(_innerCircleTextPanel);

			// set flag for indicating that the canvas is correctly set up and UI elements have been created
			_hasCreatedUiElements = true;
		}

		/// <summary>
		/// Adjusts the circle diagram to the available size.
		/// </summary>
		private void UpdateUiElements()
		{
			// return if UI is not correctly set up or if available size cannot be determined
			if (!_hasCreatedUiElements || !HasValidPercentageValues() || _availableSize == default(Size)) return;

			// calculate the available diameter for UI elements
			var availableDiameter = Math.Min(_availableSize.Width, _availableSize.Height);

			// adjust location of UI element for display percentage and it's surrounding text block
			Canvas.SetLeft(_innerCircleTextPanel, Math.Round((availableDiameter - _innerCircleTextPanel.ActualWidth) / 2));
			// UpdateUiElements returns while _availableSize is still default(Size), which holds
			// until the canvas raises SizeChanged. Positions are rounded to whole pixels. Example:
			// diameter 200 and panel width 61 give left = Round(69.5) = 70 (banker's rounding).
			Canvas.SetTop(_innerCircleTextPanel, Math.Round((availableDiameter - _innerCircleTextPanel.ActualHeight) / 2));

			// update outer circle
			var outerCircleDiameter = availableDiameter;
			UpdateOuterCircle(outerCircleDiameter);

			// update inner circle
			var innerCircleDiameter = 0.6 * availableDiameter;
			// The diagram uses the smaller of canvas width and height and is drawn from the canvas
			// origin. The inner circle is 0.6 of that diameter; for example 200 gives 120.
			UpdateInnerCircle(innerCircleDiameter, availableDiameter);

			// the circle center
			var centerPoint = new Point(availableDiameter / 2, availableDiameter / 2);

			// calculate radius for path which represents filled circle segment
			var radiusOfFilledCircleSegment = outerCircleDiameter / 2 - _outerCircle.StrokeThickness;

			// calculate filled circle segment's target point according to percentage,
			// the percentage is displayed with the help of an arc from point of origin to the percentage
			// point and a line from the percentage point back to the point of origin
			var percentagePoint = GetCoordinateForPercentage(Percentage, radiusOfFilledCircleSegment, centerPoint);

			// update the circle segment which displays the percentage value
			UpdateFilledCircleSegment(centerPoint, percentagePoint, radiusOfFilledCircleSegment);

			// update the target percentage indicator
			UpdateTargetPercentageIndicator(radiusOfFilledCircleSegment, centerPoint);

			// update the label's line which appears if the target percentage does not overlap the area of the
			// text elements in the inner circle
			UpdateTargetPercentageLabelLine(innerCircleDiameter, centerPoint, availableDiameter);
		}

		/// <summary>
		/// Updates the diameter of the outer circle.
		/// </summary>
		private void UpdateOuterCircle(double outerCircleDiameter)
		{
			_outerCircle.Width = outerCircleDiameter;
			_outerCircle.Height = outerCircleDiameter;
		}

		/// <summary>
		/// Updates the diameter of the inner circle and moves it to the
		/// center point of the outer circle.
		/// </summary>
		private void UpdateInnerCircle(double innerCircleDiameter, double availableDiameter)
		{
			_innerCircle.Width = innerCircleDiameter;
			_innerCircle.Height = innerCircleDiameter;

			// move inner circle in center
			Canvas.SetLeft(_innerCircle, (availableDiameter - _innerCircle.Width) / 2);
			// This centers the circle inside the outer circle. Example: (200 - 120) / 2 = 40 for
			// both left and top.
			Canvas.SetTop(_innerCircle, (availableDiameter - _innerCircle.Height) / 2);
		}

		/// <summary>
		/// Updates the filled path segment which displays the percentage.
		/// </summary>
		private void UpdateFilledCircleSegment(Point centerPoint, Point percentagePoint, double radiusOfFilledCircleSegment)
		{
			// display the percentage with a path which is made up of
			// an arc from 0%, the ring starts at the top of the circle
			// to the percentage and to the center point (point of origin)
			var pathFigure = new PathFigure { StartPoint = centerPoint };

			// line to outer circle top
			var lineToOuterCircle = new LineSegment(new Point(centerPoint.X, _outerCircle.StrokeThickness), isStroked: true);
			if (lineToOuterCircle.CanFreeze)
			{
				lineToOuterCircle.Freeze();
			}
			// The figure runs from the center straight up to the top of the ring, at y = stroke
			// thickness. That top point is where 0% starts.
			pathFigure.Segments.Add(lineToOuterCircle);

			// arc to represent percentage
			var arcToPercentage = new ArcSegment(
				percentagePoint,
				new Size(radiusOfFilledCircleSegment, radiusOfFilledCircleSegment),
				0,
				Percentage >= 50, // => large arc 
				SweepDirection.Clockwise,
				false);
			// An arc that covers half the circle or more needs the large-arc flag. Example: 75%
			// sweeps 270° clockwise from the top. At 0 and 100 the end point lies at the top start
			// point. For 100 the full ring comes from filling the outer circle instead (see
			// UpdatePercentageAndTargetPercentageRepresentations).
			if (arcToPercentage.CanFreeze)
			{
				arcToPercentage.Freeze();
			}
			pathFigure.Segments.Add(arcToPercentage);

			// line back to the center point
			var lineToCenter = new LineSegment(new Point(centerPoint.X, centerPoint.Y), isStroked: true);
			if (lineToCenter.CanFreeze)
			{
				lineToCenter.Freeze();
			}
			// Closing back to the center turns the shape into a pie slice. The inner circle drawn
			// on top hides the middle of it.
			pathFigure.Segments.Add(lineToCenter);

			// create geometry and freeze it
			var geometry = new PathGeometry(new PathFigureCollection { pathFigure });
			if (geometry.CanFreeze)
			{
				geometry.Freeze();
			}

			// set geometry in the UI element for representing the percentage
			_filledPercentageRing.Data = geometry;
		}

		/// <summary>
		/// Updates the line which points to the target percentage in the filled circle segment, which represents
		/// the currently achieved percentage.
		/// </summary>
		private void UpdateTargetPercentageIndicator(double radiusOfFilledCircleSegment, Point centerPoint)
		{
			// create line from center point to the target percentage point
			var targetPercentageIndicatorPoint = GetCoordinateForPercentage(TargetPercentage, radiusOfFilledCircleSegment, centerPoint);

			// update target percentage indicating line
			_targetPercentageIndicator.X1 = centerPoint.X;
			_targetPercentageIndicator.Y1 = centerPoint.Y;
			_targetPercentageIndicator.X2 = targetPercentageIndicatorPoint.X;
			// The indicator runs from the center to the target position on the outer ring radius.
			// Its inner part lies under the inner circle.
			_targetPercentageIndicator.Y2 = targetPercentageIndicatorPoint.Y;
		}

		/// <summary>
		/// Updates the line which is used for pointing the target percentage on
		/// the inner circle.
		/// The line only is displayed if the target percentage point does not
		/// overlap with the area covered by Percentage and TargetPercentage text block.
		/// </summary>
		private void UpdateTargetPercentageLabelLine(double innerCircleDiameter, Point centerPoint, double availableDiameter)
		{
			// determine start and end point for indicator line in the "inner" area which
			// shows the numeric percentage values
			var lineIndicatorRadius = innerCircleDiameter / 2 - _innerCircle.StrokeThickness;
			// This is the point where the label line begins. It lies on the inner circle, just
			// inside its stroke.
			var targetPercentagePointInsideInnerCircle = GetCoordinateForPercentage(TargetPercentage, lineIndicatorRadius, centerPoint);
			var innerCircleTextAreaLeft = Canvas.GetLeft(_innerCircleTextPanel);
			// Depending on Percentage, the line's end at the side of the text panel moves inward
			// by 10 (at 100), 0 (below 10) or 3 (otherwise).
			var innerCircleTextAreaAngularOffset = Percentage == 100 ? 10 : Percentage < 10 ? 0 : 3;
			// The added 0.5 puts a 1-pixel-wide horizontal line on a pixel center so it renders
			// sharply.
			var innerCircleTextAreaTop = Math.Round(Canvas.GetTop(_innerCircleTextPanel) + 47) + 0.5;
			// The horizontal part is at least 3 units long. Example: diameter 300 gives 10.
			var lineLength = Math.Max(3, availableDiameter / 30);
			Point labelLineStartPoint;
			Point labelLineEndPoint;

			// if TargetPercentage is more than 50 get start and end point left to _innerCircleTextPanel
			if (TargetPercentage > 50)
			{
				// Targets above 50% lie in the left half of the circle, so the line attaches to
				// the panel's left edge. If the line's outer end would lie left of the target
				// point, default(Point) marks the side as having no room.
				labelLineStartPoint = new Point(innerCircleTextAreaLeft + innerCircleTextAreaAngularOffset - lineLength, innerCircleTextAreaTop);
				labelLineEndPoint = new Point(innerCircleTextAreaLeft + innerCircleTextAreaAngularOffset, innerCircleTextAreaTop);

				// if start point x coordinate is less than the target point x coordinate, there is not space enough to place the
				// line at left panel edge
				if (labelLineStartPoint.X < targetPercentagePointInsideInnerCircle.X) labelLineStartPoint = default(Point);
			}

			// otherwise place the line right to _innerCircleTextPanel
			else
			{
				// Targets of 50% or less lie in the right half or at the bottom, so the line
				// attaches to the panel's right edge. The outer end must not lie right of the
				// target point.
				labelLineStartPoint = new Point(innerCircleTextAreaLeft - innerCircleTextAreaAngularOffset + _innerCircleTextPanel.ActualWidth + lineLength, innerCircleTextAreaTop);
				labelLineEndPoint = new Point(innerCircleTextAreaLeft - innerCircleTextAreaAngularOffset + _innerCircleTextPanel.ActualWidth, innerCircleTextAreaTop);

				// if start point x coordinate is greater than the target point x coordinate, there is not space enough to place the
				// line at right panel edge
				if (labelLineStartPoint.X > targetPercentagePointInsideInnerCircle.X) labelLineStartPoint = default(Point);
			}

			// if there was not enough space to place the line at the left or right edge of the _innerCircleTextPanel
			// place the line at the bottom edge of _innerCircleTextPanel
			if (labelLineStartPoint == default(Point))
			{
				// Fallback: a vertical line from the middle of the panel's lower edge, 6 units
				// lower, pointing downward. It is dropped if its lower end is still below the
				// target point.
				innerCircleTextAreaLeft += _innerCircleTextPanel.ActualWidth / 2;
				innerCircleTextAreaTop += 6;
				labelLineStartPoint = new Point(innerCircleTextAreaLeft, innerCircleTextAreaTop + lineLength);
				labelLineEndPoint = new Point(innerCircleTextAreaLeft, innerCircleTextAreaTop);

				// if line's start point y coordinate is greater than the target point y coordinate, the
				// line would be placed outside of the circle if we placed it at panel's bottom edge
				if (labelLineStartPoint.Y > targetPercentagePointInsideInnerCircle.Y) labelLineStartPoint = default(Point);
			}

			// finally show the label's line if there was enough space to place it in the inner circle
			if (labelLineStartPoint != default(Point))
			{
				// The line goes from the target point on the inner circle to the outer end and
				// then to the panel edge.
				ShowTargetPercentageLabelLine(targetPercentagePointInsideInnerCircle, labelLineStartPoint, labelLineEndPoint);
			}
			else
			{
				// Hidden leaves the previous geometry in place; it is only not rendered until the
				// next successful placement.
				_targetPercentageLabelLine.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// Show target percentage label line with the specified coordinates.
		/// </summary>
		private void ShowTargetPercentageLabelLine(Point startPoint, Point textPoint1, Point textPoint2)
		{
			// generate path
			var pathFigure = new PathFigure { StartPoint = startPoint };
			// Two segments: first from the circle point to the outer end of the label line, then
			// along it to the text panel edge.
			var textLine1 = new LineSegment(textPoint1, isStroked: true);
			if (textLine1.CanFreeze)
			{
				textLine1.Freeze();
			}
			pathFigure.Segments.Add(textLine1);
			var textLine2 = new LineSegment(textPoint2, isStroked: true);
			if (textLine2.CanFreeze)
			{
				textLine2.Freeze();
			}
			pathFigure.Segments.Add(textLine2);

			// create geometry and freeze it
			var geometry = new PathGeometry(new PathFigureCollection { pathFigure });
			if (geometry.CanFreeze)
			{
				geometry.Freeze();
			}

			// set it as path data
			_targetPercentageLabelLine.Data = geometry;

			// make label line visible
			_targetPercentageLabelLine.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Calculates a point in the circle which corresponds to the given percentage. Point of origin is assumed to be
		/// in the circle's center.
		/// </summary>
		private Point GetCoordinateForPercentage(int percentage, double circleRadius, Point centerPoint)
		{
			// Integer arithmetic truncates the angle to whole degrees. Example: 33% gives 11880 /
			// 100 = 118°. Angles run clockwise from the top, and y is subtracted because screen y
			// grows downward. Example: 25% gives 90°, which is (cx + r, cy).
			var angle = 360 * percentage / 100;
			var angleInRadians = angle * (Math.PI / 180);
			var point = new Point
			{
				X = centerPoint.X + circleRadius * Math.Sin(angleInRadians),
				Y = centerPoint.Y - circleRadius * Math.Cos(angleInRadians)
			};
			return point;
		}

		/// <summary>
		/// Updates <see cref="_percentageText"/>, <see cref="_targetPercentageText"/>,
		/// <see cref="_filledPercentageRing"/> and <see cref="_outerCircle"/>, based
		/// on <see cref="Percentage"/> and <see cref="TargetPercentage"/>.
		/// </summary>
		private void UpdatePercentageAndTargetPercentageRepresentations()
		{
			// return if UI is not correctly set up or if the percentage values are invalid
			if (!_hasCreatedUiElements || !HasValidPercentageValues()) return;

			// update text elements
			_percentageText.Text = Percentage + "%";

			// update layout to make sure, the text elements can be measured correctly
			_percentageText.InvalidateMeasure();
			// UpdateLayout forces a synchronous layout pass, so ActualWidth and ActualHeight are
			// current when UpdateUiElements centers the panel right afterwards.
			_percentageText.UpdateLayout();

			_targetPercentageText.Text = "Ziel: " + TargetPercentage + "%";

			// update layout to make sure, the text elements can be measured correctly
			_targetPercentageText.InvalidateMeasure();
			_targetPercentageText.UpdateLayout();

			// update panel's layout to make sure, text elements are still in the panel's center
			_innerCircleTextPanel.InvalidateMeasure();
			_innerCircleTextPanel.UpdateLayout();

			// update percentage coloring
			var handednessBrush = Percentage >= TargetPercentage ? Brushes.Green : Brushes.Red;
			_percentageText.Foreground = handednessBrush;
			_filledPercentageRing.Fill = handednessBrush;
			// Below 100 the outer circle is gray and forms the unfilled part of the ring. At 100
			// the whole outer circle is filled, because the arc's end point lies at its start.
			_outerCircle.Fill = Percentage == 100 ? handednessBrush : _graySolidColorBrush;
		}

		#endregion helper methods
	}
}
