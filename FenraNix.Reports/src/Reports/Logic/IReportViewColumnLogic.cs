using System.Collections.Generic;
using FenraNix.Reports.Data;
using FenraNix.UI.Components.Styles;

namespace FenraNix.Reports.Logic
{
    /// <summary>
    /// Value, order and style logic of a view column.
    /// </summary>
    public interface IReportViewColumnLogic
    {
        object GetValue(ReportViewColumnValueContext context, ReportViewColumn column);
        IEnumerable<ReportViewColumnLogic.OrderInfo> GetOrderParts(ReportViewColumn column, bool sortDescending);
        GridCellStyle GetStyle(ReportViewColumnValueContext context, ReportViewColumn column, object columnValue);
    }
}
