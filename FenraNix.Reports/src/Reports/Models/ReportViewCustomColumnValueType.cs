namespace FenraNix.Reports.Models
{
    public enum ReportViewCustomColumnValueType
    {
        /// <summary>
        /// Numeric values are set explicitly; keep them stable if stored.
        /// </summary>
        DataSource = 0,
        Script = 1,
        /// <summary>
        /// The name the generators use for <see cref="DataSource"/> (an SQL expression).
        /// </summary>
        Query = DataSource
    }
}
