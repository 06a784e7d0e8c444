using System.ComponentModel;

namespace FenraNix.Reports.Data
{
    /// <summary>
    /// The interface that provides information about the report source record (specifies the collection of <see cref="ListReportDataSource"/> as a property).
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IListReportDataSourceRecord : IReportSourceRecord
    {
        /// <summary>
        /// Gets soruce <see cref="ListReportDataSource"/>.
        /// </summary>
        ListReportDataSource DataSource { get; }
    }
}
