/*
 * Runs an ExecutionPlan on a background task and posts its completion and progress to the
 * synchronization context that called Execute, so handlers can run on the UI thread. Execute
 * subscribes to the plan's events, records the dispatcher and a cancellation source, then starts
 * the task. The task raises Completed when the plan returns, unless Cancel or Dispose has already
 * cleared the dispatcher. A null m_dispatcher, set under lock(this), is the shared signal that no
 * further callbacks should reach the caller. Progress from the plan and, optionally, from each
 * step is merged into a single 0-1 fraction.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.Threading;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Threading
{
  /// <summary>
  /// Executes <see cref="ExecutionPlan"/> in the background and ensures UI callbacks safety.
  /// </summary>
  public class BackgroundPlanExecutor : IDisposable
  {
    #region Fields

    private BackgroundPlanExecutorStatus m_status;
    /// <summary>
    /// Captured at Execute and cleared by completion, Cancel and Dispose; once it is null, no
    /// further events are delivered.
    /// </summary>
    private SynchronizationContext m_dispatcher;
    private CancellationTokenSource m_backgroundTaskToken;

    /// <summary>
    /// The plan's last percentage, the step it reported and that step's share of the whole are kept
    /// together so step progress can be blended into plan progress.
    /// </summary>
    private int m_lastMainProgress;
    private ExecutionStep m_currentStep;
    private double m_currentStepJump;

    #endregion

    #region Properties

    public ExecutionPlan Plan { get; }
    public BackgroundPlanExecutorOptions Options { get; } = new BackgroundPlanExecutorOptions();
    public BackgroundPlanExecutorStatus Status => m_status;

    #endregion
    #region Events

    public event EventHandler Completed;
    public event EventHandler<BackgroundPlanExecutorProgressEventArgs> ProgressChanged;

    #endregion

    #region Constructor

    public BackgroundPlanExecutor(ExecutionPlan plan) => Plan = plan;

    #endregion

    #region Execute

    public void Execute()
    {
      lock (this)
      {
        // Only a running plan is refused; a completed or aborted executor can be started again and
        // subscribes to the plan afresh.
        if (m_status == BackgroundPlanExecutorStatus.Executing)
          throw new InvalidOperationException("Plan is currently executing.");

        // Add events
        Plan.Completed += Plan_Completed;
        if (Options.ReportProgress)
          Plan.ProgressChanged += Plan_ProgressChanged;

        m_status = BackgroundPlanExecutorStatus.Executing;
        // A default context is substituted when none is current, so the dispatcher is never null
        // while executing.
        m_dispatcher = SynchronizationContext.Current ?? new SynchronizationContext();
        m_backgroundTaskToken = new CancellationTokenSource();
        var backgroundToken = m_backgroundTaskToken.Token;

        Task.Factory.StartNew(backgroundTask, backgroundToken);

        void backgroundTask()
        {
          #region Step 1. Execute

          // Runs synchronously on the background task with the token that Cancel and Dispose
          // cancel.
          Plan.Execute(m_dispatcher, backgroundToken);

          #endregion

          #region Step 2. Info

          lock (this)
          {
            // A null dispatcher means Cancel or Dispose got here first, so Completed is not raised
            // and the status is not set to Completed.
            if (m_dispatcher != null)
            {
              var dispatcher = m_dispatcher;
              m_status = BackgroundPlanExecutorStatus.Completed;
              m_dispatcher = null;

              // The handler list is copied under the lock so a later unsubscribe does not change
              // what is invoked.
              var completed = Completed;
              if (completed != null)
                dispatcher.PostAsync(() => completed(this, EventArgs.Empty));
            }
          }

          #endregion
        }
      }
    }
    public void Cancel()
    {
      lock (this)
      {
        if (m_status == BackgroundPlanExecutorStatus.None)
          throw new InvalidOperationException("Plan has never been executed.");

        // After completion the dispatcher is already null, so cancelling then changes nothing.
        if (m_dispatcher != null)
        {
          m_status = BackgroundPlanExecutorStatus.Aborted;
          m_dispatcher = null;

          DisposeToken();
          DetachedPlanEvents();
        }
      }
    }

    #endregion
    #region Events

    private void Plan_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // The plan reports each new step as UserState; unless only plan-level progress is wanted,
      // the step is subscribed to so its inner progress can be blended in, and Step_Completed
      // unsubscribes.
      var step = e.UserState as ExecutionStep;
      if (step != null && Options.ReportProgressLevel != BackgroundPlanExecutorReportProgressLevel.Plan)
      {
        step.ProgressChanged += Step_ProgressChanged;
        step.Completed += Step_Completed;
      }

      var info = step?.Title ?? e.UserState?.ToString();
      m_lastMainProgress = e.ProgressPercentage;
      m_currentStep = step;
      // Each step gets an equal share, e.g. 4 steps give a jump of 25 points.
      m_currentStepJump = 100d / Plan.Steps.Count;

      // Converts the plan percentage to a 0-1 fraction, e.g. 50 becomes 0.5.
      ReportProgress(e.ProgressPercentage * 100d / 10000d, info, null);
    }
    private void Step_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      // Ignores late reports from a step that is no longer current, so an earlier step cannot move
      // the bar backwards.
      if (sender != m_currentStep)
        return;

      var step = (ExecutionStep)sender;
      // Adds the step's share to the plan's base and scales to 0-1: plan at 25, four steps (jump
      // 25), step at 40 gives (2500 + 40*25)/10000 = 0.35.
      var progress = (m_lastMainProgress * 100d + e.ProgressPercentage * m_currentStepJump) / 10000d;
      ReportProgress(progress, step.Title, e.UserState);
    }
    private void Step_Completed(object sender, EventArgs e)
    {
      ((ExecutionStep)sender).ProgressChanged -= Step_ProgressChanged;
      ((ExecutionStep)sender).Completed -= Step_Completed;
    }
    private void Plan_Completed(object sender, EventArgs e) => DetachedPlanEvents();

    private void ReportProgress(double progress, string title, object stepState)
    {
      // The field is read once, outside the lock, so it cannot become null between the check and
      // the post.
      var dispatcher = m_dispatcher;
      if (dispatcher != null)
      {
        var progressChanged = ProgressChanged;
        if (progressChanged != null)
        {
          var args = new BackgroundPlanExecutorProgressEventArgs(progress, title, stepState);
          dispatcher.PostAsync(() =>
          {
            // Not completed nor cancelled
            if (m_dispatcher != null)
              progressChanged(this, args);
          });
        }
      }
    }

    #endregion

    #region Privates

    private void DisposeToken()
    {
      if (m_backgroundTaskToken != null)
      {
        try
        {
          // The token is cancelled before it is disposed; exceptions from either are swallowed and
          // the field is cleared regardless, so repeated calls are harmless.
          m_backgroundTaskToken.Cancel();
          m_backgroundTaskToken.Dispose();
        }
        catch { }
        finally
        {
          m_backgroundTaskToken = null;
        }
      }
    }
    private void DetachedPlanEvents()
    {
      // Both handlers are removed even when progress reporting was never enabled.
      Plan.Completed -= Plan_Completed;
      Plan.ProgressChanged -= Plan_ProgressChanged;
    }

    #endregion

    #region IDisposable

    public void Dispose()
    {
      lock (this)
      {
        // Unlike Cancel, Dispose leaves Status unchanged, but it still stops further callbacks by
        // clearing the dispatcher.
        m_dispatcher = null;
        DisposeToken();
        DetachedPlanEvents();
      }
    }

    #endregion
  }

  /// <summary>
  /// Progress is the 0-1 fraction computed by ReportProgress; CurrentStepState carries the step's
  /// own UserState and is null with the two-argument constructor.
  /// </summary>
  public class BackgroundPlanExecutorProgressEventArgs : EventArgs
  {
    public double Progress { get; }
    public string CurrentStepTitle { get; }
    public object CurrentStepState { get; }

    public BackgroundPlanExecutorProgressEventArgs(double progress, string currentStepTitle)
    {
      Progress = progress;
      CurrentStepTitle = currentStepTitle;
    }
    public BackgroundPlanExecutorProgressEventArgs(double progress, string currentStepTitle, object currentStepState)
    {
      Progress = progress;
      CurrentStepTitle = currentStepTitle;
      CurrentStepState = currentStepState;
    }
  }
}
