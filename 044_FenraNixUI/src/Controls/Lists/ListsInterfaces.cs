using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.Controls.Lists
{
    public interface IControlWithFocusedItem
    {
    }
    public interface IGridControl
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
    public interface IListBaseControl
    {
        event EventHandler DataSourceChanged;
    }
    public interface IPivotControl
    {
    }
    public interface ITreeListControl
    {
        object StateImageList { get; set; }
        string KeyFieldName { get; set; }
        string ParentFieldName { get; set; }
    }
}
