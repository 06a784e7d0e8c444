namespace FenraNix.Reports.Models
{
    public enum ReportViewCustomColumnValueType
    {
        /// <summary>
        /// Numeric values are set explicitly; keep them stable if stored.
        /// </summary>
        DataSource = 0,
        Script = 1
    }
}
