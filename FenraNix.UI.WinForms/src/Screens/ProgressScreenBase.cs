/*
 * A modal progress window that runs a UIBackgroundAction's execution plan as a background task and
 * mirrors its progress. Setting Action builds the plan. Creating the handle picks a determinate or
 * marquee control depending on whether the plan tracks progress. Loading fades the window in,
 * subscribes to the plan and starts it with the current synchronization context and a cancellation
 * token. Plan and step progress updates are coalesced onto the UI thread through BeginInvoke. On
 * completion the form closes, stores Result and raises Completed, and ShowDialog then runs the
 * completion callback if one is set.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using FenraNix.Threading;
using FenraNix.UI.Controls.Widgets;
using FenraNix.UI.Platform.Resources;
using FenraNix.UI.Screens;
using FenraNix.UI.Threading;

#nullable enable

namespace FenraNix.UI.WinForms.Screens
{
    public class ProgressScreenBase : Form
    {
        #region Fields

        /// <summary>
        /// Created in OnLoad only when a plan exists; Cancel needs it to be set.
        /// </summary>
        private System.Threading.CancellationTokenSource? m_backgroundTaskToken;

        /// <summary>
        /// Plan percentage of the step most recently reported, used as the base when step progress
        /// moves the bar.
        /// </summary>
        private int m_lastMainProgress;
        private ExecutionStep? m_currentStep;
        /// <summary>
        /// Share of the bar, in percent, that one step covers, computed with integer division as
        /// 100 / step count; 3 steps gives 33.
        /// </summary>
        private int m_currentStepJump;

        private UIBackgroundAction? _action;
        private Action? _onCompleted;

        private bool _pendingProgressChanged;
        private Action? _pendingProgressChangedAction;
        private bool _pendingStepChanged;
        private Action? _pendingStepChangedAction;

        private readonly Form? _lastActive;

        #endregion
        #region Event

        public event System.EventHandler? Completed;

        #endregion
        #region Properties

        public UIBackgroundAction? Action
        {
            get => _action;
            set
            {
                if (!ReferenceEquals(_action, value))
                {
                    _action = value;
                    // Keeps the previous AllowCancel when the action is cleared to null.
                    AllowCancel = value?.IsCancellationSupported ?? AllowCancel;
                    Plan = _action?.ToExecutionPlan();
                }
            }
        }
        public UIBackgroundActionResult? Result { get; private set; }
        protected ExecutionPlan Plan { get; set; } = null!;
        protected virtual bool AllowCancel { get; set; }

        protected Control ProgressControl { get; private set; } = null!;

        #endregion

        public ProgressScreenBase()
        {
            // Remembers the form that had focus when this screen was built, so focus can return to
            // it after the screen is destroyed.
            _lastActive = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.ContainsFocus);

            Text = Strings.Loading;
        }

        protected virtual void SetProgress(double progress)
        {
            if (ProgressControl is IProgressBarControl progressBarControl)
                progressBarControl.Value = progress;
        }
        protected virtual void SetStepTitle(string title)
        {

        }
        protected virtual void SetStepState(string state)
        {

        }

        /// <summary>
        /// Hides Form.ShowDialog, so the callback runs only when called through this type.
        /// </summary>
        public new void ShowDialog()
        {
            base.ShowDialog();

            this._onCompleted?.Invoke();
        }
        protected void Cancel()
        {
            m_backgroundTaskToken!.Cancel();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Starts invisible; StartFadeIn adds 0.05 every 50 ms, reaching full opacity in about
            // one second.
            this.Opacity = 0;

            if (Plan != null && Plan.CanTrackProgress)
            {
                var progressBarControl = WinFormsPlatform.Instance.ControlFactory.CreateProgressBarControl();
                ProgressControl = (Control)progressBarControl;
            }
            else
            {
                var progressBarControl = WinFormsPlatform.Instance.ControlFactory.CreateMarqueeProgressBarControl();
                ProgressControl = (Control)progressBarControl;
            }
        }
        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // Posted so the check runs after destruction. It refocuses the remembered form only if
            // its handle exists and some open form still holds focus; exceptions are swallowed.
            UIManager.Post(null, () =>
            {
                try
                {
                    if (_lastActive is { IsHandleCreated: true } && Application.OpenForms.Cast<Form>().Any(x => x.ContainsFocus))
                        _lastActive.Focus();
                }
                catch
                {
                    // Ignore
                }
            });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            StartFadeIn();

            if (Plan != null)
            {
                Plan.Completed += Plan_Completed;
                Plan.ProgressChanged += Plan_ProgressChanged;

                m_backgroundTaskToken = new CancellationTokenSource();
                // OnLoad runs on the UI thread, so this captures the UI context for the plan to
                // use.
                var context = SynchronizationContext.Current;
                UITaskFactory.Run(() => Plan.ExecuteAsync(context!, m_backgroundTaskToken.Token), m_backgroundTaskToken.Token);
            }
        }

        private void Plan_ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            var step = e.UserState as ExecutionStep;
            if (step != null)
            {
                // Each reported step is watched until it completes, when Step_Completed detaches
                // both handlers.
                step.ProgressChanged += Step_ProgressChanged;
                step.Completed += Step_Completed;
            }

            var title = step?.Title ?? e.UserState?.ToString();

            // Get data to abandon stale packages
            m_lastMainProgress = e.ProgressPercentage;
            m_currentStep = step;
            m_currentStepJump = 100 / Plan!.Steps.Count;

            // Overwritten on every event, so only the latest update runs. The pending flag keeps
            // at most one BeginInvoke queued. Percentages map to a 0–1 fraction, so 50 becomes
            // 0.5.
            _pendingProgressChangedAction = () =>
            {
                SetStepTitle(title);
                SetStepState(string.Empty);
                SetProgress(e.ProgressPercentage * 100d / 10000d);
            };

            if (!_pendingProgressChanged)
            {
                _pendingProgressChanged = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    _pendingProgressChanged = false;
                    _pendingProgressChangedAction!();
                });
            }
        }
        private void Step_ProgressChanged(object? sender, ProgressChangedEventArgs e)
        {
            // Updates from a step that is no longer current are dropped, both here and again when
            // the queued action runs.
            if(!ReferenceEquals(sender, m_currentStep))
                return;

            _pendingStepChangedAction = () =>
            { 
                if (!ReferenceEquals(sender, m_currentStep))
                    return;

                SetStepState(e.UserState?.ToString());

                // Adds the step's share to the plan base. With base 50, step 40% and jump 25, this
                // gives (5000 + 1000) / 10000 = 0.6. With 34 or more steps the jump is 2 or less,
                // and only plan progress moves the bar.
                if (m_currentStepJump > 2)
                    SetProgress((m_lastMainProgress * 100d + e.ProgressPercentage * m_currentStepJump) / 10000d);
            };

            if (!_pendingStepChanged)
            {
                _pendingStepChanged = true;
                BeginInvoke((MethodInvoker)delegate
                {
                    _pendingStepChanged = false;
                    _pendingStepChangedAction!();
                });
            }
        }
        private void Step_Completed(object? sender, EventArgs e)
        {
            ((ExecutionStep)sender!).ProgressChanged -= Step_ProgressChanged;
            ((ExecutionStep)sender!).Completed -= Step_Completed;
        }
        private void Plan_Completed(object? sender, EventArgs e)
        {
            var plan = (ExecutionPlan)sender!;
            // Canceled maps to null, Succeeded to true, and any other status to false, carrying
            // the plan's exception.
            var result = UIBackgroundActionResult.Create(
                plan.Status == ExecutionStatus.Canceled ? (bool?)null : plan.Status == ExecutionStatus.Succeeded,
                plan.Exception);

            BeginInvoke((MethodInvoker)delegate
            {
                OnCompletedOnGuiThread(result);
            });
        }
        /// <summary>
        /// Detaches from the plan so later plan events no longer reach a closed form.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            if (Plan != null)
            {
                Plan.Completed -= Plan_Completed;
                Plan.ProgressChanged -= Plan_ProgressChanged;
            }

            base.OnClosed(e);
        }

        private void OnCompletedOnGuiThread(UIBackgroundActionResult result)
        {
            Close();
            // Set before Completed is raised so handlers can read it.
            Result = result;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        private void StartFadeIn()
        {
            // Stops once fully opaque or when the handle is gone.
            var t = new System.Windows.Forms.Timer { Interval = 50 };
            t.Tick += delegate
            {
                if (IsHandleCreated && this.Opacity < 1)
                {
                    this.Opacity = Math.Min(1, this.Opacity + 0.05);
                }
                else
                {
                    t.Stop();
                }
            };
            t.Start();
        }
    }
}
