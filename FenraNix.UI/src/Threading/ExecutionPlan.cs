using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenraNix.UI.Threading
{
    public enum ExecutionStatus
    {
        Created,
        Running,
        RanToCompletion,
        Canceled,
        Faulted,
        Succeeded = RanToCompletion
    }

    public class ExecutionStepOptions
    {
        /// <summary>
        /// Runs the step on the synchronization context the plan is executed with (the UI thread)
        /// instead of the executing thread.
        /// </summary>
        public bool InvokeEnabled { get; set; }
    }

    /// <summary>
    /// Steps run one after another. ProgressChanged reports the step about to run (UserState) and
    /// the share of the plan done so far in hundredths of a percent (0-10000); Completed is raised
    /// once at the end, whether the plan ran through, was cancelled or failed.
    /// </summary>
    public class ExecutionPlan
    {
        public ExecutionStepCollection Steps { get; } = new ExecutionStepCollection();
        public ExecutionStatus Status { get; private set; }
        public Exception Exception { get; private set; }
        /// <summary>
        /// Whether a progress bar can show how far the plan is; a single step that reports nothing
        /// cannot.
        /// </summary>
        public bool CanTrackProgress => Steps.Count > 1 || Steps.Any(x => x.CanReportProgress);

        public event ProgressChangedEventHandler ProgressChanged;
        public event EventHandler Completed;

        public void Execute(SynchronizationContext synchronizationContext, CancellationToken cancellationToken)
        {
            ExecuteAsync(synchronizationContext, cancellationToken).GetAwaiter().GetResult();
        }
        public async Task ExecuteAsync(SynchronizationContext synchronizationContext, CancellationToken cancellationToken)
        {
            Status = ExecutionStatus.Running;
            Exception = null;

            try
            {
                for (var i = 0; i < Steps.Count; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var step = Steps[i];
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(i * 10000 / Steps.Count, step));
                    await step.ExecuteAsync(step.Options?.InvokeEnabled == true ? synchronizationContext : null, cancellationToken).ConfigureAwait(false);
                }

                Status = ExecutionStatus.RanToCompletion;
            }
            catch (OperationCanceledException)
            {
                Status = ExecutionStatus.Canceled;
            }
            catch (Exception e)
            {
                Exception = e;
                Status = ExecutionStatus.Faulted;
            }

            Completed?.Invoke(this, EventArgs.Empty);
        }

        public static explicit operator UIBackgroundAction(ExecutionPlan plan) => plan == null ? null : UIBackgroundAction.Create(plan);
    }

    public class ExecutionStepCollection : Collection<ExecutionStep>
    {
        public ExecutionStep Add(string title, Action action, ExecutionStepOptions options = null)
        {
            return Add(title, (progress, cancellationToken) => action(), options, false);
        }
        /// <summary>
        /// The action gets a progress callback (state text, total, done) and the plan's
        /// cancellation token.
        /// </summary>
        public ExecutionStep Add(string title, Action<Action<string, int, int>, CancellationToken> action, ExecutionStepOptions options = null)
        {
            return Add(title, action, options, true);
        }
        public ExecutionStep Add(string title, Func<CancellationToken, Task> action, ExecutionStepOptions options = null)
        {
            var step = new ExecutionStep(title, (progress, cancellationToken) => action(cancellationToken), options, false);
            Add(step);
            return step;
        }

        private ExecutionStep Add(string title, Action<Action<string, int, int>, CancellationToken> action, ExecutionStepOptions options, bool canReportProgress)
        {
            var step = new ExecutionStep(title, (progress, cancellationToken) =>
            {
                action(progress, cancellationToken);
                return Task.CompletedTask;
            }, options, canReportProgress);
            Add(step);
            return step;
        }
    }

    /// <summary>
    /// One step of a plan. ProgressChanged reports the state text (UserState) and the percent
    /// done of the step; Completed is raised when the step ends.
    /// </summary>
    public class ExecutionStep
    {
        private readonly Func<Action<string, int, int>, CancellationToken, Task> _action;

        public string Title { get; }
        public ExecutionStepOptions Options { get; }
        public bool CanReportProgress { get; }

        public event ProgressChangedEventHandler ProgressChanged;
        public event EventHandler Completed;

        internal ExecutionStep(string title, Func<Action<string, int, int>, CancellationToken, Task> action, ExecutionStepOptions options, bool canReportProgress)
        {
            Title = title;
            _action = action ?? throw new ArgumentNullException(nameof(action));
            Options = options;
            CanReportProgress = canReportProgress;
        }

        internal async Task ExecuteAsync(SynchronizationContext synchronizationContext, CancellationToken cancellationToken)
        {
            try
            {
                if (synchronizationContext == null)
                {
                    await _action(ReportProgress, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    Task task = null;
                    synchronizationContext.Send(_ => task = _action(ReportProgress, cancellationToken), null);
                    await task.ConfigureAwait(false);
                }
            }
            finally
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ReportProgress(string state, int total, int done)
        {
            var percent = total > 0 ? done * 100 / total : 0;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(percent, state));
        }
    }
}
