/*
 * A generic lazy-loading tree in which the owner supplies nodes through the LoadNodes event. That
 * event is raised once for the root nodes when the control loads, and again the first time each
 * non-leaf node is expanded. Non-leaf nodes returned without children get a private GhostNode
 * placeholder, so they show an expand glyph. BeforeExpand treats a lone GhostNode child as the
 * sign of an unloaded node and replaces it through another LoadNodes call. Double-click and Enter
 * on a node both surface as NodeSelected.
 */
using FenraNix.UI.WinForms.Controls.Panels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FenraNix.Reports.UI.WinForms
{
    public class DynamicTreeControl : UserControl
    {
        /// <summary>
        /// The placeholder is identified by its type rather than its text, so no node supplied by a
        /// handler can be mistaken for it.
        /// </summary>
        private sealed class GhostNode : TreeNode
        {
        }

        private readonly TreeView m_tv;

        private Font _groupFont;
        private Font GroupFont
        {
            get
            {
                if (_groupFont == null || _groupFont.FontFamily != Font.FontFamily)
                    _groupFont = new Font(Font, FontStyle.Bold);

                return _groupFont;
            }
        }

        public event EventHandler<TreeNodeMouseClickEventArgs> NodeSelected;
        public event DynamicTreeLoadEventHandler LoadNodes;

        public DynamicTreeControl()
        {
            var nodesPanel = new FrameControl { Dock = DockStyle.Fill };

            m_tv = new TreeView { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            typeof(TreeView).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_tv, true, null);

            nodesPanel.Controls.Add(m_tv);
            Controls.Add(nodesPanel);
        }

        /// <summary>
        /// With no LoadNodes subscriber nothing is added, so a node whose placeholder
        /// Tree_BeforeExpand has already cleared is left with no children.
        /// </summary>
        private void RaiseLoadNodes(DynamicTreeNode node)
        {
            if (LoadNodes != null)
            {
                var e = new DynamicTreeLoadEventArgs(node);

                LoadNodes(this, e);

                // A null node means root-level loading into the tree's own collection.
                var nodes = node == null ? m_tv.Nodes : node.Nodes;

                SuspendLayout();
                foreach (var n in e.NodeCollection)
                {
                    // Only non-leaf nodes that arrive without children get a placeholder; leaves
                    // and nodes the handler already filled are added as they are.
                    if (n.IsLeaf == false && n.Nodes.Count == 0)
                        n.Nodes.Add(new GhostNode());

                    nodes.Add(n);

                    // Weird, but real
                    n.Text = n.Text;
                }
                ResumeLayout();
            }
        }

        /// <summary>
        /// The roots are loaded before the event handlers are attached.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            RaiseLoadNodes(null);

            m_tv.BeforeExpand += Tree_BeforeExpand;
            m_tv.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            m_tv.KeyDown += Tree_KeyDown;

            base.OnLoad(e);
        }

        private void Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Refresh node's collection
            if (!(e.Node is DynamicTreeNode node))
                return;

            // Loading happens only when the sole child is the ghost, so an already expanded node
            // keeps its children on later expands.
            if (node.Nodes.Count == 1 && node.Nodes[0] is GhostNode)
            {
                e.Node.Nodes.Clear();
                RaiseLoadNodes(node);
            }
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node != null)
                NodeSelected?.Invoke(this, e);
        }

        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                var node = m_tv.SelectedNode;
                // Enter is reported through the same event as a double-click, with synthesised
                // left-button args carrying one click at position 0,0.
                if (node != null)
                    NodeSelected?.Invoke(this, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0));
            }
        }
    }

    public class DynamicTreeNode : TreeNode
    {
        /// <summary>
        /// A false value makes RaiseLoadNodes give the node a GhostNode placeholder when it arrives
        /// without children.
        /// </summary>
        public bool IsLeaf { get; }

        public DynamicTreeNode(bool isLeaf)
        {
            IsLeaf = isLeaf;
        }
    }

    public class DynamicTreeLoadEventArgs : EventArgs
    {
        /// <summary>
        /// The LoadNodes handler fills this list, and its nodes are added to the tree in list
        /// order.
        /// </summary>
        public IList<DynamicTreeNode> NodeCollection { get; }
        /// <summary>
        /// This is null when the roots are being loaded.
        /// </summary>
        public DynamicTreeNode CurrentNode { get; private set; }

        internal DynamicTreeLoadEventArgs(DynamicTreeNode currentNode)
        {
            NodeCollection = new List<DynamicTreeNode>();
            CurrentNode = currentNode;
        }
    }
}
