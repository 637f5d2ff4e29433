/*
 * Extends the standard scroll viewer with template-hosted sticky header and footer slots, sticky
 * items that dock into top or bottom panels as they scroll out of view, two-way bindable scroll
 * offsets, top/bottom flags and optional mouse wheel cascading. OnApplyTemplate resolves the named
 * template parts, and OnScrollChanged is the hub: it feeds scroll metrics to the header and footer
 * containers, recomputes the flags, re-runs sticky item docking and mirrors the offsets into the
 * bindable properties. Sticky items register through AddStickyItem and RemoveStickyItem, and
 * docking writes into the panels found in the template.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using x.common.WPF.Tools;
using System.Collections.Generic;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls
{
    public class AdvancedScrollViewer : ScrollViewer
    {
        static AdvancedScrollViewer()
        {
            // Points the default style key at this type, so a style for AdvancedScrollViewer
            // rather than the plain ScrollViewer one supplies the template with the PART_ elements
            // looked up in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvancedScrollViewer), new FrameworkPropertyMetadata(typeof(AdvancedScrollViewer)));
        }

        public static readonly DependencyProperty HorizontalScrollBarMarginProperty =
            DependencyProperty.Register("HorizontalScrollBarMargin", typeof(Thickness), typeof(AdvancedScrollViewer), new PropertyMetadata(new Thickness()));

        public Thickness HorizontalScrollBarMargin
        {
            get { return (Thickness)GetValue(HorizontalScrollBarMarginProperty); }
            set { SetValue(HorizontalScrollBarMarginProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollBarMarginProperty =
            DependencyProperty.Register("VerticalScrollBarMargin", typeof(Thickness), typeof(AdvancedScrollViewer), new PropertyMetadata(new Thickness()));

        public Thickness VerticalScrollBarMargin
        {
            get { return (Thickness)GetValue(VerticalScrollBarMarginProperty); }
            set { SetValue(VerticalScrollBarMarginProperty, value); }
        }

        public static readonly DependencyProperty IsContentOverlappingVerticalScrollBarProperty =
            DependencyProperty.Register("IsContentOverlappingVerticalScrollBar", typeof(bool), typeof(AdvancedScrollViewer), new PropertyMetadata(false));

        public bool IsContentOverlappingVerticalScrollBar
        {
            get { return (bool)GetValue(IsContentOverlappingVerticalScrollBarProperty); }
            set { SetValue(IsContentOverlappingVerticalScrollBarProperty, value); }
        }

        public static readonly DependencyProperty IsContentOverlappingHorizontalScrollBarProperty =
            DependencyProperty.Register("IsContentOverlappingHorizontalScrollBar", typeof(bool), typeof(AdvancedScrollViewer), new PropertyMetadata(false));

        public bool IsContentOverlappingHorizontalScrollBar
        {
            get { return (bool)GetValue(IsContentOverlappingHorizontalScrollBarProperty); }
            set { SetValue(IsContentOverlappingHorizontalScrollBarProperty, value); }
        }

        public static readonly DependencyProperty CornerBrushProperty =
            DependencyProperty.Register("CornerBrush", typeof(Brush), typeof(AdvancedScrollViewer), new PropertyMetadata(null));

        public Brush CornerBrush
        {
            get { return (Brush)GetValue(CornerBrushProperty); }
            set { SetValue(CornerBrushProperty, value); }
        }

        public static readonly DependencyProperty HorizontalScrollAreaBrushProperty =
            DependencyProperty.Register("HorizontalScrollAreaBrush", typeof(Brush), typeof(AdvancedScrollViewer), new PropertyMetadata(null));

        public Brush HorizontalScrollAreaBrush
        {
            get { return (Brush)GetValue(HorizontalScrollAreaBrushProperty); }
            set { SetValue(HorizontalScrollAreaBrushProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollAreaBrushProperty =
            DependencyProperty.Register("VerticalScrollAreaBrush", typeof(Brush), typeof(AdvancedScrollViewer), new PropertyMetadata(null));

        public Brush VerticalScrollAreaBrush
        {
            get { return (Brush)GetValue(VerticalScrollAreaBrushProperty); }
            set { SetValue(VerticalScrollAreaBrushProperty, value); }
        }

        /// <summary>
        /// Mirrors VerticalOffset both ways: setting it scrolls through
        /// BindableVerticalOffsetChanged, and OnScrollChanged writes the real offset back, so a
        /// binding can either drive or follow scrolling.
        /// </summary>
        public static readonly DependencyProperty BindableVerticalOffsetProperty =
            DependencyProperty.Register("BindableVerticalOffset", typeof(double), typeof(AdvancedScrollViewer), new UIPropertyMetadata(0.0, BindableVerticalOffsetChanged));

        public double BindableVerticalOffset
        {
            get { return (double)GetValue(BindableVerticalOffsetProperty); }
            set { SetValue(BindableVerticalOffsetProperty, value); }
        }

        public static readonly DependencyProperty BindableHorizontalOffsetProperty =
            DependencyProperty.Register("BindableHorizontalOffset", typeof(double), typeof(AdvancedScrollViewer), new UIPropertyMetadata(0.0, BindableHorizontalOffsetChanged));

        public double BindableHorizontalOffset
        {
            get { return (double)GetValue(BindableHorizontalOffsetProperty); }
            set { SetValue(BindableHorizontalOffsetProperty, value); }
        }

        /// <summary>
        /// Only OnScrollChanged sets this, through the private key; it is true when less than 1.0
        /// of vertical scroll distance remains below the viewport.
        /// </summary>
        private static readonly DependencyPropertyKey _isScrolledToBottomPropertyKey =
                DependencyProperty.RegisterReadOnly("IsScrolledToBottom", typeof(bool), typeof(AdvancedScrollViewer), new PropertyMetadata(false));

        public static readonly DependencyProperty IsScrolledToBottomProperty =
            _isScrolledToBottomPropertyKey.DependencyProperty;

        public bool IsScrolledToBottom
        {
            get { return (bool)GetValue(IsScrolledToBottomProperty); }
            private set { SetValue(_isScrolledToBottomPropertyKey, value); }
        }

        private static readonly DependencyPropertyKey _isScrolledToTopPropertyKey =
                DependencyProperty.RegisterReadOnly("IsScrolledToTop", typeof(bool), typeof(AdvancedScrollViewer), new PropertyMetadata(false));

        public static readonly DependencyProperty IsScrolledToTopProperty =
            _isScrolledToTopPropertyKey.DependencyProperty;

        public bool IsScrolledToTop
        {
            get { return (bool)GetValue(IsScrolledToTopProperty); }
            private set { SetValue(_isScrolledToTopPropertyKey, value); }
        }

        /// <summary>
        /// When true, OnPreviewMouseWheel makes this viewer scroll whenever no enclosing scroll
        /// viewer between the event source and this one can still move in the wheel's direction.
        /// </summary>
        public bool IsMouseWheelCascading
        {
            get => (bool) GetValue(IsMouseWheelCascadingProperty);
            set => SetValue(IsMouseWheelCascadingProperty, value);
        }
        public static readonly DependencyProperty IsMouseWheelCascadingProperty =
            DependencyProperty.Register("IsMouseWheelCascading", typeof(bool), typeof(AdvancedScrollViewer), new PropertyMetadata(false));

        public static readonly DependencyProperty StickyHeaderProperty =
            DependencyProperty.Register("StickyHeader", typeof(UIElement), typeof(AdvancedScrollViewer), new UIPropertyMetadata(null, StickyContentChanged));

        public static readonly DependencyProperty StickyFooterProperty =
            DependencyProperty.Register("StickyFooter", typeof(UIElement), typeof(AdvancedScrollViewer), new UIPropertyMetadata(null, StickyContentChanged));

        /// <summary>
        /// Starting reserved heights for UpdateStickyItems: an item docks at the top once its top
        /// edge is above the header value, at the bottom once its bottom edge passes the viewport
        /// height minus the footer value.
        /// </summary>
        public static readonly DependencyProperty StickyHeaderMinHeightProperty =
            DependencyProperty.Register("StickyHeaderMinHeight", typeof(double), typeof(AdvancedScrollViewer), new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty StickyFooterMinHeightProperty =
            DependencyProperty.Register("StickyFooterMinHeight", typeof(double), typeof(AdvancedScrollViewer), new UIPropertyMetadata(0.0));

        public UIElement StickyHeader
        {
            get { return (UIElement)GetValue(StickyHeaderProperty); }
            set { SetValue(StickyHeaderProperty, value); }
        }
        public UIElement StickyFooter
        {
            get { return (UIElement)GetValue(StickyFooterProperty); }
            set { SetValue(StickyFooterProperty, value); }
        }
        public double StickyHeaderMinHeight
        {
            get { return (double)GetValue(StickyHeaderMinHeightProperty); }
            set { SetValue(StickyHeaderMinHeightProperty, value); }
        }
        public double StickyFooterMinHeight
        {
            get { return (double)GetValue(StickyFooterMinHeightProperty); }
            set { SetValue(StickyFooterMinHeightProperty, value); }
        }

        /// <summary>
        /// The old element is detached before the new one is attached, so replacing a header moves
        /// logical parenthood instead of leaving two children; a null old or new value skips its
        /// step, covering first assignment and clearing.
        /// </summary>
        private static void StickyContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as AdvancedScrollViewer;
            if (scrollViewer != null)
            {
                if(e.OldValue != null)
                {
                    scrollViewer.RemoveLogicalChild(e.OldValue);
                }
                if(e.NewValue != null)
                {
                    scrollViewer.AddLogicalChild(e.NewValue);
                }
            }
        }

        /// <summary>
        /// Must list each element added with AddLogicalChild so logical tree walks reach it: header
        /// first, then the base children, then footer.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                if(StickyHeader != null)
                {
                    yield return StickyHeader;
                }
                var baseLogicalChildren = base.LogicalChildren;
                if (baseLogicalChildren != null)
                {
                    while (baseLogicalChildren.MoveNext())
                    {
                        yield return baseLogicalChildren.Current;
                    }
                }
                if(StickyFooter != null)
                {
                    yield return StickyFooter;
                }
            }
        }

        /// <summary>
        /// Resolved in OnApplyTemplate; each stays null when the template lacks the part or it has
        /// another type, because of the as casts.
        /// </summary>
        private StingyDecorator _stickyHeaderContainer;
        private StingyDecorator _stickyFooterContainer;
        private StackPanel _stickyTopPanel;
        private StackPanel _stickyBottomPanel;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _stickyHeaderContainer = GetTemplateChild("PART_StickyHeaderContainer") as StingyDecorator;
            _stickyFooterContainer = GetTemplateChild("PART_StickyFooterContainer") as StingyDecorator;
            _stickyTopPanel = GetTemplateChild("PART_StickyTopPanel") as StackPanel;
            _stickyBottomPanel = GetTemplateChild("PART_StickyBottomPanel") as StackPanel;
            if(_stickyHeaderContainer != null)
            {
                // A change in the container's ActuallyDesiredHeight re-runs AdjustContentMargin,
                // so the content's top and bottom margins follow the header and footer heights.
                _stickyHeaderContainer.ActuallyDesiredHeightChanged += (o, e) =>
                {
                    AdjustContentMargin();
                };
            }
            if (_stickyFooterContainer != null)
            {
                _stickyFooterContainer.ActuallyDesiredHeightChanged += (o, e) =>
                {
                    AdjustContentMargin();
                };
            }
        }

        /// <summary>
        /// Keeps the content's left and right margins and replaces top and bottom with the
        /// containers' ActuallyDesiredHeight, 0 for a missing part; it does nothing unless the
        /// content is a FrameworkElement and a header or footer is set. Example: header container
        /// 40, footer container 0 gives margin (left, 40, right, 0).
        /// </summary>
        private void AdjustContentMargin()
        {
            var content = Content as FrameworkElement;
            if(content != null && (StickyHeader != null || StickyFooter != null))
            {
                content.Margin = new Thickness(
                    content.Margin.Left,
                    _stickyHeaderContainer?.ActuallyDesiredHeight ?? 0,
                    content.Margin.Right,
                    _stickyFooterContainer?.ActuallyDesiredHeight ?? 0
                );
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // New content gets the current header and footer spacing at once instead of waiting
            // for the next height change.
            AdjustContentMargin();
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            // Sticky work runs only when the vertical offset, extent or viewport height changed; a
            // purely horizontal scroll only refreshes the bindable offsets below.
            if((Math.Abs(e.VerticalChange) > 0 || Math.Abs(e.ExtentHeightChange) > 0) || Math.Abs(e.ViewportHeightChange) > 0)
            {
                if(_stickyHeaderContainer != null)
                {
                    // The header container gets how far the content has scrolled up, the footer
                    // container how much still lies below the viewport, clamped at 0. Example:
                    // extent 1000, viewport 400, offset 300 gives 300 for both.
                    _stickyHeaderContainer.SpaceTakenAway = e.VerticalOffset;
                }
                if(_stickyFooterContainer != null)
                {
                    _stickyFooterContainer.SpaceTakenAway = Math.Max(0, e.ExtentHeight - e.ViewportHeight - e.VerticalOffset);
                }
                // The 1.0 tolerance absorbs fractional offsets: with extent 1000 and viewport 400,
                // an offset of 599.5 leaves 0.5 and already counts as bottom.
                IsScrolledToBottom = e.ExtentHeight - e.ViewportHeight - e.VerticalOffset < 1.0;
                IsScrolledToTop = e.VerticalOffset < 1.0;
                UpdateStickyItems(e.ViewportHeight);
            }
            // SetCurrentValue changes the values without removing a binding on them; the raised
            // flag makes the change callbacks skip their ScrollTo calls while the viewer reports
            // its own position.
            if(!_ignoreBindableOffsetChange)
            {
                _ignoreBindableOffsetChange = true;
                SetCurrentValue(BindableVerticalOffsetProperty, VerticalOffset);
                SetCurrentValue(BindableHorizontalOffsetProperty, HorizontalOffset);
                _ignoreBindableOffsetChange = false;
            }
        }

        /// <summary>
        /// Raised only for the synchronous span of a write in either direction, so OnScrollChanged
        /// and the offset change callbacks do not re-trigger each other.
        /// </summary>
        private bool _ignoreBindableOffsetChange = false;

        private static void BindableHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdvancedScrollViewer scroller = (AdvancedScrollViewer)d;
            // Scrolling is requested only when the new value did not come from OnScrollChanged.
            if(!scroller._ignoreBindableOffsetChange)
            {
                scroller._ignoreBindableOffsetChange = true;
                scroller.ScrollToHorizontalOffset(scroller.BindableHorizontalOffset);
                scroller._ignoreBindableOffsetChange = false;
            }
        }

        private static void BindableVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AdvancedScrollViewer scroller = (AdvancedScrollViewer)d;
            if (!scroller._ignoreBindableOffsetChange)
            {
                scroller._ignoreBindableOffsetChange = true;
                scroller.ScrollToVerticalOffset(scroller.BindableVerticalOffset);
                scroller._ignoreBindableOffsetChange = false;
            }
        }

        /// <summary>
        /// With cascading on, walks from the event source up through enclosing scroll viewers until
        /// reaching this one. If any still has at least 1.0 of room in the wheel direction (below
        /// for negative Delta, above for positive), the event is left alone; otherwise this viewer
        /// scrolls one wheel step and marks it handled. Example: Delta -120, inner extent 500,
        /// viewport 200, offset 300 leaves 0, so this viewer scrolls down.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (IsMouseWheelCascading && !e.Handled)
            {
                var shouldOverride = false;
                var scroller = VisualTreeTools.GetVisualParent<ScrollViewer>(e.OriginalSource as DependencyObject, false);
                while (scroller != null && scroller != this)
                {
                    if ((e.Delta < 0 && scroller.ExtentHeight- scroller.ViewportHeight - scroller.VerticalOffset >= 1) || (e.Delta > 0 && scroller.VerticalOffset >= 1))
                    {
                        shouldOverride = true;
                        break;
                    }
                    scroller = VisualTreeTools.GetVisualParent<ScrollViewer>(scroller, false);
                }
                if (!shouldOverride)
                {
                    // A Delta of zero takes the else branch and scrolls up.
                    if (e.Delta < 0)
                    {
                        ScrollInfo?.MouseWheelDown();
                    }
                    else
                    {
                        ScrollInfo?.MouseWheelUp();
                    }
                    e.Handled = true;
                }
            }
            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// Kept in registration order; UpdateStickyItems stacks top-docked items in this order and
        /// also keeps the bottom panel in this order.
        /// </summary>
        private readonly List<StickyItemInScrollViewer> _stickyItems = new List<StickyItemInScrollViewer>();
        internal void AddStickyItem(StickyItemInScrollViewer item)
        {
            _stickyItems.Add(item);
            UpdateStickyItems(ViewportHeight);
        }

        /// <summary>
        /// Takes the item's placeholder out of whichever sticky panel holds it and clears its state
        /// before dropping it from the list, so no VisualChildTarget is left in a panel for a
        /// removed item.
        /// </summary>
        internal void RemoveStickyItem(StickyItemInScrollViewer item)
        {
            if(item.Target != null)
            {
                item.IsAtTarget = false;
                if (_stickyTopPanel != null && item.Target.Parent == _stickyTopPanel)
                {
                    _stickyTopPanel.Children.Remove(item.Target);
                }
                if (_stickyBottomPanel != null && item.Target.Parent == _stickyBottomPanel)
                {
                    _stickyBottomPanel.Children.Remove(item.Target);
                }
                item.Target = null;
            }
            _stickyItems.Remove(item);
        }

        /// <summary>
        /// Two passes. The first, in list order, docks at the top each item whose top edge in this
        /// viewer's coordinates lies above the space already claimed, starting at
        /// StickyHeaderMinHeight and growing by each docked item's height; the second, in reverse,
        /// does the same against the viewport bottom for the rest. Example: min 0, A at -5 and 30
        /// high docks (claim 30), B at 20 docks (claim 30 + 40 = 70), C at 80 stays.
        /// </summary>
        private void UpdateStickyItems(double viewportHeight)
        {
            double requiredHeaderSpace = StickyHeaderMinHeight;
            for (int n = 0; n < _stickyItems.Count; ++n)
            {
                var topPosition = _stickyItems[n].TranslatePoint(new Point(0, 0), this).Y;
                if (topPosition < requiredHeaderSpace)
                {
                    _stickyItems[n].IsDockedAtTop = true;
                    _stickyItems[n].IsDockedAtBottom = false;
                    if (!_stickyItems[n].IsAtTarget)
                    {
                        _stickyItems[n].Target = new VisualChildTarget();
                        _stickyTopPanel.Children.Add(_stickyItems[n].Target);
                        _stickyItems[n].IsAtTarget = true;
                    }
                    else if (_stickyItems[n].Target.Parent == _stickyBottomPanel)
                    {
                        // An item docked at the bottom that now crosses the top moves its existing
                        // placeholder across panels instead of getting a new one.
                        _stickyBottomPanel.Children.Remove(_stickyItems[n].Target);
                        _stickyTopPanel.Children.Add(_stickyItems[n].Target);
                    }
                    requiredHeaderSpace += _stickyItems[n].ActualHeight;
                }
                else
                {
                    _stickyItems[n].IsDockedAtTop = false;
                    // Only a placeholder in the top panel is dropped here; one in the bottom panel
                    // is left for the second pass to judge.
                    if (_stickyItems[n].IsAtTarget && _stickyItems[n].Target.Parent == _stickyTopPanel)
                    {
                        _stickyItems[n].IsAtTarget = false;
                        _stickyTopPanel.Children.Remove(_stickyItems[n].Target);
                        _stickyItems[n].Target = null;
                    }
                }
            }
            // The footer pass starts afresh from StickyFooterMinHeight and skips top-docked items,
            // so no item docks at both ends.
            var requiredFooterSpace = StickyFooterMinHeight;
            for(int n=_stickyItems.Count - 1; n >= 0; --n)
            {
                if(_stickyItems[n].IsDockedAtTop)
                {
                    continue;
                }
                // Bottom edge in this viewer's coordinates, compared with the lowest line not yet
                // claimed by the footer. Example: viewport 400, nothing claimed, an item ending at
                // 420 docks.
                var endPosition = _stickyItems[n].TranslatePoint(new Point(0, _stickyItems[n].ActualHeight), this).Y;
                if (endPosition > (viewportHeight - requiredFooterSpace))
                {
                    _stickyItems[n].IsDockedAtBottom = true;
                    if (!_stickyItems[n].IsAtTarget)
                    {
                        _stickyItems[n].Target = new VisualChildTarget();
                        // Inserting at index 0 while walking backwards leaves the bottom panel in
                        // list order.
                        _stickyBottomPanel.Children.Insert(0, _stickyItems[n].Target);
                        _stickyItems[n].IsAtTarget = true;
                    }
                    requiredFooterSpace += _stickyItems[n].ActualHeight;
                }
                else
                {
                    _stickyItems[n].IsDockedAtBottom = false;
                    // A placeholder reaching this branch sits in the bottom panel, since the first
                    // pass cleared top-panel ones for items not docked at top.
                    if (_stickyItems[n].IsAtTarget)
                    {
                        _stickyItems[n].IsAtTarget = false;
                        _stickyBottomPanel.Children.Remove(_stickyItems[n].Target);
                        _stickyItems[n].Target = null;
                    }
                }
            }
        }
    }
}
