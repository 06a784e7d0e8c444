/*
 * Wraps delegates as WPF commands. Execute calls the stored action. CanExecute calls the optional
 * predicate, or answers true when none was given. Neither class raises CanExecuteChanged itself:
 * handlers are handed to CommandManager.RequerySuggested, so bound controls ask CanExecute again
 * whenever WPF requeries. The generic form casts the command parameter to T before each call.
 */
using System;
using System.Windows.Input;

namespace VPhone.Commands
{
    /// <summary>
    /// A command over delegates; CanExecute is asked again whenever WPF requery runs.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            // A missing action is refused at construction, so Execute never meets a null delegate.
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => m_canExecute == null || m_canExecute();

        public void Execute(object parameter) => m_execute();
    }

    /// <summary>
    /// A command over delegates taking the command parameter.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> m_execute;
        private readonly Predicate<T> m_canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            m_execute = execute ?? throw new ArgumentNullException(nameof(execute));
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// The cast throws when the bound parameter is not a T, including a null parameter when T
        /// is a value type.
        /// </summary>
        public bool CanExecute(object parameter) => m_canExecute == null || m_canExecute((T)parameter);

        public void Execute(object parameter) => m_execute((T)parameter);
    }
}
