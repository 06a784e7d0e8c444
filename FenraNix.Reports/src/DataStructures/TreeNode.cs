/*
 * A tree node holding a value, a parent link and a child list that is created on first access to
 * Childs. Parent can be set only from inside the assembly. TreeNodeChildCollection hands its base
 * collection a setter for Parent along with the owning node.
 */
using System.Collections.Generic;

namespace FenraNix.DataStructures
{
    public class TreeNode<T> : ITreeNode<T>
    {
        private TreeNode<T> _parent;
        private TreeNodeChildCollection<T> _childs;
        private T _value;

        public TreeNode<T> Parent { get => _parent; internal set => _parent = value; }
        ITreeNode<T> ITreeNode<T>.Parent => Parent;
        ITreeNode ITreeNode.Parent => Parent;
        /// <summary>
        /// The list is created on the first read, so leaf nodes that are never asked for children
        /// allocate none. Subclasses can supply their own collection by overriding
        /// CreateChildCollection.
        /// </summary>
        public TreeNodeChildCollection<T> Childs => _childs ?? (_childs = CreateChildCollection());
        IEnumerable<ITreeNode<T>> ITreeNode<T>.Childs => Childs;
        IEnumerable<ITreeNode> ITreeNode.Childs => Childs;

        public virtual T Value { get => _value; set => _value = value; }
        object ITreeNode.Value => Value;

        public TreeNode(T value)
        {
            _value = value;
            _parent = null;
        }

        protected virtual TreeNodeChildCollection<T> CreateChildCollection()
        {
            return new TreeNodeChildCollection<T>(this);
        }

        public override string ToString()
        {
            // A null value prints as an empty string rather than throwing.
            return Value != null ? Value.ToString() : string.Empty;
        }
    }
}
