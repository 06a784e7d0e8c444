/*
 * Builds the items that make up a node line. The base type places itself after its earlier
 * siblings and measures its own width. The text item shows either fixed text or a property read by
 * reflection. Editor items open a WinForms control on the owning surface when clicked or when
 * Return is pressed. Width and ToString are linked: the measured width comes from ToString unless
 * this item's editor is open, when the editor's width is used instead, so opening an editor
 * changes the line's layout.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FenraNix.Utils;

namespace FenraNix.UI.WinForms.Controls.TreeDesigners
{
    public abstract class TreeDesignerNodeLineItem : TreeDesignerElement
    {
        public TreeDesignerNodeLine Line => Parent as TreeDesignerNodeLine;
        public virtual bool IsStatic => false;
        public virtual Color Color { get; set; } = Color.DarkGray;

        protected TreeDesignerNodeLineItem()
        {
        }

        protected internal virtual void OnClick()
        {
        }


        /// <summary>
        /// A left press activates the item and marks the event handled; other buttons pass through.
        /// </summary>
        protected internal override void OnMouseDown(TreeDesignerElementMouseEventArgs e)
        {
            if (e.Mouse.Button == MouseButtons.Left)
            {
                OnClick();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Only a bare Return activates; with Shift, Ctrl or Alt held, the key is left for other
        /// handlers.
        /// </summary>
        protected internal override void OnKeyDown(TreeDesignerElementKeyboardEventArgs e)
        {
            if (e.Keyboard.KeyCode == Keys.Return && e.Keyboard.Modifiers == Keys.None)
            {
                OnClick();
                e.Handled = true;
            }
        }

        protected internal class LayoutInfo : LayoutInfoBase
        {
            public new TreeDesignerNodeLineItem Owner => (TreeDesignerNodeLineItem)base.Owner;

            /// <summary>
            /// The offset is the sum of earlier items' widths plus a 2-pixel gap for each; with
            /// widths 30 and 40 ahead, the third item starts 30 + 2 + 40 + 2 = 74 pixels right of
            /// the line.
            /// </summary>
            public override Point Location
            {
                get
                {
                    var offsetX = 0;
                    foreach (var item in Owner.Line.Items)
                    {
                        if (item == Owner)
                            break;
                        offsetX += item.Layout.Width + 2;
                    }

                    var point = Owner.Line.Layout.Location;
                    point.X += offsetX;
                    return point;
                }
            }
            /// <summary>
            /// An open editor sets the width to its own width plus 2. Otherwise ToString is
            /// measured in the style font within 400 pixels, truncated to int, padded by 2 and kept
            /// at least 5, so text measuring 0 gives 5.
            /// </summary>
            public override int Width
            {
                get
                {
                    if (Owner is TreeDesignerNodeLineItemEditor ee)
                    {
                        var editor = ee.Editor;
                        if (editor != null)
                            return editor.Width + 2;
                    }

                    var style = Owner.Line.Node.Surface.Owner.Style;
                    var width = (int)style.StringMeasurer.MeasureString(Owner.ToString(), style.NodeItemFont, 400, style.NodeItemStringFormat).Width;
                    return Math.Max(5, width + 2);
                }
            }
            public override int Height => TreeDesignerStyle.LineHeight;

            internal LayoutInfo(TreeDesignerNodeLineItem owner) : base(owner) { }
        }

        protected internal new LayoutInfo Layout => (LayoutInfo)base.Layout;

        internal override LayoutInfoBase CreateLayoutInfo() => new LayoutInfo(this);
    }

    public class TreeDesignerNodeLineItemText : TreeDesignerNodeLineItem
    {
        private string _text;
        private object _dataSource;
        private string _dataMember;

        public override bool IsStatic => true;

        /// <summary>
        /// With a data source, an empty DataMember shows the source itself, and otherwise the named
        /// property is read by reflection, with a null value shown as empty. The setter is ignored
        /// while bound, so fixed text applies only when DataSource is null.
        /// </summary>
        public string Text
        {
            get
            {
                if (DataSource != null)
                {
                    if (string.IsNullOrEmpty(DataMember))
                        return DataSource.ToString();

                    var v = DataSource.GetType().GetProperty(DataMember).GetValue(DataSource);
                    return (v ?? string.Empty).ToString();
                }
                else
                {
                    return _text;
                }
            }
            set
            {
                if (DataSource != null)
                    return;

                if (_text != value)
                {
                    _text = value;
                    NeedPerformLayout();
                }
            }
        }
        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource != value)
                {
                    _dataSource = value;
                    NeedPerformLayout();
                }
            }
        }
        public string DataMember
        {
            get => _dataMember;
            set
            {
                if (_dataMember != value)
                {
                    _dataMember = value;
                    NeedPerformLayout();
                }
            }
        }

        public TreeDesignerNodeLineItemText()
        {
        }
        public TreeDesignerNodeLineItemText(string text)
        {
            _text = text;
        }
        public TreeDesignerNodeLineItemText(object dataSource, string dataMember)
        {
            _dataSource = dataSource;
            _dataMember = dataMember;
        }

        public override string ToString()
            => Text;
    }
    public abstract class TreeDesignerNodeLineItemEditor : TreeDesignerNodeLineItem
    {
        protected abstract Control CreateEditor();

        public bool IsEditMode
        {
            get
            {
                var surface = Surface;
                return surface != null && surface.EditItem == this;
            }
        }

        /// <summary>
        /// Returns the surface's edit control only while this item is the one being edited; Width
        /// uses it to size the open editor.
        /// </summary>
        internal Control Editor
        {
            get
            {
                var surface = Surface;
                return surface.EditItem == this ? surface.EditControl : null;
            }
        }

        protected internal override void OnClick()
        {
            OpenEditor();
        }

        /// <summary>
        /// Does nothing when the item is not on a surface or is already being edited; a null from
        /// CreateEditor also leaves the surface unchanged.
        /// </summary>
        public void OpenEditor()
        {
            var surface = Surface;
            if (surface == null || surface.EditItem == this)
                return;

            var editor = CreateEditor();
            if (editor != null)
                surface.OpenEditor(this, editor);
        }
        public void CloseEditor()
        {
            if (Surface != null)
                Surface.CloseEditor();
        }

        /// <summary>
        /// Placeholder text that Width measures while no editor is open.
        /// </summary>
        public override string ToString()
        {
            return "<value>";
        }
    }
    public class TreeDesignerNodeLineItemDynamicEditor : TreeDesignerNodeLineItemEditor
    {
        public object DataSource { get; set; }
        public string DataMember { get; set; }

        /// <summary>
        /// Returns null, so no editor opens, until both DataSource and DataMember are set;
        /// otherwise the platform control factory builds the control for that member.
        /// </summary>
        protected override Control CreateEditor()
        {
            if (DataSource == null || DataMember == null)
                return null;

            return (Control)WinFormsPlatform.Instance.ControlFactory.CreateControl(DataSource, DataMember);
        }

        /// <summary>
        /// Reads the named property by reflection; a null value, or a null DataSource, falls back
        /// to the base placeholder.
        /// </summary>
        public override string ToString()
        {
            if (DataSource != null)
            {
                if (DataMember != null)
                {
                    var v = DataSource.GetType().GetProperty(DataMember).GetValue(DataSource);
                    return (v ?? base.ToString()).ToString();
                }
                else
                {
                    return DataSource.ToString();
                }
            }

            return base.ToString();
        }
    }
}
