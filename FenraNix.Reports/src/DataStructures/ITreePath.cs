using System.Collections.Generic;

namespace FenraNix.DataStructures
{
    /// <summary>
    /// Path from the root down to a node, inclusive.
    /// </summary>
    public interface ITreePath<T> : IReadOnlyList<ITreeNode<T>>
    {
    }
}
