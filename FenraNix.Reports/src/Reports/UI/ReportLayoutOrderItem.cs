/*
 * Pairs a report column with a sort direction for one layout ordering entry.
 */
using FenraNix.Reports.Models;

namespace FenraNix.Reports.UI
{
    public class ReportLayoutOrderItem : ReportModelBase
    {
        public ReportColumn Column { get; set; }
        public bool SortDescending { get; set; }
    }
}
