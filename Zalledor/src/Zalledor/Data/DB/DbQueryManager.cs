using System.Runtime.CompilerServices;
using FenraNix.DB;
using FenraNix.Sql;
using Zalledor.Internal.Enums;

namespace Zalledor.Data.DB
{
    /// <summary>
    /// Who wrote a query of the program (named in the query's info).
    /// </summary>
    public enum AllarenDbQueryAuthors
    {
        FenraNix,
        RL3,
        CydeRa
    }

    /// <summary>
    /// The identity of a query (its id and author), shown with the query in diagnostics.
    /// </summary>
    public sealed class DbQueryInfo
    {
        public string Id { get; }
        public AllarenDbQueryAuthors Author { get; }

        internal DbQueryInfo(string id, AllarenDbQueryAuthors author)
        {
            Id = id;
            Author = author;
        }

        public override string ToString() => "/* " + Id + " " + Author + " */";
    }

    public static class DbQueryManager
    {
        private static readonly ConditionalWeakTable<object, DbQueryInfo> s_infos = new ConditionalWeakTable<object, DbQueryInfo>();

        /// <summary>
        /// Marks the query with its id and author; returns the same query.
        /// </summary>
        public static T WithInfo<T>(T query, string id, AllarenDbQueryAuthors author) where T : class
        {
            s_infos.Remove(query);
            s_infos.Add(query, new DbQueryInfo(id, author));
            return query;
        }

        /// <summary>
        /// The info the query was marked with, or null.
        /// </summary>
        public static DbQueryInfo GetInfo(object query) => query != null && s_infos.TryGetValue(query, out var info) ? info : null;
    }

    /// <summary>
    /// The Zalledor side of FenraNix.DB queries.
    /// </summary>
    public static class DbQueryExtensions
    {
        public static T WithInfo<T>(this T query, string id, AllarenDbQueryAuthors author) where T : SqlQuery => DbQueryManager.WithInfo(query, id, author);

        /// <summary>
        /// The table of the records of that type (see TableInfoDeclaration).
        /// </summary>
        public static SqlTable Add(this SqlClauseFrom from, eDataType dataType, string alias = null) => from.Add(TableInfoDeclaration.GetInfo(dataType).DatabaseName, alias);

        public static bool IsNullOrEmpty(this QueryResult result) => result == null || result.RowCount == 0;

        /// <summary>
        /// Runs the query on a link of the program's database.
        /// </summary>
        public static QueryResult Execute(this SqlQuery query) => DbManager.Execute(query);
    }
}
