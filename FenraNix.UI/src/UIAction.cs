using System;
using System.Threading.Tasks;
using FenraNix.UI.Threading;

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
    /// Work run off the UI thread while a progress screen shows Text; an ExecutionPlan converts
    /// to one and runs its steps with progress.
    /// </summary>
    public class UIBackgroundAction : IUICommandResult
    {
        private readonly ExecutionPlan _plan;

        public string Text { get; }
        public Func<Task> Action { get; }
        /// <summary>
        /// Only a plan passes a cancellation token to its work; a plain action cannot be stopped.
        /// </summary>
        public bool IsCancellationSupported => _plan != null;

        protected UIBackgroundAction(string text, Func<Task> action)
        {
            Text = text;
            Action = action;
        }
        private UIBackgroundAction(ExecutionPlan plan)
        {
            _plan = plan;
        }

        public static UIBackgroundAction Create(string text, Func<Task> action) => new UIBackgroundAction(text, action);
        public static UIBackgroundAction Create(string text, Action action) => new UIBackgroundAction(text, () => Task.Run(action));
        public static UIBackgroundAction Create(ExecutionPlan plan) => new UIBackgroundAction(plan ?? throw new ArgumentNullException(nameof(plan)));

        /// <summary>
        /// The plan this action runs as: its own plan, or one step titled Text running Action.
        /// </summary>
        public ExecutionPlan ToExecutionPlan()
        {
            if (_plan != null)
                return _plan;

            var plan = new ExecutionPlan();
            plan.Steps.Add(Text, cancellationToken => Action());
            return plan;
        }
    }

    /// <summary>
    /// How a background action ended: Success is true when it ran through, false when it failed
    /// (Exception) and null when it was cancelled.
    /// </summary>
    public class UIBackgroundActionResult
    {
        public bool? Success { get; }
        public Exception Exception { get; }

        private UIBackgroundActionResult(bool? success, Exception exception)
        {
            Success = success;
            Exception = exception;
        }

        public static UIBackgroundActionResult Create(bool? success, Exception exception) => new UIBackgroundActionResult(success, exception);
        public static UIBackgroundActionResult Create(ExecutionPlan plan)
        {
            return Create(plan.Status == ExecutionStatus.Canceled ? (bool?)null : plan.Status == ExecutionStatus.Succeeded, plan.Exception);
        }
    }
}
