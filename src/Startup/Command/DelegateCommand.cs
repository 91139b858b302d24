/*
 * Adapts two delegates to WPF's ICommand: Execute and CanExecute call them directly.
 * CanExecuteChanged hands subscribers to CommandManager.RequerySuggested, so WPF asks CanExecute
 * again whenever the command manager requeries.
 */
using System;
using System.Windows.Input;

namespace PelviRen.Startup.Command
{
    public class DelegateCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _canExecute = canExecute;
            _execute = execute;
        }

        public bool CanExecute(object parameter)
        {
            // A null canExecute given to the constructor makes this call throw
            // NullReferenceException.
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
