using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using x.common.WPF.Animation;
using x.common.WPF.Collections;
using x.common.WPF.Controls.Automation;
using x.common.WPF.Tools;
using x.common.WPF.Commands;
using System;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Lists each group's items in one flat ItemsSource, with each group's header between the
    /// previous group's items and its own, and keeps the headers pinned in top and bottom panels as
    /// they scroll out of view.
    /// </summary>
    public class StickyGroupedListBox : AdvancedListBox
    {
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(nameof(Groups),
            typeof(ObservableCollection<StickyGroup>), typeof(StickyGroupedListBox), new UIPropertyMetadata(null, GroupsChanged));

        private readonly ObservableCollectionWatcher _groupsWatcher = new ObservableCollectionWatcher();

        private CompositeObservableCollection _compositeCollection;
        private StackPanel _stickyTopPanel;
        private StackPanel _stickyBottomPanel;
        private ScrollViewer _scrollViewer;
        private bool _isNormalizeScrollPositionNeededAfterScrolling;
        private bool _hasRecentlyScrolledDown;

        static StickyGroupedListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StickyGroupedListBox),
                new FrameworkPropertyMetadata(typeof(StickyGroupedListBox)));
        }

        public StickyGroupedListBox()
        {
            // SetCurrentValue gives each instance its own collection without overriding a local
            // value or binding set later.
            SetCurrentValue(GroupsProperty, new ObservableCollection<StickyGroup>());

            _groupsWatcher.CollectionChanged += GroupsCollectionChanged;
            _groupsWatcher.CollectionContentChanged += GroupsCollectionContentChanged;

            IsVisibleChanged += OnIsVisibleChanged;
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_scrollViewer != null && IsVisible)
            {
                UpdateStickyItems(_scrollViewer.VerticalOffset);

                // With a single group there is no header that can dock at the bottom, so the
                // second pass after layout is skipped.
                if (Groups != null && Groups.Count > 1)
                {
                    //After showing, the position of the group header seems to sometimes be off, but not update after updating the sticky item.
                    //It the happens, this delay will update the sticky item again after the layout has been finished.
                    Dispatcher.BeginInvoke(new Action(() => UpdateStickyItems(_scrollViewer.VerticalOffset)), DispatcherPriority.Normal);
                }
            }
        }

        public ObservableCollection<StickyGroup> Groups
        {
            get => (ObservableCollection<StickyGroup>)GetValue(GroupsProperty);
            set => SetValue(GroupsProperty, value);
        }

        private static void GroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((StickyGroupedListBox)d)._groupsWatcher.CurrentCollection = (INotifyCollectionChanged)e.NewValue;
        }

        private void GroupsCollectionChanged(ObservableCollectionWatcher watcher, ValueChangedEventArgs<INotifyCollectionChanged> args)
        {
            if (args.OldValue is IEnumerable oldEnumerable)
            {
                foreach (var item in oldEnumerable)
                {
                    // Groups are logical children so that they inherit DataContext and resources
                    // from this list box; they must be detached from the old collection before the
                    // new one is attached.
                    RemoveLogicalChild(item);
                }
            }
            if (args.NewValue is IEnumerable newEnumerable)
            {
                foreach (var item in newEnumerable)
                {
                    AddLogicalChild(item);
                }
            }

            // Whole collection changed, so recreate the ItemsSource
            CreateGroupsList(false);
        }

        private void GroupsCollectionContentChanged(INotifyCollectionChanged collection, NotifyCollectionChangedEventArgs args)
        {
            if (args.OldItems != null)
            {
                foreach (var item in args.OldItems)
                {
                    RemoveLogicalChild(item);
                }
            }
            if (args.NewItems != null)
            {
                foreach (var item in args.NewItems)
                {
                    AddLogicalChild(item);
                }
            }

            // Groups were added or removed, so recreate the ItemsSource and the sticky panels
            CreateGroupsList(false);
        }

        public bool IsContentOverlappingVerticalScrollBar
        {
            get => (bool)GetValue(IsContentOverlappingVerticalScrollBarProperty);
            set => SetValue(IsContentOverlappingVerticalScrollBarProperty, value);
        }
        public static readonly DependencyProperty IsContentOverlappingVerticalScrollBarProperty = DependencyProperty.Register(nameof(IsContentOverlappingVerticalScrollBar), typeof(bool), typeof(StickyGroupedListBox), new UIPropertyMetadata(false));

        internal void GroupItemsSourceChanged()
        {
            CreateGroupsList(true);
        }

        /// <summary>
        /// Adds the groups after the base children so that LogicalChildren matches the
        /// AddLogicalChild calls made when groups are added.
        /// </summary>
        protected override IEnumerator LogicalChildren
        {
            get
            {
                var baseIterator = base.LogicalChildren;
                while (baseIterator != null && baseIterator.MoveNext())
                    yield return baseIterator.Current;

                if (Groups != null)
                {
                    foreach (var group in Groups)
                    {
                        yield return group;
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _stickyTopPanel = GetTemplateChild("PART_StickyTopPanel") as StackPanel;
            _stickyBottomPanel = GetTemplateChild("PART_StickyBottomPanel") as StackPanel;
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;

            if (_scrollViewer != null)
            {
                _scrollViewer.IsMouseCaptureWithinChanged += OnScrollViewerIsMouseCaptureWithinChanged;
            }

            // Groups set before the template was applied have no panel entries yet, so their
            // targets are added here.
            if (Groups != null)
            {
                foreach (var group in Groups)
                {
                    _stickyTopPanel?.Children.Add(group.TopTarget);
                    _stickyBottomPanel?.Children.Add(group.BottomTarget);
                }
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StickyGroupedListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new StickyGroupedListBoxItem { ParentListBox = this };
        }

        private void CreateGroupsList(bool onlyGroupContentChanged)
        {
            // When only the content of existing groups changed, the panels still hold the right
            // targets, so they are not cleared and refilled.
            if (!onlyGroupContentChanged)
            {
                _stickyTopPanel?.Children.Clear();
                _stickyBottomPanel?.Children.Clear();
            }

            if (Groups == null)
            {
                _compositeCollection = null;
            }
            else
            {
                // For n groups there are n item sources and n-1 header slots, giving 2n-1 entries;
                // three groups give indexes 0..4. The first group has no header slot because its
                // header is always shown in the top panel.
                var compositeCollectionArray = new object[Groups.Count == 0 ? 0 : Groups.Count * 2 - 1];
                var canContentHaveChanged = true;
                for (var index = 0; index < Groups.Count; index++)
                {
                    Groups[index].IsFirstGroup = index == 0;

                    // The composite collection can only assume its content is static when one
                    // source is neither observable nor an array and is not marked as never
                    // changing; a single such source turns the flag off for all of them.
                    canContentHaveChanged = canContentHaveChanged
                                            && (!(Groups[index].ItemsSource != null
                                                  && !(Groups[index].ItemsSource is INotifyCollectionChanged)
                                                  && !(Groups[index].ItemsSource is Array))
                                                || Groups[index].ItemsSourceContentIsGuaranteedToNeverChange);
                    if (index > 0)
                    {
                        compositeCollectionArray[index * 2 - 1] = Groups[index]; //StickyGroups: 1, 3, 5, ...
                    }
                    compositeCollectionArray[index * 2] = Groups[index].ItemsSource; //Item sources: 0, 2, 4, ...

                    if (!onlyGroupContentChanged)
                    {
                        _stickyTopPanel?.Children.Add(Groups[index].TopTarget);
                        _stickyBottomPanel?.Children.Add(Groups[index].BottomTarget);
                    }
                }
                _compositeCollection = new CompositeObservableCollection(canContentHaveChanged, compositeCollectionArray);
            }

            ItemsSource = _compositeCollection;
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs args)
        {
            base.OnScrollChanged(args);

            UpdateStickyItems(args.VerticalOffset);

            var scrolledUp = args.VerticalChange < 0;
            var scrolledDown = args.VerticalChange > 0;
            if (scrolledUp || scrolledDown)
            {
                // While the thumb holds mouse capture, normalizing would fight the drag, so the
                // correction waits until capture is released.
                var thumb = _scrollViewer.GetVisualChild<Thumb>();
                if (thumb is { IsMouseCaptureWithin: true })
                {
                    //When the User is dragging the thumb of the ScrollViewer, then this StickyGroupedListBox is jumping around.
                    //This is because there are different items at the 'top' inbetween which may differ in height.
                    //For example at the top of the StickyGroupedListBox there might be an item with a height of 60H, and deeper within
                    //the StickyGroupedListBox is a StickyGroup with a Header that is 10H high.
                    //Now we start scrolling, so at the first position of the scrollbar the @top' will be filled with the 60H high item.
                    //But when scrolling down it should not show an area with 60H high.
                    //So we cannot update yet. But when the user is finished dragging the thumb, we want to update to a position where we are
                    //not showing an area of 60H high. We want to show from the item with 10H height.
                    //That's what this is about.
                    _isNormalizeScrollPositionNeededAfterScrolling = true;
                    _hasRecentlyScrolledDown = scrolledDown;
                }
                else
                {
                    // The offset is truncated to an item index; this relies on the scroll viewer
                    // scrolling by item, so one offset unit is one entry in the composite
                    // collection.
                    NormalizeVerticalOffset((int)args.VerticalOffset, scrolledDown);
                }
            }
        }

        private void OnScrollViewerIsMouseCaptureWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is false)
            {
                if (_isNormalizeScrollPositionNeededAfterScrolling)
                {
                    _isNormalizeScrollPositionNeededAfterScrolling = false;
                    NormalizeVerticalOffset((int)_scrollViewer.VerticalOffset, _hasRecentlyScrolledDown);
                }
            }
        }

        private void NormalizeVerticalOffset(int index, bool scrolledDown)
        {
            // Only when the top item is a group header is the offset moved by one, so the top item
            // is not a header that already shows in the top panel. Scrolling down skips past it,
            // and scrolling up moves back above it.
            if (_compositeCollection != null && index >= 0 && index < _compositeCollection.Count &&
                _compositeCollection[index] is StickyGroup)
            {
                // Deferred so that the scroll is not changed again from inside the ScrollChanged
                // handler.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (scrolledDown)
                    {
                        _scrollViewer.ScrollToVerticalOffset(index + 1);
                    }
                    else
                    {
                        _scrollViewer.ScrollToVerticalOffset(index - 1);
                    }
                }));
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            if (_scrollViewer != null)
            {
                UpdateStickyItems(_scrollViewer.VerticalOffset);
            }
        }

        private void UpdateStickyItems(double verticalOffset)
        {
            if (Groups != null && IsVisible)
            {
                //Step 1: Get y-position of group's target if it's inside the ItemsHost
                //With y (in own pixels) of target inside ItemsHost, we know the height of the part of the StickyGroup
                //that is between the last actual item of the target and the group header of the next group.
                //(The height of all items below the target is already taken into account with we use verticalOffset
                //in the Y-position of the group header of the next group.)
                for (var index = 0; index < Groups.Count; index++)
                {
                    var group = Groups[index];

                    if (index == 0)
                    {
                        // The first group always starts at index 0 and has no header entry in the
                        // collection, so its position is just the negated offset.
                        group.CurrentRelativeIndexInList = -(int)verticalOffset;
                    }
                    else
                    {
                        // For example, a header at collection index 5 with an offset of 3 gives 2,
                        // so it is two rows below the top; a negative value means it has scrolled
                        // out above.
                        group.CurrentRelativeIndexInList = _compositeCollection.IndexOf(group) - (int)verticalOffset;
                    }

                    // The first group counts as outside for Step 1 because it never gets an
                    // in-list target.
                    var outsideVisibleItemsHost = group.CurrentRelativeIndexInList < 0 || index == 0;
                    var targetInList = group.TargetInList;
                    if (!outsideVisibleItemsHost && targetInList is { IsVisible: true })
                    {
                        group.TempYPositionInList =
                            targetInList.TranslatePoint(new Point(0, 0), this).Y;
                    }
                    else
                    {
                        group.TempYPositionInList = double.NaN;
                    }
                }

                //Step 2: Update sticky state of group items.
                //The VerticalOffset is taken on top of the ListBox itself and the height of the sticky header above. However,
                //we do need to have the bottom of the ListBox to know where we are docking items at the bottom. So instead
                //of calculating everything from top to bottom and than from bottom to top, we are calculating from bottom to top
                //and taking into account the change in height.
                //If in a normal situation, the header of TopStickyGroup would be partially cut of at the bottom, we do not move the header
                //of the top group up.
                var bottomCoordinate = ActualHeight;

                for (var index = 0; index < Groups.Count; index++)
                {
                    var group = Groups[index];

                    var headerIsDockedAtBottom = false;
                    var outsideVisibleItemsHost = group.CurrentRelativeIndexInList < 0;
                    var isTopStickyGroup = outsideVisibleItemsHost || index == 0;

                    var headerHeight = 0d;
                    if (group.Header != null)
                    {
                        headerHeight = group.Header.RenderSize.Height;
                    }

                    // NaN means the target was out of view or missing in Step 1, so the header
                    // cannot dock at the bottom.
                    if (!isTopStickyGroup && !double.IsNaN(group.TempYPositionInList)) //Check Step 1.
                    {
                        // A header whose in-list position falls below the space left at the
                        // bottom is docked there; the earlier headers take that space from the
                        // bottom up.
                        headerIsDockedAtBottom = group.TempYPositionInList + headerHeight > bottomCoordinate;
                    }

                    var oldIsScrolledOutOnTopValue = group.IsScrolledOutOnTop;
                    group.SetLocation(headerIsDockedAtBottom, isTopStickyGroup, outsideVisibleItemsHost);

                    if(group.IsDockedAtBottom)
                    {
                        bottomCoordinate -= headerHeight;
                    }

                    // A header that has just moved to the top panel changes the height available
                    // to the list, so it is taken into account here instead of waiting for a
                    // second layout pass.
                    if (!oldIsScrolledOutOnTopValue && group.IsScrolledOutOnTop && group.Header != null)
                    {
                        bottomCoordinate -= headerHeight;
                    }
                    else if (oldIsScrolledOutOnTopValue && !group.IsScrolledOutOnTop && group.Header != null)
                    {
                        bottomCoordinate += headerHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Scrolls by item index, because the header's index in the composite collection is the
        /// offset at which it reaches the top. The first group maps to 0 because it has no header
        /// entry.
        /// </summary>
        internal void ScrollToGroup(StickyGroup stickyGroup, bool animateIfPossible)
        {
            int index;
            if (Groups != null && Groups.Count > 0 && stickyGroup == Groups[0])
            {
                index = 0;
            }
            else
            {
                // Returns -1 if the group is not in the collection.
                index = _compositeCollection.IndexOf(stickyGroup);
            }

            if (animateIfPossible && AnimationManager.Instance.IsUsingAnimations)
            {
                var animation = new DoubleAnimation(VerticalOffset, index, TimeSpan.FromMilliseconds(300))
                {
                    EasingFunction = AnimationManager.SineEase
                };
                // SnapshotAndReplace starts from the current animated value, so a second scroll
                // request during an animation does not jump.
                BeginAnimation(VerticalOffsetProperty, animation, HandoffBehavior.SnapshotAndReplace);
            }
            else
            {
                BeginAnimation(VerticalOffsetProperty, null);
                SetCurrentValue(VerticalOffsetProperty, (double)index);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new StickyGroupedListBoxAutomationPeer(this);
        }
    }
}
