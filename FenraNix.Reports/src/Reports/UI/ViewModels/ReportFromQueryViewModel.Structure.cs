/*
 * Rebuilds the editor's column list from a one-row sample of Query and marks what would happen to
 * each column. Result columns become New or NoChanges; a type mismatch becomes ChangeType or Skip,
 * depending on ReplaceColumnTypes. Leftover view columns become Remove or Skip, depending on
 * RemoveNotExistingColumns.
 */
using System.Linq;
using FenraNix.Reports.Models;
using FenraNix.Utils;

namespace FenraNix.Reports.UI.ViewModels
{
    internal partial class ReportFromQueryViewModel
    {
        /// <summary>
        /// Reads the columns of the query (its first row gives their types) and maps each to a
        /// column of the existing view by its SQL expression; columns of the view the query no
        /// longer has are listed as Remove or Skip.
        /// </summary>
        private void RefreshQueryStructure(ReportViewModel existingView)
        {
            FenraNix.DB.QueryResult result;
            // The query is wrapped as a subquery limited to one row, so only column names and one
            // sample row are fetched; the link is disposed before the result is read.
            using (var link = m_linkProvider.CreateLink())
                result = link.Execute("SELECT * FROM (" + Query + ") AS t LIMIT 1");

            var columns = new ColumnCollection();
            for (var i = 0; i < result.ColumnCount; i++)
            {
                var name = result.GetColumnName(i);
                var alias = AddQuotesIfNeeded(name);
                var existing = existingView?.GetColumnBySqlExpression(alias);
                // Only primary key and custom column models carry a stored type. For any other
                // kind this is null, and the column counts as unchanged.
                var existingTypeName = (existing as ReportViewPrimaryKeyModel)?.ColumnType ?? (existing as ReportViewCustomColumnModel)?.ColumnType;
                // Name falls back to ToIdentifier; for example, "order total" gives "OrderTotal".
                // TypeName comes from the sample value's runtime type, and an empty result or a
                // null first value reads as string.
                var column = new ReportFromQueryColumnViewModel
                {
                    Alias = alias,
                    Name = existing?.Name ?? name.ToIdentifier(),
                    DisplayName = existing?.DisplayName ?? name,
                    TypeName = ((result.RowCount > 0 ? result[0, i]?.GetType() : null) ?? typeof(string)).GetFullGenericNameOrAlias(),
                    // A new view takes its first column as the primary key.
                    ModelType = existing?.ModelType ?? (i == 0 && existingView?.GetPrimaryKey() == null ? ReportViewColumnModelType.PrimaryKey : ReportViewColumnModelType.Custom),
                    DictionaryOrViewName = (existing as ReportViewForeignKeyModel)?.ForeignViewName ?? (existing as ReportViewCustomColumnModel)?.DictionaryName,
                    ExistingColumn = existing
                };
                if (existing == null)
                    column.Status = ReportFromQueryColumnStatus.New;
                else if (existingTypeName == null || existingTypeName == column.TypeName)
                    column.Status = ReportFromQueryColumnStatus.NoChanges;
                else
                    column.Status = ReplaceColumnTypes ? ReportFromQueryColumnStatus.ChangeType : ReportFromQueryColumnStatus.Skip;
                columns.Add(column);
            }

            // ToList takes a snapshot of the unmatched view columns before more are added to
            // columns. A view column counts as matched when it is the ExistingColumn of a result
            // column, compared by reference.
            if (existingView != null)
                foreach (var existing in existingView.Columns.Where(x => columns.All(c => c.ExistingColumn != x)).ToList())
                    columns.Add(new ReportFromQueryColumnViewModel
                    {
                        ModelType = existing.ModelType,
                        Name = existing.Name,
                        DisplayName = existing.DisplayName,
                        ExistingColumn = existing,
                        Status = RemoveNotExistingColumns ? ReportFromQueryColumnStatus.Remove : ReportFromQueryColumnStatus.Skip
                    });

            // Assigned only after the loop completes, so an exception from the query leaves the
            // previous Columns in place.
            Columns = columns;
        }
    }
}
