using FenraNix.Reports.Data;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Logic
{
    /// <summary>
    /// Computes the value of a column.
    /// </summary>
    public delegate object ReportViewColumnValueDelegate(ReportViewColumnValueContext context, ReportViewColumn column);
    /// <summary>
    /// Fills the style of a column cell.
    /// </summary>
    public delegate void ReportViewColumnStyleDelegate(ReportViewColumnValueContext context, ReportViewColumn column, object columnValue, GridCellStyle style);
    /// <summary>
    /// Fills the style of a row.
    /// </summary>
    public delegate void ReportViewStyleDelegate(ReportViewValueContext data, GridRowStyle style);
}
