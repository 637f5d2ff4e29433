/*
 * Draws the grid lines and column backgrounds behind a row's fixed columns into a DrawingContext.
 * The caller sets the properties and then calls Render, which draws nothing unless both managers
 * are set and HasGridLines is true. Render works left to right: front columns, then the data area,
 * then back columns, passing a running x offset from one step to the next. Any width left over at
 * the end gets only a bottom line. Horizontal bottom lines sit half a pen thickness above Height
 * so the stroke stays inside the row.
 */
using System.Windows;
using System.Windows.Media;

namespace x.common.WPF.Controls.CollapsibleTable {

	internal class RowBackgroundRenderer {

		internal ColumnManager ColumnManager { get; set; }
		internal PropertyManager PropertyManager { get; set; }
		internal bool HasGridLines { get; set; }
		internal bool IsColumnHeader { get; set; }
		internal double Width { get; set; }
		internal double Height { get; set; }
		internal object DataContext { get; set; }
		internal bool IsHeaderInTable { get; set; }

		internal void Render( DrawingContext dc ) {
			if( this.ColumnManager == null || this.PropertyManager == null || !this.HasGridLines ) return;

			Pen cellBorder = this.PropertyManager.CellPen;
			var thickness = this.PropertyManager.LineThickness;
			// Despite its name this is the pen for the line below each cell: the section border
			// pen in column header rows, the cell pen otherwise.
			var columnHeaderBackground = this.IsColumnHeader ? this.PropertyManager.SectionBorderPen : cellBorder;
			// For example, a thickness of 2 puts every bottom line at Height - 1.
			float halfThickness = thickness / 2;

			// A header shown inside the table gets only a single full-width bottom line and no
			// column separators.
			if( IsHeaderInTable ) {
				dc.DrawLine( columnHeaderBackground, new Point( 0, Height - halfThickness ), new Point( Width, Height - halfThickness ) );
				return;
			}

			var left = RenderFrontColumns( dc, halfThickness, cellBorder, columnHeaderBackground );
			RenderDataColumns( dc, ref left, halfThickness, columnHeaderBackground );
			RenderBackColumns( dc, ref left, halfThickness, cellBorder, columnHeaderBackground );

			if( left < this.Width ) {
				dc.DrawLine( columnHeaderBackground, new Point( left, Height - halfThickness ), new Point( Width, Height - halfThickness ) );
			}
		}

		/// <summary>
		/// Returns the x offset where the data area starts. The first width also includes the
		/// checkbox column: widths 40 and 60 with a checkbox width of 20 give spans 0–60 and 60–120
		/// and return 120. Index 0 never gets a left line. Width entries with no matching
		/// definition get a null column, which always draws a left line and a bottom line.
		/// </summary>
		private double RenderFrontColumns( DrawingContext dc, float halfThickness, Pen linePen, Pen lineBelowPen ) {
			var left = 0d;

			for( int index = 0; index < this.ColumnManager.FrontColumnWidths.Count; index++ ) {
				var width = this.ColumnManager.FrontColumnWidths[ index ] +
				            ( ( index == 0 ) ? this.ColumnManager.CheckboxColumnWidth : 0 );

				var column = ( index < this.ColumnManager.FrontColumns.Count ) ? this.ColumnManager.FrontColumns[ index ] : null;

				if( ( index >= this.ColumnManager.FrontColumns.Count || this.ColumnManager.FrontColumns[ index ].HasLineBefore ) && index > 0 ) {
					// draw line on the left
					dc.DrawLine( linePen, new Point( left - halfThickness, 0 ), new Point( left - halfThickness, Height - 1 ) );
				}

				DrawLineBelowAndBackground( dc, column, halfThickness, lineBelowPen, left, width );

				left += width;
			}

			// no first column - offset by checkbox column width
			if( this.ColumnManager.FrontColumnWidths.Count == 0 ) left = this.ColumnManager.CheckboxColumnWidth;

			return left;
		}

		/// <summary>
		/// Backgrounds are painted only in non-header rows. A null column always gets the bottom
		/// line; otherwise the column decides from the DataContext.
		/// </summary>
		private void DrawLineBelowAndBackground( DrawingContext dc, FixedColumnDefinition? column, float halfThickness, Pen lineBelowPen, double left, double columnWidth ) {
			if( !this.IsColumnHeader ) {
				var background = GetBackgroundBrush( column );

				if( background != null ) dc.DrawRectangle( background, null, new Rect( left, 0, columnWidth, this.Height ) );
			}

			if( column == null || HasLineBelow( column ) ) {
				dc.DrawLine( lineBelowPen, new Point( left, Height - halfThickness ), new Point( left + columnWidth, Height - halfThickness ) );
			}
		}

		/// <summary>
		/// Marks the left edge of the data area with the full-height section border pen. With a
		/// zero width nothing is drawn and the offset stays unchanged.
		/// </summary>
		private void RenderDataColumns( DrawingContext dc, ref double left, float halfThickness, Pen lineBelowPen ) {
			// draw the data area
			if( this.ColumnManager.DataAreaWidth > 0 ) {
				dc.DrawLine( this.PropertyManager.SectionBorderPen, new Point( left - halfThickness, 0 ), new Point( left - halfThickness, Height ) );

				dc.DrawLine( lineBelowPen, new Point( left, Height - halfThickness ), new Point( left + this.ColumnManager.DataAreaWidth, Height - halfThickness ) );

				left += this.ColumnManager.DataAreaWidth;
			}
		}

		/// <summary>
		/// Works like the front columns but without the checkbox offset, and even the first back
		/// column can get a left line, which separates it from the data area.
		/// </summary>
		private void RenderBackColumns( DrawingContext dc, ref double left, float halfThickness, Pen linePen, Pen lineBelowPen ) {
			for( int index = 0; index < this.ColumnManager.BackColumnWidths.Count; index++ ) {
				var width = this.ColumnManager.BackColumnWidths[ index ];

				var drawLineBefore = ( index >= this.ColumnManager.BackColumns.Count ) || this.ColumnManager.BackColumns[ index ].HasLineBefore;

				if( drawLineBefore ) {
					dc.DrawLine( linePen, new Point( left - halfThickness, 0 ), new Point( left - halfThickness, Height - 1 ) );
				}

				var column = ( index < this.ColumnManager.BackColumns.Count ) ? this.ColumnManager.BackColumns[ index ] : null;

				DrawLineBelowAndBackground( dc, column, halfThickness, lineBelowPen, left, width );

				left += width;
			}
		}

		private bool HasLineBelow( FixedColumnDefinition column ) {
			// Without a DataContext no bottom line is drawn for a defined column.
			return DataContext != null && column.HasLineBelow( DataContext );
		}

		private Brush? GetBackgroundBrush( FixedColumnDefinition? column ) {
			// Without a DataContext or a column there is no background, and the caller then skips
			// the rectangle.
			if( DataContext == null || column == null ) return null!;

			return column.GetBackgroundBrush( DataContext );
		}
	}
}
