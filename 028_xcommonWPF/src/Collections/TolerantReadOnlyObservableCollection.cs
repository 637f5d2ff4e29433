using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace x.common.WPF.Collections
{
    /// <summary>
    /// this is class implements READ ONLY ObservableCollection, but is tolerat
    /// in that sense, that  INotifyCollectionChanged interface is implemented 
    /// on base of INotifyCollectionChanged of the internal list instead is ObservableCollection.
    /// this way it is possible to easily to exercise fine grained control of the 
    /// internal list by using INotifyCollectionChanged and INotifyPropertyChanged 
    /// events in a more tolerat way / not using ObservableCollection. 
    /// </summary>
    public class TolerantReadOnlyObservableCollection<TItem, TList> : ReadOnlyCollection<TItem>, INotifyCollectionChanged, INotifyPropertyChanged
        where TList : IList<TItem>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region constructor
        /// <summary>
        /// Items is the list passed in, so both casts hold by the TList constraint. Its events are
        /// re-raised with this wrapper as sender. The handlers are not detached here, so the list
        /// keeps a reference to this wrapper.
        /// </summary>
        public TolerantReadOnlyObservableCollection(TList list) : base(list)
        {
            ((INotifyCollectionChanged)Items).CollectionChanged +=
                (_, e) => OnCollectionChanged(e);
            ((INotifyPropertyChanged)Items).PropertyChanged +=
                (_, e) => OnPropertyChanged(e);
        }
        #endregion


        #region notification handling for list, not using ObservableCollection.
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            // The arguments go out unchanged, so their indices refer to the wrapped list, whose
            // order this view shares.
            CollectionChanged?.Invoke(this, args);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
        #endregion
    }
}
