using System.Threading.Tasks;
using FenraNix.DB;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// Queries run while the program loads.
    /// </summary>
    public static class DbPrepareQueries
    {
        /// <summary>
        /// Runs the query on the link given, or on a new link of the program's database when none.
        /// </summary>
        public static Task<QueryResult> GetOrExecute(IDbLink link, object query)
        {
            if (link != null)
                return Task.FromResult(link.Execute(query));
            return Task.FromResult(DbManager.Execute(query));
        }
    }
}
