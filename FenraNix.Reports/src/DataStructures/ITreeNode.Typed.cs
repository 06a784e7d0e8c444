using System.Collections.Generic;

namespace FenraNix.DataStructures
{
    /// <summary>
    /// Represents typed node of tree.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ITreeNode<T> : ITreeNode
    {
        /// <summary>
        /// Gets typed parent node.
        /// </summary>
        new ITreeNode<T> Parent { get; }
        /// <summary>
        /// Gets typed node value.
        /// </summary>
        new T Value { get; }
        /// <summary>
        /// Gets enumerator for typed childs nodes.
        /// </summary>
        new IEnumerable<ITreeNode<T>> Childs { get; }
    }
}
