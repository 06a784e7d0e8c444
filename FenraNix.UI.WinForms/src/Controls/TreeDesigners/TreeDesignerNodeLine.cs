/*
 * A single row inside a tree designer node, holding an ordered list of items laid out left to
 * right. Its LayoutInfo places the row beside the node button, one LineHeight lower for each
 * earlier content line. It sums the item widths lazily and drops the cached sum whenever the item
 * collection changes.
 */
using System.Drawing;
using System.Linq;
using FenraNix.Collections.ObjectModel;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public sealed class TreeDesignerNodeLine : TreeDesignerElement
    {
        public TreeDesignerNode Node => Parent as TreeDesignerNode;
        public ItemCollection Items { get; }

        public TreeDesignerNodeLine()
        {
            Items = new ItemCollection(this);
        }

        /// <summary>
        /// Clears the cached width before requesting layout so the next pass sums the new item set.
        /// </summary>
        protected internal override void OnChildCollectionChanged()
        {
            base.OnChildCollectionChanged();
            Layout.NeedRecalculateSize();
            NeedPerformLayout();
        }

        public void Add(TreeDesignerNodeLineItem item)
            => Items.Add(item);

        public class ItemCollection : TreeDesignerElementCollection<TreeDesignerNodeLineItem>
        {
            public ItemCollection(TreeDesignerNodeLine owner) : base(owner) { }

            public TreeDesignerNodeLineItemText Add(string text)
            {
                var item = new TreeDesignerNodeLineItemText(text);
                Add(item);
                return item;
            }
        }

        internal class LayoutInfo : LayoutInfoBase
        {
            public new TreeDesignerNodeLine Owner => (TreeDesignerNodeLine)base.Owner;

            /// <summary>
            /// Y steps by LineHeight per line, so the line at index 2 sits 2 * 21 = 42 pixels below
            /// the node's top; X starts ButtonMargin past the node button's right edge.
            /// </summary>
            public override Point Location
            {
                get
                {
                    var index = Owner.Node.ContentLines.IndexOf(Owner);
                    return new Point(
                        Owner.Node.NodeButton.Layout.DisplayRectangle.Right + TreeDesignerStyle.ButtonMargin,
                        Owner.Node.Layout.Location.Y + index * TreeDesignerStyle.LineHeight);
                }
            }
            /// <summary>
            /// -1 marks the sum as stale; it is recalculated on the first read after
            /// NeedRecalculateSize.
            /// </summary>
            public override int Width
            {
                get
                {
                    if (_width == -1)
                        _width = Owner.Items.Sum(x => x.Layout.Width);

                    return _width;
                }
            }
            public override int Height => TreeDesignerStyle.LineHeight;

            private int _width = -1;

            internal LayoutInfo(TreeDesignerNodeLine owner) : base(owner) { }
            internal void NeedRecalculateSize()
            {
                _width = -1;
            }
        }

        internal new LayoutInfo Layout => (LayoutInfo)base.Layout;

        internal override LayoutInfoBase CreateLayoutInfo() => new LayoutInfo(this);
    }
}
