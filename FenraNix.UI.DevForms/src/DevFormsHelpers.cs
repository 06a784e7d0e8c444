using System.Collections.Generic;
using System.Linq;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Design.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms
{
    internal static class DevFormsHelpers
    {
        /// <summary>
        /// The find text as the find filter takes it: null for an empty text, trimmed when trim is
        /// set.
        /// </summary>
        public static string CorrectFilter(this string filter, bool trim)
        {
            if (string.IsNullOrEmpty(filter))
                return null;
            return trim ? filter.Trim() : filter;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }

    /// <summary>
    /// The columns a list shows for a data source: those of its item type.
    /// </summary>
    internal static class DataSourceHelperDeprecated
    {
        public static IList<IListColumn> CreateColumnsFromDataSource(object dataSource)
        {
            return ListControlSettingsResolver.CreateColumns(CollectionHelper.GetItemType(dataSource)).ToList();
        }
    }
}
