/*
 * Flattens a bound source collection into one observable list where each group appears as a
 * GroupHeader followed by its items. Items can be sorted by an item property, and groups can be
 * ordered by a group sort property. FillChildren rebuilds the whole list when a new collection is
 * reported by the watcher, when GroupDescription, SortDescription or the group's sort descriptions
 * change, and when a header is expanded or collapsed. Add, remove, replace and move notifications,
 * and changes of the grouping or sort property on an item, are patched into the list in place.
 * Headers are cached by group name across rebuilds, and each header's Count covers all its items,
 * including those hidden while it is collapsed. Consumers bind to Items, a read-only wrapper over
 * the internal list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using x.common.Net.Extensions;
using x.common.Net.Tools;
using x.common.WPF.Collections;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Grouping
{
    public class FlatGroupedItemsSource : Freezable
    {
        /// <summary>
        /// Header cache keyed by group name. It outlives rebuilds and outlives headers whose Count
        /// falls to zero, so a group that reappears keeps its IsExpanded state and gets
        /// InitializeGroupHeader only once.
        /// </summary>
        private Dictionary<object, GroupHeader> _groupHeaders = new Dictionary<object, GroupHeader>();
        // Stands in for a null group name as the dictionary key.
        private static readonly object NullGroupKey = new object();
        /// <summary>
        /// The flattened list itself; only this class modifies it, and Items exposes it read-only.
        /// </summary>
        private readonly DeferableObservableCollection<object> _items;
        /// <summary>
        /// Its three events are wired in the constructor to the rebuild handler and to the
        /// incremental handlers.
        /// </summary>
        private DeepObservableCollectionWatcher _watcher = new DeepObservableCollectionWatcher();
        /// <summary>
        /// Watches the SortDescriptions of a PropertyGroupDescription, so editing the group
        /// ordering triggers a rebuild.
        /// </summary>
        private ObservableCollectionWatcher _sortDescriptionOfGroupDescriptionWatcher = new ObservableCollectionWatcher();
        //Used for optimal sort calls
        private Type _lastSortType = null;
        /// <summary>
        /// One-entry cache of the reflected sort property for the last item type seen; it is
        /// refreshed when the type or the property name changes. On the first lookup _lastSortType
        /// is still null, so the type comparison short-circuits before the null PropertyInfo is
        /// read.
        /// </summary>
        private PropertyInfo _lastSortPropertyInfo = null;
        private Type _lastGroupSortType = null;
        /// <summary>
        /// The same one-entry cache for the group sort property, which is read from group names
        /// rather than from items.
        /// </summary>
        private PropertyInfo _lastGroupSortPropertyInfo = null;
       
        public FlatGroupedItemsSource()
        {
            _watcher.CollectionChanged += OnCollectionChanged;
            _watcher.CollectionContentChanged += OnCollectionContentChanged;
            _watcher.ItemPropertyChanged += OnItemPropertyChanged;
            _sortDescriptionOfGroupDescriptionWatcher.CollectionContentChanged += OnSortDescriptionOfGroupDescriptionChanged;
            _items = new DeferableObservableCollection<object>();
            // Items wraps _items, so consumers see every change made below but cannot modify the
            // list.
            Items = new TolerantReadOnlyObservableCollection<object, DeferableObservableCollection<object>>(_items);

        }
        public IEnumerable Source
        {
            get { return (IEnumerable)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(FlatGroupedItemsSource), new PropertyMetadata(null, SourceChanged));

        public TolerantReadOnlyObservableCollection<object, DeferableObservableCollection<object>> Items { get; }

        public event Action<GroupHeader> InitializeGroupHeader;

        public GroupDescription GroupDescription
        {
            get { return (GroupDescription)GetValue(GroupDescriptionProperty); }
            set { SetValue(GroupDescriptionProperty, value); }
        }

        public SortDescription? SortDescription
        {
            get { return (SortDescription?)GetValue(SortDescriptionProperty); }
            set { SetValue(SortDescriptionProperty, value); }
        }

        public static readonly DependencyProperty GroupDescriptionProperty =
            DependencyProperty.Register("GroupDescription", typeof(GroupDescription), typeof(FlatGroupedItemsSource), new PropertyMetadata(null, OnGroupDescriptionChanged));

        public static readonly DependencyProperty SortDescriptionProperty =
           DependencyProperty.Register("SortDescription", typeof(SortDescription?), typeof(FlatGroupedItemsSource), new PropertyMetadata(null, OnSortDescriptionChanged));

        protected override Freezable CreateInstanceCore()
        {
            return new FlatGroupedItemsSource();
        }

        private static void OnGroupDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = (FlatGroupedItemsSource)d;

            //Remove handler for oldGroupDescription
            if (e.OldValue is INotifyPropertyChanged oldNotifier)
                oldNotifier.PropertyChanged -= source.OnGroupDescriptionPropertyChanged;

            //Add handler for newGroupDescription
            if (e.NewValue is PropertyGroupDescription newValue)
            {
                ((INotifyPropertyChanged)newValue).PropertyChanged += source.OnGroupDescriptionPropertyChanged;
                // Only a PropertyGroupDescription is subscribed and has its SortDescriptions
                // watched; for any other description type the watcher is cleared.
                source._sortDescriptionOfGroupDescriptionWatcher.CurrentCollection = newValue.SortDescriptions;
            }

            else
                source._sortDescriptionOfGroupDescriptionWatcher.CurrentCollection = null;

              // A rebuild follows every group description change, including a change to null,
              // which yields an ungrouped list.
              source.UpdateAll();
        }

        private void OnGroupDescriptionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the grouping property needs a rebuild; other property changes on
            // the description are ignored.
            if (e.PropertyName == "PropertyName")
                UpdateAll();
        }

        private void OnSortDescriptionOfGroupDescriptionChanged(INotifyCollectionChanged arg1, NotifyCollectionChangedEventArgs arg2)
        {
            UpdateAll();
        }

        private static void OnSortDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FlatGroupedItemsSource)d).UpdateAll();
        }

        private void UpdateAll()
        {
            FillChildren(Source);
        }

        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FlatGroupedItemsSource)d).ItemsSourceChanged(e);
             
        }

        private void ItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            // The list is not rebuilt here; the rebuild happens in OnCollectionChanged, which the
            // constructor subscribed to the watcher. A value that is not IEnumerable is handed on
            // as null.
            _watcher.CurrentCollection = e.NewValue as IEnumerable;
        }

        /// <summary>
        /// Rebuilds the whole list: items are optionally sorted, then either copied as they are or
        /// grouped, the groups ordered and each emitted as its header followed by its items, and
        /// the result replaces _items in one SetCollection call. Example: items in groups X, X, Y
        /// with Y collapsed give [header X, x1, x2, header Y], with X.Count 2 and Y.Count 1.
        /// </summary>
        private void FillChildren(IEnumerable enumerable)
        {
            if (enumerable == null)
            {
                _items.Clear();
                return;
            }

            var sourcesSorted = enumerable.Cast<object>() as IEnumerable<object>;

            // OrderBy is stable, so items with equal keys keep their Source order.
            if (SortDescription is SortDescription desc)
            {
                if (desc.Direction == ListSortDirection.Ascending)
                    sourcesSorted = sourcesSorted.OrderBy(GetSortKey);
                else
                    sourcesSorted = sourcesSorted.OrderByDescending(GetSortKey);
            }

            // Every cached header is reset, including those whose group no longer occurs. This
            // makes counts reflect only this pass and keeps stale headers from being treated as
            // visible by InsertGroupHeader later.
            foreach (var grHeader in _groupHeaders.Values)
            {
                grHeader.Count = 0;
            }

            ObservableCollection<object> collection;
            if (GroupDescription == null)
                collection = new ObservableCollection<object>(sourcesSorted);
            else
            {
                collection = new ObservableCollection<object>();

                var uiCultureInfo = CultureInfo.CurrentCulture;
                // GroupBy keeps the first-seen order of groups and the item order within each
                // group, so sorted items stay sorted inside their group.
                var groups = sourcesSorted.GroupBy(s => GroupDescription.GroupNameFromItem(s, 0, uiCultureInfo));

                // At most one group sort description is supported, here and in InsertGroupHeader.
                // GroupBy is lazy, so nothing has been grouped yet when this throws.
                if (GroupDescription.SortDescriptions.Count > 1)
                    throw new InvalidOperationException("There may be no more than one SortDescription for the groups");

                // With one group sort description, groups are ordered by that property read from
                // the group name via GetGroupSortKey. Without one, they are ordered by the name
                // itself using the default comparer.
                if (GroupDescription.SortDescriptions.Count == 1)
                { 
                    if (GroupDescription.SortDescriptions[0].Direction ==  ListSortDirection.Ascending)
                        groups = groups.OrderBy(g => GetGroupSortKey(g.Key));
                    else
                        groups = groups.OrderByDescending(g => GetGroupSortKey(g.Key));
                }
                else
                    groups = groups.OrderBy(g => g.Key);

                foreach (var group in groups)
                {
                    var groupHeader = FindOrAddGroupHeaderInCache(group.Key);
                    collection.Add(groupHeader);
                    var count = 0;
                    foreach (var child in group)
                    {
                        // Items of a collapsed group are counted but not added, so the header
                        // still shows the full count.
                        if (groupHeader.IsExpanded)
                            collection.Add(child);
                        count++;
                    }

                    groupHeader.Count = count;
                }

            }
            _items.SetCollection(collection);
        }

        /// <summary>
        /// Returns the cached header for a group name, creating it on first use; null names are
        /// stored under NullGroupKey because Dictionary rejects null keys. A new header gets
        /// InitializeGroupHeader once and is subscribed so that expanding or collapsing it rebuilds
        /// the list.
        /// </summary>
        private GroupHeader FindOrAddGroupHeaderInCache(object name)
        {
            if (_groupHeaders.TryGetValue(name ?? NullGroupKey, out GroupHeader group) == false)
            {
                group = new GroupHeader(name);
                InitializeGroupHeader?.Invoke(group);
                group.IsExpandedChanged += OnGroupHeaderExpandCollapse;
                _groupHeaders[name ?? NullGroupKey] = group;
            }
            return group;
        }

        private void OnGroupHeaderExpandCollapse(bool isExpanded)
        {
            UpdateAll();
        }

        /// <summary>
        /// Reads the SortDescription property from an item through the cached reflection lookup; a
        /// null item or an empty property name gives null. It is only reached while SortDescription
        /// has a value.
        /// </summary>
        private object GetSortKey(object arg)
        {
            string propertyName = SortDescription.Value.PropertyName;
            if (arg == null || string.IsNullOrEmpty(propertyName))
                return null;

            var item1Type = arg.GetType();

            if (_lastSortType != item1Type || _lastSortPropertyInfo.Name != propertyName)
            {
                _lastSortType = item1Type;
                _lastSortPropertyInfo = item1Type.GetProperty(propertyName);
            }
            return _lastSortPropertyInfo.GetValue(arg);
            
        }

        /// <summary>
        /// Works like GetSortKey but for group names. With a null name or an empty property name
        /// the name itself is returned, so groups then order by name.
        /// </summary>
        private object GetGroupSortKey(object arg)
        {
            string propertyName = GroupDescription.SortDescriptions[0].PropertyName;
            if (arg == null || string.IsNullOrEmpty(propertyName))
                return arg;

            var item1Type = arg.GetType();

            if (_lastGroupSortType != item1Type || _lastGroupSortPropertyInfo.Name != propertyName)
            {
                _lastGroupSortType = item1Type;
                _lastGroupSortPropertyInfo = item1Type.GetProperty(propertyName);
            }
            return _lastGroupSortPropertyInfo.GetValue(arg);

        }

        private Comparer _comparer;

        /// <summary>
        /// Compares items by sort key with the default comparer and negates the result for
        /// descending order. Example: keys 3 and 5 compare to a negative value; with Descending the
        /// result turns positive, so 5 goes first.
        /// </summary>
        private int CompareItems(object item1, object item2)
        {
            if (_comparer == null)
                _comparer = Comparer.Default;
            
            var compare = _comparer.Compare(GetSortKey(item1), GetSortKey(item2));
            return SortDescription.Value.Direction == ListSortDirection.Ascending ? compare : -compare;
        }

        private void OnItemPropertyChanged(INotifyPropertyChanged sender, PropertyChangedEventArgs args)
        {
            // A matching item is removed and inserted again at the position its new value
            // requires.
            if (args.PropertyName == (GroupDescription as PropertyGroupDescription)?.PropertyName ||
                (args.PropertyName == SortDescription?.PropertyName))
            {
                // Only check for change in groups if the property in the group or sort description can be related to the property that has changed
                // This is essential, because OnItemPropertyChanged will also be called if a property of a group header is changed,
                // so the GroupDescription can not be used in any case
                // An item hidden in a collapsed group cannot be traced to its former group, so
                // the list is rebuilt.
                if (GroupDescription != null && _items.IndexOf(sender) == -1)
                {
                    UpdateAll();
                    return;
                }
                // Removing first also decrements the old group's count and drops its header when
                // it empties, so OnAdd can then place the item as if it were new.
                OnRemove(sender);
                if (GroupDescription == null)
                {
                    // No grouping, just insert sorted
                    _items.Insert(sender, CompareItems);
                }
                else
                {
                    OnAdd(sender);
                }
            }
         }

        /// <summary>
        /// The watcher reported a different collection, so the list is rebuilt from it.
        /// </summary>
        private void OnCollectionChanged(DeepObservableCollectionWatcher source, ValueChangedEventArgs<IEnumerable> arg)
        {
            FillChildren(arg.NewValue);
        }

        private void OnCollectionContentChanged(INotifyCollectionChanged source, NotifyCollectionChangedEventArgs args)
        {
            try
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Remove:
                        OnRemove(args);
                        break;
                    case NotifyCollectionChangedAction.Add:
                        OnAdd(args);
                        break;
                    case NotifyCollectionChangedAction.Replace:  // there seems to be a big bug in WPF, it doesn't give a move, but a replace, but the OldItems contains itself at the wrong place :-(
                        OnRemove(args);
                        OnAdd(args);
                        break;
                    case NotifyCollectionChangedAction.Move:
                        if (!SortDescription.HasValue)
                            OnMoveUnsorted(args);
                        else
                        {
                        }
                        break;
                    default:
                        // In any other case, just update all
                        UpdateAll();
                        break;
                }
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Fehler bei OnCollectionContentChanged in FlatGroupedItemsSource: " + e); 
                // Any failure on the incremental path falls back to a full rebuild, which restores
                // a consistent list.
                UpdateAll();
            }
        }

        /// <summary>
        /// Adds each new item. Without grouping or sorting the list mirrors Source one to one, so
        /// Source indexes are used directly. Example: two items added at NewStartingIndex 4 go to
        /// positions 4 and 5.
        /// </summary>
        private void OnAdd(NotifyCollectionChangedEventArgs args)
        {
            var index = 0;
            foreach (var newItem in args.NewItems)
            {
                if (GroupDescription == null)
                {
                    if (SortDescription == null)
                    {
                        // Insert unsorted
                        _items.Insert(args.NewStartingIndex + index, newItem);
                    }
                    else
                    {
                        // Insert sorted
                        _items.Insert(newItem, CompareItems);
                    }
                }
                else
                {
                    OnAdd(newItem);
                }

                index++;
            }
        }

        /// <summary>
        /// Adds one item under its group. A header with Count zero is not in the list, either
        /// because it is new or because it was removed when it emptied, so the header is first
        /// inserted at its group position with the item right after it. Otherwise the item goes
        /// after its nearest same-group predecessor in Source, or into its sorted place within the
        /// group. Items of a collapsed group only raise Count.
        /// </summary>
        private void OnAdd(object item)
        {
            var name = GroupDescription.GroupNameFromItem(item, 0, CultureInfo.CurrentCulture);
            var header = FindOrAddGroupHeaderInCache(name);
            if (header.Count == 0)
            {
                var index = InsertGroupHeader(header);
                // Count is raised only after InsertGroupHeader, which takes visible headers as
                // those with Count above zero and adds this one explicitly.
                header.Count++;
                if (header.IsExpanded)
                    _items.Insert(index + 1, item);
            }
            else
            {
                header.Count++;
                if (header.IsExpanded)
                {
                    if (SortDescription == null)
                    {
                        // Find preceding item of the same group in Source; if there is none, insert right after the group header
                        var previousItemFromSameGroupInSource = GetPreviousItemFromSameGroupInSource(item, name);

                        var indexOfPreviousItemFromSameGroupInSource = previousItemFromSameGroupInSource == null ? -1 : _items.IndexOf(previousItemFromSameGroupInSource);
                        _items.Insert(indexOfPreviousItemFromSameGroupInSource == -1 ? _items.IndexOf(header) + 1 : indexOfPreviousItemFromSameGroupInSource + 1, item);
                    }
                    else
                    {
                        // Just insert sorted
                        var indexOfGroupHeader = _items.IndexOf(header);
                        // Example: in [header X, x1, x2, header Y, y1] with X at 0, GetEndOfGroup
                        // gives 2, so the sorted insert is limited to indexes 1 to 2.
                        var endOfGroup = GetEndOfGroup(indexOfGroupHeader);

                        _items.Insert(item, CompareItems, indexOfGroupHeader + 1, endOfGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Reorders moved items so the unsorted list follows Source. Each item is taken out and put
        /// back after the nearest preceding item of its group in Source; without such an item it
        /// goes right after its header, or to index 0 when there is no grouping. Items not in the
        /// list, such as those hidden in a collapsed group, are skipped.
        /// </summary>
        private void OnMoveUnsorted(NotifyCollectionChangedEventArgs args)
        {
            foreach (var movedItem in args.NewItems)
            {
                var oldIndex = _items.IndexOf(movedItem);
                if (oldIndex > -1)
                {
                    var name = GroupDescription?.GroupNameFromItem(movedItem, 0, CultureInfo.CurrentCulture);
                    _items.RemoveAt(oldIndex);

                    // Find preceding item of the same group in Source; if there is none, insert right after the group header
                    var previousItemFromSameGroupInSource = GetPreviousItemFromSameGroupInSource(movedItem, name);

                    var indexOfPreviousItemFromSameGroupInSource =
                        previousItemFromSameGroupInSource == null ? -1 : _items.IndexOf(previousItemFromSameGroupInSource);
                    if (indexOfPreviousItemFromSameGroupInSource == -1)
                    {
                        if (GroupDescription != null && _groupHeaders.TryGetValue(name ?? NullGroupKey, out var header))
                        {
                            // Under a collapsed header the item stays out of the list.
                            if (header.IsExpanded)
                                _items.Insert(_items.IndexOf(header) + 1, movedItem);
                        }
                        else
                            _items.Insert(0, movedItem);
                    }
                    else
                        _items.Insert(indexOfPreviousItemFromSameGroupInSource + 1, movedItem);
                }
            }
        }

        private void OnRemove(NotifyCollectionChangedEventArgs args)
        {
            foreach (var oldItem in args.OldItems)
            {
                OnRemove(oldItem);
            }
        }

        /// <summary>
        /// Removes one item and decrements its group's count, taking the nearest header above the
        /// item as its group. A header that reaches zero leaves the list but stays in the cache.
        /// Without grouping no header is found, so only the item is removed.
        /// </summary>
        private void OnRemove(object item)
        {
            var index = _items.IndexOf(item);

            GroupHeader header = null;
            if (index != -1)
            {
                header = GetGroupFromIndex(index - 1);
                _items.RemoveAt(index);
            }
            else if (GroupDescription != null)
            {
                // The item is not in the list, but there might be the case that the item is currently not loaded, but is contained in the group, and has to be decremented
                if (_groupHeaders.TryGetValue(GroupDescription.GroupNameFromItem(item, 0, CultureInfo.CurrentCulture) ?? NullGroupKey, out var hdr) && hdr.IsExpanded == false && hdr.Count > 0)
                    header = hdr;
            }

            if (header != null)
            {
                header.Count--;
                if (header.Count == 0)
                    _items.Remove(header);
            }
        }

        /// <summary>
        /// Inserts a header that is not yet in the list before the next visible group in group
        /// order, or at the end when it sorts last, and returns its index. Example: with visible
        /// groups A and C and no group sort, B sorts between them and is inserted at the current
        /// index of C's header.
        /// </summary>
        private int InsertGroupHeader(GroupHeader groupHeader)
        {
            if (GroupDescription.SortDescriptions.Count > 1)
                throw new InvalidOperationException("There may be no more than one SortDescription for the groups");

            // Only headers with items are in the list; the new one still has Count zero and is
            // appended by And.
            var groups = _groupHeaders.Values.Where(g => g.Count > 0).And(groupHeader);

            if (GroupDescription.SortDescriptions.Count == 1)
            {
                if (GroupDescription.SortDescriptions[0].Direction ==  ListSortDirection.Ascending)
                    groups = groups.OrderBy(g => GetGroupSortKey(g.Name)); 
                else
                    groups = groups.OrderByDescending(g => GetGroupSortKey(g.Name));
            }
            else
                groups = groups.OrderBy(g => g.Name);
            
            var sortedGroups = groups.ToList();

            int index;
            var groupHeaderIndex = sortedGroups.IndexOf(groupHeader);
            if (groupHeaderIndex == sortedGroups.Count - 1)
                index = _items.Count;
            else
                index = _items.IndexOf(sortedGroups[groupHeaderIndex + 1]);

            _items.Insert(index, groupHeader);

            return index;
        }

        /// <summary>
        /// Scans Source linearly up to the item and returns the last earlier item of the same
        /// group; without grouping, that is simply the preceding item. It returns null when no such
        /// item exists, and when the item is not found the scan covers all of Source.
        /// </summary>
        private object GetPreviousItemFromSameGroupInSource(object item, object groupName)
        {
            object lastItemFromGroup = null;
            var uiCultureInfo = CultureInfo.CurrentCulture;
            foreach (var source in Source)
            {
                if (Equals(source, item))
                    break;

                if (GroupDescription == null || Equals(groupName, GroupDescription.GroupNameFromItem(source, 0, uiCultureInfo)))
                    lastItemFromGroup = source;
            }

            return lastItemFromGroup;
        }

        /// <summary>
        /// Walks backwards from the given index to the nearest GroupHeader; it returns null when
        /// none lies above, as in an ungrouped list.
        /// </summary>
        private GroupHeader GetGroupFromIndex(int indexInGroup)
        {
            for (var index = indexInGroup; index >= 0; index--)
            {
                if (_items[index] is GroupHeader groupHeader)
                    return groupHeader;
            }

            // OK, this shouldn't happen
            return null;
        }

        /// <summary>
        /// Returns the index of the last item in the group whose header is at the given index: the
        /// index just before the next header, or the last index when the group comes last.
        /// </summary>
        private int GetEndOfGroup(int indexInGroup)
        {
            for (var index = indexInGroup + 1; index < _items.Count; index++)
            {
                if (_items[index] is GroupHeader _)
                    return index - 1;
            }

            return _items.Count - 1;
        }
    }

}
