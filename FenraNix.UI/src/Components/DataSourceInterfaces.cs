using System.Collections;
using System.Threading.Tasks;
using FenraNix.UI.ComponentModel;

namespace FenraNix.UI.Components
{
    public interface IDataSourceWithAsyncGetList
    {
        Task<IList> GetListAsync();
    }
    public interface IDataSourceWithGetSourceAsync
    {
        Task<object> GetSourceAsync();
    }
    public interface IDataSourceWithPrepareAsync
    {
        Task PrepareAsync();
        Task PrepareAsync(int index, int count);
    }
    public interface IDataSourceWithReset
    {
        void Reset();
    }
    public interface IDataSourceWithSorting
    {
        void Sort(IColumnDescriptor column);
    }
    /// <summary>
    /// A source that groups a column by its own buckets (the column's group interval): the value
    /// rows are grouped by and the header text shown; null for a value it does not group.
    /// </summary>
    public interface IDataSourceWithCustomGrouping
    {
        object GetCustomGroupingValue(IColumnDescriptor column, string groupInterval, object value);
        string GetCustomGroupingDisplay(IColumnDescriptor column, string groupInterval, object value);
    }
    public interface IDataSourceWithDefaultLayout
    {
        object GetDefaultLayout();
    }
    public interface IDataSourceWithSettings
    {
        bool HasSettings { get; }
        Task ShowSettingsAsync();
    }

    /// <summary>
    /// A source that loads its rows on demand.
    /// </summary>
    public interface IServerModeDataSource
    {
        object Load();
    }
    public interface IServerModeDataSourceWithPositionLookup : IServerModeDataSource
    {
        int? SearchResultPosition { get; }
    }
    public interface IRefreshableDataSource
    {
        void Refresh();
    }
    /// <summary>
    /// Marks a source whose rows cannot be edited.
    /// </summary>
    public interface IReadOnlyDataSource
    {
    }

    public interface ICustomTypeDescriptorProvider
    {
        ITypeDescriptor GetTypeDescriptor();
    }
    public interface ICustomItemTypeDescriptorProvider
    {
        ITypeDescriptor CreateItemTypeDescriptor();
    }
    public interface ICustomItemTypeColumnsDescriptorProvider
    {
        ITypeColumnsDescriptor GetTypeColumnsDescriptor();
    }
    /// <summary>
    /// Names nested columns of a source: "parent" + "child" paths and back.
    /// </summary>
    public interface ICustomColumnNaming
    {
        string CorrectName(string columnName);
        string GetFullName(string parentColumn, string childColumn);
        string GetParentName(string columnName);
    }

    /// <summary>
    /// Keeps layout states of the controls of a view by name.
    /// </summary>
    public interface IStateContainer
    {
        object this[string name] { get; set; }
    }
    /// <summary>
    /// Turns a link value into the action that follows it.
    /// </summary>
    public interface ILinkResolver
    {
        UIAction Resolve(object link);
    }
    /// <summary>
    /// Gives the text shown for a value.
    /// </summary>
    public interface IDisplayProvider
    {
        string GetName(object value);
    }
}
