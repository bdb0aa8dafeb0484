using System;
using System.Windows.Input;

namespace BrineLia
{
    /// <summary>
    /// ICommand over delegates; with no predicate it can always execute.
    /// </summary>
    public class BaseCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public BaseCommand(Action execute) : this(x => execute(), null) { }

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);
    }
}
