/*
 * An immutable column location with its display name; the internal constructor keeps creation
 * inside its assembly.
 */
namespace FenraNix.Reports.Data
{
    public class ListReportDataViewColumn
    {
        public ReportViewColumnLocation Location { get; }
        public string DisplayName { get; }

        internal ListReportDataViewColumn(ReportViewColumnLocation location, string displayName)
        {
            Location = location;
            DisplayName = displayName;
        }
    }
}
