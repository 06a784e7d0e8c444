// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.Utils.Menu.
// Menus are item lists shown through a WinForms ContextMenuStrip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.DPI;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) { Caption = caption; if (click != null) Click += click; }

        public event EventHandler Click;
        public string Caption { get; set; }
        public Image Image { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }

        public void PerformClick() => OnClick();
        protected virtual void OnClick() => Click?.Invoke(this, EventArgs.Empty);

        internal virtual ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            item.Click += (s, e) => OnClick();
            return item;
        }
    }

    public class DXMenuItemCollection : IList<DXMenuItem>, IList
    {
        private readonly List<DXMenuItem> _items = new List<DXMenuItem>();
        public DXMenuItem this[int index] { get => _items[index]; set => _items[index] = value; }
        object IList.this[int index] { get => _items[index]; set => _items[index] = (DXMenuItem)value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        public void Add(DXMenuItem item) => _items.Add(item);
        int IList.Add(object value) { _items.Add((DXMenuItem)value); return _items.Count - 1; }
        public void Insert(int index, DXMenuItem item) => _items.Insert(Math.Min(Math.Max(0, index), _items.Count), item);
        void IList.Insert(int index, object value) => Insert(index, (DXMenuItem)value);
        public bool Remove(DXMenuItem item) => _items.Remove(item);
        void IList.Remove(object value) => _items.Remove((DXMenuItem)value);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        public int IndexOf(DXMenuItem item) => _items.IndexOf(item);
        int IList.IndexOf(object value) => _items.IndexOf(value as DXMenuItem);
        public bool Contains(DXMenuItem item) => _items.Contains(item);
        bool IList.Contains(object value) => _items.Contains(value as DXMenuItem);
        public void Clear() => _items.Clear();
        public void CopyTo(DXMenuItem[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        /// <summary>Moves an item to a new position.</summary>
        public void Move(DXMenuItem item, int index)
        {
            if (!_items.Remove(item)) return;
            Insert(index, item);
        }
        public IEnumerator<DXMenuItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { }
        public DXSubMenuItem(string caption) : base(caption) { }
        public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

        internal override ToolStripItem CreateToolStripItem()
        {
            if (Items.Count == 0) return base.CreateToolStripItem();
            var item = new ToolStripMenuItem(Caption, Image) { Enabled = Enabled, Visible = Visible, Tag = this };
            DXPopupMenu.Fill(item.DropDownItems, Items);
            return item;
        }
    }

    public interface IDXMenuManager
    {
        void ShowPopupMenu(DXPopupMenu menu, Control control, Point pos);
    }

    public interface IDXDropDownControl
    {
        void Show(IDXMenuManager manager, Control control, Point pos);
    }

    /// <summary>A popup menu of DXMenuItems shown as a ContextMenuStrip.</summary>
    public class DXPopupMenu : DXSubMenuItem, IDXDropDownControl
    {
        public DXPopupMenu() { }
        public DXPopupMenu(ScaleHelper scaleHelper) { }

        public void ShowPopup(Control control, Point pos) => ShowPopup(control, pos, false);
        public void ShowPopup(Control control, Point pos, bool focusMenu)
        {
            var strip = new ContextMenuStrip();
            Fill(strip.Items, Items);
            strip.Closed += (s, e) => strip.BeginInvoke(new Action(strip.Dispose));
            if (control != null) strip.Show(control, pos);
            else strip.Show(pos);
        }

        void IDXDropDownControl.Show(IDXMenuManager manager, Control control, Point pos)
        {
            if (manager != null) manager.ShowPopupMenu(this, control, pos);
            else ShowPopup(control, pos);
        }

        internal static void Fill(ToolStripItemCollection target, DXMenuItemCollection items)
        {
            foreach (var item in items)
            {
                if (item.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(item.CreateToolStripItem());
            }
        }
    }

    /// <summary>Shows popup menus for a look-and-feel.</summary>
    public class SkinMenuManager : IDXMenuManager
    {
        public SkinMenuManager(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel) { LookAndFeel = lookAndFeel; }
        public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; }
        /// <summary>
        /// The look-and-feel is not applied here, so the menu opens as a plain ContextMenuStrip,
        /// whereas the DevExpress SkinMenuManager paints menus in the skin.
        /// </summary>
        public void ShowPopupMenu(DXPopupMenu menu, Control control, Point pos) => menu.ShowPopup(control, pos);
    }
}
