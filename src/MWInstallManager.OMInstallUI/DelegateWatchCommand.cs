using System;
using System.Windows.Input;

namespace MWInstallManager.OMInstallUI
{
    /// <summary>
    /// A command over delegates; WPF asks it again whether it can execute whenever the command manager
    /// suggests a requery.
    /// </summary>
    public class DelegateWatchCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateWatchCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateWatchCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
