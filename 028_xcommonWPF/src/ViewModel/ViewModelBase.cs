using System.Collections.Generic;
using System.ComponentModel;

namespace x.common.WPF.ViewModel
{
    /// <summary>
    /// Basis der ViewModels: PropertyChanged und SetProperty.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setzt das Feld und meldet die Änderung; gibt false zurück, wenn der Wert gleich blieb.
        /// </summary>
        protected bool SetProperty<T>(string propertyName, ref T backingField, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return false;
            backingField = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
