using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.UI.ComponentModel;

/// <summary>
/// Items of a data source kept by their index, in the order they were added (a list's
/// selection).
/// </summary>
public class DataSourceItemHandleSet
{
    private readonly List<DataSourceItemHandle> _handles = new List<DataSourceItemHandle>();
    private readonly List<object> _items = new List<object>();

    public int Count => _handles.Count;
    /// <summary>
    /// The items in the order they were added; the same list instance for the set's lifetime.
    /// </summary>
    public IList Items => _items;

    /// <summary>
    /// The indexes in the set, copied, so the set can be changed while they are iterated.
    /// </summary>
    public int[] Indexes => _handles.Select(x => x.Index).ToArray();

    public bool ContainsKey(int index) => _handles.Any(x => x.Index == index);
    /// <summary>
    /// The item kept for index; null when the index is not in the set.
    /// </summary>
    public object GetItem(int index) => _handles.FirstOrDefault(x => x.Index == index)?.Item;
    public void Add(DataSourceItemHandle handle) => Add(handle.Index, handle.Item);
    public void Add(int index, object item)
    {
        if (!ContainsKey(index))
        {
            _handles.Add(new DataSourceItemHandle(index, item));
            _items.Add(item);
        }
    }
    public bool Remove(int index)
    {
        var i = _handles.FindIndex(x => x.Index == index);
        if (i < 0)
            return false;

        _handles.RemoveAt(i);
        _items.RemoveAt(i);
        return true;
    }
    public void ClearAndAddRange(IEnumerable<DataSourceItemHandle> handles)
    {
        _handles.Clear();
        _items.Clear();
        foreach (var handle in handles)
            Add(handle.Index, handle.Item);
    }
}
