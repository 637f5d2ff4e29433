/*
 * Two ICommand implementations, one without and one with a typed parameter, that forward Execute
 * and CanExecute to delegates given at construction. The execute delegate is required and the
 * predicate is optional.
 */
using System;
using System.Windows.Input;

namespace Prilaria.Common.Wpf.Command
{
    /// <summary>
    /// ICommand über Delegaten; CanExecuteChanged folgt CommandManager.RequerySuggested.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <summary>
        /// There is no own event: handlers are attached to CommandManager.RequerySuggested. WPF
        /// therefore re-queries CanExecute on its own triggers, and
        /// CommandManager.InvalidateRequerySuggested forces a re-query.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always executable, and the parameter is ignored.
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// ICommand mit Parameter vom Typ T.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Wert(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Wert(parameter));
        }

        /// <summary>
        /// A parameter that is not a T, including null, becomes default(T). For example,
        /// RelayCommand&lt;int&gt; given the string "5" passes 0.
        /// </summary>
        private static T Wert(object parameter)
        {
            return parameter is T wert ? wert : default(T);
        }
    }
}
