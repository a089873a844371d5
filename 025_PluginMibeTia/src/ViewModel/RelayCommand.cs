/*
 * Wraps an Action<object> as an ICommand that can always execute; CanExecuteChanged has empty
 * accessors, so no handler is kept or ever raised.
 */
using System;
using System.Windows.Input;

namespace Plugin.MibeTia.ViewModel
{
    /// <summary>
    /// Command that runs a delegate.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
