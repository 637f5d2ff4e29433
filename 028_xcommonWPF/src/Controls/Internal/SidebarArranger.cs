/*
 * Computes the vertical layout of sidebar elements that point at source areas, then decides where
 * and how each element's tip is drawn. Arrange runs five passes over one list of position records,
 * in order: ideal placement from tip offsets, a downward sweep and an upward sweep that separate
 * overlapping neighbours, then fits to the bottom and top padding. Tops are rounded and each tip
 * is then clamped, shrunk or hidden. CollapseElemensIfNeeded, SetElementHeight and
 * SetDefaultTipPositions fill in the heights and default offsets that the passes read. The panel
 * supplies Padding and MarginBetween.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace x.common.WPF.Controls.Internal
{
	internal class SidebarArranger
	{
		private readonly SidebarPanel _panel;


		internal SidebarArranger( SidebarPanel panel )
		{
			_panel = panel;
		}


		/// <summary>
		/// The passes compare neighbours by index, so posInfos must be in top-to-bottom order. Each
		/// pass overrides the previous ones, so the fifth pass's top-padding fit has the final say.
		/// </summary>
		internal void Arrange( List<SidebarPanel.ElementPositionInformation> posInfos, double height )
		{
			this.ArrangeFirstPass( posInfos );
			this.ArrangeSecondPass( posInfos );
			this.ArrangeThirdPass( posInfos );
			this.ArrangeFourthPass( posInfos, height );
			this.ArrangeFifthPass( posInfos );

			// Tops are rounded before the tips are adjusted, so tip clamping works on the final
			// whole-pixel positions.
			this.RoundPositions( posInfos );
			this.AdjustTipPositions( posInfos );
		}


		private void RoundPositions( IEnumerable<SidebarPanel.ElementPositionInformation> posInfos )
		{
			foreach ( SidebarPanel.ElementPositionInformation posInfo in posInfos )
			{
				posInfo.CurrentElementTop = Math.Round( posInfo.CurrentElementTop );
			}
		}


		private void ArrangeFirstPass( IEnumerable<SidebarPanel.ElementPositionInformation> posInfos )
		{
			foreach ( SidebarPanel.ElementPositionInformation pi in posInfos )
			{
				pi.CurrentAbsoluteTipPosition = pi.SourceAreaTop + pi.SourceDefaultTipPosition;
				// Example: SourceAreaTop 100, SourceDefaultTipPosition 20,
				// ElementDefaultTipPosition 35 and ElementAreaTopMargin 15 put the tip at 120 and
				// the element top at 120 - 35 - 15 = 70.
				pi.CurrentElementTop = pi.SourceAreaTop + pi.SourceDefaultTipPosition - pi.ElementDefaultTipPosition - pi.ElementAreaTopMargin;
			}
		}


		private void ArrangeSecondPass( IList<SidebarPanel.ElementPositionInformation> posInfos )
		{
			// arrange from top to bottom
			for ( int index = 0; index < posInfos.Count - 1; ++index )
			{
				// Example: a previous top of 70, a height of 50 and MarginBetween 10 mean the next
				// element may start no higher than 130.
				double minimumNextPosition = posInfos[index].CurrentElementTop + posInfos[index].ElementHeight + _panel.MarginBetween;
				if ( posInfos[index + 1].CurrentElementTop < minimumNextPosition )
				{
					posInfos[index + 1].CurrentElementTop = minimumNextPosition;
					// If the push would start the element's content area below the bottom of its
					// own source area, it is pulled back to that bottom. This can overlap the
					// previous element again, and the third pass resolves that.
					if ( posInfos[index + 1].CurrentElementTop + posInfos[index + 1].ElementAreaTopMargin > posInfos[index + 1].SourceAreaTop + posInfos[index + 1].SourceAreaHeight )
					{
						posInfos[index + 1].CurrentElementTop = posInfos[index + 1].SourceAreaTop + posInfos[index + 1].SourceAreaHeight - posInfos[index + 1].ElementAreaTopMargin;
					}
				}
			}
		}


		private void ArrangeThirdPass( IList<SidebarPanel.ElementPositionInformation> posInfos )
		{
			// arrange from bottom to top
			for ( var index = posInfos.Count - 1; index > 0; --index )
			{
				// Walking upward lets an element that was pulled back push each of its
				// predecessors up in turn.
				double maximumElementTop = posInfos[index].CurrentElementTop - posInfos[index - 1].ElementHeight - _panel.MarginBetween;
				if ( posInfos[index - 1].CurrentElementTop > maximumElementTop )
				{
					posInfos[index - 1].CurrentElementTop = maximumElementTop;
				}
			}
		}


		private void ArrangeFourthPass( IList<SidebarPanel.ElementPositionInformation> posInfos, double height )
		{
			// arrange from bottom to top
			if ( posInfos.Count > 0 && posInfos.Last().CurrentElementTop + posInfos.Last().ElementHeight > height - _panel.Padding.Bottom )
			{
				// Example: height 500, Padding.Bottom 10 and ElementHeight 60 give a top of 430.
				// The sweep below then repeats the third pass from that anchor.
				posInfos.Last().CurrentElementTop = height - _panel.Padding.Bottom - posInfos.Last().ElementHeight;

				for ( var index = posInfos.Count - 1; index > 0; --index )
				{
					double maximumElementTop = posInfos[index].CurrentElementTop - posInfos[index - 1].ElementHeight - _panel.MarginBetween;
					if ( posInfos[index - 1].CurrentElementTop > maximumElementTop )
					{
						posInfos[index - 1].CurrentElementTop = maximumElementTop;
					}
				}
			}
		}


		private void ArrangeFifthPass( IList<SidebarPanel.ElementPositionInformation> posInfos )
		{
			// arrange from top to bottom
			if ( posInfos.Count > 0 && posInfos[0].CurrentElementTop < _panel.Padding.Top )
			{
				// The first element is pinned to the top padding and the downward sweep is
				// repeated. If the stack is taller than the space, this pushes the last element
				// past the bottom padding; IsArrangementPossible detects that case.
				posInfos[0].CurrentElementTop = _panel.Padding.Top;

				for ( int index = 0; index < posInfos.Count - 1; ++index )
				{
					double minimumNextPosition = posInfos[index].CurrentElementTop + posInfos[index].ElementHeight + _panel.MarginBetween;
					if ( posInfos[index + 1].CurrentElementTop < minimumNextPosition )
					{
						posInfos[index + 1].CurrentElementTop = minimumNextPosition;
					}
				}
			}
		}


		private void AdjustTipPositions( IEnumerable<SidebarPanel.ElementPositionInformation> posInfos )
		{
			if ( posInfos == null )
			{
				throw new ArgumentNullException( "posInfos" );
			}

			foreach ( SidebarPanel.ElementPositionInformation pi in posInfos )
			{
				if ( pi.ShowTip )
				{
					// The overlap between the source area and the element's content area, which
					// starts ElementAreaTopMargin below the element top.
					double commonTop = Math.Max( pi.SourceAreaTop, pi.CurrentElementTop + pi.ElementAreaTopMargin );
					double commonBottom = Math.Min( pi.SourceAreaTop + pi.SourceAreaHeight, pi.CurrentElementTop + pi.ElementAreaTopMargin + pi.ElementAreaHeight );

					// A looser overlap test that uses the whole element and widens the source by 2
					// on each side. If even this is empty, the element does not face its source at
					// all.
					double commonTopIfMissingTip = Math.Max( pi.SourceAreaTop - 2, pi.CurrentElementTop );
					double commonBottomIfMissingTip = Math.Min( pi.SourceAreaTop + pi.SourceAreaHeight + 2, pi.CurrentElementTop + pi.ElementHeight );
					if ( commonTopIfMissingTip > commonBottomIfMissingTip && !_panel.IsTipVisibleEvenIfNotDirectlyPointing )
					{
						pi.ShowTip = false;
						continue;
					}

					// The content area does not face the source, but the tip is still shown, so it
					// is drawn as a small corner tip.
					if ( commonTop > commonBottom )
					{
						pi.SmallTip = true;
					}
					else
					{
						// The tip is clamped into the overlap. Example: an overlap of 120..140
						// moves a tip at 150 to 140.
						if ( pi.CurrentAbsoluteTipPosition > commonBottom )
						{
							pi.CurrentAbsoluteTipPosition = commonBottom;
						}
						if ( pi.CurrentAbsoluteTipPosition < commonTop )
						{
							pi.CurrentAbsoluteTipPosition = commonTop;
						}
					}
				}
			}
		}


		/// <summary>
		/// When the stack does not fit, elements are collapsed in list order to their collapsed
		/// height, one at a time. It stops as soon as the stack fits. Elements whose collapsed
		/// height is NaN are skipped. If every collapse still leaves the stack too tall, the method
		/// simply returns.
		/// </summary>
		internal void CollapseElemensIfNeeded( List<SidebarPanel.ElementPositionInformation> posInfos, double height )
		{
			if ( ! IsArrangementPossible( posInfos, height ) )
			{
				// Now try to collapse some elements if they want to be collapsed when too small.
				foreach ( SidebarPanel.ElementPositionInformation posInfo in posInfos )
				{
					double collapsedHeight = SidebarPanel.GetCollapsedHeight( posInfo.Element );
					if ( ! double.IsNaN( collapsedHeight ) )
					{
						this.SetElementHeight( posInfo, collapsedHeight );
						if ( IsArrangementPossible( posInfos, height ) )
						{
							break;
						}
					}
				}
			}
		}


		/// <summary>
		/// Example: padding 10 + 10, three elements of height 100 and MarginBetween 5 give 20 + 300
		/// + 10 = 330, which fits if height is at least 330. An empty list needs only the padding.
		/// </summary>
		private bool IsArrangementPossible( IList<SidebarPanel.ElementPositionInformation> posInfos, double height )
		{
			double totalHeight = _panel.Padding.Top + _panel.Padding.Bottom;
			for ( int index = 0; index < posInfos.Count; ++index )
			{
				if ( index > 0 )
				{
					totalHeight += _panel.MarginBetween;
				}
				totalHeight += posInfos[index].ElementHeight;
			}
			return ( totalHeight <= height );
		}


		internal void SetElementHeight( SidebarPanel.ElementPositionInformation posInfo, double height )
		{
			posInfo.ElementHeight = height;
			// ElementAreaHeight always trails ElementHeight by 30, so heights should be set
			// through this method to keep the two in step.
			posInfo.ElementAreaHeight = posInfo.ElementHeight - 30;
		}


		internal void SetDefaultTipPositions( SidebarPanel.ElementPositionInformation posInfo )
		{
			// Elements that are not FrameworkElements are treated as Stretch.
			var elementAlignment = VerticalAlignment.Stretch;
			if ( posInfo.Element is FrameworkElement )
			{
				elementAlignment = ( (FrameworkElement)posInfo.Element ).VerticalAlignment;
			}

			// Without a source element the tip aims at the top of the source area; otherwise it
			// aims at the middle.
			if ( posInfo.SourceElement == null )
			{
				posInfo.SourceDefaultTipPosition = 0;
			}
			else
			{
				posInfo.SourceDefaultTipPosition = posInfo.SourceAreaHeight / 2;
			}
			posInfo.ElementDefaultTipPosition = posInfo.ElementAreaHeight / 2;
			// When the content area is taller than the source and not centred, the element's tip
			// offset follows the source's tip offset instead of the middle of its area. Example:
			// SourceDefaultTipPosition 20 gives 20 + 2 - 15 - 1 = 6.
			if ( posInfo.ElementAreaHeight > posInfo.SourceAreaHeight && ( elementAlignment != VerticalAlignment.Center ) )
			{
				posInfo.ElementDefaultTipPosition = posInfo.SourceDefaultTipPosition + 2 - 15 - 1; 
			}
		}
	}
}
