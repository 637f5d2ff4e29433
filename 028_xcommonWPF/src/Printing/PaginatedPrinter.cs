/*
 * Builds a fixed, paginated WPF document from content that a subclass lays out, and prints it.
 * CreateDocument resets the per-build lists and calls the subclass's CreateContent. That method
 * calls CreatePage for each new content grid, fills it, checks fit with IsPageOverflown or
 * GetRemainingFractionOfPage, and calls FinishPage to add the page. Afterwards headers and footers
 * are rebuilt with the final page count. If automatic zoom adjustment is on and the subclass sets
 * TryAgainWithSmallerZoom, the build repeats with a smaller zoom and smaller vertical margins.
 * Print and ShowPrintDialog keep page range and orientation in step with a PrintDialog and rebuild
 * the document when either changes.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using x.common.WPF.Tools;
using Colors = x.common.WPF.Controls.Colors;

namespace x.common.WPF.Printing
{
	/// <summary>
	/// Subclasses implement CreateContent, which lays out pages through the protected helpers, and
	/// GetContentProvider, which supplies header and footer elements for a page number and total.
	/// </summary>
	public abstract class PaginatedPrinter
	{
		public int MarginLeft { get; set; }
		public int MarginTop { get; set; }
		public int MarginRight { get; set; }
		public int MarginBottom { get; set; }
		public int DocumentWidth { get; set; }
		public int DocumentHeight { get; set; }
		public FixedDocument Document { get; protected set; }
		public Brush HeaderFooterLineBrush { get; set; }
		public double MarginInHeader { get; set; }
		public double MarginInFooter { get; set; }
		public double MarginAfterHeader { get; set; }
		public double MarginBeforeFooter { get; set; }
		public bool HasBackgroundBehindHeaderAndFooter { get; set; }
		public FontFamily BaseFontFamily { get; set; }
		public double BaseFontSize { get; set; }

		/// <summary>
		/// Wird dies auf <c>true</c> gesetzt, so kann im Druckdialog ein Seitenbereich gewählt werden,
		/// der in <see cref="PageRange"/> übernommen wird.
		/// </summary>
		public bool IsPageRangeSelectionEnabled { get; set; }
		/// <summary>
		/// PageTo 0 means no upper limit, so (1, 0) selects all pages; FinishPage drops pages
		/// outside this range.
		/// </summary>
		public PageRange PageRange { get; set; }
		public string Title { get; set; }
		public double ZoomFactor { get; set; }
		public bool AutomaticallyAdjustZoomFactor { get; set; }
		public int MaxIterationsForZoomFactorAdjust { get; set; }
        public double ZoomFactorAdjustFactor { get; set; }
		/// <summary>
		/// Set by the subclass during CreateContent to ask for another pass at a smaller zoom;
		/// CreateDocument clears it before each retry.
		/// </summary>
		protected bool TryAgainWithSmallerZoom { get; set; }


		/// <summary>
		/// Created lazily on first access, so its settings carry over between ShowPrintDialog and
		/// Print.
		/// </summary>
		public PrintDialog PrintDialog
		{
			get { return _printDialog ??= new PrintDialog(); }
			set { _printDialog = value; }
		}


		// DIN A4
		public int A4PageShortSideLength = 800;
		/// <summary>
		/// These two lengths give the default page size, and SetDocumentOrientation swaps them
		/// between width and height.
		/// </summary>
		public int A4PageLongSideLength = 1125;
		/// <summary>
		/// Written into the dialog's PrintTicket before showing it and again before printing.
		/// </summary>
		private PageOrientation _pageOrientation = PageOrientation.Portrait;

		private PrintDialog? _printDialog;
		/// <summary>
		/// These working lists are non-null only while CreateDocument runs, so CreatePage and
		/// FinishPage may only be called from CreateContent.
		/// </summary>
		private List<Border>? _headers;
		private List<Border>? _footers;
		private List<Grid>? _pageGrids;
		private FixedDocument? _resultDocument;
		/// <summary>
		/// One-based number of the last page created; after a build it is the total number of pages
		/// created, including pages skipped by PageRange.
		/// </summary>
		protected int CurrentPageIndex;
		/// <summary>
		/// Height left for content on the current page, recomputed by each CreatePage.
		/// </summary>
		protected double AvailableHeight;


		protected abstract void CreateContent();
		protected abstract IPaginatedPrintContentProvider GetContentProvider();

		protected PaginatedPrinter(string title)
		{
			Title = title;
			// Starts with all pages selected.
			PageRange = new PageRange(1, 0);
			ZoomFactor = 1;
			MaxIterationsForZoomFactorAdjust = 3;
            ZoomFactorAdjustFactor = 0.95;
			MarginLeft = 80;
			MarginRight = 80;
			MarginTop = 60;
			MarginBottom = 60;
			MarginInHeader = 10;
			MarginInFooter = 10;
			MarginAfterHeader = 10;
			MarginBeforeFooter = 10;
			DocumentWidth = A4PageShortSideLength;
			DocumentHeight = A4PageLongSideLength;
			HeaderFooterLineBrush = Brushes.Black;
		}


		/// <summary>
		/// -1 marks the first pass, so the page-count comparison in the retry check always passes
		/// once.
		/// </summary>
		public void CreateDocument() => CreateDocument(-1, 0, null);

		/// <summary>
		/// oldNumberOfPages is the previous pass's page count, and originalDocument is the first
		/// pass's result, kept so that it can be restored.
		/// </summary>
		private void CreateDocument(int oldNumberOfPages, int iteration, FixedDocument? originalDocument)
		{
			_resultDocument = new FixedDocument();
			_headers = new List<Border>();
			_footers = new List<Border>();
			_pageGrids = new List<Grid>();
			CurrentPageIndex = 0;

			CreateContent();

			var contentProvider = GetContentProvider();
			// Page grids were first measured with a total of 0; now that every page exists, each
			// header and footer is replaced with one that knows the real page count.
			for(var i = 0; i < _pageGrids.Count; i++)
			{
				_headers[i].Child = contentProvider.GetHeader(i + 1, _pageGrids.Count);
				_footers[i].Child = contentProvider.GetFooter(i + 1, _pageGrids.Count);
			}

			// Document is published before the lists are dropped, so a retry below can hand it on
			// as originalDocument.
			Document = _resultDocument;

			_headers = null;
			_footers = null;
			_pageGrids = null;
			_resultDocument = null;

			// A retry happens only on the first pass or when the last shrink left the page count
			// unchanged. If the page count changed, the newest document is kept.
			if(AutomaticallyAdjustZoomFactor && TryAgainWithSmallerZoom && (oldNumberOfPages == -1 || CurrentPageIndex == oldNumberOfPages))
			{
				if(iteration < MaxIterationsForZoomFactorAdjust)
				{
					TryAgainWithSmallerZoom = false;
					var oldZoom = ZoomFactor;
					var oldMarginTop = MarginTop;
					var oldMarginBottom = MarginBottom;
					// Example: zoom 1 with top and bottom margins of 60 becomes 0.95 and 57; a
					// second pass gives 0.9025 and (int)(0.95*57) = 54.
					ZoomFactor = ZoomFactorAdjustFactor * oldZoom;
					MarginTop = (int) (ZoomFactorAdjustFactor * oldMarginTop);
					MarginBottom = (int) (ZoomFactorAdjustFactor * oldMarginBottom);
					// The values are restored after the recursive call, so the public properties
					// keep their values while Document holds the deepest pass's result.
					CreateDocument(CurrentPageIndex, iteration + 1, originalDocument ?? Document);
					ZoomFactor = oldZoom;
					MarginTop = oldMarginTop;
					MarginBottom = oldMarginBottom;
				}
				else if(originalDocument != null)
				{
					// After the maximum number of shrinks the page count is still the same, so the
					// first pass's document is restored.
					Document = originalDocument;
				}
			}
		}

		/// <summary>
		/// Builds a three-row page (header, content, footer) and measures it while the content row
		/// is still empty, which sets AvailableHeight. The returned content grid is what the
		/// subclass fills.
		/// </summary>
		protected Grid CreatePage()
		{
			CurrentPageIndex++;
			var printContentProvider = GetContentProvider();
			// The total page count is not known yet, so 0 is passed; CreateDocument swaps in final
			// headers and footers later.
			var header = printContentProvider.GetHeader(CurrentPageIndex, 0);
			var footer = printContentProvider.GetFooter(CurrentPageIndex, 0);

			var mainGrid = new Grid();
			InitDefaultFont(mainGrid);
			_pageGrids.Add(mainGrid);
			mainGrid.Margin = new Thickness(MarginLeft, MarginTop, MarginRight, MarginBottom);
			mainGrid.Width = DocumentWidth - MarginLeft - MarginRight;
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var topBorder = new Border { Child = header };
			topBorder.BorderBrush = HeaderFooterLineBrush;
			topBorder.BorderThickness = new Thickness(0, 0, 0, 0.5);
			topBorder.Margin = new Thickness(0, 0, 0, MarginAfterHeader);
			if (HasBackgroundBehindHeaderAndFooter)
			{
				topBorder.Background = Colors.PrintLightBackgroundBrush;
				topBorder.Padding = new Thickness(MarginInHeader);
			}
			else
			{
				topBorder.Padding = new Thickness(0, 0, 0, MarginInHeader);
			}

			mainGrid.Children.Add(topBorder);
			mainGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			var contentGrid = new Grid();
			mainGrid.Children.Add(contentGrid);
			Grid.SetRow(contentGrid, 1);
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var bottomBorder = new Border { Child = footer };
			bottomBorder.BorderBrush = HeaderFooterLineBrush;
			bottomBorder.BorderThickness = new Thickness(0, 0.5, 0, 0);
			bottomBorder.Margin = new Thickness(0, MarginBeforeFooter, 0, 0);
			if (HasBackgroundBehindHeaderAndFooter)
			{
				bottomBorder.Background = Colors.PrintLightBackgroundBrush;
				bottomBorder.Padding = new Thickness(MarginInFooter);
			}
			else
			{
				bottomBorder.Padding = new Thickness(0, MarginInFooter, 0, 0);
			}

			mainGrid.Children.Add(bottomBorder);
			Grid.SetRow(bottomBorder, 2);

			// Measuring at twice the page height keeps the size from being clipped, so DesiredSize
			// reports the full height of header, footer, borders and margins.
			mainGrid.Measure(new Size(DocumentWidth, 2 * DocumentHeight));
			mainGrid.Arrange(new Rect(0, 0, DocumentWidth, 2 * DocumentHeight));

			// Example: a page height of 1125 and a measured empty page of 200 (margins 60+60 plus
			// 80 for header and footer) leave 925 for content.
			AvailableHeight = DocumentHeight - mainGrid.DesiredSize.Height;

			_headers.Add(topBorder);
			_footers.Add(bottomBorder);

			return contentGrid;
		}

		/// <summary>
		/// The font is set through TextElement attached properties on the root so that child text
		/// takes it on. A BaseFontSize of 0 or less leaves the size untouched.
		/// </summary>
		protected void InitDefaultFont(UIElement uiElement)
		{
			if (BaseFontFamily != null)
			{
				TextElement.SetFontFamily(uiElement, BaseFontFamily);
			}

			if (BaseFontSize > 0)
			{
				// The size is scaled by ZoomFactor, so shrinking passes also shrink the text.
				TextElement.SetFontSize(uiElement, BaseFontSize * ZoomFactor);
			}
		}

		/// <summary>
		/// Lays the grid out at the page's content width and twice the page height, then returns
		/// the height the content asks for.
		/// </summary>
		protected double GetPageContentHeight(Grid contentGrid)
		{
			var width = DocumentWidth - MarginLeft - MarginRight;
			contentGrid.Measure(new Size(width, 2 * DocumentHeight));
			contentGrid.Arrange(new Rect(0, 0, width, 2 * DocumentHeight));
			return contentGrid.DesiredSize.Height;
		}

		protected bool IsPageOverflown(Grid contentGrid)
		{
			var desiredHeight = GetPageContentHeight(contentGrid);
			return desiredHeight > AvailableHeight;
		}

		/// <summary>
		/// Example: content 740 high with AvailableHeight 925 gives 1 - 0.8 = 0.2; the result is
		/// negative once the page overflows.
		/// </summary>
		protected double GetRemainingFractionOfPage(Grid contentGrid)
		{
			var desiredHeight = GetPageContentHeight(contentGrid);
			return 1 - desiredHeight / AvailableHeight;
		}

		/// <summary>
		/// Wraps the page grid in a FixedPage and appends it to the document under construction.
		/// </summary>
		protected void FinishPage(Grid contentGrid)
		{
			// Example: with range (2, 3), pages 1 and 4 onward are counted but not added; with
			// PageTo 0 only PageFrom limits the range.
			if(CurrentPageIndex < PageRange.PageFrom || PageRange.PageTo > 0 && CurrentPageIndex > PageRange.PageTo)
				return;

			var mainGrid = (Grid) contentGrid.Parent;
			var fixedPage = new FixedPage { Width = DocumentWidth, Height = DocumentHeight };
			fixedPage.Children.Add(mainGrid);
			// The content row becomes star-sized and the grid height is fixed to the page minus
			// its vertical margins, which pushes the footer to the bottom of the page.
			mainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
			mainGrid.Height = DocumentHeight - MarginTop - MarginBottom;

			var pageContent = new PageContent();
			((IAddChild) pageContent).AddChild(fixedPage);
			_resultDocument.Pages.Add(pageContent);
		}

		public void SetDocumentAsLandscapeFormat()
		{
			SetDocumentOrientation(PageOrientation.Landscape);
		}

		/// <summary>
		/// Landscape and ReverseLandscape swap width and height; every other value uses portrait
		/// sizes. Only later builds are affected, and the current Document is not rebuilt.
		/// </summary>
		public void SetDocumentOrientation(PageOrientation orientation)
		{
			_pageOrientation = orientation;
			if(orientation is PageOrientation.Landscape or PageOrientation.ReverseLandscape)
			{
				DocumentWidth = A4PageLongSideLength;
				DocumentHeight = A4PageShortSideLength;
				return;
			}

			DocumentWidth = A4PageShortSideLength;
			DocumentHeight = A4PageLongSideLength;
		}

		/// <summary>
		/// Document must already have been built. Returns false only when the dialog is cancelled;
		/// a document without pages prints nothing but still returns true.
		/// </summary>
		public bool Print(bool withDialog = true, IntPtr ownerHandle = default, bool applyOrientation = false)
		{
			if(withDialog)
			{
				if(!ShowPrintDialog(ownerHandle, applyOrientation))
				{
					return false;
				}
			}

			if(Document.Pages.Count > 0)
			{
				// The stored orientation is applied again, because the dialog may have changed the
				// ticket.
				if(PrintDialog.PrintTicket != null && PrintDialog.PrintTicket.PageOrientation != _pageOrientation)
				{
					PrintDialog.PrintTicket.PageOrientation = _pageOrientation;
				}
				PrintDialog.PrintDocument(Document.DocumentPaginator, Title);
			}
			return true;
		}

		/// <summary>
		/// Copies this printer's settings into the dialog, shows it, reads the user's choices back
		/// and rebuilds the document if they changed the range or orientation.
		/// </summary>
		public bool ShowPrintDialog(IntPtr ownerHandle = default, bool applyOrientation = false)
		{
			try
			{
				AdjustPrintDialogToProperties();
				// The "== true" applies only to the call without an owner, turning its nullable
				// result into false unless the user confirmed.
				var result = ownerHandle != IntPtr.Zero ? PrintDialog.ShowDialog(ownerHandle) : PrintDialog.ShowDialog() == true;
				if(result)
				{
					var rebuildDocument = AdjustPropertiesToPrintDialog(applyOrientation);
					if(rebuildDocument)
					{
						CreateDocument();
					}
				}
				return result;
			}
			catch(PrintQueueException e)
			{
				throw new PrinterDriverBrokenException(
					"Drucken nicht möglich. Ursache ist möglicherweise ein defekter Druckertreiber. " +
					"Bitte installieren Sie nach Möglichkeit einen aktuellen Treiber für Ihren Drucker.", e);
			}
		}

		/// <summary>
		/// Pushes orientation and page-range settings into the dialog before it is shown.
		/// </summary>
		private void AdjustPrintDialogToProperties()
		{
			PrintDialog.UserPageRangeEnabled = IsPageRangeSelectionEnabled;

			if(PrintDialog.PrintTicket != null)
			{
				PrintDialog.PrintTicket.PageOrientation = _pageOrientation;
			}

			if(IsPageRangeSelectionEnabled)
			{
				// The (1, 0) default is shown as "all pages"; any other range is preselected as a
				// user page range.
				if(PageRange.PageFrom == 1 && PageRange.PageTo == 0)
				{
					PrintDialog.PageRangeSelection = PageRangeSelection.AllPages;
				}
				else
				{
					PrintDialog.PageRangeSelection = PageRangeSelection.UserPages;
					PrintDialog.PageRange = PageRange;
				}
			}
		}

		/// <summary>
		/// Takes over the orientation and page range chosen in the dialog, and returns true when
		/// either changed and the document has to be rebuilt.
		/// </summary>
		private bool AdjustPropertiesToPrintDialog(bool applyOrientation)
		{
			var result = false;
			// Orientation is taken over only when the caller asks for it and the ticket holds a
			// value that differs from the current one.
			if(applyOrientation && PrintDialog.PrintTicket is { PageOrientation: { } } && PrintDialog.PrintTicket.PageOrientation != _pageOrientation)
			{
				SetDocumentOrientation(PrintDialog.PrintTicket.PageOrientation.Value);
				result = true;
			}

			if(IsPageRangeSelectionEnabled)
			{
				// Any selection other than user pages maps back to the all-pages default (1, 0).
				var newRange = new PageRange(1, 0);
				if(PrintDialog.PageRangeSelection == PageRangeSelection.UserPages)
				{
					newRange = PrintDialog.PageRange;
				}
				// PageRange is a struct, so this compares start and end values.
				if(newRange != PageRange)
				{
					PageRange = newRange;
					result = true;
				}
			}

			return result;
		}

		/// <summary>
		/// Changes margins, header and footer look, and the font; it takes effect only with the
		/// next CreateDocument.
		/// </summary>
		public virtual void ActivateModernStyle()
		{
			MarginLeft = 40;
			MarginTop = 40;
			MarginBottom = 40;
			MarginRight = 40;
			HasBackgroundBehindHeaderAndFooter = true;
			HeaderFooterLineBrush = Colors.PrintAccentBrush;
			BaseFontFamily = new FontFamily("Arial");
			BaseFontSize = 12;
		}
	}

	/// <summary>
	/// Thrown by ShowPrintDialog in place of a PrintQueueException, which is kept as the inner
	/// exception.
	/// </summary>
	public class PrinterDriverBrokenException : SystemException
	{
		public PrinterDriverBrokenException(string message, Exception innerException) : base(message, innerException) { }
	}
}
