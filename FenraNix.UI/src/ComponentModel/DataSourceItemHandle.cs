/*
 * Immutable handles pair a position with an item, and the path subclass adds a parent handle so
 * nested entries form a chain. ToNewIndex and ToNewItem return new handles rather than changing
 * this one. Equality compares index, item and, for paths, the parent.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FenraNix.UI.Controls;
using FenraNix.Utils;

namespace FenraNix.UI.ComponentModel;

[DebuggerDisplay("{Index}: {Item}")]
public class DataSourceItemHandle
{
    public int Index { get; }
    public object Item { get; }

    public DataSourceItemHandle(int index, object item)
    {
        Index = index;
        Item = item;
    }

    /// <summary>
    /// Both copy methods are virtual so that the result keeps its runtime type and any extra state,
    /// such as Parent.
    /// </summary>
    internal virtual DataSourceItemHandle ToNewIndex(int index)
    {
        return new DataSourceItemHandle(index, Item);
    }
    internal virtual DataSourceItemHandle ToNewItem(object item)
    {
        return new DataSourceItemHandle(Index, item);
    }

    private bool Equals(DataSourceItemHandle other)
    {
        return Index == other.Index && Equals(Item, other.Item);
    }
    public override bool Equals(object obj)
    {
        // The runtime types must match, so a plain handle never equals a DataSourceItemPath that
        // has the same index and item.
        return ReferenceEquals(this, obj) || obj is DataSourceItemHandle other && other.GetType() == GetType() && Equals(other);
    }
    public override int GetHashCode()
    {
        // Example: index 2 with a null item hashes to 2 * 397 ^ 0 = 794.
        unchecked { return (Index * 397) ^ (Item?.GetHashCode() ?? 0); }
    }
    public static bool operator ==(DataSourceItemHandle left, DataSourceItemHandle right)
    {
        return Equals(left, right);
    }
    public static bool operator !=(DataSourceItemHandle left, DataSourceItemHandle right)
    {
        return !Equals(left, right);
    }
}

[DebuggerDisplay("{Parent} | {Index}: {Item}")]
public sealed class DataSourceItemPath : DataSourceItemHandle
{
    public DataSourceItemHandle Parent { get; }

    public DataSourceItemPath(DataSourceItemHandle parent, int index, object item)
            : base(index, item)
    {
        Parent = parent;
    }

    internal override DataSourceItemHandle ToNewIndex(int index)
    {
        return new DataSourceItemPath(Parent, index, Item);
    }
    internal override DataSourceItemHandle ToNewItem(object item)
    {
        return new DataSourceItemPath(Parent, Index, item);
    }

    internal IEnumerable<DataSourceItemHandle> IterateFromRoot()
    {
        // The null-conditional selector allows a null Parent at the top of the chain.
        return this.Recursive(x => x?.Parent).Reverse();
    }

    private bool Equals(DataSourceItemPath other)
    {
        return base.Equals(other) && Equals(Parent, other.Parent);
    }
    public override bool Equals(object obj)
    {
        return ReferenceEquals(this, obj) || obj is DataSourceItemPath other && Equals(other);
    }
    public override int GetHashCode()
    {
        // Parent is left out of the hash, and equal paths still share index and item, so they hash
        // alike.
        return base.GetHashCode();
    }
}
