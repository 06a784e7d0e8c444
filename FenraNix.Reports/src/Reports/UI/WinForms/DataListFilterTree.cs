/*
 * A WinForms tree that lazily presents a ReportViewExplorer hierarchy: directories appear as bold
 * nodes, and each column's filters appear as nodes under their directory. A directory that has
 * children or columns gets a "?" placeholder child so that it shows an expand glyph. On first
 * expansion, the placeholder is swapped for the directory's real contents. Double-clicking a
 * filter node, or pressing Enter on a selected one, passes that filter to FilterSelector.
 */
using FenraNix.UI.WinForms.Controls.Panels;
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.Reports.Data;

namespace FenraNix.Reports.UI.WinForms
{
    public class DataListFilterTree : UserControl
    {
        private readonly TreeView m_tv;

        private Font _groupFont;
        /// <summary>
        /// The bold font is cached and rebuilt only when the control's font family changes, so a
        /// change of size alone keeps the old cached font.
        /// </summary>
        private Font GroupFont
        {
            get
            {
                if (_groupFont == null || _groupFont.FontFamily != Font.FontFamily)
                    _groupFont = new Font(Font, FontStyle.Bold);

                return _groupFont;
            }
        }

        public ReportViewExplorer Directory { get; private set; }
        public Action<ReportViewColumnFilter> FilterSelector { get; set; }

        public DataListFilterTree(ReportViewExplorer directory)
        {
            var nodesPanel = new FrameControl { Dock = DockStyle.Fill };
            m_tv = new TreeView { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
            
            // DoubleBuffered is protected on TreeView, so reflection is used to switch on double
            // buffering for this instance.
            typeof(TreeView).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_tv, true, null);

            Initalzie(m_tv.Nodes, directory);

            m_tv.BeforeExpand += Tree_BeforeExpand;
            m_tv.NodeMouseDoubleClick += Tree_NodeMouseDoubleClick;
            m_tv.KeyDown += Tree_KeyDown;

            nodesPanel.Controls.Add(m_tv);
            Controls.Add(nodesPanel);
        }

        private void Initalzie(TreeNodeCollection nodes, ReportViewExplorer valueNode)
        {
            foreach (var child in valueNode.GetChildsForTree())
            {
                var node = nodes.Add(ReportDisplayHelper.GetDirectoryDisplayName(child));
                node.Tag = child;
                node.NodeFont = GroupFont;

                // A directory with any children or columns gets a "?" placeholder, which
                // Tree_BeforeExpand recognises and replaces on first expand; an empty directory
                // gets no placeholder and no expand glyph.
                if (child.GetChildsForTree().Any() || child.GetColumns().Any())
                    node.Nodes.Add("?");
            }

            foreach (var property in valueNode.GetColumns())
            {
                // Filter nodes carry the filter in Tag and get no children, which is how the
                // double-click and Enter handlers tell them apart from directory nodes.
                foreach (var filter in property.Filters)
                    nodes.Add(ReportDisplayHelper.GetFilterDisplayName(filter)).Tag = filter;
            }
        }

        private void Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Only directory nodes load children; filter nodes carry a ReportViewColumnFilter in
            // Tag and are ignored here.
            if (!(e.Node.Tag is ReportViewExplorer node))
                return;

            // A node whose first child is not the placeholder is already loaded, so expanding it
            // again keeps its existing children.
            if (e.Node.Nodes.Count == 0 || e.Node.Nodes[0].Text != "?")
                return;

            e.Node.Nodes.Clear();
            Initalzie(e.Node.Nodes, node);
        }

        private void Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (!(e.Node.Tag is ReportViewColumnFilter filter))
                return;

            FilterSelector(filter);
        }

        private void Tree_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Enter)
            {
                var node = m_tv.SelectedNode;
                if (node == null)
                    return;

                // Enter on a directory node does nothing; only filter nodes are handed to
                // FilterSelector.
                if (!(node.Tag is ReportViewColumnFilter filter))
                    return;

                FilterSelector(filter);
            }
        }
    }
}
