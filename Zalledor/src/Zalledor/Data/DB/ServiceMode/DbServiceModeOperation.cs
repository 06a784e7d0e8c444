using System;
using System.Threading;
using FenraNix.UI.Threading;

namespace Zalledor.Data.DB.ServiceMode
{
    /// <summary>
    /// Work done on the database in service mode: the database is marked as held (DbManager
    /// .IsServiceMode) while the operation's plan runs.
    /// </summary>
    public class DbServiceModeOperation
    {
        private readonly Func<Action<string>, CancellationToken, ExecutionPlan> m_createPlan;

        public string Name { get; }
        public DbServiceModeOperationSettings Settings { get; } = new DbServiceModeOperationSettings();

        public DbServiceModeOperation(string name, Func<Action<string>, CancellationToken, ExecutionPlan> createPlan)
        {
            Name = name;
            m_createPlan = createPlan;
        }
        public DbServiceModeOperation(string name, Func<ExecutionPlan> createPlan)
            : this(name, (log, token) => createPlan())
        {
        }
        public DbServiceModeOperation(string name, Action action)
            : this(name, (log, token) =>
            {
                var plan = new ExecutionPlan();
                plan.Steps.Add(name, action);
                return plan;
            })
        {
        }
        /// <summary>
        /// action reports its progress as (text, count, index).
        /// </summary>
        public DbServiceModeOperation(string name, Action<Action<string, int, int>, CancellationToken> action)
            : this(name, (log, token) =>
            {
                var plan = new ExecutionPlan();
                plan.Steps.Add(name, action);
                return plan;
            })
        {
        }

        public ExecutionPlan CreateExecutionPlan(Action<string> log, CancellationToken cancellationToken) => m_createPlan(log, cancellationToken);

        /// <summary>
        /// Runs the operation's plan with the database in service mode; the plan's exception, if
        /// any, is thrown.
        /// </summary>
        public void Execute(Action<string> log, CancellationToken cancellationToken)
        {
            var plan = CreateExecutionPlan(log, cancellationToken);
            SetServiceMode(true);
            try
            {
                plan.Execute(null, cancellationToken);
            }
            finally
            {
                SetServiceMode(false);
            }

            if (plan.Exception != null)
                throw plan.Exception;
        }

        private static void SetServiceMode(bool value)
        {
            using (var link = DbManager.CreateLink())
                DbManager.SetInfo(link, "ServiceMode", value);
        }
    }

    public class DbServiceModeOperationSettings
    {
        /// <summary>
        /// Other programs connected to the database are closed first.
        /// </summary>
        public bool ForceCloseOtherApplications { get; set; }
        /// <summary>
        /// A failed operation may be run again.
        /// </summary>
        public bool AllowRetry { get; set; }
        /// <summary>
        /// How long the other programs are warned before the operation starts.
        /// </summary>
        public TimeSpan CountdownTime { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>
        /// The message shown to the other programs: when they are closed or disconnected.
        /// </summary>
        public static string GetDefaultMessage(TimeSpan timeToStart, TimeSpan duration, bool closeApp, bool disconnectFromDb)
        {
            var seconds = Math.Max(0, (int)Math.Ceiling(timeToStart.TotalSeconds));
            var what = closeApp ? "The program will be closed" : disconnectFromDb ? "The program will be disconnected from the database" : "Database service work starts";
            var text = what + " in " + seconds + " s.";
            if (duration > TimeSpan.Zero)
                text += " It will take about " + (int)Math.Ceiling(duration.TotalMinutes) + " min.";
            return text;
        }
    }
}
