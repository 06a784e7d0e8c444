namespace FenraNix.Reports.Data
{
    /// <summary>
    /// Defines a method that allows you to manually create a data source object.
    /// </summary>
    public interface IReportDataSourceProvider
    {
        /// <summary>
        /// Creates a data source based on the specified context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        ListReportDataSource CreateDataSource(ListReportDataContext context);
    }
}
