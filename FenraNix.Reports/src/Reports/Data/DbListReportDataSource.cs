/*
 * Loads list-report rows from the database by turning a report data context into one SQL query and
 * reading its result. With a cursor manager it reads page by page through a cursor; with none it
 * reads everything at once through a link. The query text is a template whose {SELECT}, {JOIN},
 * {WHERE} and {ORDERBY} macros are filled from the context's data, structure, filter and order-by
 * sections, and named @arguments are then replaced by numbered parameters. Filter values and
 * argument values share one parameter list, so parameter names continue @1, @2, … across both
 * steps. The SQL uses PostgreSQL syntax such as random(), :: casts, E'' strings and dollar
 * quoting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using FenraNix.DataStructures;
using FenraNix.Utils;
using FenraNix.DB;
using FenraNix.Reports.Expressions;

namespace FenraNix.Reports.Data
{
    public class DbListReportDataSource : ListReportDataSource
    {
        private IDbLinkProvider LinkProvider { get; }
        /// <summary>
        /// A null manager selects the path in LoadData that reads all rows through a link; Dispose
        /// also sets it back to null.
        /// </summary>
        private IDbCursorManager CursorManager { get; set; }
        /// <summary>
        /// The cursor whose rows fill the current rows array; LoadData reuses it only while the
        /// manager still returns this same instance under its name.
        /// </summary>
        private IDbCursor Cursor { get; set; }

        /// <summary>
        /// Built once in the constructor from the context as it stood at that moment.
        /// </summary>
        public Query Query { get; }

        public DbListReportDataSource(ListReportDataContext context, IDbLinkProvider linkProvider, IDbCursorManager cursorManager) : base(context)
        {
            // Only the link provider is required; the cursor manager may be null.
            Guard.ArgumentNotNull(linkProvider, nameof(linkProvider));

            LinkProvider = linkProvider;
            CursorManager = cursorManager;
            Query = CreateQuery(context);
        }


        /// <summary>
        /// Fills the window of rows starting at offset, count long. With a cursor manager, the rows
        /// array is sized to the cursor's full RecordCount and only the requested window is filled.
        /// Without one, every row is loaded in one go and offset and count are not used.
        /// </summary>
        protected override void LoadData(ref Row[] rows, ref int rowsLoaded, int offset, int count)
        {
            if (CursorManager != null)
            {
                var cursor = Cursor;
                QueryResult result = null;
                if (cursor != null)
                {
                    try
                    {
                        // A cursor counts as still valid only if the manager hands back this very
                        // instance for its name; otherwise, or if it is already disposed, a new
                        // one is built below.
                        if (CursorManager.GetCursor(Cursor.Name) == cursor)
                            result = cursor.Execute(offset, count);
                        else
                            cursor = null;
                    }
                    catch (ObjectDisposedException)
                    {
                        cursor = null;
                    }
                }

                if (cursor == null)
                {
                    string sortClause = null;
                    object sortClauseParameters = null;

                    // With both a search column and a search key set, the search column is added
                    // to the data section before the cursor is created.
                    if (SearchColumn != null && SearchKey != null)
                        Context.DataSection.Add(SearchColumn);
                    // A DbQueryCursorManager also receives a second query built with ignoreSelect,
                    // whose {SELECT} is the constant 1 instead of the column list.
                    if (CursorManager is DbQueryCursorManager queryCursorManager)
                        cursor = queryCursorManager.CreateCursor(Query, CreateQuery(Context, true), sortClause, sortClauseParameters);
                    else
                        cursor = CursorManager.CreateCursor(Query, sortClause, sortClauseParameters);
                    SearchResultPosition = cursor.SearchResultPosition;
                }

                var recordCount = cursor.RecordCount;
                // A new cursor, a missing rows array or a record count that no longer matches the
                // array starts over: a fresh array, zero rows loaded, the cursor stored, and the
                // window run again on it.
                if (cursor != Cursor || rows == null || rows.Length != cursor.RecordCount)
                {
                    rows = new Row[recordCount];
                    rowsLoaded = 0;

                    Cursor = cursor;
                    result = cursor.Execute(offset, count);
                }

                // Result row i is placed at offset + i; for example, offset 200 with 40 returned
                // rows fills indexes 200 to 239.
                var begin = offset;
                var resultCount = result.RowCount;
                for (var i = 0; i < resultCount; i++)
                {
                    var cells = new object[m_rowPrimitivesCount];
                    for (var j = 0; j < m_rowPrimitivesCount; j++)
                        cells[j] = result[i, j];
                    InitializeRow(i + begin, cells);
                }

                // Positions the result did not cover, up to the record count, get all-null cell
                // arrays. With 250 records, offset 200, count 100 and 40 rows returned, end is
                // 250, so indexes 240 to 249 are filled this way.
                var end = Math.Min(cursor.RecordCount, offset + count);
                for (var i = offset + resultCount; i < end; i++)
                {
                    InitializeRow(i, new object[m_rowPrimitivesCount]);
                }

                // Once the base reports every row as loaded, the cursor is released.
                if (IsFullyLoaded)
                    cursor.Dispose();
            }
            else
            {
                // With no cursor manager, the whole query runs on a new link that is disposed at
                // the end of the block, and every result row is loaded from index 0.
                using (var link = LinkProvider.CreateLink())
                {
                    var result = link.Execute(Query);
                    var recordCount = result.RowCount;

                    rows = new Row[recordCount];
                    rowsLoaded = 0;

                    for (var i = 0; i < recordCount; i++)
                    {
                        var cells = new object[m_rowPrimitivesCount];
                        for (var j = 0; j < m_rowPrimitivesCount; j++)
                            cells[j] = result[i, j];
                        InitializeRow(i, cells);
                    }
                }
            }
        }
        /// <summary>
        /// Drops the current cursor and ignores any failure while disposing it, so the next
        /// LoadData builds a new cursor.
        /// </summary>
        protected override void ClearOnRefresh()
        {
            if (Cursor != null)
            {
                try { Cursor.Dispose(); }
                catch { }
                finally { Cursor = null; }
            }
        }
        /// <summary>
        /// Releases the cursor the same way as ClearOnRefresh, then forgets the cursor manager
        /// before the base cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (CursorManager != null)
            {
                if (Cursor != null)
                {
                    try { Cursor.Dispose(); }
                    catch { }
                    finally { Cursor = null; }
                }

                CursorManager = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// A view with a build structure and a base query uses that query as a template; otherwise
        /// a template with the {SELECT}, {JOIN}, {WHERE} and {ORDERBY} macros is generated.
        /// </summary>
        private Query CreateQuery(ListReportDataContext context, bool ignoreSelect = false)
        {
            if (context.RootView.Definition.BuildStructureType != ReportViewBuildStructureType.None &&
                !string.IsNullOrWhiteSpace(context.RootView.Definition.BaseQuery))
            {
                return CreateQuery(context, context.RootView.Definition.BaseQuery, ignoreSelect);
            }

            // In the generated template, each structure tree root becomes one comma-separated FROM
            // entry under its real alias.
            var queryBuilder = new StringBuilder();
            queryBuilder.Append("SELECT {SELECT}");
            queryBuilder.Append(" FROM ");

            var structure = context.Structure.GetStructureTree();
            for (var i = 0; i < structure.Count; i++)
            {
                if (i > 0)
                    queryBuilder.AppendFormat(", ");

                queryBuilder.Append(GetListConstructQuery(structure[i].Root.Value.Source.List.Definition));
                queryBuilder.AppendFormat(" AS {0}", structure[i].Root.Value.Source.RealAlias);
            }

            // Nodes below each root that belong to the base list are joined inline. Pre-order
            // visits a parent before its children, so the parent's alias is already in the query
            // when a child's join condition refers to it.
            foreach (var tree in structure)
            {
                foreach (var node in tree.GetPreOrder().Skip(1))
                {
                    if (node.Value.IsPartOfBaseList)
                        queryBuilder.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2})", GetListConstructQuery(node.Value.Source.List.Definition), node.Value.Source.RealAlias, GetJoinCondition(node));
                }
            }

            // Joins for in-use nodes outside the base list, the filter and the sort are filled in
            // later through these macros.
            queryBuilder.Append(" {JOIN}");
            queryBuilder.Append(" WHERE {WHERE}");
            queryBuilder.Append(" ORDER BY {ORDERBY}");

            return CreateQuery(context, queryBuilder.ToString(), ignoreSelect);
        }
        private Query CreateQuery(ListReportDataContext context, string query, bool ignoreSelect = false)
        {
            // With no data columns, a fixed SELECT NULL is returned without checking the macros.
            if (context.DataSection.Primitives.Count == 0)
                return new Query("SELECT NULL");

            var parameters = new List<QueryParameter>();
            var selectOuterBuilder = new StringBuilder();
            var selectBuilder = new StringBuilder();
            var whereBuilder = new StringBuilder();
            var orderByBuilder = new StringBuilder();
            var joinBuilder = new StringBuilder();

            // Each of the four macros must appear exactly once; zero copies or several copies
            // throw ArgumentException.
            if (query.ContainsCount("{SELECT}") != 1)
                throw new ArgumentException("Macro \"{SELECT}\" not found or too many.");
            if (query.ContainsCount("{JOIN}") != 1)
                throw new ArgumentException("Macro \"{JOIN}\" not found or too many.");
            if (query.ContainsCount("{WHERE}") != 1)
                throw new ArgumentException("Macro \"{WHERE}\" not found or too many.");
            if (query.ContainsCount("{ORDERBY}") != 1)
                throw new ArgumentException("Macro \"{ORDERBY}\" not found or too many.");

            // Limit
            var useLimit = context.Limit.HasValue;
            // With a limit, the template becomes a subquery. Its own ORDER BY becomes 1, meaning
            // the first select column, LIMIT is applied to it, and the outer query selects and
            // orders by the subquery's aliased columns. For limit 100 the shape is SELECT
            // {SELECTOUTER} FROM (… ORDER BY 1 LIMIT 100) AS t ORDER BY {ORDERBY}.
            if (useLimit)
            {
                query = query.Replace("{ORDERBY}", "1");
                query = string.Format("SELECT {{SELECTOUTER}} FROM ({0} LIMIT {1}) AS t ORDER BY {{ORDERBY}}", query, context.Limit.Value);
            }

            // Select
            var columnIndex = 0;
            // Under a limit, data columns are aliased t1, t2, … inside the subquery and read back
            // as t.t1, t.t2, … outside. columnIndex keeps counting, so sort columns added later
            // get the next aliases.
            if (useLimit)
            {
                foreach (var primitive in context.DataSection.Primitives)
                {
                    if (selectBuilder.Length > 0)
                    {
                        selectBuilder.Append(", ");
                        selectOuterBuilder.Append(", ");
                    }

                    selectBuilder.Append(string.Format("{0} AS t{1}", primitive.FullName, ++columnIndex));
                    selectOuterBuilder.Append(string.Format("t.t{0}", columnIndex));
                }
            }
            else
            {
                foreach (var primitive in context.DataSection.Primitives)
                {
                    if (selectBuilder.Length > 0)
                        selectBuilder.Append(", ");

                    selectBuilder.Append(primitive.FullName);
                }
            }

            // Joins
            foreach (var tree in context.Structure.GetStructureTree())
            {
                // A node outside the base list is joined only when it is in use. Its source is the
                // definition's base query if one is set, otherwise the definition's name.
                foreach (var node in tree.GetPreOrder())
                {
                    if (!node.Value.IsPartOfBaseList && node.Value.IsInUse)
                    {
                        var definition = node.Value.Source.List.Definition;
                        joinBuilder.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2})", AddQuotesForTableNameIfNeeded(!string.IsNullOrEmpty(definition.BaseQuery) ? definition.BaseQuery : definition.Name), node.Value.Source.RealAlias, GetJoinCondition(node));
                    }
                }
            }

            // Where
            var filter = context.FilterSection?.GetFilter();
            var filterQuery = filter?.Accept(new SqlVisitor(parameters)) as string;
            // A missing filter, or one that does not turn into a string, becomes 1=1, so the WHERE
            // clause stays valid.
            whereBuilder.Append(filterQuery ?? "1=1");

            // Default sort
            if (context.OrderBySection.Properties.Count == 0)
            {
                // With no explicit sort, the view's default sort column is added to the context's
                // order-by section. This changes the shared context, not only this query.
                var defaultSort = context.RootView.Definition.Metadata.DefaultSortColumn;
                var defaultSortColumn = defaultSort != null ? context.RootView.Definition.Columns.FirstOrDefault(x => x.Name == defaultSort) : null;
                if (defaultSortColumn != null)
                    context.OrderBySection.Add(context.BaseDirectory.GetColumn(defaultSortColumn), false);
            }

            // Order by
            if (useLimit)
            {
                // The outer query can only see subquery columns, so each sort column is also
                // selected inside as the next tN, and the outer ORDER BY refers to t.tN. For
                // example, data columns t1 and t2 plus one descending sort give t3 and ORDER BY
                // t.t3 DESC.
                foreach (var primitive in context.OrderBySection.Primitives)
                {
                    if (orderByBuilder.Length > 0)
                        orderByBuilder.Append(", ");

                    selectBuilder.Append(string.Format(", {0} AS t{1}", primitive.FullName, ++columnIndex));
                    orderByBuilder.Append(string.Format("t.t{0}", columnIndex));
                    orderByBuilder.Append(primitive.SortDescending ? " DESC" : " ASC");
                }

                // With no sort at all, the first data column is selected again under a new alias
                // and used for ordering.
                if (orderByBuilder.Length == 0)
                {
                    selectBuilder.Append(string.Format(", {0} AS t{1}", context.DataSection.Primitives[0].FullName, ++columnIndex));
                    orderByBuilder.Append(string.Format("t.t{0}", columnIndex));
                }
            }
            else
            {
                foreach (var primitive in context.OrderBySection.Primitives)
                {
                    if (orderByBuilder.Length > 0)
                        orderByBuilder.Append(", ");

                    orderByBuilder.Append(primitive.FullName);
                    orderByBuilder.Append(primitive.SortDescending ? " DESC" : " ASC");
                }

                // With no sort at all, the first data column orders the rows.
                if (orderByBuilder.Length == 0)
                    orderByBuilder.Append(context.DataSection.Primitives[0].FullName);
            }
            // random() ends every ORDER BY, so rows that are equal on all sort keys come back in
            // no fixed order.
            orderByBuilder.Append(", random()");

            // With ignoreSelect, the select list is the constant 1. {SELECTOUTER} occurs only in
            // the limit form, so outside it that replacement changes nothing.
            query = query
                .Replace("{SELECTOUTER}", selectOuterBuilder.ToString())
                .Replace("{SELECT}", !ignoreSelect ? selectBuilder.ToString() : "1")
                .Replace("{JOIN}", joinBuilder.ToString())
                .Replace("{WHERE}", whereBuilder.ToString())
                .Replace("{ORDERBY}", orderByBuilder.ToString());
            // Argument names are resolved last, after the filter has added its numbered parameters
            // to the same list.
            query = ReplaceArguments(context, query, parameters);

            return new Query(query, parameters);
        }
        /// <summary>
        /// Builds the ON condition that links a node to its parent, using the first element of the
        /// node's parent foreign key.
        /// </summary>
        public static string GetJoinCondition(ITreeNode<ListReportDataContextStructureNode> node)
        {
            var childAlias = node.Value.Source.RealAlias;
            var parentAlias = node.Parent.Value.Source.RealAlias;
            var fkPrimitive = node.Value.ParentForeignKey.Property.Elements[0].Primitive;

            // A constant, or an expression that mentions foreign., is rendered with both aliases
            // and used whole. Otherwise the child's first key element is compared for equality
            // with the foreign key read on the parent alias.
            if (fkPrimitive.IsConstValue || fkPrimitive.IsExpression && fkPrimitive.ConstructPropertyName.Contains("foreign."))
            {
                return "(" + fkPrimitive.GetFullName(parentAlias, childAlias, null, null) + ")";
            }
            else
            {
                var pkPrimitive = node.Value.Source.List.Definition.Key.Elements[0].Primitive.GetFullName(childAlias, null, null);
                var fkEntity = fkPrimitive.GetFullName(parentAlias, null, null);
                return string.Format("({0})=({1})", pkPrimitive, fkEntity);
            }
        }
        /// <summary>
        /// Returns the FROM source for a list: its base query if one is set, otherwise its name.
        /// </summary>
        private static string GetListConstructQuery(ReportViewDefinition list)
        {
            if (!string.IsNullOrEmpty(list.BaseQuery))
            {
                var query = list.BaseQuery;

                // Wraps the base query in parentheses unless it is a plain name with at most one
                // dot, such as schema.table or schema."Table".
                if (!query.Cast<char>().All(x => char.IsLetterOrDigit(x) || x == '.' || x == '_' || x == '"') || query.Count(x => x == '.') > 1)
                    query = "(" + query + ")";

                return query;
            }
            else
            {
                return list.Name;
            }
        }

        private string ReplaceArguments(ListReportDataContext context, string query, List<QueryParameter> paramters)
        {
            var argumentExpressionMap = new Dictionary<string, string>();

            var sb = new StringBuilder(query.Length);
            ResolveSqlQueryParameters(sb, query, '@', argumentName =>
            {
                if (argumentExpressionMap.TryGetValue(argumentName, out var expr))
                    return expr;

                // Parameter
                if (paramters.Any(x => x.Name == "@" + argumentName))
                    return "@" + argumentName;

                // Argument
                var parameter = context.Arguments[argumentName];
                if (parameter == null)
                    parameter = context.RootUnit.Recursive(x => x.BaseUnit, x => x.Arguments[argumentName]).FirstOrDefault();

                parameter = (parameter is Func<object> parameterFunction) ? parameterFunction() : parameter;
                // A list expands into one parameter per item, numbered after the existing ones:
                // with two parameters already present, [5, 7] becomes @3, @4. An empty list
                // becomes a single null parameter, giving one name rather than empty text.
                if (parameter is System.Collections.IList parameterList)
                {
                    if (parameterList.Count == 0)
                        parameterList = new object[1];

                    // Parameter collection
                    var parameters = new StringBuilder();
                    for (int i = 0; i < parameterList.Count; i++)
                    {
                        var arg = parameterList[i];
                        if (i > 0)
                            parameters.Append(", ");

                        var sqlParameter = "@" + (paramters.Count + 1).ToString();
                        paramters.Add(new QueryParameter(sqlParameter, arg));
                        parameters.Append(sqlParameter);
                    }

                    expr = parameters.ToString();
                }
                else
                {
                    var sqlParameter = "@" + (paramters.Count + 1).ToString();
                    paramters.Add(new QueryParameter(sqlParameter, parameter));
                    expr = sqlParameter;
                }

                argumentExpressionMap[argumentName] = expr;

                return expr;
            });

            return sb.ToString();
        }


        private static void ResolveSqlQueryParameters(StringBuilder sb, string query, char parameterPrefix, Func<string, string> parameterResolver)
        {
            for (var i = 0; i < query.Length; i++)
            {
                var c = query[i];
                if (c == '-' && i + 1 < query.Length && query[i + 1] == '-') // Comment: --
                {
                    sb.Append(c);
                    sb.Append(query[++i]);

                    while (++i < query.Length)
                    {
                        sb.Append(query[i]);
                        if (query[i] == '\n')
                            break;
                    }
                }
                else if (c == '/' && i + 2 < query.Length && query[i + 1] == '*') // Comment: /* */
                {
                    sb.Append(c);
                    sb.Append(query[++i]);
                    sb.Append(query[++i]);

                    while (++i < query.Length)
                    {
                        sb.Append(query[i]);
                        if (query[i] == '/' && query[i - 1] == '*')
                            break;
                    }
                }
                else if (c == '$') // Dollar quoted string: $$ ... $$ or $tag$ ... $tag$
                {
                    // The tag runs from this $ to the next one, such as $$ or $body$, and the text
                    // up to the matching closing tag is copied unchanged. If the tag or its
                    // closing copy is missing, the rest of the query is copied and scanning stops.
                    var idx = query.IndexOf('$', i + 1);
                    if (idx < 0)
                    {
                        sb.Append(query, i, query.Length - i);
                        break;
                    }

                    var tag = query.Substring(i, idx - i + 1);
                    idx = query.IndexOf(tag, i + tag.Length);
                    if (idx < 0)
                    {
                        sb.Append(query, i, query.Length - i);
                        break;
                    }

                    idx += tag.Length;
                    sb.Append(query, i, idx - i);

                    i = idx - 1;
                }
                else if (c == 'E' && i + 1 < query.Length && query[i + 1] == '\'' && (i <= 0 || !char.IsLetterOrDigit(query[i - 1]))) // Escape string: E'abc\'abc'
                {
                    sb.Append(c);
                    sb.Append(query[++i]);

                    while (++i < query.Length)
                    {
                        sb.Append(query[i]);

                        if (query[i] == '\'' && query[i - 1] != '\\')
                            break;
                    }
                }
                else if (c == '\'' || c == '"') // String literal 'xxx' or identifier "xxx"
                {
                    sb.Append(c);

                    while (++i < query.Length)
                    {
                        sb.Append(query[i]);
                        if (query[i] == c)
                        {
                            // A doubled quote, as in 'it''s', is an escaped quote and stays inside
                            // the literal.
                            if (i + 1 < query.Length && query[i + 1] == c)
                                sb.Append(query[++i]);
                            else
                                break;
                        }
                    }
                }
                else if (c == parameterPrefix && i + 1 < query.Length && (char.IsLetterOrDigit(query[i + 1]) || query[i + 1] == '_') && (i == 0 || !char.IsLetterOrDigit(query[i - 1]) && query[i - 1] != '_'))
                {
                    // In a.id = @id the token @id goes to the resolver, while x@id is copied
                    // unchanged because a letter precedes the @.
                    int idx = i + 2;
                    while (idx < query.Length && (char.IsLetterOrDigit(query[idx]) || query[idx] == '_'))
                        idx++;

                    string parameter = query.Substring(i + 1, idx - i - 1);
                    parameter = parameterResolver(parameter);
                    sb.Append(parameter);

                    i = idx - 1;
                }
                else
                {
                    sb.Append(c);
                }
            }
        }

        /// <summary>
        /// Works like GetListConstructQuery but without the dot count. Text made only of letters,
        /// digits, dots, underscores and double quotes after trimming is returned unchanged;
        /// anything else is wrapped in parentheses.
        /// </summary>
        private static object AddQuotesForTableNameIfNeeded(string v)
        {
            if (v.Trim().Cast<char>().All(x => char.IsLetterOrDigit(x) || x == '.' || x == '_' || x == '"'))
                return v;
            return "(" + v + ")";
        }

        private class SqlVisitor : IFilterVisitor
        {
            private readonly List<QueryParameter> m_paramters;

            public SqlVisitor(List<QueryParameter> paramters)
            {
                m_paramters = paramters;
            }

            public string CreateParameter(object parameterValue)
            {
                var name = "@" + (m_paramters.Count + 1).ToString();
                m_paramters.Add(new QueryParameter(name, parameterValue));
                return name;
            }

            public object Visit(FilterOperand value)
            {
                // ValueInternal takes priority over Value when it is set.
                var v = value.ValueInternal ?? value.Value;
                if (v == null)
                    return CreateParameter(null);

                // Numeric runtime types are inlined as invariant-culture text, so 1.5 stays 1.5
                // under any culture. Strings, nulls, dates in round-trip o format and converted
                // other values become parameters, while a TimeSpan becomes an interval literal.
                var tc = Type.GetTypeCode(v.GetType());
                if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal)
                    return ((IFormattable)v).ToString(null, System.Globalization.CultureInfo.InvariantCulture);

                if (value.OperandType == typeof(string))
                    return CreateParameter(v.ToString());
                if (value.OperandType == typeof(DateTime))
                    return CreateParameter(((DateTime)v).ToString("o"));
                if (value.OperandType == typeof(TimeSpan))
                    return "'" + ((TimeSpan)v).ToString("g") + "'::interval";

                // Column-filter operands are inlined as their own text.
                if (value.OperandType == typeof(ReportViewColumnFilter))
                    return v.ToString();

                return CreateParameter(DataHelper.TryChangeTypeDefault(v, value.OperandType));
            }
            public object Visit(FilterOperatorBinary value) => $"(({value.OperandLeft.Accept(this)}) {value.GetOperatorString()} ({value.OperandRight.Accept(this)}))";
            /// <summary>
            /// Nested groups with a different operator are parenthesized, and groups with the same
            /// operator are flattened: AND over [a, OR(b, c)] gives a AND (b OR c).
            /// </summary>
            public object Visit(FilterOperatorGroup value) => string.Join(" " + value.GetOperatorString() + " ", value.Operants.Select(i => !(i is FilterOperatorGroup) || ((FilterOperatorGroup)i).OperatorType == value.OperatorType ? i.Accept(this) : $"({i.Accept(this)})"));
            public object Visit(FilterOperatorIn value) => $"({value.OperandTest.Accept(this)}) in ({string.Join(",", value.Operants.Select(i => i.Accept(this)))})";
            /// <summary>
            /// IS NULL and IS NOT NULL follow their operand; other unary operators come before it.
            /// </summary>
            public object Visit(FilterOperatorUnary value) => value.OperatorType == UnaryOperatorType.IsNull || value.OperatorType == UnaryOperatorType.IsNotNull ? $"({value.Operand.Accept(this)}) {value.GetOperatorString()}" : $"{value.GetOperatorString()} ({value.Operand.Accept(this)})";
            public object Visit(FilterOperatorCast value)
            {
                string castType = null;

                // Only string and int casts are written, as ::TEXT and ::INT; any other cast type
                // leaves the operand uncast.
                if (value.CastType == typeof(string))
                    castType = "TEXT";
                else if (value.CastType == typeof(int))
                    castType = "INT";
                else
                    return value.Operand.Accept(this);

                return $"({value.Operand.Accept(this)})::{castType}";
            }
            public object Visit(FilterFunction value) => $"{value.FunctionName}({value.Operand.Accept(this)})";
        }
    }
}
