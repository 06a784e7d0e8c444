using System;

namespace FenraNix.UI.Screens
{
    /// <summary>
    /// An overlay over Target shown while work runs.
    /// </summary>
    public interface IWaitScreen
    {
        object Target { get; set; }

        void Show();
        void Close();
    }

    /// <summary>
    /// Runs a background action as an execution plan, shows its progress and ends with Result.
    /// </summary>
    public interface IExecutionPlanProgressScreen
    {
        UIBackgroundAction Action { get; set; }
        UIBackgroundActionResult Result { get; }

        event EventHandler Completed;

        void ShowDialog();
    }
}
