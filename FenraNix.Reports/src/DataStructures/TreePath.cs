/*
 * A read-only list of the nodes from the root down to a given node, built once at construction by
 * walking parent links.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenraNix.Utils;

namespace FenraNix.DataStructures
{
    public class TreePath<T> : ReadOnlyCollection<ITreeNode<T>>, ITreePath<T>
    {
        public TreePath(ITreeNode<T> node) : base(ToCollection(node))
        {
        }

        private static IList<ITreeNode<T>> ToCollection(ITreeNode<T> node)
        {
            Guard.ArgumentNotNull(node, nameof(node));

            var result = new List<ITreeNode<T>>();

            var current = node;
            // Climbs until a node has no parent, so a root node alone gives a path of length one.
            while (current != null)
            {
                result.Add(current);
                current = current.Parent;
            }

            // The climb collects the deepest node first. For example, C under B under A is
            // gathered as C,B,A and reversed to A,B,C.
            result.Reverse();

            return result;
        }
    }
}
