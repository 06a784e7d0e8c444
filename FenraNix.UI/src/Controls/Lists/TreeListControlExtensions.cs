using System.Collections;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.UI.Controls.Lists
{
    public static class TreeListControlExtensions
    {
        /// <summary>
        /// The collection that holds the children of the item: its ChildNodesFieldName property,
        /// or the data source itself in a tree built from key and parent fields.
        /// </summary>
        public static IList GetChildCollection(this ITreeListControl control, object item)
        {
            return (string.IsNullOrEmpty(control.ChildNodesFieldName)
                ? control.DataSource
                : item.TryGetPropertyValue(control.ChildNodesFieldName)) as IList;
        }

        /// <summary>
        /// The collection that holds the item: the data source or a child collection below it;
        /// null when the item is in none.
        /// </summary>
        public static IList GetOwnerCollection(this ITreeListControl control, object item)
        {
            return FindOwner(control, control.DataSource as IList, item);
        }

        private static IList FindOwner(ITreeListControl control, IList list, object item)
        {
            if (list == null)
                return null;
            if (list.Contains(item))
                return list;
            if (string.IsNullOrEmpty(control.ChildNodesFieldName))
                return null;

            return list.Cast<object>()
                .Select(x => FindOwner(control, x.TryGetPropertyValue(control.ChildNodesFieldName) as IList, item))
                .FirstOrDefault(x => x != null);
        }
    }
}
