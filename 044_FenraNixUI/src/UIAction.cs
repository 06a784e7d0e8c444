using System;
using System.Threading.Tasks;

namespace FenraNix.UI
{
    /// <summary>
    /// Code to run as a command result; whatever it returns is carried out next.
    /// </summary>
    public class UIAction : IUICommandResult
    {
        private readonly Func<Task<IUICommandResult>> _action;

        public UIAction(Action action)
        {
            _action = () =>
            {
                action();
                return Task.FromResult<IUICommandResult>(null);
            };
        }
        public UIAction(Func<IUICommandResult> action)
        {
            _action = () => Task.FromResult(action());
        }
        public UIAction(Func<Task> action)
        {
            _action = async () =>
            {
                await action();
                return null;
            };
        }
        public UIAction(Func<Task<IUICommandResult>> action)
        {
            _action = action;
        }

        public Task<IUICommandResult> InvokeAsync() => _action();

        public static implicit operator UIAction(Action action) => action == null ? null : new UIAction(action);
    }

    /// <summary>
    /// Work run off the UI thread while a progress screen shows Text.
    /// </summary>
    public class UIBackgroundAction : IUICommandResult
    {
        public string Text { get; }
        public Func<Task> Action { get; }

        protected UIBackgroundAction(string text, Func<Task> action)
        {
            Text = text;
            Action = action;
        }

        public static UIBackgroundAction Create(string text, Func<Task> action) => new UIBackgroundAction(text, action);
        public static UIBackgroundAction Create(string text, Action action) => new UIBackgroundAction(text, () => Task.Run(action));
    }
}
