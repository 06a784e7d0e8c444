/*
 * Root of a tree designer. It owns the top-level node collection, tracks the selected item, and
 * holds the one item whose inline editor is open together with that editor control. Opening or
 * closing an editor asks the owning control to recalculate layout, because an open editor's width
 * replaces the item's measured width.
 */
using System;
using System.Windows.Forms;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public class TreeDesignerSurface : TreeDesignerElementBase
    {
        private TreeDesignerNodeLineItem _selectedItem;
        private TreeDesignerNodeCollection _nodes;

        public TreeDesignerControl Owner { get; internal set; }

        public TreeDesignerNodeLineItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    if (Owner != null)
                        Owner.Invalidate();
                }
            }
        }

        /// <summary>
        /// Created on first read through the overridable factory; a null result throws, so
        /// subclasses must return a collection.
        /// </summary>
        public TreeDesignerNodeCollection Nodes
        {
            get
            {
                if (_nodes == null)
                {
                    _nodes = CreateNodeCollection();
                    if (_nodes == null)
                        throw new Exception();
                }
                return _nodes;
            }
        }

        protected virtual TreeDesignerNodeCollection CreateNodeCollection()
            => new TreeDesignerNodeCollection(this);


        internal TreeDesignerNodeLineItemEditor EditItem { get; private set; }
        internal Control EditControl { get; private set; }

        /// <summary>
        /// Closes any earlier editor before recording the new pair; Escape, Return or Tab in the
        /// editor closes it, and focus is requested again through a post after the relayout.
        /// </summary>
        internal void OpenEditor(TreeDesignerNodeLineItemEditor item, Control editor)
        {
            if (EditItem != item || EditControl != editor)
            {
                CloseEditor();
                EditItem = item;
                EditControl = editor;
                editor.PreviewKeyDown += (s, e) => { if (e.KeyData == Keys.Escape || e.KeyData == Keys.Return || e.KeyData == Keys.Tab) CloseEditor(); };
                editor.Focus();
                Owner.RecalculateLayout();

                UIManager.Post(this, () => editor.Focus());
            }
        }
        internal void CloseEditor()
        {
            if (EditItem != null)
            {
                EditControl = null;
                EditItem = null;
                Owner.RecalculateLayout();
            }
        }
    }
}
