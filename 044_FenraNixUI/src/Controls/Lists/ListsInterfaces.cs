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
    }
    public interface IGridControlColumn
    {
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
        object? GetRow(int rowHandle);
        string? SaveLayoutToString();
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

        void RefreshItems();
    }
    public interface IPivotControl
    {
    }
    public interface ITreeListControl : IListBaseControl
    {
        IList<IListColumn> Columns { get; }
        bool ShowIndicator { get; set; }
        bool AutoExpand { get; set; }
        string StateImageIndexFieldName { get; set; }
        string ChildNodesFieldName { get; set; }
        object StateImageList { get; set; }
        string KeyFieldName { get; set; }
        string ParentFieldName { get; set; }

        void ExpandToLevel(int level);
        /// <summary>
        /// The collection that holds the children of the item.
        /// </summary>
        object GetChildCollection(object item);
        /// <summary>
        /// The collection that holds the item.
        /// </summary>
        System.Collections.IList GetOwnerCollection(object item);
    }
}
