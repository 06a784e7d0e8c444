/*
 * Collection of tree designer nodes that can also walk the whole subtree below its members depth
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public class TreeDesignerNodeCollection : TreeDesignerElementCollection<TreeDesignerNode>
    {
        public TreeDesignerNodeCollection(TreeDesignerSurface owner) : base(owner) { }
        public TreeDesignerNodeCollection(TreeDesignerNode owner) : base(owner) { }

        /// <summary>
        /// Uses an explicit stack, and children are pushed in reverse so the first child pops next.
        /// For root A with children B and C, where B has child D, the order is A, B, D, C.
        /// </summary>
        public IEnumerable<TreeDesignerNode> GetPreOrder()
        {
            var stack = new Stack<TreeDesignerNode>();
            foreach (var node in this)
            {
                stack.Push(node);
                while (stack.Count > 0)
                {
                    var current = stack.Pop();
                    yield return current;

                    foreach (var child in current.Nodes.Reverse())
                        stack.Push(child);
                }
            }
        }
    }
}
