using System;
using System.Windows.Input;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// A command that relays Execute and CanExecute to delegates.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Func<object, bool> _CanExecute;
        private EventHandler _CanExecuteChanged;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _Execute = execute;
            _CanExecute = canExecute;
        }

        /// <summary>
        /// Raised by ChangeCanExecute and, through CommandManager.RequerySuggested, whenever WPF
        /// requeries the commands (see UpdateBindings).
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _CanExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _CanExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// True without a CanExecute delegate.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return _CanExecute == null || _CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _Execute(parameter);
        }

        /// <summary>
        /// Tells the bound controls of this command to ask CanExecute again.
        /// </summary>
        public void ChangeCanExecute()
        {
            var handler = _CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tells all commands to ask CanExecute again.
        /// </summary>
        public static void UpdateBindings()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
