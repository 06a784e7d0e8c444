/*
 * Builds database-backed list report data sources from a required link provider and an optional
 * cursor manager, passing each new data source the context, the link provider and the cursor
 * manager only when cursor use is requested.
 */
using System.Data.Common;
using FenraNix.DB;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public class DbReportDataSourceProvider : IReportDataSourceProvider
    {
        internal IDbLinkProvider LinkProvider { get; }
        private IDbCursorManager CursorManager { get; }

        public DbReportDataSourceProvider(IDbLinkProvider linkProvider)
            : this(linkProvider, null)
        {
        }
        /// <summary>
        /// Only linkProvider is guarded; cursorManager may be null.
        /// </summary>
        public DbReportDataSourceProvider(IDbLinkProvider linkProvider, IDbCursorManager cursorManager)
        {
            Guard.ArgumentNotNull(linkProvider, nameof(linkProvider));

            LinkProvider = linkProvider;
            CursorManager = cursorManager;
        }

        public ListReportDataSource CreateDataSource(ListReportDataContext context)
        {
            return CreateDataSource(context, true);
        }
        /// <summary>
        /// Passing false, or building without a cursor manager, hands the data source a null cursor
        /// manager.
        /// </summary>
        public ListReportDataSource CreateDataSource(ListReportDataContext context, bool useCursor)
        {
            return new DbListReportDataSource(context, LinkProvider, useCursor ? CursorManager : null);
        }
    }
}
