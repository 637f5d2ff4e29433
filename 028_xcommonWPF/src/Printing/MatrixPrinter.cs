/*
 * Lays out a matrix of header and data UI elements as printed pages. All cells are measured once
 * in a throwaway grid to get each row's height and each column's width. Columns are then split
 * into side-by-side bands, and each band becomes one table. Tables sharing a band of rows are
 * stacked on a page while they fit. Later bands and later row ranges go to new pages. When
 * pagination marks are on, text links each table to where its missing columns and rows continue.
 * CreateContent drives everything through shared private fields that are reset at the start of
 * each run and cleared at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using x.common.WPF.Controls;

namespace x.common.WPF.Printing
{
	/// <summary>
	/// The base class supplies page creation, page finishing and the page index. It also supplies
	/// the retry-with-smaller-zoom flag that CreateContent may set.
	/// </summary>
	public class MatrixPrinter : PaginatedPrinter
	{
		private readonly IMatrixPrintContentProvider _contentProvider;

		public Brush HeaderLineBrush { get; set; }

		public Brush CellLineBrush { get; set; }

		/// <summary>
		/// This only takes effect when AlternatingBackgroundBrush is also non-null, as checked in
		/// AddHorizontalLine.
		/// </summary>
		public bool IsUsingAlternatingBackground { get; set; }

		public Brush AlternatingBackgroundBrush { get; set; }

		public bool IsUsingPaginationMarks { get; set; }

		public Brush PaginationMarkBrush { get; set; }

		/// <summary>
		/// The padding is used to measure the height of a mark row and as the outer margin of every
		/// mark panel, so changing it changes both.
		/// </summary>
		public Thickness PaginationMarkPadding { get; set; }

		public string HorizontalPaginationMarkText { get; set; }

		public string VerticalPaginationMarkText { get; set; }

		/// <summary>
		/// If the number of printable rows per table is not higher than this value, not all rows fit on one table and the print needs more than one page,
		/// the whole print will be tried again with a smaller zoom factor.
		/// </summary>
		public int MaxNumberOfRowsForAutoAdjustZoomFactor { get; set; }

		/// <summary>
		/// If this property is set to true, only the columns that fit on one page are printed; the remaining columns are omitted.
		/// </summary>
		public bool OnlyPrintColumnsThatFitOnOnePage { get; set; }

		/// <summary>
		/// The thickness of the vertical separators, reserved as its own grid column after every
		/// column, and added to each column width when fitting columns into the available width.
		/// </summary>
		private const double ColumnLineWidth = .5;
		
		/// <summary>
		/// The thickness of the horizontal separators, reserved as its own grid row after every
		/// row, and counted when fitting rows into the available height.
		/// </summary>
		private const double RowLineHeight = .5;
		
		private const double MarginBetweenTablesOnPage = 20;

		/// <summary>
		/// The letter sequence of the most recent in-page mark, advanced by
		/// GetIncreasedPaginationMarkText. It starts empty, so the first mark is "A".
		/// </summary>
		private string _currentPaginationMarkText;
		
		/// <summary>
		/// The measured height of one row of marks, or 0 when marks are off, so all height
		/// arithmetic works unchanged without marks.
		/// </summary>
		private double _paginationMarkHeight;
		
		private double _availableWidth;
		
		private UIElement _currentTopLeftCorner;
		
		private UIElement[] _currentColumnHeaders;
		
		private UIElement[] _currentRowHeaders;
		
		/// <summary>
		/// Row header arrays keyed by the first column of a band, so each band on later pages
		/// reuses the array fetched for it. Each page takes a different slice of rows, so no header
		/// element is placed twice.
		/// </summary>
		private Dictionary<int, UIElement[]> _rowHeadersByFirstColumn;
		
		/// <summary>
		/// The still-empty mark TextBlock under the last table of each column band, filled in once
		/// that band's next rows are drawn on a later page.
		/// </summary>
		private Dictionary<int, TextBlock> _lastPaginationMarkByFirstColumn;
		
		/// <summary>
		/// Indexed [row, column] in matrix coordinates, where row 0 and column 0 hold the headers
		/// and the corner. Data therefore starts at index 1, matching _firstRowOnCurrentPage and
		/// _firstColumnInCurrentTable.
		/// </summary>
		private UIElement[,] _matrixWithAllElements;
		
		/// <summary>
		/// Index 0 is the row header column, and index i is data column i.
		/// </summary>
		private double[] _columnWidths;
		
		private double[] _rowHeights;
		
		/// <summary>
		/// A 1-based matrix row index, because row 0 is the column header row.
		/// </summary>
		private int _firstRowOnCurrentPage;
		
		private int _firstColumnInCurrentTable;

		/// <summary>
		/// The number of rows of the data which will still fit on the current table. The header row is not included, so the actual number of rows on the table
		/// will be one higher.
		/// </summary>
		private int _rowCountOnCurrentPage;
		
		/// <summary>
		/// Includes the header row and the mark row above the table. The next-table fit checks
		/// compare this whole amount against the remaining height.
		/// </summary>
		private double _tableHeightOnCurrentPage;
		
		private double _availableHeightOnCurrentPage;
		
		private int _columnCountInCurrentTable;
		
		private double _tableWidthOfCurrentTable;

		/// <summary>
		/// Only brushes, mark texts and the zoom threshold get defaults here. The layout state is
		/// set up in CreateContent.
		/// </summary>
		public MatrixPrinter(IMatrixPrintContentProvider contentProvider, string title) : base(title)
		{
			_contentProvider = contentProvider;
			HeaderLineBrush = Brushes.Black;
			CellLineBrush = Brushes.Black;

			PaginationMarkBrush = Brushes.Gray;
			PaginationMarkPadding = new Thickness(5);
			HorizontalPaginationMarkText = "Weiter";
			VerticalPaginationMarkText = "Weiter";

			MaxNumberOfRowsForAutoAdjustZoomFactor = 3;
		}
		
		public override void ActivateModernStyle()
		{
			// The base call comes first, so the brushes set below override anything it sets.
			base.ActivateModernStyle();

			HeaderLineBrush = x.common.WPF.Controls.Colors.PrintAccentBrush;
			CellLineBrush = Brushes.Gray;
			AlternatingBackgroundBrush = x.common.WPF.Controls.Colors.PrintLightBackgroundBrush;
		}

		/// <summary>
		/// Creates pages with all tables and, if enabled, the pagination marks.
		/// </summary>
		protected override void CreateContent()
		{
			// The measuring step must run before any page is built, because every fit calculation
			// depends on _columnWidths and _rowHeights.
			InitializeStatusVariables();

			CalculatePaginationMarkHeight();

			InitializeHeadersForFirstTable();
			// Only the first band's row headers go into the measuring grid. Widths and heights are
			// derived from these elements, and later copies fetched from the provider are assumed
			// to have the same size.
			CreateMatrixWithAllElements(_currentTopLeftCorner, _rowHeadersByFirstColumn[1], _currentColumnHeaders);

			_columnWidths = GetColumnWidths(_matrixWithAllElements);
			_rowHeights = GetRowHeights(_matrixWithAllElements);

			bool additionalPagesRequired;
			do
			{
				Grid pageGrid = CreatePage();
				
				var stackPanel = new StackPanel();
				pageGrid.Children.Add(stackPanel);

				// The mark height is subtracted once per page to reserve room for the mark row
				// under the last table.
				_availableHeightOnCurrentPage = AvailableHeight - _paginationMarkHeight;

				bool isFirstTableOnPage = true;
				// Rows are recounted only when a page starts at the first column band. A page that
				// continues the remaining bands of the same rows keeps the previous count, so
				// those tables show exactly the same rows.
				if (_firstColumnInCurrentTable == 1)
				{
					CalculateRowCountOnCurrentPage();
				}
				
				while (true)
				{
					CalculateColumnCountInCurrentTable();
					InitializeHeadersForCurrentTable();

					if (IsUsingPaginationMarks)
					{
						// This must come before AddPaginationMarksBeforeTable. It reads
						// _currentPaginationMarkText as the letter of the table being drawn, and
						// the next call may advance it for the following table.
						UpdatePaginationMarksOnPreviousPages(isFirstTableOnPage);
						AddPaginationMarksBeforeTable(isFirstTableOnPage, stackPanel);
					}

					Grid tableGrid = new Grid();
					stackPanel.Children.Add(tableGrid);
					
					CreateCurrentTable(tableGrid);

					if (IsUsingPaginationMarks)
					{
						AddPaginationMarksForRemainingRows(stackPanel);
					}

					_firstColumnInCurrentTable += _columnCountInCurrentTable;

					// With OnlyPrintColumnsThatFitOnOnePage, only the first band is ever drawn for
					// each row range.
					bool additionalTablesRequired = _firstColumnInCurrentTable < _columnWidths.Length && !OnlyPrintColumnsThatFitOnOnePage;
					if (!additionalTablesRequired)
					{
						_firstColumnInCurrentTable = 1;
						_firstRowOnCurrentPage += _rowCountOnCurrentPage;

						break;
					}

					// The same arithmetic as AddPaginationMarkForRemainingColumns, so a mark
					// promising "continues below" matches where the next table really goes. Keep
					// the two in sync.
					_availableHeightOnCurrentPage -= (_tableHeightOnCurrentPage + MarginBetweenTablesOnPage);
					// The next table will have the same rows, so its height equals the current
					// table's height.
					bool additionalTableFitsOnPage = _availableHeightOnCurrentPage >= _tableHeightOnCurrentPage;
					if (!additionalTableFitsOnPage)
					{
						// finish the current page
						break;
					}
					
					// The gap is only added once another table really follows on this page.
					tableGrid.Margin = new Thickness(0, 0, 0, MarginBetweenTablesOnPage);
					isFirstTableOnPage = false;
				}
				
				additionalPagesRequired = _firstRowOnCurrentPage < _rowHeights.Length;

				if (!additionalPagesRequired && _contentProvider is IAdditionalContentProvider)
				{
					// pageGrid is passed by ref because additional content may start new pages.
					// The FinishPage call below then finishes whichever page was last.
					AddAdditionalContent(stackPanel, ref pageGrid);
				}

				FinishPage(pageGrid);
			} while (additionalPagesRequired);

			// _rowCountOnCurrentPage holds the last row range's count, plus one per additional
			// content element. Rows per page are therefore seen as too few only when this count is
			// at most the threshold and the data did not fit in one range.
			if (_rowCountOnCurrentPage <= MaxNumberOfRowsForAutoAdjustZoomFactor &&  
			    _rowCountOnCurrentPage < _rowHeights.Length - 1 &&
			    CurrentPageIndex > 1
			)
			{
				TryAgainWithSmallerZoom = true;
			}

			CleanUpStatusVariables();
		}

		private void AddAdditionalContent(StackPanel stackPanel, ref Grid contentGrid)
		{
			IEnumerable<UIElement> additionalContent = ((IAdditionalContentProvider)_contentProvider).GetAdditionalContent();
			foreach (var element in additionalContent)
			{
				if (element is ManualPageBreak manualPageBreak)
				{
					// A NaN threshold means the break always happens. Otherwise, it breaks only
					// when less than the given fraction of the page remains. For example, with a
					// threshold of 0.3 and 0.25 remaining, the page is finished.
					if (double.IsNaN(manualPageBreak.OnlyIfLessRemainingSpaceAvailableThan) ||
					    GetRemainingFractionOfPage(contentGrid) < manualPageBreak.OnlyIfLessRemainingSpaceAvailableThan)
					{
						FinishPageAndCreateNewOne(ref contentGrid, ref stackPanel);
					}
				}
				else
				{
					InitDefaultFont(element);

					stackPanel.Children.Add(element);
					// Measurement is invalidated so the overflow check sees the page including the
					// new element.
					contentGrid.InvalidateMeasure();

					if (IsPageOverflown(contentGrid))
					{
						// The element is removed before finishing the page, so the finished page
						// does not keep it. It can then be re-added as the first child of the new
						// page.
						stackPanel.Children.Remove(element);
						FinishPageAndCreateNewOne(ref contentGrid, ref stackPanel);
						stackPanel.Children.Add(element);
					}

					_rowCountOnCurrentPage++;
				}
			}
		}

		private void FinishPageAndCreateNewOne(ref Grid contentGrid, ref StackPanel stackPanel)
		{
			FinishPage(contentGrid);
				
			contentGrid = CreatePage();

			stackPanel = new StackPanel();
			contentGrid.Children.Add(stackPanel);

			// This is reset so the count reflects elements on the new page only.
			_rowCountOnCurrentPage = 0;
		}

		private void InitializeStatusVariables()
		{
			_currentPaginationMarkText = string.Empty;
			_lastPaginationMarkByFirstColumn = new Dictionary<int, TextBlock>();

			// The width is fixed for the whole run. Only the available height varies per page and
			// per table.
			_availableWidth = DocumentWidth - MarginLeft - MarginRight;

			_firstRowOnCurrentPage = 1;
			_firstColumnInCurrentTable = 1;
		}

		private void CleanUpStatusVariables()
		{
			// These references are dropped after printing, so the measured elements and cached
			// headers are not held by the printer between runs.
			_currentTopLeftCorner = null;
			_currentColumnHeaders = null;
			_currentRowHeaders = null;
			_rowHeadersByFirstColumn = null;
			_lastPaginationMarkByFirstColumn = null;
			_matrixWithAllElements = null;

			_columnWidths = null;
			_rowHeights = null;
		}

		private void CalculateRowCountOnCurrentPage()
		{
			_rowCountOnCurrentPage = 0;
			// Row 0 is the column header row, and it is always present. The mark row above the
			// table is counted with it.
			_tableHeightOnCurrentPage = _rowHeights[0] + _paginationMarkHeight;

			// Example: with 100 available, a header of 20, a mark of 10, and rows of 30 each, the
			// height goes from 30 to 60.5 and then to 91. A third row would need 121.5, so the
			// count is 2.
			for (int i = _firstRowOnCurrentPage; i < _rowHeights.Length; i++)
			{
				// A row that alone is taller than the available height is still placed, so each page holds at least one row.
				if (_rowCountOnCurrentPage > 0 && _tableHeightOnCurrentPage + RowLineHeight + _rowHeights[i] > _availableHeightOnCurrentPage)
				{
					return;
				}

				_rowCountOnCurrentPage++;
				_tableHeightOnCurrentPage += _rowHeights[i] + RowLineHeight;
			}
		}

		private void CalculateColumnCountInCurrentTable()
		{
			_columnCountInCurrentTable = 0;
			// Index 0 is the row header column, repeated in every table. As with rows, the first
			// data column is always taken, even if it is wider than the page.
			_tableWidthOfCurrentTable = _columnWidths[0];
			
			for (int i = _firstColumnInCurrentTable; i < _columnWidths.Length; i++)
			{
				if (_columnCountInCurrentTable > 0 && _tableWidthOfCurrentTable + ColumnLineWidth + _columnWidths[i] > _availableWidth)
				{
					return;
				}

				_columnCountInCurrentTable++;
				_tableWidthOfCurrentTable += _columnWidths[i] + ColumnLineWidth;
			}
		}

		private void InitializeHeadersForCurrentTable()
		{
			// Any table other than the very first needs a fresh corner element, because a UI
			// element can only have one parent. The argument is true for tables that continue
			// later columns.
			if (_firstColumnInCurrentTable > 1 || _firstRowOnCurrentPage > 1)
			{
				_currentTopLeftCorner = _contentProvider.GetTopLeftCorner(_firstColumnInCurrentTable > 1);
			}

			// Column headers are fetched anew only when a new row range starts. Within one range,
			// each band uses a different slice of the same array, so no header is placed twice.
			if (_firstColumnInCurrentTable == 1 && _firstRowOnCurrentPage > 1)
			{
				_currentColumnHeaders = _contentProvider.GetColumnHeaders().ToArray();
			}

			// TryGetValue writes null into _currentRowHeaders on a miss, which is why the new
			// array is assigned straight back to it.
			if (!_rowHeadersByFirstColumn.TryGetValue(_firstColumnInCurrentTable, out _currentRowHeaders))
			{
				_currentRowHeaders = _contentProvider.GetRowHeaders(true).ToArray();
				_rowHeadersByFirstColumn[_firstColumnInCurrentTable] = _currentRowHeaders;
			}
		}
		
		private void InitializeHeadersForFirstTable()
		{
			_currentTopLeftCorner = _contentProvider.GetTopLeftCorner(false);
			_currentColumnHeaders = _contentProvider.GetColumnHeaders().ToArray();
			_rowHeadersByFirstColumn = new Dictionary<int, UIElement[]> {{1, _contentProvider.GetRowHeaders(false).ToArray()}};
		}

		/// <summary>
		/// Increases the pagination mark by one, following this pattern: A, B, C, ..., Z, AA, AB, AC, ...
		/// </summary>
		private string GetIncreasedPaginationMarkText(string paginationMark)
		{
			// The increment works from the last character, like carrying in a base-26 count.
			// Examples: "" becomes "A", "C" becomes "D", "Z" becomes "AA", and "AZ" becomes "BA".
			int index = paginationMark.Length - 1;
			while (true)
			{
				if (index == -1)
				{
					// insert at beginning
					paginationMark = "A" + paginationMark;
					break;
				}

				if (paginationMark[index] != 'Z')
				{
					paginationMark = paginationMark.Substring(0, index) +
					                 ((char)(paginationMark[index] + 1)).ToString() +
					                 paginationMark.Substring(index + 1);
					break;
				}

				// A 'Z' wraps to 'A', and the carry moves one position left.
				paginationMark = paginationMark.Substring(0, index) + "A" + paginationMark.Substring(index + 1);
				index--;
			}

			return paginationMark;
		}

		/// <summary>
		/// The height of a row that contains pagination marks
		/// </summary>
		private void CalculatePaginationMarkHeight()
		{
			_paginationMarkHeight = 0;
			if (IsUsingPaginationMarks)
			{
				// The sample text only serves to measure one line's height with the mark padding
				// and the default font applied.
				var textBlock = new TextBlock
				{
					Text = "Seite XY",
					Padding = PaginationMarkPadding
				};
				
				InitDefaultFont(textBlock);
				textBlock.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				_paginationMarkHeight = textBlock.DesiredSize.Height;
			}
		}
		
		private void AddPaginationMarksBeforeTable(bool isFirstTableOnPage, StackPanel stackPanel)
		{
			// The fixed height makes this row match _paginationMarkHeight, which the fit
			// calculations assume.
			var paginationMarkArea = new DockPanel
			{
				LastChildFill = false,
				Height = _paginationMarkHeight
			};

			stackPanel.Children.Add(paginationMarkArea);
			
			// The first table on a page gets no letter of its own, because references to it say
			// only "on page N".
			if (!isFirstTableOnPage)
			{
				AddPaginationMarkForCurrentTable(paginationMarkArea);
			}
			
			AddPaginationMarkForRemainingColumns(paginationMarkArea);
		}
		
		private void AddPaginationMarkForCurrentTable(DockPanel paginationMarkArea)
		{
			var inlines = new[]
			{
				new Run(_currentPaginationMarkText)
				{
					FontWeight = FontWeights.Bold,
					Foreground = Brushes.Black
				}
			};
			
			var paginationMark = CreatePaginationMark(inlines, false, true);
			DockPanel.SetDock(paginationMark, Dock.Left);
			paginationMarkArea.Children.Add(paginationMark);
		}
		
		private void AddPaginationMarkForRemainingColumns(DockPanel paginationMarkArea)
		{
			// A mark is shown only when columns remain after this table and they will really be
			// printed.
			if (_firstColumnInCurrentTable + _columnCountInCurrentTable < _columnWidths.Length && !OnlyPrintColumnsThatFitOnOnePage)
			{
				// pagination mark for the remaining columns
				IEnumerable<Inline> inlines;
				// The check uses the available height before the main loop subtracts this table,
				// hence the explicit subtraction here.
				double availableHeightForAdditionalTable = _availableHeightOnCurrentPage -
				                                           _tableHeightOnCurrentPage - MarginBetweenTablesOnPage;
					
				bool spaceLeftOnPage = availableHeightForAdditionalTable >= _tableHeightOnCurrentPage;
				if (spaceLeftOnPage)
				{
					// next columns continue below
					_currentPaginationMarkText = GetIncreasedPaginationMarkText(_currentPaginationMarkText);
						
					inlines = new[]
					{
						new Run(HorizontalPaginationMarkText + " bei Marke "),
						new Run(_currentPaginationMarkText)
						{
							FontWeight = FontWeights.Bold,
							Foreground = Brushes.Black
						}
					};
				}
				else
				{
					// next columns continue on next page
					inlines = new[]
					{
						new Run(HorizontalPaginationMarkText + " auf Seite " + (CurrentPageIndex + 1).ToString())
					};
				}

				var paginationMark = CreatePaginationMark(inlines);
				DockPanel.SetDock(paginationMark, Dock.Right);
				paginationMarkArea.Children.Add(paginationMark);
			}
		}
		
		private void AddPaginationMarksForRemainingRows(StackPanel stackPanel)
		{
			// Checks whether the matrix has rows beyond this table's range. The mark gets its text
			// only later, when the target page and letter are known.
			bool rowsLeftForLastTable = _firstRowOnCurrentPage + _rowCountOnCurrentPage < _rowHeights.Length;
			if (rowsLeftForLastTable)
			{
				// The text is left empty and rotated to point down. Its TextBlock is kept so
				// UpdatePaginationMarksOnPreviousPages can fill it in.
				var paginationMark = CreatePaginationMark(null, true, out var textBlock);
				stackPanel.Children.Add(paginationMark);
				_lastPaginationMarkByFirstColumn[_firstColumnInCurrentTable] = textBlock;
			}
		}

		private void UpdatePaginationMarksOnPreviousPages(bool isFirstTableOnPage)
		{
			// This fills in the mark left under the previous row range of this same column band,
			// which may sit on an earlier page.
			if (_lastPaginationMarkByFirstColumn.TryGetValue(_firstColumnInCurrentTable, out var textBlock))
			{
				string currentPaginationMarkText = string.Empty;
							
				string paginationMarkText = VerticalPaginationMarkText + " auf Seite " + CurrentPageIndex;
				// A table that is not first on its page can only be found by its letter, so the
				// letter is appended. Otherwise, an empty bold run is added.
				if (!isFirstTableOnPage)
				{
					paginationMarkText += " bei Marke ";
					currentPaginationMarkText = _currentPaginationMarkText;
				}

				textBlock.Inlines.Add(new Run(paginationMarkText));
				textBlock.Inlines.Add(new Run(currentPaginationMarkText)
				{
					FontWeight = FontWeights.Bold,
					Foreground = Brushes.Black
				});
			}
		}

		private StackPanel CreatePaginationMark(IEnumerable<Inline> inlines, bool rotated = false, bool chevronAfter = false)
		{
			// The discard drops the TextBlock for callers that never fill it in afterwards.
			return CreatePaginationMark(inlines, rotated, out _, chevronAfter);
		}
		
		private StackPanel CreatePaginationMark(IEnumerable<Inline> inlines, bool rotated, out TextBlock textBlock, bool chevronAfter = false)
		{
			var stackPanel = new StackPanel
			{
				Orientation = Orientation.Horizontal,
				Margin = PaginationMarkPadding
			};

			var chevron = new TextBlock
			{
				Text = "»",
				FontWeight = FontWeights.Bold,
				LayoutTransform = !rotated ? null : new RotateTransform {Angle = 90},
				Foreground = PaginationMarkBrush
			};

			textBlock = new TextBlock
			{
				Foreground = PaginationMarkBrush
			};

			if (inlines != null)
			{
				textBlock.Inlines.AddRange(inlines);
			}

			if (!chevronAfter)
			{
				// These margins only nudge the chevron into line with the text.
				chevron.Margin = !rotated ? new Thickness(0, -2, 3, 2) : new Thickness(-2, 3, -2, -3);
				stackPanel.Children.Add(chevron);
			}
			
			stackPanel.Children.Add(textBlock);

			if (chevronAfter)
			{
				chevron.Margin = new Thickness(3, -2, 0, 2);
				stackPanel.Children.Add(chevron);
			}
			
			return stackPanel;
		}

		private void CreateCurrentTable(Grid tableGrid)
		{
			// The corner keeps the default grid row and column 0.
			tableGrid.Children.Add(_currentTopLeftCorner);

			CreateRowsAndRowHeaders(tableGrid);
			CreateColumnsAndColumnHeaders(tableGrid);

			FillCurrentTableData(tableGrid);
		}

		private void CreateRowsAndRowHeaders(Grid tableGrid)
		{
			// add header row
			tableGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeights[0]) });
			// Grid row layout: row 0 is the header and row 1 is its line. Data row k on the page
			// sits at row 2k+2, with its line at 2k+3.
			tableGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowLineHeight) });
			// The span is computed as two grid columns for the header and its line, two per data
			// column, and one for the trailing star column.
			AddHorizontalLine(tableGrid, 1, _columnCountInCurrentTable * 2 + 3, HeaderLineBrush);
			
			// add rows
			bool alternated = false;
			for (int i = _firstRowOnCurrentPage; i < _firstRowOnCurrentPage + _rowCountOnCurrentPage; i++)
			{
				alternated = !alternated;
				
				tableGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(_rowHeights[i]) });
				tableGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(RowLineHeight) });
				AddHorizontalLine(tableGrid, (i - _firstRowOnCurrentPage) * 2 + 3, _columnCountInCurrentTable * 2 + 3, CellLineBrush, alternated);
			
				// The row header arrays are 0-based and hold no header-row entry, so matrix row i
				// maps to index i-1.
				tableGrid.Children.Add(_currentRowHeaders[i - 1]);
				Grid.SetRow(_currentRowHeaders[i - 1], (i - _firstRowOnCurrentPage) * 2 + 2);
			}
		}

		private void CreateColumnsAndColumnHeaders(Grid tableGrid)
		{
			// add header column
			tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_columnWidths[0]) });
			tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ColumnLineWidth) });
			// The span covers the header row and its line, plus two grid rows per data row.
			AddVerticalLine(tableGrid, 1, _rowCountOnCurrentPage * 2 + 2, HeaderLineBrush);

			// add columns
			for (int i = _firstColumnInCurrentTable; i < _firstColumnInCurrentTable + _columnCountInCurrentTable; i++)
			{
				tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_columnWidths[i]) });
				tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ColumnLineWidth) });
				AddVerticalLine(tableGrid, (i - _firstColumnInCurrentTable) * 2 + 3, _rowCountOnCurrentPage * 2 + 2, CellLineBrush);

				tableGrid.Children.Add(_currentColumnHeaders[i - 1]);
				Grid.SetColumn(_currentColumnHeaders[i - 1], (i - _firstColumnInCurrentTable) * 2 + 2);
			}

			// This star column absorbs the leftover width, so tables stay left-aligned and
			// narrower than the page.
			tableGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
		}

		private void FillCurrentTableData(Grid tableGrid)
		{
			for (int i = _firstRowOnCurrentPage; i < _firstRowOnCurrentPage + _rowCountOnCurrentPage; i++)
			{
				for (int j = _firstColumnInCurrentTable; j < _firstColumnInCurrentTable + _columnCountInCurrentTable; j++)
				{
					var dataElement = _matrixWithAllElements[i, j];
					// Null cells stay empty. The lines drawn for their row and column still
					// appear.
					if (dataElement != null)
					{
						tableGrid.Children.Add(dataElement);
						Grid.SetRow(dataElement, (i - _firstRowOnCurrentPage) * 2 + 2);
						Grid.SetColumn(dataElement, (j - _firstColumnInCurrentTable) * 2 + 2);
					}
				}
			}
		}

		/// <summary>
		/// Horizontal lines are added after each row, or after the header row. Actual row position is proportional to grid row.
		/// </summary>
		private void AddHorizontalLine(Grid grid, int gridRow, int columnSpan, Brush brush, bool alternated = false)
		{
			var line = new Border
			{
				BorderThickness = new Thickness(0, 0, 0, RowLineHeight),
				BorderBrush = brush
			};
			
			// On alternated rows, the border spans both the data row and its line row, so the
			// background fills the row while the bottom border still draws the line.
			if (IsUsingAlternatingBackground & alternated && AlternatingBackgroundBrush != null)
			{
				Grid.SetRow(line, gridRow - 1);
				Grid.SetRowSpan(line, 2);
				line.Background = AlternatingBackgroundBrush;
			}
			else
			{
				Grid.SetRow(line, gridRow);
			}

			Grid.SetColumnSpan(line, columnSpan);
			grid.Children.Add(line);
		}
		
		/// <summary>
		/// Vertical lines are added before each column, including the header column. Actual column position is proportional to grid column.
		/// </summary>
		private void AddVerticalLine(Grid grid, int gridColumn, int rowSpan, Brush brush)
		{
			var line = new Border
			{
				BorderThickness = new Thickness(0, 0, ColumnLineWidth, 0),
				BorderBrush = brush
			};

			Grid.SetColumn(line, gridColumn);
			Grid.SetRowSpan(line, rowSpan);
			grid.Children.Add(line);
		}

		private double[] GetRowHeights(UIElement[,] totalMatrix)
		{
			// Each height is the tallest measured element in the row, and a row with no elements
			// gets 0. Example: cells of 12 and 18 give 18.
			int rowCount = totalMatrix.GetLength(0);
			int columnCount = totalMatrix.GetLength(1);
			var result = new double[rowCount];
			for (int row = 0; row < rowCount; row++)
			{
				double maxHeight = 0;
				for (int column = 0; column < columnCount; column++)
				{
					var element = totalMatrix[row, column];
					if (element != null)
					{
						if (element.DesiredSize.Height > maxHeight)
						{
							maxHeight = element.DesiredSize.Height;
						}
					}
				}

				result[row] = maxHeight;
			}

			return result;
		}

		private double[] GetColumnWidths(UIElement[,] totalMatrix)
		{
			// Each width is the widest measured element in the column, including its header.
			int rowCount = totalMatrix.GetLength(0);
			int columnCount = totalMatrix.GetLength(1);
			var result = new double[columnCount];
			for (int column = 0; column < columnCount; column++)
			{
				double maxWidth = 0;
				for (int row = 0; row < rowCount; row++)
				{
					var element = totalMatrix[row, column];
					if (element != null)
					{
						if (element.DesiredSize.Width > maxWidth)
						{
							maxWidth = element.DesiredSize.Width;
						}
					}
				}

				result[column] = maxWidth;
			}

			return result;
		}

		private void CreateMatrixWithAllElements(UIElement topLeftCorner, UIElement[] rowHeaders, UIElement[] columnHeaders)
		{
			var totalGrid = new Grid();
			InitDefaultFont(totalGrid);

			// The data rows are matched to row headers by position, so the provider must supply
			// them in the same order.
			IEnumerable<UIElement>[] dataRows = _contentProvider.GetData().ToArray();
			// Sizes come from the header counts, with one extra row and column for the headers.
			var totalMatrix = new UIElement[rowHeaders.Length + 1, columnHeaders.Length + 1];

			totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			totalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			totalGrid.Children.Add(topLeftCorner);
			totalMatrix[0, 0] = topLeftCorner;

			for (int j = 0; j < columnHeaders.Length; j++)
			{
				totalGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				totalGrid.Children.Add(columnHeaders[j]);
				Grid.SetColumn(columnHeaders[j], j + 1);
				totalMatrix[0, j + 1] = columnHeaders[j];
			}

			for (int i = 0; i < rowHeaders.Length; i++)
			{
				totalGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				totalGrid.Children.Add(rowHeaders[i]);
				Grid.SetRow(rowHeaders[i], i + 1);
				totalMatrix[i + 1, 0] = rowHeaders[i];

				var dataRow = dataRows[i];

				int j = 0;
				foreach (UIElement uiElement in dataRow)
				{
					if (uiElement != null)
					{
						totalGrid.Children.Add(uiElement);
						Grid.SetRow(uiElement, i + 1);
						Grid.SetColumn(uiElement, j + 1);
						totalMatrix[i + 1, j + 1] = uiElement;
					}

					// j advances for null items too, so later cells keep their column position.
					j++;
				}
			}

			// An unconstrained measure gives each element its natural desired size, which
			// GetRowHeights and GetColumnWidths read.
			totalGrid.Measure(new Size(Double.PositiveInfinity, double.PositiveInfinity));
			// Clearing the children detaches every element from this measuring grid, so each can
			// be added to a printed table later.
			totalGrid.Children.Clear();
			_matrixWithAllElements = totalMatrix;
		}

		protected override IPaginatedPrintContentProvider GetContentProvider()
		{
			return _contentProvider;
		}
	}
}
