using System;
using System.ComponentModel;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// One value of a filter list; Gesetzt tells whether it is ticked, and a change raises
    /// GesetztChanged with the new state.
    /// </summary>
    public class Filter<T> : INotifyPropertyChanged
    {
        private bool _gesetzt;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<bool> GesetztChanged;

        public T Inhalt { get; set; }

        public bool Gesetzt
        {
            get => _gesetzt;
            set
            {
                if (_gesetzt == value) return;
                _gesetzt = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Gesetzt)));
                GesetztChanged?.Invoke(this, value);
            }
        }
    }
}
