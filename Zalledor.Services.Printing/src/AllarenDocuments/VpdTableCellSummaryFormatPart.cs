/*
 * One line of a summary cell: literal Format text, or a named total rounded to DecimalPlaces and
 * inserted into Format.
 */
namespace Zalledor.Services.Printing.AllarenDocuments
{
    public class VpdTableCellSummaryFormatPart
    {
        public string SummaryName { get; }
        /// <summary>
        /// GetSummary treats -1 as a difference of two values and passes any other value on.
        /// </summary>
        public int? PageIndexShift { get; }
        public int DecimalPlaces { get; }
        public string Format { get; }

        public VpdTableCellSummaryFormatPart(string summaryName, int? pageIndexShift, int decimalPlaces, string format)
        {
            SummaryName = summaryName;
            PageIndexShift = pageIndexShift;
            DecimalPlaces = decimalPlaces;
            Format = format;
        }
    }
}
