/*
 * Watches one INotifyCollectionChanged at a time through the WPF weak event pattern and re-raises
 * what happens to it as its own events. Assigning CurrentCollection removes the listener from the
 * old collection, adds it to the new one, and then raises CollectionChanged with both values,
 * followed by AnythingChanged. Content changes reach ReceiveWeakEvent from
 * CollectionChangedEventManager and are forwarded as CollectionContentChanged, followed by
 * AnythingChanged. The manager holds the listener weakly, so a watched collection does not keep
 * the watcher alive.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using x.common.Net.Extensions;

namespace x.common.WPF.Tools
{
    [SuppressMessage("Microsoft.Design", "CA1001", Justification = "class implements Dispose outside")]
    public class ObservableCollectionWatcher : System.Windows.IWeakEventListener
    {
        private INotifyCollectionChanged _currentCollection;

        public event Action<ObservableCollectionWatcher, ValueChangedEventArgs<INotifyCollectionChanged>> CollectionChanged;

        public event Action<INotifyCollectionChanged, NotifyCollectionChangedEventArgs> CollectionContentChanged;

        public event Action<ObservableCollectionWatcher> AnythingChanged;

        public INotifyCollectionChanged CurrentCollection
        {
            get { return _currentCollection; }
            set
            {
                // Reference comparison: assigning the same instance again does nothing and raises
                // no events.
                if (value != _currentCollection)
                {
                    var oldCollection = _currentCollection;
                    // The listener is removed before the field is overwritten, because this is the
                    // last point where the old reference is still held.
                    UnRegisterEvents(_currentCollection);
                    _currentCollection = value;
                    RegisterEvents(_currentCollection);
                    CollectionChanged.CallIfNotNull(this, new ValueChangedEventArgs<INotifyCollectionChanged>(oldCollection, value));
                    AnythingChanged.CallIfNotNull(this);
                }
            }
        }

        private void RegisterEvents(INotifyCollectionChanged newCollection)
        {
            if (newCollection != null)
            {
                CollectionChangedEventManager.AddListener(newCollection, this);
            }
        }

        private void UnRegisterEvents(INotifyCollectionChanged oldCollection)
        {
            if (oldCollection != null)
            {
                CollectionChangedEventManager.RemoveListener(oldCollection, this);
            }
        }

        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var result = false;
            // Events from any other manager return false, which tells WPF that the event was not
            // handled here.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                var arguments = (NotifyCollectionChangedEventArgs)e;

                HandleCollectionChanged(arguments);

                result = true;
            }
            return result;
        }

        private void HandleCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The current collection is passed as the sender rather than the sender the weak event
            // delivered.
            CollectionContentChanged.CallIfNotNull(_currentCollection,args);
            AnythingChanged.CallIfNotNull(this);
        }
    }
}
