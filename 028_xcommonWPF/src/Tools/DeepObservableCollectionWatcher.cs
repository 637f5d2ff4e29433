/*
 * Watches one collection, set through CurrentCollection. It subscribes to the collection's change
 * event, if it has one, and to PropertyChanged on every element that offers it. Each kind of
 * change raises its own event, followed by AnythingChanged. The element subscriptions are rebuilt
 * from scratch whenever the collection is replaced or its content changes. Setting
 * CurrentCollection to null removes every subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using x.common.Net.Extensions;

namespace x.common.WPF.Tools
{
    /// <summary>
    /// Wie ObservableCollectionWatcher, beobachtet aber zusätzlich PropertyChanged jedes Elements der Sammlung.
    /// </summary>
    public class DeepObservableCollectionWatcher
    {
        private IEnumerable _currentCollection;
        /// <summary>
        /// Holds exactly the element subscriptions, so they can still be removed after the elements
        /// have left the collection.
        /// </summary>
        private readonly List<INotifyPropertyChanged> _watchedItems = new List<INotifyPropertyChanged>();

        public event Action<DeepObservableCollectionWatcher, ValueChangedEventArgs<IEnumerable>> CollectionChanged;

        public event Action<INotifyCollectionChanged, NotifyCollectionChangedEventArgs> CollectionContentChanged;

        public event Action<INotifyPropertyChanged, PropertyChangedEventArgs> ItemPropertyChanged;

        public event Action<DeepObservableCollectionWatcher> AnythingChanged;

        public IEnumerable CurrentCollection
        {
            get { return _currentCollection; }
            set
            {
                // A reference comparison, so assigning the same instance again changes nothing and
                // raises no events.
                if (value != _currentCollection)
                {
                    var oldCollection = _currentCollection;
                    if (_currentCollection is INotifyCollectionChanged oldObservable)
                        oldObservable.CollectionChanged -= OnCollectionContentChanged;
                    _currentCollection = value;
                    if (_currentCollection is INotifyCollectionChanged newObservable)
                        newObservable.CollectionChanged += OnCollectionContentChanged;
                    // Subscriptions are rebuilt before the events are raised, so handlers already
                    // see the new collection being watched.
                    WatchItems();
                    CollectionChanged.CallIfNotNull(this, new ValueChangedEventArgs<IEnumerable>(oldCollection, value));
                    AnythingChanged.CallIfNotNull(this);
                }
            }
        }

        /// <summary>
        /// Unsubscribes every watched element and then subscribes each current one, so the cost
        /// grows with the collection size. An instance that appears twice is subscribed twice and
        /// reports each change twice.
        /// </summary>
        private void WatchItems()
        {
            foreach (var item in _watchedItems)
                item.PropertyChanged -= OnItemPropertyChanged;
            _watchedItems.Clear();
            if (_currentCollection != null)
            {
                foreach (var item in _currentCollection)
                {
                    if (item is INotifyPropertyChanged observableItem)
                    {
                        observableItem.PropertyChanged += OnItemPropertyChanged;
                        _watchedItems.Add(observableItem);
                    }
                }
            }
        }

        private void OnCollectionContentChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Nach jeder Änderung (auch Reset) werden genau die aktuellen Elemente beobachtet.
            WatchItems();
            // The cast holds because this handler is attached only to a collection that implements
            // INotifyCollectionChanged, and it is removed when that collection is replaced.
            CollectionContentChanged.CallIfNotNull((INotifyCollectionChanged)_currentCollection, args);
            AnythingChanged.CallIfNotNull(this);
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The sender is passed on, so handlers can tell which element changed.
            ItemPropertyChanged.CallIfNotNull((INotifyPropertyChanged)sender, args);
            AnythingChanged.CallIfNotNull(this);
        }
    }
}
