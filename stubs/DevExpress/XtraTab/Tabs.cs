// Plain stand-in for DevExpress v19.2 WinForms (not served here): tab controls
// (DevExpress.XtraTab and DevExpress.XtraBars.Navigation.TabPane). Pages are panels filling the
// control below a WinForms tool strip of page buttons; only the selected page is visible.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab
{
    /// <summary>
    /// Keeps a list of tab pages, shows only the selected one and rebuilds a row of toolbar
    /// buttons, one for each page with PageVisible set, after every change. The page collection
    /// forwards each insert and removal to the owning XtraTabControl. That control adds the page as
    /// a hidden child, hooks its PageChanged event and selects it if nothing is selected and the
    /// page is visible. Removing the selected page selects the first remaining visible page, or
    /// none. Setting SelectedTabPage raises a cancellable changing event, then hides every other
    /// page and raises the changed event.
    /// </summary>
    public class PageAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }

    /// <summary>A page of a tab control.</summary>
    public class XtraTabPage : XtraPanel
    {
        private bool _pageVisible = true;
        public XtraTabPage() { Dock = DockStyle.Fill; }
        internal event EventHandler PageChanged;
        public PageAppearance Appearance { get; } = new PageAppearance();
        public bool PageVisible { get => _pageVisible; set { if (_pageVisible == value) return; _pageVisible = value; PageChanged?.Invoke(this, EventArgs.Empty); } }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); PageChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class XtraTabPageCollection : IList, IEnumerable<XtraTabPage>
    {
        private readonly List<XtraTabPage> _pages = new List<XtraTabPage>();
        private readonly XtraTabControl _owner;
        internal XtraTabPageCollection(XtraTabControl owner) { _owner = owner; }

        public XtraTabPage this[int index] => _pages[index];
        object IList.this[int index] { get => _pages[index]; set => throw new NotSupportedException(); }
        public int Count => _pages.Count;
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;

        public XtraTabPage Add(string text) { var p = new XtraTabPage { Text = text }; Add(p); return p; }
        public void Add(XtraTabPage page) => Insert(_pages.Count, page);
        public void Insert(int index, XtraTabPage page)
        {
            _pages.Insert(Math.Min(Math.Max(0, index), _pages.Count), page);
            _owner.OnPageAdded(page);
        }
        public void Remove(XtraTabPage page) { if (_pages.Remove(page)) _owner.OnPageRemoved(page); }
        public void RemoveAt(int index) => Remove(_pages[index]);
        public void Clear() { foreach (var p in _pages.ToList()) Remove(p); }
        public bool Contains(XtraTabPage page) => _pages.Contains(page);
        public int IndexOf(XtraTabPage page) => _pages.IndexOf(page);

        int IList.Add(object value) { Add((XtraTabPage)value); return _pages.Count - 1; }
        void IList.Insert(int index, object value) => Insert(index, (XtraTabPage)value);
        void IList.Remove(object value) => Remove((XtraTabPage)value);
        bool IList.Contains(object value) => value is XtraTabPage p && Contains(p);
        int IList.IndexOf(object value) => value is XtraTabPage p ? IndexOf(p) : -1;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_pages).CopyTo(array, index);
        public IEnumerator<XtraTabPage> GetEnumerator() => _pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _pages.GetEnumerator();
    }

    public class TabViewInfo { }

    /// <summary>Tab pages under a strip of page buttons.</summary>
    public class XtraTabControl : XtraPanel, ISupportInitialize
    {
        private readonly ToolStrip _header = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private XtraTabPage _selected;
        private int _initCount;

        public XtraTabControl()
        {
            TabPages = new XtraTabPageCollection(this);
            Controls.Add(_header);
        }

        public event TabPageChangedEventHandler SelectedPageChanged;
        public event TabPageChangingEventHandler SelectedPageChanging;

        public XtraTabPageCollection TabPages { get; }
        public PageAppearance AppearancePage { get; } = new PageAppearance();
        public TabViewInfo ViewInfo { get; } = new TabViewInfo();

        public XtraTabPage SelectedTabPage
        {
            get => _selected;
            set
            {
                if (_selected == value || value != null && !TabPages.Contains(value)) return;
                var e = new ViewInfoTabPageChangingEventArgs(_selected, value);
                OnSelectedPageChanging(this, e);
                if (e.Cancel) return;
                var prev = _selected;
                _selected = value;
                foreach (var p in TabPages) p.Visible = p == _selected;
                RefreshHeader();
                OnSelectedPageChanged(this, new ViewInfoTabPageChangedEventArgs(prev, value));
            }
        }

        public virtual void BeginInit() => _initCount++;
        public virtual void EndInit() { if (_initCount > 0) _initCount--; RefreshHeader(); }

        protected virtual void OnSelectedPageChanging(object sender, ViewInfoTabPageChangingEventArgs e) => SelectedPageChanging?.Invoke(this, e);
        protected virtual void OnSelectedPageChanged(object sender, ViewInfoTabPageChangedEventArgs e) => SelectedPageChanged?.Invoke(this, e);
        protected virtual void OnTagPagesCollectionChanged(object sender, CollectionChangeEventArgs e) { }

        internal void OnPageAdded(XtraTabPage page)
        {
            page.PageChanged += OnPageChanged;
            page.Visible = false;
            Controls.Add(page);
            page.BringToFront();
            RefreshHeader();
            OnTagPagesCollectionChanged(TabPages, new CollectionChangeEventArgs(CollectionChangeAction.Add, page));
            if (_selected == null && page.PageVisible) SelectedTabPage = page;
        }

        internal void OnPageRemoved(XtraTabPage page)
        {
            page.PageChanged -= OnPageChanged;
            Controls.Remove(page);
            if (_selected == page) SelectedTabPage = TabPages.FirstOrDefault(x => x.PageVisible);
            RefreshHeader();
            OnTagPagesCollectionChanged(TabPages, new CollectionChangeEventArgs(CollectionChangeAction.Remove, page));
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            RefreshHeader();
            OnTagPagesCollectionChanged(TabPages, new CollectionChangeEventArgs(CollectionChangeAction.Refresh, sender));
        }

        private void RefreshHeader()
        {
            _header.Items.Clear();
            foreach (var page in TabPages.Where(p => p.PageVisible))
            {
                var p = page;
                var b = new ToolStripButton(p.Text, null, (s, e) => SelectedTabPage = p) { Checked = p == _selected };
                // Only the header fore colour is applied here; the other header settings and
                // AppearancePage, which the real control uses when drawing, have no effect.
                if (p.Appearance.Header.Options.UseForeColor) b.ForeColor = p.Appearance.Header.ForeColor;
                _header.Items.Add(b);
            }
        }
    }
}

namespace DevExpress.XtraTab.ViewInfo
{
    public class ViewInfoTabPageChangedEventArgs : EventArgs
    {
        public ViewInfoTabPageChangedEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangedEventHandler(object sender, ViewInfoTabPageChangedEventArgs e);

    public class ViewInfoTabPageChangingEventArgs : CancelEventArgs
    {
        public ViewInfoTabPageChangingEventArgs(XtraTabPage prevPage, XtraTabPage page) { PrevPage = prevPage; Page = page; }
        public XtraTabPage PrevPage { get; }
        public XtraTabPage Page { get; }
    }
    public delegate void TabPageChangingEventHandler(object sender, ViewInfoTabPageChangingEventArgs e);
}
