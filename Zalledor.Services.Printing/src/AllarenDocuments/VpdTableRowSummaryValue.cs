/*
 * Pairs a summary name with the amount one row adds to that total; the name is checked by
 * AllarenGuard before being stored.
 */
namespace Zalledor.Services.Printing.AllarenDocuments
{
    public class VpdTableRowSummaryValue
    {
        public string SummaryName { get; }
        public decimal SummaryValue { get; }

        public VpdTableRowSummaryValue(string summaryName, decimal summaryValue)
        {
            AllarenGuard.ArgumentNotNullOrEmpty(summaryName, "summaryName");

            SummaryName = summaryName;
            SummaryValue = summaryValue;
        }
    }
}
