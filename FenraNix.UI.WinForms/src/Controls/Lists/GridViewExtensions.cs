/*
 * Reads and writes a legacy grid view's selection as data items, using only IGridViewLegacy
 * members. GetSelectedRows turns selected row handles into bound items. SetSelectedRows replaces
 * the selection inside a BeginSelection/EndSelection pair so listeners get a single notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenraNix.UI.Controls.Lists;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.Lists
{
    public static class GridViewExtensions
    {
        public static IList GetSelectedRows(this IGridViewLegacy view)
        {
            var handles = view.GetSelectedRowsHandles();
            if (handles.Length == 0)
            {
                // With no selected cells, the focused item counts as the selection unless the
                // select mode is None.
                var item = view.FocusedItem;
                return item != null && view.SelectMode != GridControlSelectMode.None ? new[] { item } : Array.Empty<object>();
            }

            var items = new List<object>(handles.Length);
            for (var i = 0; i < handles.Length; i++)
            {
                var item = view.GetRow(handles[i]);
                // Handles without a bound item are skipped, so the list can be shorter than the
                // handle count.
                if (item != null)
                    items.Add(item);
            }

            return items;
        }
        public static void SetSelectedRows(this IGridViewLegacy view, IList items)
        {
            if (items == null)
                items = Array.Empty<object>();

            var oldItems = view.SelectedItems;
            // Equal counts where every requested item is already selected change nothing and raise
            // no event, and two empty lists return at once. Items are compared through the
            // HashSet's Equals and GetHashCode.
            if (oldItems.Count == items.Count)
            {
                if (oldItems.Count == 0)
                    return;

                var allSelected = true;

                var itemsHash = new HashSet<object>();
                for (var i = 0; i < oldItems.Count; i++)
                    itemsHash.Add(oldItems[i]);

                for (var i = 0; i < items.Count; i++)
                {
                    if (!itemsHash.Contains(items[i]))
                    {
                        allSelected = false;
                        break;
                    }
                }

                if (allSelected)
                    return;
            }

            // The finally block makes EndSelection run even if a lookup throws, so the view is not
            // left suspended. Items without a valid handle are skipped.
            try
            {
                view.BeginSelection();
                view.ClearSelection();
                foreach (var item in items)
                {
                    var iRow = view.GetRowHandle(item);
                    if (view.IsValidRowHandle(iRow))
                        view.SelectRow(iRow);
                }
            }
            finally
            {
                view.EndSelection();
            }
        }
    }
}
