/*
 * Holds a node's children. It gives its base collection the owner node plus a getter and setter
 * for each child's Parent, and adds helpers that work on the children's values.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Collections.ObjectModel;

namespace FenraNix.DataStructures
{
    public class TreeNodeChildCollection<T> : OwnerListCollection<TreeNode<T>, TreeNode<T>>
    {
        public IEnumerable<T> Values => this.Select(i => i.Value);

        protected internal TreeNodeChildCollection(TreeNode<T> owner)
            : base(owner, x => x.Parent, (x, v) => x.Parent = v)
        {
        }
        public bool Contains(T value)
        {
            foreach (var item in this)
            {
                // Static object.Equals is used, so a null value matches a child whose value is
                // null.
                if (Equals(item.Value, value))
                    return true;
            }

            return false;
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            // Writes Count values starting at arrayIndex, so the array needs that much room from
            // that index.
            for (var i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i].Value;
        }

        public virtual TreeNode<T> Add(T value)
        {
            // Wraps the value in a new node, adds it, and returns the node so further children can
            // be hung under it.
            var node = new TreeNode<T>(value);
            Add(node);
            return node;
        }
    }
}
