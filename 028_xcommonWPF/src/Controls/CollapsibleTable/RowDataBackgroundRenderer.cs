/*
 * Paints the data-column area of one row. It draws the overall background, then fills for each
 * column based on selection, expansion, per-cell data and hover, then vertical borders, with
 * heavier section borders around titled or expanded columns. It also draws detail-column
 * separators inside expanded columns and a selection bar in header rows. The caller sets the
 * properties and calls Render. Column positions come from ColumnManager.DataColumnLefts and can be
 * negative when scrolled, so the fill and line helpers clip to the range 0 to DataAreaWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable {

	internal class RowDataBackgroundRenderer {

		/// <summary>
		/// Set at the start of each Render and used by the line helpers to center strokes.
		/// </summary>
		private double _halfThickness;

		internal ColumnManager ColumnManager { get; set; }
		internal PropertyManager PropertyManager { get; set; }
		internal double Width { get; set; }
		internal double Height { get; set; }
		internal bool IsColumnHeader { get; set; }
		internal bool IsSectionHeader { get; set; }
		internal bool IsRowSelected { get; set; }
		internal List<object?> ColumnData { get; set; }
		public Brush ExpandedColumnBackground { get; set; }
		public Brush HoveredColumnBackground { get; set; }

		public void Render( DrawingContext dc ) {
			if( this.ColumnManager == null || this.PropertyManager == null ) return;

			// The rectangle is Width - 1 by Height - 1, so sizes of 1 or less would give an empty
			// or negative rectangle.
			if( this.PropertyManager.DataAreaBackground != null && Width > 1 && Height > 1 ) {
				dc.DrawRectangle( this.PropertyManager.DataAreaBackground, null, new Rect( 0, 0, Width - 1, Height - 1 ) );
			}

			_halfThickness = this.PropertyManager.LineThickness / 2;

			// Stops at the first column that starts at or past Width. It skips columns lying
			// wholly left of 0 (left -50 and width 40 end at -10) and width entries that have no
			// column definition.
			for( int index = 0; index < this.ColumnManager.DataColumnWidths.Count; index++ ) {
				var colLeft = this.ColumnManager.DataColumnLefts[ index ];

				if( colLeft >= Width ) break;

				var colWidth = this.ColumnManager.DataColumnWidths[ index ];

				if( ( colLeft + colWidth ) < 0 ) continue;
				if( colLeft >= Width ) continue;
				if( index >= this.ColumnManager.DataColumns.Count ) continue;

				RenderDataItem( dc, index, colLeft, colWidth );
			}
		}

		private void RenderDataItem( DrawingContext dc, int dataColumnIndex, double colLeft, double colWidth ) {
			var column = this.ColumnManager.DataColumns[ dataColumnIndex ];
			var innerColumnHeaderBorder = this.PropertyManager.CellPen;
			var leftBorder = this.PropertyManager.CellPen;
			var hasSectionLine = false;

			// The previous column's expansion also counts here, so an expanded column is framed by
			// section-pen lines on both sides.
			if( !string.IsNullOrEmpty( column.SectionTitle ) || column.IsExpanded || ( dataColumnIndex > 0 && this.ColumnManager.DataColumns[ dataColumnIndex - 1 ].IsExpanded ) ) {
				leftBorder = this.PropertyManager.SectionBorderPen;
				hasSectionLine = true;
			}

			if( column.IsExpanded ) innerColumnHeaderBorder = this.PropertyManager.SectionBorderPen;

			// Fill order of precedence: a selected column gets the stronger green in header or
			// selected rows and the light green otherwise; an expanded column gets
			// ExpandedColumnBackground unless the row is selected; any other column gets its cell
			// background. Section headers get no fill here.
			if( !this.IsSectionHeader && Height > 1 ) {
				if( column.IsSelected ) {
					if( this.IsColumnHeader || this.IsRowSelected )
						FillBackground( dc, Colors.LightWelsarixGreenBrush, colLeft, colWidth - 1 );
					else
						FillBackground( dc, Colors.UltraLightWelsarixGreenBrush, colLeft, colWidth - 1 );
				} else if( column.IsExpanded && !this.IsRowSelected ) {
					FillBackground( dc, this.ExpandedColumnBackground, colLeft, colWidth - 1 );
				} else {
					// normal row - render regular background
					FillBackground( dc, GetCellBackground( dataColumnIndex, column ), colLeft, colWidth - 1 );
				}
			}

			// The hover fill is painted over the earlier fill, including in section headers.
			if( this.PropertyManager.IsHoveredColumnHighlighted && this.HoveredColumnBackground != null && ( this.ColumnManager.HoveredColumnDefinition == column ) ) {
				FillBackground( dc, this.HoveredColumnBackground, colLeft, colWidth - 1 );
			}

			// left border
			if( this.IsSectionHeader && string.IsNullOrEmpty( column.SectionTitle ) ) {
				// no left border for additional columns in section headers
			} else if( !this.IsColumnHeader || column.HasLineBeforeHeader ) {
				// A section line runs the full height, while a normal border stops one unit short.
				DrawVerticalLine( dc, leftBorder, colLeft - 1, 0, hasSectionLine ? Height : Height - 1 );
			}

			if( column.IsExpanded && !this.IsSectionHeader ) {
				RenderDetailsColumns( dc, colLeft, colWidth );
			}

			// expanded column headings have a top border
			if( column.IsExpanded && this.IsColumnHeader )
				DrawHorizontalLine( dc, innerColumnHeaderBorder, colLeft, 0, colLeft + colWidth );

			// draw right border of expanded column
			if( column.IsExpanded && !this.IsSectionHeader )
				DrawVerticalLine( dc, innerColumnHeaderBorder, colLeft + colWidth - 1, 0, Height );

			if( this.IsColumnHeader && column.IsSelected ) DrawSelectionLine( dc, colLeft, colWidth - 1 );
		}

		/// <summary>
		/// Prefers a per-value brush from the PropertyManager when a member path is set and data
		/// exists for the index, and falls back to the column's Background. The result may be null,
		/// which FillBackground ignores.
		/// </summary>
		private Brush? GetCellBackground( int dataColumnIndex, DataColumnDefinition? column ) {
			Brush background = null!;

			// special background provided?
			if( this.PropertyManager != null && this.PropertyManager.DataValueBackgroundBrushMemberPath != null && this.ColumnData != null ) {
				if( dataColumnIndex < this.ColumnData.Count ) {
					var outer = this.ColumnData[ dataColumnIndex ]!;
					background = this.PropertyManager.GetDataValueBackgroundBrush( outer );
				}
			}

			if( background == null && column != null ) {
				background = column.Background;
			}

			return background;
		}

		private void RenderDetailsColumns( DrawingContext dc, double colLeft, double colWidth ) {
			// The details block is right-aligned within the column: a left of 100, width 300 and
			// DetailsWidth 120 put the first detail at 280. In header rows the separators cover
			// only the bottom 8 units.
			var y0 = ( Height - 8 );
			var x0 = colLeft + colWidth - this.ColumnManager.DetailsWidth;

			for( int detailIndex = 0; detailIndex < this.ColumnManager.DetailsColumnWidths.Count; detailIndex++ ) {
				var hasLeftLine =
					( detailIndex >= this.ColumnManager.DataDetailsColumns.Count ) ||
					this.ColumnManager.DataDetailsColumns[ detailIndex ].HasLineBefore;

				if( hasLeftLine ) {
					DrawVerticalLine( dc, this.PropertyManager.CellPen, x0 - 1, this.IsColumnHeader ? y0 : 0, Height - 1 );
				}

				x0 += this.ColumnManager.DetailsColumnWidths[ detailIndex ];
			}
		}

		/// <summary>
		/// Clips to the data area: left -10 and width 50 become left 0 and width 40, and with a
		/// DataAreaWidth of 30 the width shrinks to 30.
		/// </summary>
		private void FillBackground( DrawingContext dc, Brush brush, double left, double width ) {
			if( brush != null ) {
				if( left < 0 ) {
					width += left;
					left = 0;
				}
				if( ( left + width ) > this.ColumnManager.DataAreaWidth ) {
					width = ( this.ColumnManager.DataAreaWidth - left );
				}
				if( width > 0 && Height > 1 ) {
					dc.DrawRectangle( brush, null, new Rect( left, 0, width, Height - 1 ) );
				}
			}
		}

		/// <summary>
		/// Lines outside the data area are dropped rather than clipped.
		/// </summary>
		private void DrawVerticalLine( DrawingContext dc, Pen pen, double x, double y1, double y2 ) {
			if( x >= 0 && x < this.ColumnManager.DataAreaWidth ) {
				dc.DrawLine( pen, new Point( x + _halfThickness, y1 ), new Point( x + _halfThickness, y2 ) );
			}
		}

		private void DrawHorizontalLine( DrawingContext dc, Pen pen, double x1, double y, double x2 ) {
			if( x1 < 0 ) x1 = 0;
			if( x2 > this.ColumnManager.DataAreaWidth ) x2 = this.ColumnManager.DataAreaWidth;

			dc.DrawLine( pen, new Point( x1, y + _halfThickness ), new Point( x2, y + _halfThickness ) );
		}

		/// <summary>
		/// Draws a 3-unit-high bar along the top edge, clipped the same way as FillBackground.
		/// </summary>
		private void DrawSelectionLine( DrawingContext dc, double left, double width ) {
			if( left < 0 ) {
				width += left;
				left = 0;
			}

			if( ( left + width ) > this.ColumnManager.DataAreaWidth ) {
				width = ( this.ColumnManager.DataAreaWidth - left );
			}

			if( width > 0 ) dc.DrawRectangle( Colors.WelsarixGreenBrush, null, new Rect( left, 0, width, 3.0 ) );
		}
	}
}
