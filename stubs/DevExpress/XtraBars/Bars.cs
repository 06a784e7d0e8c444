// Plain stand-in for DevExpress v19.2 WinForms (not served here): bar items and links
// (DevExpress.XtraBars). Items hold their links and raise ItemClick when a link is clicked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.XtraBars
{
    /// <summary>
    /// Imitates bar items and their links with plain classes. An item keeps a list of its links:
    /// BarItemLinkCollection.Insert creates a link, adds it to both the collection and the item's
    /// Links, and raises CollectionChanged, and Remove undoes both. PerformClick does nothing on a
    /// disabled item; otherwise it raises ItemClick with the given link, else the item's first
    /// link, else a new link that no collection holds. BarCheckItem flips Checked, which raises
    /// CheckedChanged, before raising ItemClick. BarItems gives each inserted item the manager that
    /// its delegate returns at insertion time.
    /// </summary>
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemLinkAlignment { Default, Left, Right }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>Owner of bar items; processes command keys.</summary>
    public class BarManager : Component
    {
        protected Keys ModifierKeys => Control.ModifierKeys;
        protected virtual bool ProcessCommandKey(Keys key) => false;
        internal bool ProcessCommandKeyCore(Keys key) => ProcessCommandKey(key);
        public bool UseF10KeyForMenu { get; set; } = true;
    }

    /// <summary>A command shown through its links in pages, groups, toolbars and status bars.</summary>
    public class BarItem : Component
    {
        private BarItemVisibility _visibility = BarItemVisibility.Always;
        private bool _enabled = true;
        private string _caption;

        public event ItemClickEventHandler ItemClick;
        internal event EventHandler Changed;

        public int Id { get; set; }
        public string Caption { get => _caption; set { if (_caption == value) return; _caption = value; OnChanged(); } }
        public Image Glyph { get; set; }
        public Image LargeGlyph { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; OnChanged(); } }
        public BarItemVisibility Visibility { get => _visibility; set { _visibility = value; OnChanged(); } }
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public string ShortcutKeyDisplayString { get; set; }
        public BarManager Manager { get; internal set; }
        public List<BarItemLink> Links { get; } = new List<BarItemLink>();

        /// <summary>Raises ItemClick for one of the item's links.</summary>
        public virtual void PerformClick(BarItemLink link = null)
        {
            if (!Enabled) return;
            OnClick(link ?? Links.FirstOrDefault() ?? new BarItemLink(this));
        }
        protected virtual void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class BarButtonItem : BarItem { }
    public class BarStaticItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        private bool _checked;
        public event ItemClickEventHandler CheckedChanged;
        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                OnChanged();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, Links.FirstOrDefault()));
            }
        }
        protected override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }
    }

    /// <summary>A place where an item is shown.</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item) { Item = item; }
        public BarItem Item { get; }
        public bool Visible { get; set; } = true;
        /// <summary>Screen bounds of the control that shows the link (empty when not shown).</summary>
        public Rectangle ScreenBounds
        {
            get
            {
                var c = Shown;
                if (c?.Owner == null || !c.Owner.IsHandleCreated) return Rectangle.Empty;
                return c.Owner.RectangleToScreen(c.Bounds);
            }
        }
        internal ToolStripItem Shown { get; set; }
    }

    /// <summary>Links of a page group, toolbar or status bar.</summary>
    public class BarItemLinkCollection : IList, IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> _links = new List<BarItemLink>();
        internal event EventHandler CollectionChanged;
        internal void RaiseChanged() => CollectionChanged?.Invoke(this, EventArgs.Empty);

        public BarItemLink this[int index] => _links[index];
        object IList.this[int index] { get => _links[index]; set => throw new NotSupportedException(); }
        public int Count => _links.Count;
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;

        public BarItemLink Add(BarItem item) => Insert(_links.Count, item);
        public BarItemLink Insert(int index, BarItem item)
        {
            var link = new BarItemLink(item);
            item.Links.Add(link);
            _links.Insert(Math.Min(Math.Max(index, 0), _links.Count), link);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            return link;
        }
        public void Remove(BarItemLink link)
        {
            if (_links.Remove(link)) { link.Item.Links.Remove(link); CollectionChanged?.Invoke(this, EventArgs.Empty); }
        }
        public void RemoveAt(int index) => Remove(_links[index]);
        public void Clear() { foreach (var l in _links.ToList()) Remove(l); }
        public int IndexOf(BarItemLink link) => _links.IndexOf(link);

        int IList.Add(object value)
        {
            if (value is BarItem item) Add(item);
            else throw new ArgumentException("A bar item is expected.", nameof(value));
            return _links.Count - 1;
        }
        void IList.Insert(int index, object value)
        {
            if (value is BarItem item) Insert(index, item);
            else throw new ArgumentException("A bar item is expected.", nameof(value));
        }
        void IList.Remove(object value) { if (value is BarItemLink l) Remove(l); }
        bool IList.Contains(object value) => value is BarItemLink l && _links.Contains(l);
        int IList.IndexOf(object value) => value is BarItemLink l ? _links.IndexOf(l) : -1;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_links).CopyTo(array, index);
        public IEnumerator<BarItemLink> GetEnumerator() => _links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _links.GetEnumerator();
    }

    /// <summary>The items of a ribbon; adding an item gives it the ribbon's manager.</summary>
    public class BarItems : CollectionBase
    {
        private readonly Func<BarManager> _manager;
        internal BarItems(Func<BarManager> manager) { _manager = manager; }
        internal event EventHandler CollectionChanged;
        public BarItem this[int index] => (BarItem)List[index];
        public int Add(BarItem item) => List.Add(item);
        public void AddRange(BarItem[] items) { foreach (var i in items) if (!List.Contains(i)) Add(i); }
        public void Remove(BarItem item) => List.Remove(item);
        public bool Contains(BarItem item) => List.Contains(item);
        protected override void OnInsertComplete(int index, object value)
        {
            ((BarItem)value).Manager = _manager();
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnRemoveComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
