/*
 * Lays out attached child elements in a vertical side bar, each one optionally tied through the
 * SourceElement attached property to an element elsewhere in the window. ArrangeOverride builds
 * one ElementPositionInformation per visible child from the source's position relative to this
 * panel, and sorts the entries by that position. It hands them to SidebarArranger to collapse and
 * place, then arranges each child where the arranger left it. The list is kept for OnRender, which
 * has SidebarDrawer paint each element's decoration, and for OnLayoutUpdated, which forces a new
 * pass when a source moves, resizes or changes visibility. Children whose source is hidden are
 * parked outside the panel instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using x.common.WPF.Controls.Internal;
using x.common.WPF.Enums;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Represents a panel that displays child elements in a side bar (attachable elements).
    /// </summary>
    public class SidebarPanel : Panel
    {
        #region Constants
        internal const int SourceArrowSpace = 2;
        internal const int ElementArrowSpace = 15;
        #endregion Constants

        #region Static fields
        /// <summary>
        /// Provides information about the MarginBetween dependency property.
        /// </summary>
        public static readonly DependencyProperty MarginBetweenProperty =
          DependencyProperty.Register("MarginBetween", typeof(double), typeof(SidebarPanel),
          new UIPropertyMetadata(10.0));

        /// <summary>
        /// Provides information about the Padding dependency property.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.Register("Padding", typeof(Thickness), typeof(SidebarPanel),
            new UIPropertyMetadata(new Thickness(10)));

        /// <summary>
        /// Provides information about the SourceElement attached dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceElementProperty =
            DependencyProperty.RegisterAttached("SourceElement", typeof(UIElement), typeof(SidebarPanel), new PropertyMetadata(null));

        /// <summary>
        /// Provides information about the SourceElementScrollContainer attached dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceElementScrollContainerProperty =
            DependencyProperty.RegisterAttached("SourceElementScrollContainer", typeof(UIElement), typeof(SidebarPanel), new PropertyMetadata(null));

        /// <summary>
        /// Provides information about the DisplayEvenIfSourceNotVisible attached dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayEvenIfSourceNotVisibleProperty =
            DependencyProperty.RegisterAttached("DisplayEvenIfSourceNotVisible", typeof(bool), typeof(SidebarPanel), new PropertyMetadata(false));

        /// <summary>
        /// Provides information about the TotalArrangement attached dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalArrangementProperty =
            DependencyProperty.RegisterAttached("TotalArrangement", typeof(SidebarTotalElementArrangement), typeof(SidebarPanel), new PropertyMetadata(SidebarTotalElementArrangement.Top));

        /// <summary>
        /// Provides information about the HasTip attached dependency property.
        /// </summary>
        public static readonly DependencyProperty HasTipProperty =
            DependencyProperty.RegisterAttached("HasTip", typeof(bool), typeof(SidebarPanel), new PropertyMetadata(true));

        /// <summary>
        /// Provides information about the CollapsedHeight attached dependency property.
        /// </summary>
        public static readonly DependencyProperty CollapsedHeightProperty =
            DependencyProperty.RegisterAttached("CollapsedHeight", typeof(double), typeof(SidebarPanel), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Provides information about the BorderBrush attached dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.RegisterAttached("BorderBrush", typeof(Brush), typeof(SidebarPanel), new PropertyMetadata(null));

        /// <summary>
        /// Provides information about the DefaultBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty DefaultBorderBrushProperty =
        DependencyProperty.Register("DefaultBorderBrush", typeof(Brush), typeof(SidebarPanel),
            new PropertyMetadata(new SolidColorBrush(Color.FromRgb(221, 221, 221))));

        /// <summary>
        /// Provides information about the TipBackground attached dependency property.
        /// </summary>
        public static readonly DependencyProperty TipBackgroundProperty =
            DependencyProperty.RegisterAttached("TipBackground", typeof(Brush), typeof(SidebarPanel),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Provides information about the HasShadow attached dependency property.
        /// </summary>
        public static readonly DependencyProperty HasShadowProperty =
            DependencyProperty.RegisterAttached("HasShadow", typeof(bool), typeof(SidebarPanel), new PropertyMetadata(false));

        /// <summary>
        /// Provides information about the RightMargin attached dependency property.
        /// </summary>
        public static readonly DependencyProperty RightMarginProperty =
        DependencyProperty.RegisterAttached("RightMargin", typeof(int), typeof(SidebarPanel), new UIPropertyMetadata(0));

        /// <summary>
        /// Provides information about the HasFullHeight attached dependency property.
        /// </summary>
        public static readonly DependencyProperty HasFullHeightProperty =
        DependencyProperty.RegisterAttached("HasFullHeight", typeof(bool), typeof(SidebarPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange));

        /// <summary>
        /// Provides information about the IsTipVisibleEvenIfNotDirectlyPointing dependency property.
        /// </summary>
        public static readonly DependencyProperty IsTipVisibleEvenIfNotDirectlyPointingProperty =
        DependencyProperty.Register("IsTipVisibleEvenIfNotDirectlyPointing", typeof(bool), typeof(SidebarPanel),
            new PropertyMetadata(false));
        #endregion Static fields

        #region Member vairables
        /// <summary>
        /// Built in the constructor with this panel; GetInitialPositionInformation asks it for
        /// element heights and default tip positions, and ArrangeOverride asks it to collapse and
        /// place the sorted entries.
        /// </summary>
        private SidebarArranger _arranger;
        /// <summary>
        /// Paints one entry's decoration per call from OnRender, using the panel width.
        /// </summary>
        private SidebarDrawer _drawer;
        /// <summary>
        /// Sorted entries from the most recent ArrangeOverride; null until the first arrange, so
        /// OnRender and OnLayoutUpdated check for null before using it.
        /// </summary>
        private List<ElementPositionInformation> _previousPositionInformations;
        /// <summary>
        /// Source elements that were hidden at the last arrange; OnLayoutUpdated forces a new pass
        /// as soon as any of them becomes visible again.
        /// </summary>
        private List<UIElement> _previousInvisibleSourceElements;
        #endregion Member vairables

        #region Properties
        /// <summary>
        /// Gets or sets the MarginBetween.
        /// </summary>
        public double MarginBetween
        {
            get { return (double)GetValue(MarginBetweenProperty); }
            set { SetValue(MarginBetweenProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Padding.
        /// </summary>
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SourceElement attached property.
        /// </summary>
        public static UIElement GetSourceElement(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(SourceElementProperty);
        }

        /// <summary>
        /// Sets the SourceElement attached property.
        /// </summary>
        public static void SetSourceElement(DependencyObject obj, UIElement value)
        {
            obj.SetValue(SourceElementProperty, value);
        }

        /// <summary>
        /// Gets or sets the SourceElementScrollContainer attached property.
        /// </summary>
        public static UIElement GetSourceElementScrollContainer(DependencyObject obj)
        {
            return (UIElement)obj.GetValue(SourceElementScrollContainerProperty);
        }

        /// <summary>
        /// Sets the SourceElementScrollContainer attached property.
        /// </summary>
        public static void SetSourceElementScrollContainer(DependencyObject obj, UIElement value)
        {
            obj.SetValue(SourceElementScrollContainerProperty, value);
        }

        /// <summary>
        /// Gets or sets the DisplayEvenIfSourceNotVisible attached property.
        /// </summary>
        public static bool GetDisplayEvenIfSourceNotVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisplayEvenIfSourceNotVisibleProperty);
        }

        /// <summary>
        /// Sets the DisplayEvenIfSourceNotVisible attached property.
        /// </summary>
        public static void SetDisplayEvenIfSourceNotVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(DisplayEvenIfSourceNotVisibleProperty, value);
        }

        /// <summary>
        /// Gets or sets the TotalArrangement attached property.
        /// </summary>
        public static SidebarTotalElementArrangement GetTotalArrangement(DependencyObject obj)
        {
            return (SidebarTotalElementArrangement)obj.GetValue(TotalArrangementProperty);
        }

        /// <summary>
        /// Sets the TotalArrangement attached property.
        /// </summary>
        public static void SetTotalArrangement(DependencyObject obj, SidebarTotalElementArrangement value)
        {
            obj.SetValue(TotalArrangementProperty, value);
        }

        /// <summary>
        /// Gets or sets the HasTip attached property.
        /// </summary>
        public static bool GetHasTip(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasTipProperty);
        }

        /// <summary>
        /// Sets the HasTip attached property.
        /// </summary>
        public static void SetHasTip(DependencyObject obj, bool value)
        {
            obj.SetValue(HasTipProperty, value);
        }

        /// <summary>
        /// Gets or sets the CollapsedHeight attached property.
        /// </summary>
        public static double GetCollapsedHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(CollapsedHeightProperty);
        }

        /// <summary>
        /// Sets the CollapsedHeight attached property.
        /// </summary>
        public static void SetCollapsedHeight(DependencyObject obj, double value)
        {
            obj.SetValue(CollapsedHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the BorderBrush attached property.
        /// </summary>
        public static Brush GetBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(BorderBrushProperty);
        }

        /// <summary>
        /// Sets the BorderBrush attached property.
        /// </summary>
        public static void SetBorderBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(BorderBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the DefaultBorderBrush.
        /// </summary>
        public Brush DefaultBorderBrush
        {
            get { return (Brush)GetValue(DefaultBorderBrushProperty); }
            set { SetValue(DefaultBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TipBackground attached property.
        /// </summary>
        public static Brush GetTipBackground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(TipBackgroundProperty);
        }

        /// <summary>
        /// Sets the TipBackground attached property.
        /// </summary>
        public static void SetTipBackground(DependencyObject obj, Brush value)
        {
            obj.SetValue(TipBackgroundProperty, value);
        }

        /// <summary>
        /// Gets or sets the HasShadow attached property.
        /// </summary>
        public static bool GetHasShadow(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasShadowProperty);
        }

        /// <summary>
        /// Sets the HasShadow attached property.
        /// </summary>
        public static void SetHasShadow(DependencyObject obj, bool value)
        {
            obj.SetValue(HasShadowProperty, value);
        }

        /// <summary>
        /// Gets or sets the RightMargin attached property.
        /// </summary>
        public static int GetRightMargin(DependencyObject obj)
        {
            return (int)obj.GetValue(RightMarginProperty);
        }

        /// <summary>
        /// Sets the RightMargin attached property.
        /// </summary>
        public static void SetRightMargin(DependencyObject obj, int value)
        {
            obj.SetValue(RightMarginProperty, value);
        }

        /// <summary>
        /// Gets or sets the HasFullHeight attached property.
        /// </summary>
        public static bool GetHasFullHeight(DependencyObject obj)
        {
            // Its metadata affects parent measure and arrange, so changing it on a child makes
            // this panel measure and arrange again.
            return (bool)obj.GetValue(HasFullHeightProperty);
        }

        /// <summary>
        /// Sets the HasFullHeight attached property.
        /// </summary>
        public static void SetHasFullHeight(DependencyObject obj, bool value)
        {
            obj.SetValue(HasFullHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the IsTipVisibleEvenIfNotDirectlyPointing.
        /// </summary>
        public bool IsTipVisibleEvenIfNotDirectlyPointing
        {
            get { return (bool)GetValue(IsTipVisibleEvenIfNotDirectlyPointingProperty); }
            set { SetValue(IsTipVisibleEvenIfNotDirectlyPointingProperty, value); }
        }
        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SidebarPanel" /> class.
        /// </summary>
        public SidebarPanel()
        {
            // LayoutUpdated fires after every layout pass anywhere in the tree, which lets the
            // panel notice source elements moving even though they are not its children.
            LayoutUpdated += OnLayoutUpdated;
            // Children whose source is hidden are arranged above the top edge, and clipping keeps
            // them from showing outside the panel.
            ClipToBounds = true;
            _arranger = new SidebarArranger(this);
            _drawer = new SidebarDrawer(this);
        }
        #endregion Constructor

        #region Derived Methods
        /// <summary>
        /// Draws the decorations from the entries kept by the last arrange, so what is painted
        /// always matches the positions the children were given.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            // Base rendering paints the panel's Background first, so the decorations drawn after
            // it stay visible. The child elements are drawn above both.
            base.OnRender(dc);
            // Before the first arrange there are no entries and only the background is painted.
            if (_previousPositionInformations != null)
            {
                foreach (ElementPositionInformation info in _previousPositionInformations)
                {
                    _drawer.DrawElement(dc, info, RenderSize.Width);
                }
            }
        }

        /// <summary>
        /// Resolves the fill for an element's decoration: the attached TipBackground wins, else the
        /// element's own Background if it is a Control, Panel or Border, else white. The result can
        /// still be null when that own Background is unset.
        /// </summary>
        private Brush GetElementBackgroundBrush(UIElement element)
        {
            Brush brush = GetTipBackground(element);
            if (brush is null)
            {
                if (element is Control)
                {
                    brush = ((Control)element).Background;
                }
                else if (element is Panel)
                {
                    brush = ((Panel)element).Background;
                }
                else if (element is Border)
                {
                    brush = ((Border)element).Background;
                }
                else
                {
                    brush = Brushes.White;
                }
            }
            return brush;
        }

        /// <summary>
        /// Resolves the border brush: the attached BorderBrush if set on the element, otherwise the
        /// panel's DefaultBorderBrush.
        /// </summary>
        private Brush GetElementBorderBrush(UIElement element)
        {
            Brush brush = GetBorderBrush(element);
            if (brush is null)
            {
                brush = DefaultBorderBrush;
            }
            return brush;
        }

        /// <summary>
        /// Measures each visible child in the space left after padding and its right margin, and
        /// always reports the whole available size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A desired size must be finite in WPF layout, so an unbounded side is replaced by
            // 10000 before it is returned.
            if (double.IsPositiveInfinity(availableSize.Height))
            {
                availableSize.Height = 10000;
            }
            if (double.IsPositiveInfinity(availableSize.Width))
            {
                availableSize.Width = 10000;
            }

            // Collapsed or hidden children are not measured; ArrangeOverride skips them too.
            foreach (UIElement element in InternalChildren)
            {
                if (element.IsVisible)
                {
                    // For example, a width of 300 with Padding 10 on every side and RightMargin 5
                    // offers 300 - 10 - 15 = 275 wide and 300 - 20 = 280 high. Math.Max keeps
                    // either size from going negative.
                    double rightMargin = GetRightMargin(element) + Padding.Right;
                    element.Measure(new Size(Math.Max(0, availableSize.Width - Padding.Left - rightMargin), Math.Max(0, availableSize.Height - Padding.Top - Padding.Bottom)));
                }
            }
            // Returning the available size makes the panel fill its slot, whatever its children
            // need.
            return availableSize;
        }

        /// <summary>
        /// Builds an entry for each visible child whose source is shown or absent, sorts the
        /// entries, lets the arranger collapse and place them, then arranges each child from its
        /// entry.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            List<ElementPositionInformation> infos = new List<ElementPositionInformation>();
            List<UIElement> invisibleSourceElements = new List<UIElement>();

            // Counts only children that get an entry, so it keeps child order among entries that
            // sort to the same band.
            int sortIndex = 0;
            foreach (UIElement element in InternalChildren)
            {
                if (element.IsVisible)
                {
                    UIElement sourceElement = GetSourceElement(element);
                    // A child is hidden when its source exists but is not visible, unless
                    // DisplayEvenIfSourceNotVisible is set on the child.
                    if (sourceElement != null && sourceElement.IsVisible == false && GetDisplayEvenIfSourceNotVisible(element) == false)
                    {
                        invisibleSourceElements.Add(sourceElement);

                        double rightMargin = GetRightMargin(element) + Padding.Right;
                        // Parks the child above the top edge with height 1: a desired height of 40
                        // gives top -50, and ClipToBounds keeps it out of sight while it stays in
                        // the visual tree.
                        element.Arrange(new Rect(Padding.Left, -element.DesiredSize.Height - 10, Math.Max(0, finalSize.Width - Padding.Left - rightMargin), 1));
                        continue;
                    }

                    infos.Add(GetInitialPositionInformation(sourceElement, element, sortIndex, finalSize.Height));
                    sortIndex++;
                }
            }

            //sort
            infos.Sort((a, b) => a.SortPosition.CompareTo(b.SortPosition));

            // Collapsing runs before arranging and both see the entries in sorted order. The loop
            // below reads CurrentElementTop and ElementHeight as the arranger calls leave them.
            _arranger.CollapseElemensIfNeeded(infos, finalSize.Height);
            _arranger.Arrange(infos, finalSize.Height);

            foreach (ElementPositionInformation info in infos)
            {
                // Width uses the entry's RightMargin, which already includes the right padding.
                info.Element.Arrange(new Rect(Padding.Left, info.CurrentElementTop, Math.Max(0, finalSize.Width - Padding.Left - info.RightMargin), info.ElementHeight));
            }

            // Kept after every arrange, so rendering and change detection always compare against
            // the latest layout.
            _previousPositionInformations = infos;
            _previousInvisibleSourceElements = invisibleSourceElements;
            return finalSize;
        }

        /// <summary>
        /// Creates the layout entry for one child. It resolves brushes and the right margin, and
        /// works out the source area in this panel's coordinates and a sort key. It then sets the
        /// element height and default tip positions through the arranger.
        /// </summary>
        private ElementPositionInformation GetInitialPositionInformation(UIElement sourceElement, UIElement element, int sortIndex, double sidebarHeight)
        {
            ElementPositionInformation info = new ElementPositionInformation();

            info.Element = element;
            info.SourceElement = sourceElement;
            info.HasShadow = GetHasShadow(element);
            info.BackgroundBrush = GetElementBackgroundBrush(element);
            // A frozen pen cannot be changed afterwards and is cheaper for WPF to render each time
            // OnRender runs.
            info.BorderPen = new Pen(GetElementBorderBrush(element), 1);
            info.BorderPen.Freeze();
            // The int cast drops any fraction of Padding.Right, so a padding of 10.7 counts as 10
            // here.
            info.RightMargin = GetRightMargin(element) + (int)Padding.Right;
            // A child with no source goes to the top or bottom of the bar according to
            // TotalArrangement, and no tip is set on it.
            if (sourceElement == null)
            {
                if (GetTotalArrangement(element) == SidebarTotalElementArrangement.Top)
                {
                    info.OriginalSourceAreaTop = 0;
                    info.OriginalSourceAreaHeight = 0;
                    // Int32.MinValue plus the child index sorts these before every source-tied
                    // entry, and in child order among themselves.
                    info.SortPosition = Int32.MinValue + sortIndex;
                }
                else
                {
                    // Int32.MaxValue as the area top; the sort key 2147482647 + index is MaxValue
                    // minus 1000, so these entries sort after all others while keeping child
                    // order.
                    info.OriginalSourceAreaTop = 2147483647;
                    info.OriginalSourceAreaHeight = 0;
                    info.SortPosition = 2147482647 + sortIndex;
                }
                info.SourceAreaTop = info.OriginalSourceAreaTop;
                info.SourceAreaHeight = info.OriginalSourceAreaHeight;
            }
            else
            {
                // The source's top-left corner mapped into this panel's coordinate space, so
                // source and sidebar share one vertical axis.
                info.OriginalSourceAreaTop = sourceElement.TranslatePoint(new Point(0, 0), this).Y;
                info.OriginalSourceAreaHeight = sourceElement.RenderSize.Height;
                // The area is inset by 2 at the top and 2 at the bottom: a source at 100 with
                // height 50 gives area top 102 and height 46.
                info.SourceAreaTop = info.OriginalSourceAreaTop + 2;
                info.SourceAreaHeight = info.OriginalSourceAreaHeight - 4;
                // When the source sits in a scroll container, the area is clipped to the
                // container's visible part, minus the sticky header and footer heights when the
                // container is an AdvancedScrollViewer.
                UIElement sourceScrollElement = GetSourceElementScrollContainer(element);
                if (sourceScrollElement != null)
                {
                    double minHeaderHeight = 0;
                    double minFooterHeight = 0;
                    AdvancedScrollViewer viewer = sourceScrollElement as AdvancedScrollViewer;
                    if (viewer != null)
                    {
                        minHeaderHeight = viewer.StickyHeaderMinHeight;
                        minFooterHeight = viewer.StickyFooterMinHeight;
                    }
                    double top = sourceScrollElement.TranslatePoint(new Point(0, 0), this).Y;
                    // Example: container top 80, height 200, footer min 10, header min 20, source
                    // top 60, height 50. Bottom = min(110, 270) = 110, area top = 2 + max(100, 60)
                    // = 102, height = 110 - 2 - 102 = 6.
                    double bottom = Math.Min(info.OriginalSourceAreaTop + info.OriginalSourceAreaHeight, top + sourceScrollElement.RenderSize.Height - minFooterHeight);
                    info.SourceAreaTop = 2 + Math.Max(top + minHeaderHeight, info.OriginalSourceAreaTop);
                    info.SourceAreaHeight = bottom - 2 - info.SourceAreaTop;
                }

                // Sorting by the middle of the source area lines the sidebar entries up with their
                // sources: area top 102 and height 46 give 125.
                info.SortPosition = info.SourceAreaTop + info.SourceAreaHeight / 2;
                // ShowTip starts equal to HasTip; only entries with a source read HasTip here.
                info.HasTip = GetHasTip(element);
                info.ShowTip = info.HasTip;
            }

            info.ElementAreaTopMargin = 15;

            // A full-height child gets the panel height minus top and bottom padding instead of
            // its desired height.
            if (GetHasFullHeight(element))
            {
                _arranger.SetElementHeight(info, Math.Max(0, sidebarHeight - Padding.Top - Padding.Bottom));
            }
            else
            {
                _arranger.SetElementHeight(info, element.DesiredSize.Height);
            }
            _arranger.SetDefaultTipPositions(info);

            return info;
        }

        /// <summary>
        /// Checks whether the layout kept from the last arrange is stale and, if so, forces a new
        /// pass. The Original values are refreshed by that pass, so the check settles once nothing
        /// moves.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            bool modified = false;
            if (_previousPositionInformations != null)
            {
                foreach (ElementPositionInformation info in _previousPositionInformations)
                {
                    if (info.SourceElement != null)
                    {
                        double top = info.SourceElement.TranslatePoint(new Point(0, 0), this).Y;
                        double height = info.SourceElement.RenderSize.Height;
                        // A change of 1 unit or more in the source's top or height, or a changed
                        // HasTip on the child, counts as modified; smaller drifts are ignored.
                        if (Math.Abs(info.OriginalSourceAreaTop - top) >= 1 ||
                            Math.Abs(info.OriginalSourceAreaHeight - height) >= 1 ||
                            info.HasTip != GetHasTip(info.Element))
                        {
                            modified = true;
                            break;
                        }
                        else if (info.SourceElement.IsVisible == false && GetDisplayEvenIfSourceNotVisible(info.Element) == false)
                        {
                            // A source that has become hidden since the last arrange also needs
                            // its child parked.
                            modified = true;
                            break;
                        }
                    }
                }
            }

            // Only checked when nothing above changed; one source that is visible again is enough.
            if (modified == false && _previousInvisibleSourceElements != null)
            {
                if (_previousInvisibleSourceElements.Any(sourceElement => sourceElement.IsVisible))
                {
                    modified = true;
                }
            }

            if (modified)
            {
                // InvalidateVisual also schedules a new layout pass, so ArrangeOverride rebuilds
                // the entries before OnRender paints them.
                InvalidateVisual();
            }
        }

        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            base.OnChildDesiredSizeChanged(child);
            // Base handling requests a new measure; invalidating the visual as well makes the
            // decorations repaint around the resized child.
            InvalidateVisual();
        }


        #endregion Methods

        #region Nested types
        /// <summary>
        /// Holds the layout information of a single side bar element.
        /// </summary>
        internal class ElementPositionInformation
        {
            public UIElement Element;
            public UIElement SourceElement;
            /// <summary>
            /// Source top and height as measured, before inset and scroll clipping; OnLayoutUpdated
            /// compares against these.
            /// </summary>
            public double OriginalSourceAreaTop;
            public double OriginalSourceAreaHeight;
            /// <summary>
            /// Source area after the 2-unit inset and any scroll clipping; SortPosition is derived
            /// from it.
            /// </summary>
            public double SourceAreaTop;
            public double SourceAreaHeight;
            public double SourceDefaultTipPosition;
            public double ElementAreaTopMargin;
            public double ElementAreaHeight;
            public double ElementHeight;
            public double ElementDefaultTipPosition;
            public double CurrentElementTop;
            public double CurrentAbsoluteTipPosition;
            public double SortPosition;
            /// <summary>
            /// The child's RightMargin plus the truncated right padding, used as the width
            /// reduction when arranging.
            /// </summary>
            public int RightMargin;
            public Pen BorderPen;
            public Brush BackgroundBrush;
            public bool HasTip;
            public bool ShowTip;
            public bool SmallTip;
            public bool HasShadow;
        }
        #endregion Nested types
    }
}
