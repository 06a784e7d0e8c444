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
        ReportView,
        /// <summary>
        /// Names the designer and the data context use for a data source expression.
        /// </summary>
        Expression = DataSource,
        Database = DataSource
    }
}
