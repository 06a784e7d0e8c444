using FenraNix.Utils;

namespace FenraNix.DataStructures
{
    /// <summary>
    /// Represents tree.
    /// </summary>
    public interface ITree
    {
        /// <summary>
        /// Gets value if tree is read only.
        /// </summary>
        bool IsReadOnly { get; }
        /// <summary>
        /// Gets root tree node.
        /// </summary>
        ITreeNode Root { get; }
    }
}
