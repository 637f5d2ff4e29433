using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;

namespace x.common.WPF.Collections
{
    /// <summary>
    /// MappingReadOnlyObservableCollection does not implementent a own list,
    /// but will wrap an exising source list.
    /// During is instanciation, all values are read from the
    /// source list and mapped to output values.
    /// In addition to mapping the inital elements, MappingReadOnlyObservableCollection listens 
    /// on the CollectionChanged events of the source collection,
    /// as far the source collection implements INotifyCollectionChanged interface.
    /// During runtime changes of the source collection will be mapped
    /// and will be reported onwards by CollectionChanged event..
    /// </summary>
    /// <typeparam name="TTarget"></typeparam>
    public class MappingReadOnlyObservableCollection<TTarget>
        : INotifyCollectionChanged, INotifyPropertyChanged, IList<TTarget>, IList
        where TTarget : class
    {
        /// <summary>
        /// refference to original list.
        /// </summary>
        private IList _source;

        /// <summary>
        /// delegate which will map int index of original list to TTarget object; 
        /// </summary>
        private Func<int, TTarget> _map;

        /// <summary>
        /// list of mapped items.
        /// </summary>
        private readonly List<TTarget> _mappedItems;

        /// <summary>
        /// This mechanism could be used for an empty list in order to show an empty line e.g. in a menu.
        /// </summary>
        private readonly TTarget _dummyItemForEmptyList;

        /// <summary>
        /// version of collection; which will be incremented whenever there is a change of the collection.
        /// </summary>
        private int _version;

        /// <summary>
        /// count of items shown in this mapped list. (Can differ frm _mappedItems.Count 
        /// in case of _dummyItemForEmptyList is configured.)
        /// </summary>
        private int _count;

        /// <summary>
        /// Visible count: the mapped items, or 1 when the source is empty and a dummy item is set.
        /// For example, an empty source with a dummy gives 1, and three source items give 3. The
        /// setter raises PropertyChanged only on a real change.
        /// </summary>
        public int Count
        {
            get => _count;
            private set
            {
                if (value != _count)
                {
                    _count = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                }
            }
        }

        public bool IsReadOnly => true;

        /// <summary>
        /// Reported as fixed size so IList consumers do not try to add or remove. The contents
        /// still change whenever the source changes.
        /// </summary>
        public bool IsFixedSize => true;

        public object SyncRoot => _source.SyncRoot;

        public bool IsSynchronized => false;

        /// <summary>
        /// enables access to internal list in this package / directory
        /// </summary>
        internal List<TTarget> InternalMappedList => _mappedItems;

        /// <summary>
        /// Not Supported inherited read only access to object [] 
        /// 
        /// Only [int] index overlaod of element access is supported on this.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        }
        /// <summary>
        /// Value of specified object
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TTarget this[int index]
        {
            get
            {
                // if there is no internal item, but a dummy item
                // for empty list, return the dummy item, if index = 0.
                // @NOTE, that Count in empty list case = 1 in order to enable
                // this access to internal dummy item.
                if (index == 0 && _mappedItems.Count == 0 && _dummyItemForEmptyList is not null)
                {
                    return _dummyItemForEmptyList;
                }
                else
                {
                    // Outside 0..Count-1 the List indexer throws ArgumentOutOfRangeException.
                    return _mappedItems[index];
                }
            }
            set => throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// INotifyCollectionChanged  will be reported through this event.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// The map receives a source index, not a source item, so it must read the item from the
        /// source list itself. Without a dummy item, an empty source shows as an empty list.
        /// </summary>
        public MappingReadOnlyObservableCollection(IList sourceList, Func<int, TTarget> map,
            TTarget dummyItemForEmptyList = null)
        {
            _dummyItemForEmptyList = dummyItemForEmptyList;
            _mappedItems = new List<TTarget>(sourceList.Count);
            InitFromSource(sourceList, map);
        }

        private void InitFromSource(IList sourceList, Func<int, TTarget> map)
        {
            _source = sourceList;
            _map = map;
            INotifyCollectionChanged collPropChanged = sourceList as INotifyCollectionChanged;
            if (collPropChanged is not null)
            {
                // CollectionChangedEventManager holds the handler weakly, so the subscription
                // alone does not keep this collection alive from the source.
                CollectionChangedEventManager.AddHandler(collPropChanged, HandleCollectionChanged);
            }

            // Subscribing comes before mapping. Each index is mapped once, in order, so
            // _mappedItems[i] always belongs to source index i.
            for (int i = 0; i < sourceList.Count; i++)
            {
                _mappedItems.Add(map(i));
            }

            int count = sourceList.Count;
            if (count == 0 && _dummyItemForEmptyList is not null)
            {
                // if source is empty, but no dummy is used --> count = 0
                // if source is empty, but dummy is used --> count = 1
                count = 1;
            }
            Count = count;
        }

        /// <summary>
        /// WPF item containers like list box will rely on collection changed events to update their items. 
        /// In more complex scenarios where objects are extensively reused, it can be far more efficient 
        /// (especially in terms of UI virtualization) to change the source collection entirely rather 
        /// than to remove and add many individual items one at a time.
        /// </summary>
        /// <param name="sourceList"></param>
        /// <param name="map"></param>
        public void SetNewSource(IList sourceList, Func<int, TTarget> map)
        {
            // Dropping Count to 0 first means a non-zero new count always raises a Count change,
            // even when it equals the old one.
            Count = 0;
            // The old source is detached before the new one is attached, so changes in the old
            // list no longer reach this collection.
            INotifyCollectionChanged collPropChanged = _source as INotifyCollectionChanged;
            if (collPropChanged is not null)
            {
                CollectionChangedEventManager.RemoveHandler(collPropChanged, HandleCollectionChanged);
            }
            _mappedItems.Clear();
            InitFromSource(sourceList, map);
            // One Reset replaces per-item events. It is raised only after the mapped items and
            // Count are rebuilt, so handlers read the new state.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Mirrors each source change on the mapped list and re-raises it with mapped items. Event
        /// order: dummy Remove (if shown), then the mirrored change, then dummy Add (if the list
        /// became empty).
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            NotifyCollectionChangedEventArgs destArgs = null;

            // UPDATE version of collection will invalidates
            // any enumeration in progress.
            _version++;

            // if there is a dummy object, and both coll are empty
            // remove that dummy object.
            if (_dummyItemForEmptyList is not null &&
                _mappedItems.Count == 0 &&
                args.Action != NotifyCollectionChangedAction.Reset)
            {
                // only if this _mappedItems list is empty
                // there could be (and must be) been an dummy item in it.
                Count = 0;
                // The dummy's removal is reported before the real change, at index 0 where it sat.
                // Listeners therefore never see the dummy next to real items. Reset is excluded
                // because the rebuild below replaces everything anyway.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, _dummyItemForEmptyList, 0));
                // after that, the function will add the real item to the collection
                // with a "Add" Command.
            }

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    destArgs = HandleCollectionChangedAdd(args);
                    break;

                case NotifyCollectionChangedAction.Move:
                    destArgs = HandleCollectionChangedMove(args);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    destArgs = HandleCollectionChangedRemove(args);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    destArgs = HandleCollectionChangedReplace(args);
                    break;

                // Reset and any other action end up here. A Handle* method also returns Reset when
                // the event lacks the indices it needs, so those cases take the full rebuild as
                // well.
                default:
                    // NOTE on Reset a REBUILD of mappedList will be done below. 
                    destArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Reset);
                    break;
            }
            // Rebuild of mapping list (_mappedItems)- if source has been reset.
            if (destArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                // The rebuild calls _map once per current source index. For example, a source of 4
                // items gives 4 mapped items and Count 4.
                int oldCount = _source.Count;
                _mappedItems.Clear();
                _mappedItems.Capacity = _source.Count;
                for (int i = 0; i < _source.Count; i++)
                {
                    _mappedItems.Add(_map(i));
                }
                if (oldCount == 0 && _dummyItemForEmptyList is not null)
                {
                    // in a emptyList mode, Count is 1 if the list have 0 items.
                    oldCount = 1;
                }
                Count = oldCount;
            }
            else
            {
                // all other cases are handled by the above Handle* methods 
                // there is no need to add or remove items from this list (mapped list).
                Count = _source.Count;
            }
            // after all handling above, report CollectionChanged event.
            CollectionChanged?.Invoke(this, destArgs);

            // Skipped on Reset, because the rebuild already set Count to 1 for an empty source and
            // listeners re-read index 0 after a Reset.
            if (destArgs.Action != NotifyCollectionChangedAction.Reset
                && Count == 0 && _dummyItemForEmptyList is not null)
            {
                // if destination list is empty and _dummyItemForEmptyList is present
                // (real) "Add" the dummy object of this list.
                Count = 1;
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, _dummyItemForEmptyList, 0));
            }
        }

        /// <summary>
        /// Falls back to Reset when the start index is unknown or no new items are given. Otherwise
        /// the replaced range starts at OldStartingIndex in both lists.
        /// </summary>
        private NotifyCollectionChangedEventArgs HandleCollectionChangedReplace(
            NotifyCollectionChangedEventArgs args)
        {
            NotifyCollectionChangedEventArgs destArgs = null;
            if (args.OldStartingIndex < 0 || args.NewItems is null
                || (args.OldItems is not null && args.NewItems is null))
            {
                destArgs = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset);
            }
            else
            {
                int index = args.OldStartingIndex;
                // collect old mapped source ojects
                List<TTarget> oldItems = null;
                if (args.OldItems is not null)
                {
                    oldItems = new List<TTarget>(args.OldItems.Count);
                    for (int i = 0; i < args.OldItems.Count; i++)
                    {
                        // Old mapped items must be read before they are overwritten or removed, so
                        // the event can report them.
                        oldItems.Add(_mappedItems[index + i]);
                    }
                }
                // generate new mapped objects
                List<TTarget> items = new List<TTarget>(args.NewItems.Count);
                for (int i = 0; i < args.NewItems.Count; i++)
                {
                    // _map reads the source after the change, so the new mapped items reflect the
                    // new source contents.
                    TTarget item = _map(index + i);
                    items.Add(item);
                }

                // @NOTE if count of replaced items differ in old and new list, insert
                // is used. (like C# List<>.Insert() ) Otherwise, simple assigment.
                if ((args.OldItems?.Count ?? 1) == items.Count)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        _mappedItems[index + i] = items[i];
                    }
                }
                else
                {
                    // remove old items.
                    if (args.OldItems is not null)
                    {
                        _mappedItems.RemoveRange(index, args.OldItems.Count);
                    }
                    else
                    {
                        _mappedItems.RemoveRange(index, args.NewItems.Count);
                    }

                    // add the new items at adequate location.
                    _mappedItems.InsertRange(index, items);
                }
                // The event carries mapped objects, not source objects, at the source's start
                // index, because both lists share the same order.
                destArgs = new NotifyCollectionChangedEventArgs(args.Action,
                    items, oldItems, args.OldStartingIndex);
            }
            return destArgs;
        }

        /// <summary>
        /// Falls back to Reset when the removal index is unknown. Old mapped items are collected
        /// before removal so the event can report them.
        /// </summary>
        private NotifyCollectionChangedEventArgs HandleCollectionChangedRemove(
            NotifyCollectionChangedEventArgs args)
        {
            NotifyCollectionChangedEventArgs destArgs = null;
            if (args.OldStartingIndex < 0)
            {
                destArgs = new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Reset);
            }
            else
            {
                // collect old mapped source ojects
                List<TTarget> oldItems = null;
                if (args.OldItems is not null)
                {
                    oldItems = new List<TTarget>(args.OldItems.Count);
                    for (int i = 0; i < args.OldItems.Count; i++)
                    {
                        oldItems.Add(_mappedItems[args.OldStartingIndex + i]);
                    }
                    // remove old items.
                    _mappedItems.RemoveRange(args.OldStartingIndex, args.OldItems.Count);
                }
                else
                {
                    // Without OldItems, a single item is removed and the event carries no old
                    // items.
                    _mappedItems.RemoveAt(args.OldStartingIndex);
                }


                destArgs = new NotifyCollectionChangedEventArgs(args.Action,
                    oldItems, args.OldStartingIndex);
            }
            return destArgs;
        }

        /// <summary>
        /// Removes the block, then inserts it at NewStartingIndex, which counts positions in the
        /// list after removal. This matches ObservableCollection.Move.
        /// </summary>
        private NotifyCollectionChangedEventArgs HandleCollectionChangedMove(
            NotifyCollectionChangedEventArgs args)
        {
            NotifyCollectionChangedEventArgs destArgs = null;
            if (args.OldStartingIndex < 0 || args.NewStartingIndex < 0)
            {
                destArgs = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset);
            }
            else
            {
                // collect old mapped source ojects
                List<TTarget> oldItems = null;
                if (args.OldItems is not null)
                {
                    oldItems = new List<TTarget>(args.OldItems.Count);
                    for (int i = 0; i < args.OldItems.Count; i++)
                    {
                        oldItems.Add(_mappedItems[args.OldStartingIndex + i]);
                    }
                    _mappedItems.RemoveRange(args.OldStartingIndex, args.OldItems.Count);
                    _mappedItems.InsertRange(args.NewStartingIndex, oldItems);
                }
                else
                {
                    // Without OldItems, a single item is moved and the event carries no items.
                    TTarget oldItem = _mappedItems[args.OldStartingIndex];
                    _mappedItems.RemoveAt(args.OldStartingIndex);
                    _mappedItems.Insert(args.NewStartingIndex, oldItem);
                }

                destArgs = new NotifyCollectionChangedEventArgs(args.Action,
                    oldItems, args.NewStartingIndex, args.OldStartingIndex);
            }
            return destArgs;
        }

        private NotifyCollectionChangedEventArgs HandleCollectionChangedAdd(
            NotifyCollectionChangedEventArgs args)
        {
            NotifyCollectionChangedEventArgs destArgs = null;
            // The source must already hold the new items when it raises Add, because _map reads
            // them by their new indices.
            if (args.NewStartingIndex < 0)
            {
                destArgs = new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset);
            }
            else
            {
                // map item to real source item.
                List<TTarget> items = null;
                if (args.NewItems is not null)
                {
                    items = new List<TTarget>(args.NewItems.Count);
                    for (int i = 0; i < args.NewItems.Count; i++)
                    {
                        TTarget item = _map(args.NewStartingIndex + i);
                        items.Add(item);
                    }
                    _mappedItems.InsertRange(args.NewStartingIndex, items);
                }
                else
                {
                    // Without NewItems, a single item is assumed and the event carries no items.
                    TTarget item = _map(args.NewStartingIndex);
                    _mappedItems.Insert(args.NewStartingIndex, item);
                }

                destArgs = new NotifyCollectionChangedEventArgs(args.Action,
                    items, args.NewStartingIndex);
            }
            return destArgs;
        }

        /// <summary>
        /// Returns the index of the specified item in the list.
        /// </summary>
        /// <param name="item">Item to be found.</param>
        /// <returns>Index of the specified item, or -1 if item is not in the list.</returns>
        public int IndexOf(TTarget item)
        {
            // Compares by reference, not Equals. It walks Count, so a shown dummy is found at
            // index 0.
            for (int count = Count, i = 0; i < count; i++)
            {
                if (Object.ReferenceEquals(this[i], item))
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, TTarget item) =>
            throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        public void RemoveAt(int index) =>
            throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        public void Add(TTarget item) =>
          throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        public void Clear() => throw new NotSupportedException("Die Collection ist schreibgeschützt.");
        public bool Contains(TTarget item) => IndexOf(item) > -1;

        public void CopyTo(TTarget[] array, int arrayIndex)
        {
            // When the dummy is shown, it is written at arrayIndex, so the array needs room for
            // Count items from that position.
            _mappedItems.CopyTo(array, arrayIndex);
            if (_mappedItems.Count == 0 && _dummyItemForEmptyList is not null)
            {
                array[arrayIndex] = _dummyItemForEmptyList;
            }
        }

        public bool Remove(TTarget item) =>
            throw new NotSupportedException("Die Collection ist schreibgeschützt.");

        public IEnumerator<TTarget> GetEnumerator()
        {
            // The version and count are captured at the start. Any source change before the next
            // item is yielded throws, and a change after the last item goes unnoticed.
            int version = _version;

            int count = _count;
            for (int i = 0; i < count; i++)
            {
                if (version != _version)
                {
                    throw new InvalidOperationException("Collection wurde verändert, während sie durchlaufen wurde.");
                }
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Add(object value) =>
                throw new NotSupportedException("Die Collection ist schreibgeschützt.");

        public bool Contains(object value)
        {
            // Values that are not TTarget, including null, are never contained.
            if (value is TTarget v)
            {
                return Contains(v);
            }
            else
            {
                return false;
            }
        }

        public int IndexOf(object value)
        {
            // Values that are not TTarget, including null, give -1.
            if (value is TTarget v)
            {
                return IndexOf(v);
            }
            else
            {
                return -1;
            }
        }

        public void Insert(int index, object value) =>
                    throw new NotSupportedException("Die Collection ist schreibgeschützt.");

        public void Remove(object value) =>
                    throw new NotSupportedException("Die Collection ist schreibgeschützt.");

        public void CopyTo(Array array, int index)
        {
           ((ICollection)_mappedItems).CopyTo(array, index);
            // Same dummy handling as the typed CopyTo: index 0 of the visible list goes to
            // position index.
            if (_mappedItems.Count == 0 && _dummyItemForEmptyList is not null)
            {
                array.SetValue(_dummyItemForEmptyList, index);
            }
        }
    }
}
