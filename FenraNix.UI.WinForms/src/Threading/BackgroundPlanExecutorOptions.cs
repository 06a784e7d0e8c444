/*
 * Holds settings that decide whether the background executor reports progress and how finely;
 * reporting is on by default at step level.
 */
namespace FenraNix.UI.WinForms.Threading
{
  public class BackgroundPlanExecutorOptions
  {
    public bool ReportProgress { get; set; } = true;
    public BackgroundPlanExecutorReportProgressLevel ReportProgressLevel { get; set; } = BackgroundPlanExecutorReportProgressLevel.PlanStep;
  }
}
