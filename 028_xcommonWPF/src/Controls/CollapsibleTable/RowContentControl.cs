/*
 * A row panel that shows the cell content of the fixed front and back columns. It builds a
 * ContentPresenter for every column that is not collapsed, tags each with its column index, and
 * rebuilds them whenever the ColumnManager raises FixedColumnsChanged. Initialize subscribes and
 * fills; CleanUp unsubscribes before the base cleanup. Left and Right arrow presses without
 * modifiers are watched as well: when focus would leave the panel from a front column going right
 * or a back column going left, focus is handed to the first or last cell of the RowDataControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using x.common.WPF.Converters;
using x.common.WPF.Tools;
using x.common.WPF.Tools.Internal;

namespace x.common.WPF.Controls.CollapsibleTable {
	/// <summary>
	/// Displays the content of the fixed columns (front and back columns).
	/// </summary>
	internal class RowContentControl : RowPanel {
		#region Private methods

		/// <summary>
		/// Looks for the direct child of this panel that contains the element. If there is none,
		/// both outputs stay int.MinValue, which callers treat as "not in a column" by testing
		/// &gt;= 0.
		/// </summary>
		private void GetColumnContainingElement( FrameworkElement element, out int frontColumn, out int backColumn ) {
			frontColumn = int.MinValue;
			backColumn = int.MinValue;

			var child = element.GetVisualParent<FrameworkElement>( true, p => p.Parent == this );

			if( child != null ) {
				frontColumn = GetFrontColumn( child );
				backColumn = GetBackColumn( child );
			}
		}

		#endregion

		#region RowPanel overrides

		internal override void Initialize( ColumnManager columnManager, PropertyManager propertyManager ) {
			base.Initialize( columnManager, propertyManager );

			// With no column manager nothing is subscribed and no content is built.
			if( columnManager != null ) {
				columnManager.FixedColumnsChanged += OnFixedColumnsChanged;

				FillFixedColumnContent();
			}
		}

		/// <summary>
		/// Unsubscribing here stops the ColumnManager's event from rebuilding this panel after
		/// cleanup.
		/// </summary>
		internal override void CleanUp() {
			if( this.ColumnManager != null ) {
				this.ColumnManager.FixedColumnsChanged -= OnFixedColumnsChanged;
			}

			base.CleanUp();
		}

		#endregion

		#region Events handling

		private void OnFixedColumnsChanged() {
			FillFixedColumnContent();
		}

		#endregion

		#region Filling of the panel content

		/// <summary>
		/// Clearing first keeps repeated calls on each FixedColumnsChanged from stacking
		/// presenters. Collapsed columns get no presenter, but the indices kept are still
		/// definition indices, so they can skip numbers.
		/// </summary>
		internal void FillFixedColumnContent() {
			ClearFixedColumnContent();

			// iterate over the definitions of the fixed front columns and create the corresponding UI elements
			if( this.ColumnManager.FrontColumns != null )
				for( int columnIndex = 0; columnIndex < this.ColumnManager.FrontColumns.Count; columnIndex++ ) {

					var columnDefinition = this.ColumnManager.FrontColumns[ columnIndex ];
					var node = CreateFixedItem( columnDefinition );
					if( node != null ) SetFrontColumn( node, columnIndex );
				}

			// iterate over the definitions of the fixed back columns and create the corresponding UI elements
			if( this.ColumnManager.BackColumns != null )
				for( int columnIndex = 0; columnIndex < this.ColumnManager.BackColumns.Count; columnIndex++ ) {
					var columnDefinition = this.ColumnManager.BackColumns[ columnIndex ];

					var node = CreateFixedItem( columnDefinition );
					if( node != null ) SetBackColumn( node, columnIndex );
				}
		}

		/// <summary>
		/// Returns null for a collapsed column. The presenter is added to Children before its
		/// bindings are set. A Hidden column stays hidden for good; any other visible column binds
		/// its Visibility to this panel's IsHeaderInTable through the inverse converter.
		/// </summary>
		private ContentPresenter? CreateFixedItem( FixedColumnDefinition column ) {
			ContentPresenter? node = null;

			if( column.Visibility != Visibility.Collapsed ) {
				node = new ContentPresenter {
					ContentTemplate = column.ItemTemplate
				};

				node.Margin = this.PropertyManager.CellPadding;
				node.VerticalAlignment = this.PropertyManager.VerticalRowAlignment;
				node.HorizontalAlignment = column.HorizontalContentAlignment;

				this.Children.Add( node );

				PropertyManager.SetBinding( node, ContentPresenter.ContentProperty, column.ValueBinding, true );

				if( column.Visibility == Visibility.Hidden ) {
					node.Visibility = Visibility.Hidden;
				} else {
					PropertyManager.SetBinding( node, UIElement.VisibilityProperty,
					                            new Binding( nameof( IsHeaderInTable ) ) { Source = this, Converter = new InverseAllToVisibilityConverter() },
					                            false );
				}
			}

			return node;
		}

		/// <summary>
		/// Removes only ContentPresenter children, going backwards so RemoveAt does not shift
		/// entries that have not been visited yet.
		/// </summary>
		private void ClearFixedColumnContent() {
			for( var i = this.Children.Count - 1; i >= 0; i-- ) {
				var child = this.Children[ i ];
				if( child is ContentPresenter ) this.Children.RemoveAt( i );
			}
		}

		#endregion

		#region Overridable event handlers

		/// <summary>
		/// The base handler runs first, and only plain Left or Right presses are considered.
		/// </summary>
		protected override void OnKeyDown( KeyEventArgs e ) {
			base.OnKeyDown( e );

			if( this.ColumnManager != null ) {
				if( ( e.Key == Key.Right || e.Key == Key.Left ) && e.KeyboardDevice.Modifiers == ModifierKeys.None ) {
					var oldFocusedElement = Keyboard.FocusedElement as FrameworkElement;

					// Move into data area if we are on the edge of the panel
					if( oldFocusedElement != null && oldFocusedElement.IsVisualChild( this ) ) {
						// Focus is redirected only when the predicted target lies outside this
						// panel, that is, when the focused element is at the panel's edge.
						var newFocus = KeyboardNavigationHelper.PredictFocusByKey( e.Key, oldFocusedElement );

						if( newFocus != null && !newFocus.IsVisualChild( this ) ) {
							MoveToColumnInDataControl( e, oldFocusedElement );
						}
					}
				}
			}
		}

		private void MoveToColumnInDataControl( KeyEventArgs e, FrameworkElement focusedElement ) {
			GetColumnContainingElement( focusedElement, out var frontColumn, out var backColumn );

			// Right from a front column goes to data column 0, and Left from a back column goes to
			// the last data column. The key is marked handled only when MoveToCellIfEmpty returns
			// true; otherwise normal navigation continues.
			if( ( frontColumn >= 0 && e.Key == Key.Right ) || ( backColumn >= 0 && e.Key == Key.Left ) ) {
				var dataControl = this.FindVisualChild<RowDataControl>();

				// Move to the cell in the correct column
				if( dataControl != null ) {
					var columnIndex = e.Key == Key.Right
						? 0
						: ( this.ColumnManager.DataColumns.Count - 1 );

					if( dataControl.MoveToCellIfEmpty( columnIndex ) ) {
						e.Handled = true;
					}
				}
			}
		}

		#endregion
	}
}
