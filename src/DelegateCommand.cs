/*
 * Adapts a typed action and an optional typed predicate to WPF's ICommand. The object parameter
 * from a binding is converted to T with Convert.ChangeType, and a null parameter becomes
 * default(T) without conversion. OnExecuteChanged raises CanExecuteChanged on the bootstrapper
 * dispatcher thread, and re-invokes itself there when called from any other thread.
 */
using System;
using System.Windows.Input;

namespace MireBex
{
    public sealed class DelegateCommand<T> : ICommand
    {
        private readonly Predicate<T> canExecute;
        private readonly Action<T> execute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Predicate<T> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }
        #region ICommand

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is enabled for every parameter.
            if (this.canExecute == null)
            {
                return true;
            }
            return this.canExecute(parameter != null ? (T)Convert.ChangeType(parameter, typeof(T)) : default(T));
        }

        public void Execute(object parameter)
        {
            this.execute(parameter != null ? (T)Convert.ChangeType(parameter, typeof(T)) : default(T));
        }

        #endregion ICommand

        public void OnExecuteChanged()
        {
            // Call this only after MireBex.Run has assigned BootstrapperDispatcher. Invoke is
            // synchronous, so the event has been raised by the time this returns.
            System.Windows.Threading.Dispatcher dispatcher = MireBex.BootstrapperDispatcher;
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action(OnExecuteChanged));
                return;
            }

            var handler = this.CanExecuteChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
