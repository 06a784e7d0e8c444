// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.Data.
using System;
using System.ComponentModel;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum SummaryItemType { None, Sum, Min, Max, Count, Average, Custom }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs() : this(CollectionChangeAction.Refresh, int.MinValue) { }
        public SelectionChangedEventArgs(CollectionChangeAction action, int controllerRow) { Action = action; ControllerRow = controllerRow; }
        public CollectionChangeAction Action { get; }
        public int ControllerRow { get; }
    }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>A column the find panel can search.</summary>
    public interface IDataColumnInfo
    {
        string FieldName { get; }
        string Caption { get; }
        Type FieldType { get; }
    }
}
