/*
 * Adapts delegates to WPF's ICommand. Execute casts the command parameter to T and calls the
 * action, while CanExecute calls the predicate and ignores its parameter. The non-generic form
 * drops the parameter altogether.
 */
using System;
using System.Windows.Input;

namespace SLMConfiguration.ViewModel
{
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute, Func<bool> canExecute) : base(parameter => execute(), canExecute)
        {
        }
    }

    /// <summary>
    /// WPF asks CanExecute again whenever CommandManager suggests a requery, so the view models
    /// need not raise CanExecuteChanged themselves.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute();
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a T throws here, and so does a null when T is a value type.
            _execute((T)parameter);
        }
    }
}
