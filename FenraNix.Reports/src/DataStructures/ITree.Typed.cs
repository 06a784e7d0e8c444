namespace FenraNix.DataStructures
{
    /// <summary>
    /// Represents typed tree.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ITree<T> : ITree
    {
        /// <summary>
        /// Gets typed root.
        /// </summary>
        new ITreeNode<T> Root { get; }
    }
}
