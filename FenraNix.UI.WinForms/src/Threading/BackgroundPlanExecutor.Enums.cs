/*
 * Status of a background plan executor, and whether progress is reported per plan or per plan
 * step.
 */
namespace FenraNix.UI.WinForms.Threading
{
    public enum BackgroundPlanExecutorStatus
    {
        None,
        Executing,
        Completed,
        Aborted
    }
    public enum BackgroundPlanExecutorReportProgressLevel
    {
        Plan,
        PlanStep
    }
}
