/*
 * Sealed column entry that adds nothing to its base; both constructors only forward, so path
 * resolution and caching are inherited unchanged.
 */
using FenraNix.UI.Annotations;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.Settings
{
    public sealed class ListReportContextColumnGroup : ListReportContextColumn
    {
        #region Constructors

        public ListReportContextColumnGroup()
        {
        }
        public ListReportContextColumnGroup(ReportViewColumnLocation column) : base(column)
        {
        }

        #endregion
    }
}
