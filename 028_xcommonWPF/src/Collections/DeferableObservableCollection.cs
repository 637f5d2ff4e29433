/*
 * Wraps an ObservableCollection<T> behind list interfaces and passes on its change notifications,
 * with a way to hold them back during bulk edits. A watcher reports content changes, which are
 * forwarded unchanged, and collection changes, which are answered with a Reset. Both get through
 * only while no BulkUpdate scope is open. Disposing a scope raises a Reset, and a Count
 * PropertyChanged follows any notification that finds the count changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace x.common.WPF.Collections
{
    using x.common.WPF.Tools;

    public class DeferableObservableCollection<T> : IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private ObservableCollection<T> _collection;
        private ObservableCollectionWatcher _watcher = new ObservableCollectionWatcher();

        /// <summary>
        /// Number of BulkUpdate scopes not yet disposed; watcher notifications are dropped while it
        /// is above zero.
        /// </summary>
        private int _deferingUpdateCount = 0;
        /// <summary>
        /// Count as of construction or the last Count PropertyChanged, so Count is announced only
        /// when it actually differs.
        /// </summary>
        private int _lastKnownCount = 0;

        public DeferableObservableCollection()
        {
            SetCollection(new ObservableCollection<T>());
            _lastKnownCount = 0;

            // Handlers are attached after SetCollection, so nothing the watcher raises for the
            // first assignment reaches this class.
            InitWatcher();
        }

        public DeferableObservableCollection(IEnumerable<T> source)
        {
            SetCollection(new ObservableCollection<T>(source));
            // Starts from the source's size, so a later notification reports Count only if the
            // size moved away from it.
            _lastKnownCount = Count;

            InitWatcher();
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => _collection.Count;

        public bool IsReadOnly => ((IList)_collection).IsReadOnly;

        public bool IsFixedSize => ((IList)_collection).IsFixedSize;

        public object SyncRoot => ((ICollection)_collection).SyncRoot;

        public bool IsSynchronized => ((ICollection)_collection).IsSynchronized;

        object IList.this[int index] { get => _collection[index]; set => _collection[index] = (T)value; }

        public T this[int index] { get => _collection[index]; set => _collection[index] = value; }

        private void InitWatcher()
        {
            _watcher.CollectionChanged += OnCollectionChanged;
            _watcher.CollectionContentChanged += OnCollectionContentChanged;
        }

        private void OnCollectionChanged(ObservableCollectionWatcher source, ValueChangedEventArgs<INotifyCollectionChanged> args)
        {
            if (_deferingUpdateCount == 0)
            {
                // Answered with a Reset, because these args carry no
                // NotifyCollectionChangedEventArgs to forward.
                RaiseCollectionChangedReset();
            }
        }

        private void OnCollectionContentChanged(INotifyCollectionChanged source, NotifyCollectionChangedEventArgs args)
        {
            if (_deferingUpdateCount == 0)
            {
                // The original args go out with this wrapper as sender, so listeners keep exact
                // item positions.
                CollectionChanged?.Invoke(this, args);
                RaiseCountUpdateIfNeeded();
            }
        }

        private void RaiseCollectionChangedReset()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            RaiseCountUpdateIfNeeded();
        }

        /// <summary>
        /// Worked case: with 3 items, a bulk scope adds 5; disposing it raises Reset, 8 differs
        /// from 3, so Count is announced and 8 is stored.
        /// </summary>
        private void RaiseCountUpdateIfNeeded()
        {
            if (Count != _lastKnownCount)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                _lastKnownCount = Count;
            }
        }

        internal void SetCollection(ObservableCollection<T> collection)
        {
            _collection = collection;
            // Keeps the wrapped list and the watched list the same instance, so edits made through
            // this wrapper are the ones the watcher reports.
            _watcher.CurrentCollection = collection;
        }

        /// <summary>
        /// Meant for a using block; the scope raises one Reset when disposed, in place of the
        /// notifications dropped meanwhile.
        /// </summary>
        public IDisposable BulkUpdate() => new DeferingUpdate(this);

        public int IndexOf(T item) => _collection.IndexOf(item);
        public void Insert(int index, T item) => _collection.Insert(index, item);
        public void RemoveAt(int index) => _collection.RemoveAt(index);
        public void Add(T item) => _collection.Add(item);
        public void Clear() => _collection.Clear();
        public bool Contains(T item) => _collection.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _collection.CopyTo(array, arrayIndex);
        public bool Remove(T item) => _collection.Remove(item);
        public IEnumerator<T> GetEnumerator() => _collection.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_collection).GetEnumerator();
        public int Add(object value) => ((IList)_collection).Add(value);
        public bool Contains(object value)
        {
            // Null or a value of another type gives false here, -1 in IndexOf and no removal in
            // Remove, without throwing.
            if (value is T item)
            {
                return _collection.Contains(item);
            }
            return false;
        }
        public int IndexOf(object value)
        {
            if (value is T item)
            {
                return _collection.IndexOf(item);
            }
            return -1;
        }
        public void Insert(int index, object value) => ((IList)_collection).Insert(index, value);
        public void Remove(object value)
        {
            if (value is T item)
            {
                _collection.Remove(item);
            }
        }
        public void CopyTo(Array array, int index) => ((ICollection)_collection).CopyTo(array, index);

        class DeferingUpdate : IDisposable
        {
            private DeferableObservableCollection<T> _target;

            public DeferingUpdate(DeferableObservableCollection<T> target)
            {
                _target = target;
                _target._deferingUpdateCount++;
            }

            public void Dispose()
            {
                if (_target != null)
                {
                    // Reset is raised on this disposal whatever count remains; nulling _target
                    // makes a second Dispose do nothing, so the counter never drops twice.
                    _target._deferingUpdateCount--;

                    var target = _target;
                    _target = null;

                    target.RaiseCollectionChangedReset();
                }
            }
        }
    }
}
