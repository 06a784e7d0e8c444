/*
 * Lays out and draws the node tree of the TreeDesignerSurface assigned to Surface, and passes
 * mouse and key input to its items. Assigning a surface makes this control its Owner, which is how
 * elements reach the designer to ask for layout. RecalculateLayout walks the nodes depth-first
 * through Place and gives each node a location, indented by depth. It also positions the surface's
 * open editor control and sets the scroll extent. Hit testing, arrow-key moves and painting all
 * visit the items in the same pre-order, so the top-to-bottom order on screen matches the Up and
 * Down order.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    /// <summary>
    /// Shows a TreeDesignerSurface: each node with its button and lines of items, children indented
    /// below it. A click or Return on an item runs it; an item's editor is placed over the item.
    /// </summary>
    public class TreeDesignerControl : ScrollableControl
    {
        /// <summary>
        /// Pixels added per tree level, so a node at depth 2 starts at ContentMargin + 32.
        /// </summary>
        private const int Indent = 16;

        private TreeDesignerSurface _surface;

        internal TreeDesignerStyle Style { get; } = new TreeDesignerStyle();

        public TreeDesignerSurface Surface
        {
            get => _surface;
            set
            {
                // Reassigning the same surface returns early, so its open editor is not closed and
                // no layout is redone.
                if (_surface == value)
                    return;
                if (_surface != null)
                {
                    // The old surface is detached before the swap, so its elements no longer reach
                    // this control through Designer and cannot trigger its layout.
                    _surface.CloseEditor();
                    _surface.Owner = null;
                }
                _surface = value;
                if (_surface != null)
                    _surface.Owner = this;
                RecalculateLayout();
            }
        }

        public TreeDesignerControl()
        {
            AutoScroll = true;
            BackColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.Selectable, true);
        }

        /// <summary>
        /// Places every node below the previous one, indented by depth, and places the open editor.
        /// </summary>
        public void RecalculateLayout()
        {
            // width collects the rightmost node edge seen by Place. y is the top of the next node
            // and ends below the last one.
            var width = 0;
            var y = TreeDesignerStyle.ContentMargin;
            if (_surface != null)
                y = Place(_surface.Nodes, 0, y, ref width);

            var editItem = _surface?.EditItem;
            var editor = _surface?.EditControl;
            // Every child control other than the current editor is removed, so an editor from an
            // earlier edit leaves the control. The list is copied first because Controls changes
            // inside the loop.
            foreach (var c in Controls.Cast<Control>().Where(x => x != editor).ToList())
                Controls.Remove(c);
            if (editItem != null && editor != null)
            {
                var rect = editItem.Layout.DisplayRectangleWithOffset;
                // The editor sits one pixel in from the item and is centred vertically. For
                // example, an item at Y=40 with height 20 and an editor 16 high gives Y=42.
                editor.Location = new Point(rect.X + 1, rect.Y + (rect.Height - editor.Height) / 2);
                if (editor.Parent != this)
                    Controls.Add(editor);
            }

            // Adding the margin after the last node and after the widest edge makes the bottom and
            // right margins match the top margin.
            AutoScrollMinSize = new Size(width + TreeDesignerStyle.ContentMargin, y + TreeDesignerStyle.ContentMargin);
            Invalidate();
        }

        /// <summary>
        /// Places nodes in pre-order and returns the y just below the last placed descendant. For
        /// example, with LineHeight h and margin m, two one-line roots where the first has one
        /// child give root1 at (m, m), the child at (m+16, m+h) and root2 at (m, m+2h).
        /// </summary>
        private static int Place(TreeDesignerNodeCollection nodes, int depth, int y, ref int width)
        {
            foreach (var node in nodes)
            {
                foreach (var line in node.ContentLines)
                    line.Layout.NeedRecalculateSize();

                node.Layout.PlacedLocation = new Point(TreeDesignerStyle.ContentMargin + depth * Indent, y);
                width = System.Math.Max(width, node.Layout.DisplayRectangle.Right);
                // A node is as tall as its lines, and at least one line high, so children start
                // directly under its last line.
                y += node.Layout.Height;
                y = Place(node.Nodes, depth + 1, y, ref width);
            }
            return y;
        }

        private TreeDesignerNodeLineItem HitTest(Point location)
        {
            // Returns the first item in pre-order whose scrolled rectangle contains the point. It
            // returns null when there is no surface or the point is on no item.
            return _surface?.Nodes.GetPreOrder()
                .SelectMany(x => x.ContentLines)
                .SelectMany(x => x.Items)
                .FirstOrDefault(x => x.Layout.DisplayRectangleWithOffset.Contains(location));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus on a click lets the following arrow and Return keys reach OnKeyDown.
            Focus();

            var item = HitTest(e.Location);
            if (item == null)
                return;
            // Static items still receive the click but never become the selection.
            if (!item.IsStatic)
                _surface.SelectedItem = item;

            var args = new TreeDesignerElementMouseEventArgs(e);
            item.OnMouseDown(args);
            // The node sees the click only if the item left Handled false.
            if (!args.Handled)
                item.Line?.Node?.OnMouseDown(args);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Return, Up and Down are claimed as input keys so they reach OnKeyDown instead of
            // being used for dialog navigation.
            return keyData == Keys.Return || keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            var item = _surface?.SelectedItem;
            if (item == null)
                return;

            var args = new TreeDesignerElementKeyboardEventArgs(e);
            item.OnKeyDown(args);
            if (!args.Handled)
                item.Line?.Node?.OnKeyDown(args);
            // Only an unhandled Up or Down with no modifiers goes on to move the selection.
            if (args.Handled || e.Modifiers != Keys.None || (e.KeyCode != Keys.Up && e.KeyCode != Keys.Down))
                return;

            // Up and Down move the selection between the items that are not static.
            var items = _surface.Nodes.GetPreOrder().SelectMany(x => x.ContentLines).SelectMany(x => x.Items).Where(x => !x.IsStatic).ToList();
            // If the selection is not in the list, IndexOf gives -1. Down then selects the first
            // item, while Up gives -2 and changes nothing.
            var index = items.IndexOf(item) + (e.KeyCode == Keys.Up ? -1 : 1);
            if (index >= 0 && index < items.Count)
                _surface.SelectedItem = items[index];
            // The key counts as handled even at either end of the list, where the selection does
            // not move.
            e.Handled = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_surface == null)
                return;

            var g = e.Graphics;
            foreach (var node in _surface.Nodes.GetPreOrder())
            {
                // The node button is a small square at the start of the node's first line.
                var b = node.NodeButton.Layout.DisplayRectangleWithOffset;
                // The button square is centred in the button's rectangle. For example, a
                // 16-pixel-wide rectangle and a size of 8 give an offset of 4.
                var s = TreeDesignerStyle.NodeButtonSize;
                g.FillRectangle(Style.GetBrush(Color.Gray), b.X + (b.Width - s) / 2, b.Y + (b.Height - s) / 2, s, s);

                foreach (var item in node.ContentLines.SelectMany(x => x.Items))
                {
                    // An editor item in edit mode is skipped because its editor control is placed
                    // over it.
                    if (item is TreeDesignerNodeLineItemEditor editor && editor.IsEditMode)
                        continue;

                    var rect = item.Layout.DisplayRectangleWithOffset;
                    // The selected item gets a light blue background before its text is drawn on
                    // top.
                    if (item == _surface.SelectedItem)
                        g.FillRectangle(Style.GetBrush(Color.FromArgb(204, 232, 255)), rect);
                    g.DrawString(item.ToString(), Style.NodeItemFont, Style.GetBrush(item.Color), rect, Style.NodeItemStringFormat);
                }
            }
        }
    }
}
