/*
 * Defines the element model behind the tree designer. Each element finds its surface by walking up
 * Parent and finds the designer through that surface's Owner. Element collections set Parent on
 * add and clear it on remove, then ask the designer for a full relayout on every change. Layout
 * objects are created lazily, one per element. A node's layout location is assigned from outside
 * through PlacedLocation. Other elements default to the start of their node's first line, and
 * sizes come from button and line widths and the number of lines. Mouse and key event args carry a
 * Handled flag that stops an event from being passed on from an item to its node.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    /// <summary>
    /// Anything on a tree designer surface: the surface itself, nodes, lines, items, buttons.
    /// </summary>
    public abstract class TreeDesignerElementBase
    {
        public TreeDesignerElementBase Parent { get; internal set; }
        /// <summary>
        /// Walks up Parent until an element is itself a surface, and gives null if the chain ends
        /// first.
        /// </summary>
        public TreeDesignerSurface Surface => this as TreeDesignerSurface ?? Parent?.Surface;
        public TreeDesignerControl Designer => Surface?.Owner;

        /// <summary>
        /// Asks the designer to measure and place the elements again and to repaint.
        /// </summary>
        public void NeedPerformLayout()
        {
            // Does nothing when the element is not under a surface that has an owning control.
            Designer?.RecalculateLayout();
        }

        /// <summary>
        /// These hooks do nothing by default. Element collections call OnChildCollectionChanged,
        /// and the designer control calls OnMouseDown and OnKeyDown.
        /// </summary>
        protected internal virtual void OnChildCollectionChanged()
        {
        }
        protected internal virtual void OnMouseDown(TreeDesignerElementMouseEventArgs e)
        {
        }
        protected internal virtual void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
        {
        }
    }

    /// <summary>
    /// An element with a place and size on the surface.
    /// </summary>
    public abstract class TreeDesignerElement : TreeDesignerElementBase
    {
        private LayoutInfoBase _layout;

        /// <summary>
        /// The layout is created on first access and then kept for the element's lifetime.
        /// </summary>
        protected internal LayoutInfoBase Layout => _layout ?? (_layout = CreateLayoutInfo());

        internal abstract LayoutInfoBase CreateLayoutInfo();
    }

    /// <summary>
    /// Where an element is drawn. Locations are in surface coordinates; the offset variant is in
    /// the designer's client coordinates (scrolled).
    /// </summary>
    public abstract class LayoutInfoBase
    {
        public TreeDesignerElement Owner { get; }

        /// <summary>
        /// By default an element sits at the start of its node's first line, vertically centred.
        /// </summary>
        public virtual Point Location
        {
            get
            {
                var node = Owner.Parent as TreeDesignerNode;
                if (node == null)
                    return Point.Empty;
                var location = node.Layout.Location;
                // Centres the element in the first line of its parent node. For example, a node at
                // (16,40) with LineHeight 20 and height 10 gives (16,45). When the parent is not a
                // node, it gives Point.Empty.
                return new Point(location.X, location.Y + (TreeDesignerStyle.LineHeight - Height) / 2);
            }
        }
        public abstract int Width { get; }
        public abstract int Height { get; }

        public Rectangle DisplayRectangle => new Rectangle(Location, new Size(Width, Height));
        public Rectangle DisplayRectangleWithOffset
        {
            get
            {
                var rect = DisplayRectangle;
                var designer = Owner.Designer;
                if (designer != null)
                    rect.Offset(designer.AutoScrollPosition);
                return rect;
            }
        }

        internal LayoutInfoBase(TreeDesignerElement owner)
        {
            Owner = owner;
        }
    }

    /// <summary>
    /// The child elements of an element; adding one makes the owner its parent.
    /// </summary>
    public class TreeDesignerElementCollection<T> : Collection<T>
        where T : TreeDesignerElement
    {
        public TreeDesignerElementBase Owner { get; }
        public virtual bool IsReadOnly => false;

        public TreeDesignerElementCollection(TreeDesignerElementBase owner)
        {
            Owner = owner;
        }

        protected virtual void OnCollectionChanged()
        {
            // Every add, replace, remove or clear runs the owner's hook and then a full relayout
            // of the designer.
            Owner.OnChildCollectionChanged();
            Owner.NeedPerformLayout();
        }

        protected override void InsertItem(int index, T item)
        {
            CheckReadOnly();
            base.InsertItem(index, item);
            // Parent is set after the base insert, so the item is attached once it is in the list.
            item.Parent = Owner;
            OnCollectionChanged();
        }
        protected override void SetItem(int index, T item)
        {
            CheckReadOnly();
            // The replaced item is detached before the new one takes its slot.
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = Owner;
            OnCollectionChanged();
        }
        protected override void RemoveItem(int index)
        {
            CheckReadOnly();
            this[index].Parent = null;
            base.RemoveItem(index);
            OnCollectionChanged();
        }
        protected override void ClearItems()
        {
            CheckReadOnly();
            // All items are detached before the list is emptied, since base.ClearItems no longer
            // lets them be reached.
            foreach (var item in this)
                item.Parent = null;
            base.ClearItems();
            OnCollectionChanged();
        }

        private void CheckReadOnly()
        {
            // Every change method checks this first, so a subclass that returns true gets
            // NotSupportedException on any change.
            if (IsReadOnly)
                throw new System.NotSupportedException("The collection is read-only.");
        }
    }

    /// <summary>
    /// A node of the tree: a button, lines of items beside it, and child nodes below it.
    /// </summary>
    public class TreeDesignerNode : TreeDesignerElement
    {
        private TreeDesignerNodeCollection _nodes;

        /// <summary>
        /// Hides the base Parent and gives null when the parent is not a node.
        /// </summary>
        public new TreeDesignerNode Parent => base.Parent as TreeDesignerNode;
        public TreeDesignerElementCollection<TreeDesignerNodeLine> ContentLines { get; }
        public TreeDesignerButton NodeButton { get; }

        /// <summary>
        /// Child nodes; a node whose CreateNodeCollection gives null has an empty list.
        /// </summary>
        public TreeDesignerNodeCollection Nodes => _nodes ?? (_nodes = CreateNodeCollection() ?? new TreeDesignerNodeCollection(this));

        public TreeDesignerNode()
        {
            ContentLines = new TreeDesignerElementCollection<TreeDesignerNodeLine>(this);
            // The button is not held in an element collection, so its Parent is set directly.
            NodeButton = new TreeDesignerButton(TreeDesignerButtonType.Add, true) { Parent = this };
        }

        protected virtual TreeDesignerNodeCollection CreateNodeCollection()
            => new TreeDesignerNodeCollection(this);

        internal new LayoutInfo Layout => (LayoutInfo)base.Layout;
        internal override LayoutInfoBase CreateLayoutInfo() => new LayoutInfo(this);

        internal class LayoutInfo : LayoutInfoBase
        {
            internal Point PlacedLocation { get; set; }

            public new TreeDesignerNode Owner => (TreeDesignerNode)base.Owner;
            /// <summary>
            /// A node's location is whatever the designer's Place assigned, not something derived
            /// from its parent.
            /// </summary>
            public override Point Location => PlacedLocation;
            public override int Width
            {
                get
                {
                    var lines = 0;
                    foreach (var line in Owner.ContentLines)
                        lines = System.Math.Max(lines, line.Layout.Width);
                    return Owner.NodeButton.Layout.Width + TreeDesignerStyle.ButtonMargin + lines;
                }
            }
            /// <summary>
            /// A node with no lines is still one line high, so its button has room.
            /// </summary>
            public override int Height => System.Math.Max(1, Owner.ContentLines.Count) * TreeDesignerStyle.LineHeight;

            internal LayoutInfo(TreeDesignerNode owner) : base(owner) { }
        }
    }

    public class TreeDesignerElementMouseEventArgs : System.EventArgs
    {
        public MouseEventArgs Mouse { get; }
        /// <summary>
        /// Set by an item's handler to keep the event from going on to its node.
        /// </summary>
        public bool Handled { get; set; }

        public TreeDesignerElementMouseEventArgs(MouseEventArgs mouse)
        {
            Mouse = mouse;
        }
    }

    public class TreeDesignerElementKeyboardEventArgs : System.EventArgs
    {
        public KeyEventArgs Keyboard { get; }
        public bool Handled { get; set; }

        public TreeDesignerElementKeyboardEventArgs(KeyEventArgs keyboard)
        {
            Keyboard = keyboard;
        }
    }
}
