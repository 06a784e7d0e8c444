/*
 * A help window that exposes a CloseCommand for its XAML to bind. The constructor builds this
 * command after InitializeComponent, from a private ICommand whose CanExecute always returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Foundation.Shell.Ui
{
    public partial class HelpWindow : Window
    {
        public ICommand CloseCommand { get; }

        public HelpWindow()
        {
            InitializeComponent();
            CloseCommand = new RelayCommand(() => Close());
        }

        private sealed class RelayCommand : ICommand
        {
            private readonly Action _action;
            public RelayCommand(Action action) { _action = action; }
            public bool CanExecute(object? parameter) => true;
            /// <summary>
            /// Ignores its parameter and runs the stored action.
            /// </summary>
            public void Execute(object? parameter) => _action();
            /// <summary>No-op: the command can always execute.</summary>
            public event EventHandler? CanExecuteChanged { add { } remove { } }
        }
    }
}
