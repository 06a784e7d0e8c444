/*
 * Typed base for WPF commands: each untyped ICommand call must pass a type check before it reaches
 * the abstract typed hooks.
 */
using System;
using System.Windows.Input;

namespace VPhone.Commands
{
    public abstract class CommandBase<T> : ICommand
    {
        protected abstract bool CanExecuteCore(T parameter);

        protected abstract void ExecuteCore(T parameter);

        #region ICommand

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// A null parameter, or one of another type, fails the pattern match, so the command
        /// reports itself disabled.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return parameter is T Param && CanExecuteCore(Param);
        }
        /// <summary>
        /// Execute does not consult CanExecute, so a subclass that needs its guard at execution
        /// time must repeat it.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            if (parameter is T Param)
            {
                ExecuteCore(Param);
            }
        }
        public void RaiseCanExecuteChanged()
        {
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion
    }
}
