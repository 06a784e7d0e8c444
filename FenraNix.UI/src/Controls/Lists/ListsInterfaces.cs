/*
 * Contracts that let callers drive grids, tree lists and pivots without knowing the platform
 * control. IListBaseControl holds what grids and tree lists share: the data source, the focused
 * item, the edit flags, RefreshItems and the data, focus and click events. Grids add columns and a
 * selection, and tree lists add the field names that the tree extension methods use to walk items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Lists
{
    public interface IControlWithFocusedItem
    {
        object FocusedItem { get; set; }
    }
    public interface IGridControl : IListBaseControl
    {
        IList<IGridControlColumn> Columns { get; }
        /// <summary>
        /// A non-generic list, so callers cast the selected rows themselves.
        /// </summary>
        System.Collections.IList SelectedItems { get; }
        bool AllowSorting { get; set; }

        event EventHandler SelectedItemsChanged;

        /// <summary>
        /// A column of the grid's own kind over the descriptor, to be added to Columns.
        /// </summary>
        IGridControlColumn CreateColumn(ComponentModel.IColumnDescriptor descriptor);
    }
    public interface IGridControlColumn
    {
        ComponentModel.IColumnDescriptor ColumnDescriptor { get; }
        string Caption { get; set; }
        bool Visible { get; set; }
        int VisibleIndex { get; set; }
        int GroupIndex { get; set; }
        bool AutoSize { get; set; }
        int Width { get; set; }
    }
    public interface IGridControlColumnWithLayout
    {
    }
    public interface IGridControlColumnWithSummaries
    {
    }
    public interface IGridControlWithCleanupLayout
    {
    }
    /// <summary>
    /// Row handles are not data source indexes. GetRowHandle maps an item or a data source index to
    /// a handle, and GetRow maps a handle back to a row, possibly null.
    /// </summary>
    public interface IGridViewLegacy
    {
        bool EnableMasterViewMode { get; set; }
        object FocusedItem { get; set; }
        GridControlSelectMode SelectMode { get; set; }
        System.Collections.IList SelectedItems { get; }
        int SelectedRowsCount { get; }
        int FocusedRowHandle { get; set; }
        int RowCount { get; }
        int[] GetSelectedRowsHandles();
        void BeginSelection();
        void EndSelection();
        void SelectRow(int rowHandle);
        void UnselectRow(int rowHandle);
        void ClearSelection();
        void ClearSorting();
        bool IsValidRowHandle(int rowHandle);
        int GetRowHandle(object dataSourceItem);
        int GetRowHandle(int dataSourceIndex);
        object? GetRow(int rowHandle);
        void SaveLayoutToStream(System.IO.Stream stream);
        /// <summary>
        /// A layout can be saved to and restored from either a stream or a string, and the string
        /// forms allow null.
        /// </summary>
        string? SaveLayoutToString();
        void RestoreLayoutFromStream(System.IO.Stream stream);
        void RestoreLayoutFromString(string? layout);
    }
    public interface IInnerListControl
    {
    }
    public interface IListBaseControl : IVisualControl, IControlWithFocusedItem
    {
        object DataSource { get; set; }
        bool AllowEditItems { get; set; }
        bool AllowEditCollection { get; set; }
        bool AllowNewItem { get; set; }
        bool ColumnHeadersVisible { get; set; }

        event EventHandler DataSourceChanged;
        event EventHandler FocusedItemChanged;
        event EventHandler<UIItemEventArgs> ItemClick;

        void RefreshItems();
    }
    /// <summary>
    /// It is not an IListBaseControl, so it declares its own DataSource.
    /// </summary>
    public interface IPivotControl
    {
        object DataSource { get; set; }

        void SaveLayoutToStream(System.IO.Stream stream);
        void RestoreLayoutFromStream(System.IO.Stream stream);
    }
    public interface ITreeListControl : IListBaseControl, IControlWithCleanupBindings
    {
        IList<IListColumn> Columns { get; }
        bool ShowIndicator { get; set; }
        bool AutoExpand { get; set; }
        string StateImageIndexFieldName { get; set; }
        /// <summary>
        /// When this is set, the tree extension methods read this property on each item to get its
        /// children and search them recursively for an owner. When it is null or empty, the data
        /// source serves as every item's child collection and is the only list searched.
        /// </summary>
        string ChildNodesFieldName { get; set; }
        object StateImageList { get; set; }
        string KeyFieldName { get; set; }
        string ParentFieldName { get; set; }

        void ExpandToLevel(int level);
    }
}
