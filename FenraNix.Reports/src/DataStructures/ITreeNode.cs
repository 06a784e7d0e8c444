using System.Collections.Generic;

namespace FenraNix.DataStructures
{
    /// <summary>
    /// Represents node of tree.
    /// </summary>
    public interface ITreeNode
    {
        /// <summary>
        /// Gets parent node.
        /// </summary>
        ITreeNode Parent { get; }
        /// <summary>
        /// Gets node value.
        /// </summary>
        object Value { get; }
        /// <summary>
        /// Gets enumerator for childs nodes.
        /// </summary>
        IEnumerable<ITreeNode> Childs { get; }
    }
}
