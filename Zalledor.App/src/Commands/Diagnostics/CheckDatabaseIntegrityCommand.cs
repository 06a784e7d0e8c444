/*
 * Scans every declared table for rows that share a primary key value and lists what it finds in a
 * full-view data grid. GetData queues one progress step, which walks the table infos over a single
 * database link. Views are only probed with an empty select; other tables get a grouping query
 * that returns their duplicated key values as one comma-joined string. Each duplicate set, and
 * each exception thrown while checking a table, becomes a ResultModel row. The rows are returned
 * only when ShowProgress reports success; otherwise GetData returns null.
 */
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using FenraNix.DB;
using FenraNix.UI;
using FenraNix.UI.Annotations;
using FenraNix.UI.Threading;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Toolbar)]
    internal class CheckDatabaseIntegrityCommand : Standard.ShowDataGridInFullViewCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => Resources.Names.CheckDatabaseIntegrityCommand_Caption_Check_DB_Integrity;

        public override object Image => AllarenIcons.Check;

        public override float Order => 1;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        protected override object GetData()
        {
            var tables = TableInfoDeclaration.GetInfos(false).ToList();
            var results = new List<ResultModel>();
            var executionPlan = new ExecutionPlan();
            executionPlan.Steps.Add(
                Resources.Names.CheckDatabaseIntegrityCommand_GetData_Sprawdzanie_tabel,
                (p, _) =>
                {
                    // {0} is the table or view name and {1} its key column. LIMIT 0 fetches no
                    // rows, so this only fails if the view or column cannot be queried, and the
                    // catch turns that failure into a result row.
                    string queryIdEmpty = @"SELECT {1} FROM {0} LIMIT 0";
                    // Groups by the key and keeps groups with more than one row. MIN over a group
                    // of equal keys is the key itself, so a table holding key 7 three times and
                    // key 9 twice yields the single string "7,9". When nothing is duplicated the
                    // result is null.
                    string queryIdDuplicated = @"SELECT string_agg(id::TEXT, ',') FROM (SELECT MIN({1}) FROM {0} GROUP BY {1} HAVING COUNT(*) > 1) AS t(id)";
                    // The fix is only shown as text in the grid; this command never executes it.
                    string queryFix = "DELETE FROM {0} WHERE {1} IN ({2}); ";

                    using (var db = DbManager.CreateLink())
                        for (int i = 0; i < tables.Count; i++)
                        {
                            var table = tables[i];
                            p?.Invoke(table.DatabaseName, tables.Count, i);

                            try
                            {
                                // Entries without a database name or key column are skipped and
                                // produce no row.
                                if (!string.IsNullOrEmpty(table.DatabaseName) && !string.IsNullOrEmpty(table.IDColumnName))
                                {
                                    if (table is ITableInfoView)
                                    {
                                        var query = string.Format(queryIdEmpty, table.DatabaseName, table.IDColumnName);
                                        db.ExecuteNonQuery(query);
                                    }
                                    else
                                    {
                                        var query = string.Format(queryIdDuplicated, table.DatabaseName, table.IDColumnName);
                                        var ids = db.ExecuteScalar<string>(query);
                                        if (!string.IsNullOrEmpty(ids))
                                        {
                                            var splittedIds = ids.Split(',');
                                            // Keys that all parse as integers stay unquoted, so
                                            // "7,9" becomes "7, 9". If any piece does not parse,
                                            // every piece is quoted, as in "'a1', 'b2'", so the
                                            // list can go inside the IN clause.
                                            if (splittedIds.All(x => x.TryParseDefault<int?>() != null))
                                                ids = string.Join(", ", splittedIds);
                                            else
                                                ids = "'" + string.Join("', '", splittedIds) + "'";

                                            results.Add(new ResultModel(
                                                table,
                                                "Duplicated ids",
                                                ids,
                                                string.Format(queryFix, table.DatabaseName, table.IDColumnName, ids)));
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // A failure on one table is recorded with the error name Unknown
                                // and the exception message, and the loop goes on to the next
                                // table.
                                results.Add(new ResultModel(table, e));
                            }
                        }
                },
                null);

            return AllarenUIManager.ShowProgress(this, executionPlan, true) ? results : null;
        }

        /// <summary>
        /// One grid row per finding. The table name and key column are copied from the table info,
        /// and Fix is null for exception rows.
        /// </summary>
        private class ResultModel
        {
            [UIListColumn(Order = 0, Size = 1)]
            public string TableName { get; internal set; }
            [UIListColumn(Order = 1, Size = 1)]
            public string PrimaryKey { get; internal set; }
            [UIListColumn(Order = 2, Size = 2)]
            public string ErrorName { get; internal set; }
            [UIListColumn(Order = 2, Size = 2)]
            public string ErrorDetails { get; internal set; }
            [UIListColumn(Order = 3, Size = 3)]
            public string Fix { get; internal set; }


            public ResultModel(ITableInfo table, Exception e)
                : this(table, "Unknown", e.Message, null)
            {
            }

            public ResultModel(ITableInfo table, string errorName, string errorDetails, string fix)
            {
                TableName = table.DatabaseName;
                PrimaryKey = table.IDColumnName;
                ErrorDetails = errorDetails;
                ErrorName = errorName;
                Fix = fix;
            }
        }
    }
}
