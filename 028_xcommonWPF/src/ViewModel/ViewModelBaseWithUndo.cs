/*
 * Lets view models record undo steps from their property setters. SetPropertyWithUndo changes the
 * backing field through SetProperty. Only when the value really changed and an UndoManager is set
 * does it register undo and redo actions that call the given setter with the old or the new value.
 */
using System;
using x.common.WPF.Undo;

namespace x.common.WPF.ViewModel
{
    public abstract class ViewModelBaseWithUndo : ViewModelBase
    {
        public UndoManager UndoManager { get; protected set; }

        protected bool SetPropertyWithUndo<T>(string propertyName, ref T backingField, T newValue, string humanReadableName, Action<T> setter, bool combineWithPrevious = false)
        {
            // Saved before SetProperty overwrites the field, so the undo action can restore it.
            T oldValue = backingField;
            if (SetProperty(propertyName, ref backingField, newValue))
            {
                if (UndoManager != null)
                {
                    if (combineWithPrevious)
                        UndoManager.AddUndoStep(() => setter.Invoke(oldValue), () => setter.Invoke(newValue), humanReadableName + " ändern", GetReplacementId(propertyName));
                    else
                        UndoManager.AddUndoStep(() => setter.Invoke(oldValue), () => setter.Invoke(newValue), humanReadableName + " ändern");
                }
                return true;
            }
            return false;
        }

        private string GetReplacementId(string propertyName)
        {
            return GetHashCode().ToString() + "." + propertyName;
        }
    }
}
