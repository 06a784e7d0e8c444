/*
 * Builds filter operands that refer to a report view column. Three overloads take a column filter,
 * a column location, or a full column path resolved against a root view. Each overload narrows its
 * input and passes it to the previous one.
 */
using System;
using System.Linq;
using FenraNix.Reports.Expressions;
using FenraNix.Utils;

namespace FenraNix.Reports.Data
{
    public static class ReportViewFilterHelper
    {
        // CreateOperand

        public static FilterOperand CreateColumnOperand(ReportViewColumnFilter filter)
        {
            Guard.ArgumentNotNull(filter, nameof(filter));

            // The operand records the ReportViewColumnFilter type along with the filter itself.
            return new FilterOperand(typeof(ReportViewColumnFilter), filter);
        }
        public static FilterOperand CreateColumnOperand(ReportViewColumnLocation column)
        {
            Guard.ArgumentNotNull(column, nameof(column));

            // Only the column's first filter is used. A column with no filters throws
            // ArgumentException naming its property.
            var filter = column.Filters.FirstOrDefault();
            if (filter == null)
                throw new ArgumentException($"Column {column.Property.Name} has no filter.");

            return CreateColumnOperand(filter);
        }

        public static FilterOperand CreateColumnOperand(ReportViewInstance rootView, string columnFullPath)
        {
            // The path is resolved by ReportViewExplorer. If the result is null, the location
            // overload's guard rejects it.
            var explorer = new ReportViewExplorer(rootView);
            var column = explorer.GetColumn(columnFullPath);

            return CreateColumnOperand(column);
        }
    }
}
