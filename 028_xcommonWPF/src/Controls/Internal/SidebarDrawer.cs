/*
 * Draws each sidebar element's frame and the triangular tip that points left from it, using
 * positions the arranger already stored on the position record. DrawElement tries ShadowDrawer
 * first and falls back to a one-pixel border. When ShowTip is set, it builds a frozen
 * StreamGeometry for the tip and paints it with layered shadows or plainly. The shadow brushes and
 * pens are translucent black, created once in the static constructor and shared by all instances.
 * The tip fills the left padding column, so its size follows Padding.Left.
 */
using System;
using System.Windows;
using System.Windows.Media;
using x.common.WPF.Tools.Internal;


namespace x.common.WPF.Controls.Internal
{
	internal class SidebarDrawer
	{
		private static readonly Brush ShadowBrush10;
		private static readonly Brush ShadowBrush20;
		private static readonly Brush ShadowBrush30;
		private static readonly Brush ShadowBrush50;

		private static readonly Pen ShadowPen20;
		private static readonly Pen ShadowPen30;
		private static readonly Pen ShadowPen50;

		private readonly SidebarPanel _panel;


		static SidebarDrawer()
		{
			ShadowBrush10 = new SolidColorBrush( Color.FromArgb( 10, 0, 0, 0 ) );
			ShadowBrush20 = new SolidColorBrush( Color.FromArgb( 20, 0, 0, 0 ) );
			ShadowBrush30 = new SolidColorBrush( Color.FromArgb( 30, 0, 0, 0 ) );
			ShadowBrush50 = new SolidColorBrush( Color.FromArgb( 50, 0, 0, 0 ) );

			// Freezing makes the shared brushes and pens unmodifiable, so they can be reused
			// across all drawers without change tracking.
			ShadowBrush10.Freeze();
			ShadowBrush20.Freeze();
			ShadowBrush30.Freeze();
			ShadowBrush50.Freeze();

			ShadowPen20 = new Pen( ShadowBrush20, 1.0d );
			ShadowPen30 = new Pen( ShadowBrush30, 1.0d );
			ShadowPen50 = new Pen( ShadowBrush50, 1.0d );

			ShadowPen20.Freeze();
			ShadowPen30.Freeze();
			ShadowPen50.Freeze();
		}


		internal SidebarDrawer( SidebarPanel panel )
		{
			_panel = panel;
		}


		internal void DrawElement( DrawingContext dc, SidebarPanel.ElementPositionInformation posInfo, double width )
		{
			// The left padding, truncated to whole pixels, is the width of the tip column; the
			// frame starts at its right edge.
			var marginLeft = (int)_panel.Padding.Left;

			// Example: width 20, marginLeft 12 and RightMargin 8 leave 0, so no frame is drawn,
			// but the tip still is.
			if ( width - marginLeft - posInfo.RightMargin > 0 )
			{
				// If DrawShadow returns false, the plain border is drawn instead. The half-pixel
				// offset and the one-pixel growth put the border pen on pixel centres just outside
				// the element.
				if ( ! posInfo.HasShadow || !ShadowDrawer.DrawShadow( dc, marginLeft, posInfo.CurrentElementTop, width - marginLeft - posInfo.RightMargin, posInfo.ElementHeight ) )
				{
					dc.DrawRectangle( null, posInfo.BorderPen, new Rect( marginLeft - 0.5, posInfo.CurrentElementTop - 0.5, width - marginLeft - posInfo.RightMargin + 1.0d, posInfo.ElementHeight + 1.0d ) );
				}
			}

			if ( posInfo.ShowTip )
			{
				var geometry = new StreamGeometry();
				// Disposing the context closes the geometry, which is needed before it can be
				// frozen.
				using ( StreamGeometryContext ctx = geometry.Open() )
				{
					this.CreateTipGeometry( posInfo, ctx );
				}
				geometry.Freeze();

				this.DrawTip( dc, posInfo, geometry );
			}
		}


