namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The source of the view column value.
    /// </summary>
    public enum ReportViewColumnValueSourceType
    {
        /// <summary>
        /// Value comes from the data source.
        /// </summary>
        DataSource,
        /// <summary>
        /// Value comes from the report view.
        /// </summary>
        ReportView
    }
}
