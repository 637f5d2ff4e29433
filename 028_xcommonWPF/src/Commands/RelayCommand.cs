/*
 * Adapts a parameterless action and an optional predicate to ICommand. CanExecute re-runs the
 * predicate and stores its result in Executable, whose setter raises CanExecuteChanged only when
 * the value flips. Without a predicate, Executable is set by hand.
 */
using System;
using System.Windows.Input;

namespace x.common.WPF.Commands
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        private bool _executable = true;

        public RelayCommand(Action onExecute, Func<bool> onCanExecute = null)
        {
            _execute = onExecute;
            _canExecute = onCanExecute;
        }

        public bool Executable
        {
            get
            {
                return _executable;
            }
            set
            {
                if (value != _executable)
                {
                    _executable = value;
                    RaiseCanExecuteChanged();
                }
            }
        }

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute != null)
            {
                // Going through the setter means a call to CanExecute can itself raise
                // CanExecuteChanged when the predicate's answer changed since the last call.
                Executable = _canExecute();
            }
            return Executable;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The parameter is ignored, and CanExecute is not consulted before the action runs.
        /// </summary>
        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
