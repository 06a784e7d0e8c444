/*
 * A mutable tree with a settable root node. The constructors start with no root, wrap a value in a
 * new node, or use a given node as the root.
 */
namespace FenraNix.DataStructures
{
    public class Tree<T> : ITree<T>
    {
        public bool IsReadOnly => false;
        /// <summary>
        /// Virtual, so subclasses can override it; both interface Root views return whatever this
        /// property returns.
        /// </summary>
        public virtual TreeNode<T> Root { get; set; }
        ITreeNode<T> ITree<T>.Root => Root;
        ITreeNode ITree.Root => Root;

        public Tree()
        {
        }
        public Tree(T root)
        {
            Root = new TreeNode<T>(root);
        }
        public Tree(TreeNode<T> root)
        {
            Root = root;
        }
    }
}
