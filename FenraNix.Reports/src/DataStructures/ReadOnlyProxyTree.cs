/*
 * Wraps another tree and always reports read-only. Root is read from the wrapped tree on every
 * access, so later root changes show through.
 */
using FenraNix.Utils;

namespace FenraNix.DataStructures
{
    public class ReadOnlyProxyTree<T> : ITree<T>
    {
        private readonly ITree<T> m_tree;

        public bool IsReadOnly => true;
        public ITreeNode<T> Root => m_tree.Root;
        ITreeNode ITree.Root => Root;

        public ReadOnlyProxyTree(ITree<T> tree)
        {
            Guard.ArgumentNotNull(tree, nameof(tree));
            m_tree = tree;
        }
    }
}
