/*
 * Wraps a UI command with a default icon, forwarding each member to the wrapped command and
 * falling back when it lacks an optional interface. Owner, Refresh, Behavior and IsForWindow
 * become no-ops or defaults. Execution falls back from the result-returning async form to plain
 * async, and then to synchronous Execute.
 */
using FenraNix.UI.Annotations;
using FenraNix.UI.Controls;
using System.ComponentModel;
using System.Threading.Tasks;

namespace FenraNix.UI.WinForms.Controls.Commands
{
    internal class ProxyCommand : IUIAsyncCommandWithResult, IUIMenuItemWithOwner, IUICommandInternal, IUIMenuItemWithRefresh
    {
        private readonly IUICommand _command;

        /// <summary>
        /// Handlers are attached to the wrapped command's own event; if it is not
        /// INotifyPropertyChanged, they are dropped silently.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                if (_command is INotifyPropertyChanged n)
                    n.PropertyChanged += value;
            }
            remove
            {
                if (_command is INotifyPropertyChanged n)
                    n.PropertyChanged -= value;
            }
        }

        #region Properties

        public object DefaultIcon { get; }
        /// <summary>
        /// Icon, Caption and Color cast directly to IUIMenuItem, so the wrapped command must
        /// implement it; a null Icon shows DefaultIcon.
        /// </summary>
        public object Icon => ((IUIMenuItem)_command).Icon ?? DefaultIcon;
        public string Caption => ((IUIMenuItem)_command).Caption;
        public IUICommandStatus Status => _command.Status;

        public UICommandBehavior Behavior => (_command as IUICommandInternal)?.Behavior ?? default(UICommandBehavior);
        public bool? IsForWindow => (_command as IUICommandInternal)?.IsForWindow;

        public object Owner
        {
            get => (_command as IUIMenuItemWithOwner)?.Owner;
            set
            {
                if (_command is IUIMenuItemWithOwner owner)
                    owner.Owner = value;
            }
        }

        public UIColor Color => ((IUIMenuItem)_command).Color;

        #endregion

        public ProxyCommand(IUICommand command, object defaultIcon)
        {
            _command = command;
            DefaultIcon = defaultIcon;
        }

        #region Execute

        public void Execute()
        {
            _command.Execute();
        }
        public Task ExecuteAsync()
        {
            if (_command is IUIAsyncCommand c)
                return c.ExecuteAsync();

            Execute();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Arguments are used only by a wrapped IUIAsyncCommandWithResult; otherwise they are
        /// ignored and the result is null.
        /// </summary>
        async Task<IUICommandResult> IUIAsyncCommandWithResult.ExecuteAsync(object arguments)
        {
            if (_command is IUIAsyncCommandWithResult c)
                return await c.ExecuteAsync(arguments);

            await ExecuteAsync();
            return null;
        }

        public void Refresh()
        {
            if (_command is IUIMenuItemWithRefresh r)
                r.Refresh();
        }

        #endregion
    }
}
