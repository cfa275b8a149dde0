using System;
using System.Windows.Input;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// An edit command: it takes the current value and a parameter and returns the new value.
    /// As an ICommand (for bindings) Execute ignores the result.
    /// </summary>
    public class RelayEditCommand : ICommand
    {
        private readonly Func<object, object, string> _Execute;

        public RelayEditCommand(Func<object, object, string> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _Execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Runs the edit and returns the new value.
        /// </summary>
        public string Execute(object actualValue, object parameter)
        {
            return _Execute(actualValue, parameter);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        void ICommand.Execute(object parameter)
        {
            _Execute(null, parameter);
        }
    }
}
