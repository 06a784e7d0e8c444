using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Logic
{
    /// <summary>
    /// Row logic of a view.
    /// </summary>
    public interface IReportViewLogic
    {
        IGridRowStyle GetStyle(ReportViewValueContext data);
    }
}