		private void CreateTipGeometry( SidebarPanel.ElementPositionInformation posInfo, StreamGeometryContext ctx )
		{
			var marginLeft = (int)_panel.Padding.Left;
			// A small tip is a right triangle hung from a corner of the element. It hangs from the
			// top edge if the tip lies in the upper half, and is mirrored at the bottom edge
			// otherwise.
			if ( posInfo.SmallTip )
			{
				if ( posInfo.CurrentAbsoluteTipPosition < posInfo.CurrentElementTop + posInfo.ElementHeight / 2 )
				{
					double top = Math.Max( posInfo.CurrentElementTop, posInfo.CurrentAbsoluteTipPosition );
					// Example: marginLeft 12 and top 100 give the points (12.5, 99.5), (0.5, 99.5)
					// and (12.5, 111.5).
					ctx.BeginFigure( new Point( marginLeft + 0.5, top - 0.5 ), true, false );
					ctx.LineTo( new Point( 0.5, top - 0.5 ), true, false );
					ctx.LineTo( new Point( marginLeft + 0.5, top + marginLeft - 0.5 ), true, false );
				}
				else
				{
					double top = Math.Min( posInfo.CurrentElementTop + posInfo.ElementHeight, posInfo.CurrentAbsoluteTipPosition );
					ctx.BeginFigure( new Point( marginLeft + 0.5, top + 0.5 ), true, false );
					ctx.LineTo( new Point( 0.5, top + 0.5 ), true, false );
					ctx.LineTo( new Point( marginLeft + 0.5, top - marginLeft + 0.5 ), true, false );
				}
			}
			else
			{
				// Example: tip 200 and marginLeft 12 give the points (12.5, 187.5), (0.5, 199.5)
				// and (12.5, 211.5): the apex on the left and a base 24 tall on the element's
				// edge.
				ctx.BeginFigure( new Point( marginLeft + 0.5, posInfo.CurrentAbsoluteTipPosition - marginLeft - 0.5 ), true, false );
				ctx.LineTo( new Point( 0.5, posInfo.CurrentAbsoluteTipPosition - 0.5 ), true, false );
				ctx.LineTo( new Point( marginLeft + 0.5, posInfo.CurrentAbsoluteTipPosition + marginLeft - 0.5 ), true, false );
			}
		}


		private void DrawTip( DrawingContext dc, SidebarPanel.ElementPositionInformation posInfo, StreamGeometry geometry )
		{
			if ( posInfo.HasShadow )
			{
				// A tip hanging from the bottom edge gets an unclipped shadow below it.
				if ( posInfo.SmallTip && posInfo.CurrentAbsoluteTipPosition >= posInfo.CurrentElementTop + posInfo.ElementHeight / 2 )
				{
					DrawTipWithBottomShadow( dc, posInfo, geometry );
				}
				else
				{
					this.DrawTipWithNormalShadow( dc, posInfo, geometry );
				}
			}
			else
			{
				dc.DrawGeometry( posInfo.BackgroundBrush, posInfo.BorderPen, geometry );
			}
		}


		private void DrawTipWithNormalShadow( DrawingContext dc, SidebarPanel.ElementPositionInformation posInfo, StreamGeometry geometry )
		{
			// The clip keeps the blurred shadow inside the tip column, so it does not spill onto
			// the element frame.
			dc.PushClip( GetClipGeometry( posInfo ) );

			// First level: light blurry shadow
			dc.PushTransform( new TranslateTransform( 0, 3 ) );
			dc.DrawGeometry( ShadowBrush10, null, geometry );
			dc.Pop();
			dc.PushTransform( new TranslateTransform( 0, 2 ) );
			dc.DrawGeometry( ShadowBrush20, null, geometry );
			dc.Pop();
			dc.Pop();

			// Second level: stronger sharp shadow plus background
			dc.DrawGeometry( posInfo.BackgroundBrush, ShadowPen20, geometry );
			// The clip ends at marginLeft - 1, so the darker stroke covers only the slanted sides
			// and not the base at marginLeft + 0.5.
			dc.PushClip( GetClipGeometry( posInfo ) );
			dc.DrawGeometry( null, ShadowPen30, geometry );
			dc.Pop();
		}


		private RectangleGeometry GetClipGeometry( SidebarPanel.ElementPositionInformation posInfo )
		{
			var marginLeft = (int)_panel.Padding.Left;
			if ( posInfo.SmallTip )
			{
				double top = Math.Max( posInfo.CurrentElementTop, posInfo.CurrentAbsoluteTipPosition );
				return new RectangleGeometry( new Rect( 0, top + 1, marginLeft - 1, marginLeft ) );
			}

			// Example: tip 200 and marginLeft 12 give a clip rectangle with x from 0 to 11 and y
			// from 187 to 215.
			return new RectangleGeometry( new Rect( 0, posInfo.CurrentAbsoluteTipPosition - marginLeft - 1, marginLeft - 1, marginLeft * 2 + 4 ) );
		}


		private static void DrawTipWithBottomShadow( DrawingContext dc, SidebarPanel.ElementPositionInformation posInfo, Geometry geometry )
		{
			// The shadow copies are offset 2 and 1 pixels downward and stacked, then the tip is
			// filled on top with the strongest outline.
			dc.PushTransform( new TranslateTransform( 0, 2 ) );
			dc.DrawGeometry( ShadowBrush30, null, geometry );
			dc.Pop();
			dc.PushTransform( new TranslateTransform( 0, 1 ) );
			dc.DrawGeometry( ShadowBrush50, null, geometry );
			dc.DrawGeometry( ShadowBrush20, null, geometry );
			dc.Pop();
			dc.DrawGeometry( posInfo.BackgroundBrush, ShadowPen50, geometry );
		}
	}
}
