using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prilaria.Common
{
    /// <summary>
    /// Basisklasse für ViewModels und Modelle mit INotifyPropertyChanged.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setzt das Feld und meldet die Änderung. Gibt false zurück, wenn der Wert gleich blieb.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T feld, T wert, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(feld, wert))
            {
                return false;
            }

            feld = wert;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
