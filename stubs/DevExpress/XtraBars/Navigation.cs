// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraBars.Navigation
// (TabPane and the accordion). Pages fill the pane below a tool strip of page buttons; the
// accordion is a scrolling column of group headers and item buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraBars.Navigation
{
    /// <summary>
    /// Imitates the tab pane and the accordion with WinForms controls. NavigationPageCollection
    /// keeps the page order and calls TabPane.AddPage and RemovePage, which add or remove the page
    /// as a hidden, fill-docked child and its NavigationButton, then rebuild the header strip from
    /// those buttons, skipping pages whose PageVisible is false. A visible page added while none is
    /// selected becomes selected, and selecting a page makes it the only visible one among the
    /// pages. The accordion clears and rebuilds its whole button list on each element change or
    /// filter edit, except between BeginUpdate and EndUpdate. A group whose text matches the filter
    /// passes an empty filter to its children, so all their visible children show. CalcHitInfo
    /// tests a point against those buttons.
    /// </summary>
    public interface INavigationPageBase
    {
        string Caption { get; set; }
        bool PageVisible { get; set; }
    }

    public class NavigationButton
    {
        internal NavigationButton(NavigationPageBase page) { Tag = page; }
        public object Tag { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        internal ToolStripButton Shown { get; set; }
    }

    public class NavigationButtonsPanel
    {
        public List<NavigationButton> Buttons { get; } = new List<NavigationButton>();
    }

    public interface INavigationPane
    {
        NavigationButtonsPanel ButtonsPanel { get; }
    }

    public class NavigationPageBase : XtraPanel, INavigationPageBase
    {
        private bool _pageVisible = true;
        private string _caption;
        public NavigationPageBase() { Dock = DockStyle.Fill; }
        internal event EventHandler PageChanged;
        public string Caption { get => _caption; set { _caption = value; PageChanged?.Invoke(this, EventArgs.Empty); } }
        public bool PageVisible { get => _pageVisible; set { if (_pageVisible == value) return; _pageVisible = value; PageChanged?.Invoke(this, EventArgs.Empty); } }
        public Padding BackgroundPadding { get; set; }
        public TabPane Owner { get; internal set; }
    }

    public class TabNavigationPage : NavigationPageBase { }

    public class NavigationPageCollection : IList, IEnumerable<NavigationPageBase>
    {
        private readonly List<NavigationPageBase> _pages = new List<NavigationPageBase>();
        private readonly TabPane _owner;
        internal NavigationPageCollection(TabPane owner) { _owner = owner; }
        public NavigationPageBase this[int index] => _pages[index];
        object IList.this[int index] { get => _pages[index]; set => throw new NotSupportedException(); }
        public int Count => _pages.Count;
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        public void Add(NavigationPageBase page) => Insert(_pages.Count, page);
        public void Insert(int index, NavigationPageBase page) { _pages.Insert(Math.Min(Math.Max(0, index), _pages.Count), page); _owner.AddPage(page); }
        public void Remove(NavigationPageBase page) { if (_pages.Remove(page)) _owner.RemovePage(page); }
        public void RemoveAt(int index) => Remove(_pages[index]);
        public void Clear() { foreach (var p in _pages.ToList()) Remove(p); }
        public bool Contains(NavigationPageBase page) => _pages.Contains(page);
        public int IndexOf(NavigationPageBase page) => _pages.IndexOf(page);
        int IList.Add(object value) { Add((NavigationPageBase)value); return _pages.Count - 1; }
        void IList.Insert(int index, object value) => Insert(index, (NavigationPageBase)value);
        void IList.Remove(object value) => Remove((NavigationPageBase)value);
        bool IList.Contains(object value) => value is NavigationPageBase p && Contains(p);
        int IList.IndexOf(object value) => value is NavigationPageBase p ? IndexOf(p) : -1;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_pages).CopyTo(array, index);
        public IEnumerator<NavigationPageBase> GetEnumerator() => _pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _pages.GetEnumerator();
    }

    public class TabPaneViewInfo
    {
        private readonly TabPane _owner;
        internal TabPaneViewInfo(TabPane owner) { _owner = owner; }
        /// <summary>The area the pages fill: the pane below its button strip.</summary>
        public Rectangle ClientBounds
        {
            get
            {
                var r = _owner.ClientRectangle;
                var h = _owner.HeaderHeight;
                return new Rectangle(r.X, r.Y + h, r.Width, Math.Max(0, r.Height - h));
            }
        }
    }

    /// <summary>Pages below a strip of page buttons.</summary>
    public class TabPane : Control, INavigationPane
    {
        private readonly ToolStrip _header = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private NavigationPageBase _selected;

        public TabPane()
        {
            Pages = new NavigationPageCollection(this);
            ViewInfo = new TabPaneViewInfo(this);
            Controls.Add(_header);
        }

        public NavigationPageCollection Pages { get; }
        public TabPaneViewInfo ViewInfo { get; }
        public StateAppearances AppearanceButton { get; } = new StateAppearances();
        public NavigationButtonsPanel ButtonsPanel { get; } = new NavigationButtonsPanel();
        internal int HeaderHeight => _header.Visible ? _header.Height : 0;

        public NavigationPageBase SelectedPage
        {
            get => _selected;
            set
            {
                if (_selected == value || value != null && !Pages.Contains(value)) return;
                var old = _selected;
                OnSelectedPageChanging(old, value);
                _selected = value;
                foreach (var p in Pages) p.Visible = p == _selected;
                RefreshHeader();
                OnSelectedPageChanged(old, value);
            }
        }

        protected virtual void OnSelectedPageChanging(INavigationPageBase oldPage, INavigationPageBase newPage) { }
        protected virtual void OnSelectedPageChanged(INavigationPageBase oldPage, INavigationPageBase newPage) { }
        protected virtual void OnPageAdded(NavigationPageBase navigationPage) { }
        protected virtual void OnPageRemoved(NavigationPageBase navigationPage) { }

        internal void AddPage(NavigationPageBase page)
        {
            page.Owner = this;
            page.Visible = false;
            page.PageChanged += OnPageChanged;
            Controls.Add(page);
            page.BringToFront();
            ButtonsPanel.Buttons.Add(new NavigationButton(page));
            RefreshHeader();
            OnPageAdded(page);
            if (_selected == null && page.PageVisible) SelectedPage = page;
        }

        internal void RemovePage(NavigationPageBase page)
        {
            page.PageChanged -= OnPageChanged;
            page.Owner = null;
            Controls.Remove(page);
            ButtonsPanel.Buttons.RemoveAll(b => ReferenceEquals(b.Tag, page));
            if (_selected == page) SelectedPage = Pages.FirstOrDefault(x => x.PageVisible);
            RefreshHeader();
            OnPageRemoved(page);
        }

        private void OnPageChanged(object sender, EventArgs e) => RefreshHeader();

        private void RefreshHeader()
        {
            _header.Items.Clear();
            foreach (var button in ButtonsPanel.Buttons)
            {
                var page = (NavigationPageBase)button.Tag;
                if (!page.PageVisible) continue;
                var b = new ToolStripButton(page.Caption ?? page.Text, null, (s, e) => SelectedPage = page) { Checked = page == _selected };
                if (button.Appearance.Options.UseForeColor) b.ForeColor = button.Appearance.ForeColor;
                button.Shown = b;
                _header.Items.Add(b);
            }
        }
    }

    // Accordion --------------------------------------------------------------------------------

    public enum ElementStyle { Group, Item }
    public enum AccordionControlHitTest { None, Group, Item }
    public enum ShowFilterControl { Auto, Always, Never }

    public class AccordionControlElementCollection : IList, IEnumerable<AccordionControlElement>
    {
        private readonly List<AccordionControlElement> _items = new List<AccordionControlElement>();
        internal event EventHandler CollectionChanged;
        public AccordionControlElement this[int index] => _items[index];
        object IList.this[int index] { get => _items[index]; set { _items[index] = (AccordionControlElement)value; CollectionChanged?.Invoke(this, EventArgs.Empty); } }
        public int Count => _items.Count;
        bool IList.IsReadOnly => false;
        bool IList.IsFixedSize => false;
        object ICollection.SyncRoot => this;
        bool ICollection.IsSynchronized => false;
        public void Add(AccordionControlElement e) => Insert(_items.Count, e);
        public void Insert(int index, AccordionControlElement e) { _items.Insert(Math.Min(Math.Max(0, index), _items.Count), e); e.Changed += OnChanged; OnChanged(this, EventArgs.Empty); }
        public void Remove(AccordionControlElement e) { if (_items.Remove(e)) { e.Changed -= OnChanged; OnChanged(this, EventArgs.Empty); } }
        public void RemoveAt(int index) => Remove(_items[index]);
        public void Clear() { foreach (var e in _items.ToList()) Remove(e); }
        public int IndexOf(AccordionControlElement e) => _items.IndexOf(e);
        int IList.Add(object value) { Add((AccordionControlElement)value); return _items.Count - 1; }
        void IList.Insert(int index, object value) => Insert(index, (AccordionControlElement)value);
        void IList.Remove(object value) => Remove((AccordionControlElement)value);
        bool IList.Contains(object value) => value is AccordionControlElement e && _items.Contains(e);
        int IList.IndexOf(object value) => value is AccordionControlElement e ? IndexOf(e) : -1;
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public IEnumerator<AccordionControlElement> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
        private void OnChanged(object sender, EventArgs e) => CollectionChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A group (with child elements) or an item of an accordion.</summary>
    public class AccordionControlElement
    {
        private string _text;
        private bool _visible = true, _expanded, _headerVisible = true;
        private Image _image;

        public AccordionControlElement() { Elements.CollectionChanged += (s, e) => Changed?.Invoke(this, EventArgs.Empty); }
        public AccordionControlElement(ElementStyle style) : this() { Style = style; }

        public event EventHandler Click;
        internal event EventHandler Changed;

        public ElementStyle Style { get; set; }
        public string Text { get => _text; set { _text = value; OnChanged(); } }
        public Image Image { get => _image; set { _image = value; OnChanged(); } }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public object Tag { get; set; }
        public bool Visible { get => _visible; set { _visible = value; OnChanged(); } }
        public bool Expanded { get => _expanded; set { _expanded = value; OnChanged(); } }
        public bool HeaderVisible { get => _headerVisible; set { _headerVisible = value; OnChanged(); } }
        public StateAppearances Appearance { get; } = new StateAppearances();
        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();

        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
        private void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class AccordionElementBaseViewInfo
    {
        public AccordionControlElement Element { get; internal set; }
    }

    public class AccordionControlHitInfo
    {
        public Point HitPoint { get; internal set; }
        public AccordionControlHitTest HitTest { get; internal set; }
        public AccordionElementBaseViewInfo ItemInfo { get; internal set; }
    }

    /// <summary>An accordion: group headers that expand to their item buttons, with a filter box.</summary>
    public class AccordionControl : XtraPanel
    {
        private readonly TextBox _filter = new TextBox { Dock = DockStyle.Top };
        private readonly FlowLayoutPanel _list = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private ShowFilterControl _showFilterControl = ShowFilterControl.Auto;
        private int _updateCount;

        public AccordionControl()
        {
            Controls.Add(_list);
            Controls.Add(_filter);
            Elements.CollectionChanged += (s, e) => RefreshElements();
            _filter.TextChanged += (s, e) => RefreshElements();
        }

        public AccordionControlElementCollection Elements { get; } = new AccordionControlElementCollection();
        public ScrollBarMode ScrollBarMode { get; set; }
        public bool ShowGroupExpandButtons { get; set; } = true;
        public ShowFilterControl ShowFilterControl
        {
            get => _showFilterControl;
            set { _showFilterControl = value; _filter.Visible = value != ShowFilterControl.Never; }
        }

        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; RefreshElements(); } }

        public AccordionControlHitInfo CalcHitInfo(Point point)
        {
            var info = new AccordionControlHitInfo { HitPoint = point };
            foreach (Control c in _list.Controls)
            {
                var bounds = c.Bounds;
                bounds.Offset(_list.Location);
                if (!bounds.Contains(point) || !(c.Tag is AccordionControlElement element)) continue;
                info.HitTest = element.Style == ElementStyle.Group ? AccordionControlHitTest.Group : AccordionControlHitTest.Item;
                info.ItemInfo = new AccordionElementBaseViewInfo { Element = element };
            }
            return info;
        }

        private void RefreshElements()
        {
            if (_updateCount > 0) return;
            _list.SuspendLayout();
            _list.Controls.Clear();
            var filter = _filter.Text.Trim();
            foreach (var element in Elements) AddElement(element, filter, 0);
            _list.ResumeLayout();
        }

        private void AddElement(AccordionControlElement element, string filter, int level)
        {
            if (!element.Visible) return;
            var isGroup = element.Style == ElementStyle.Group;
            var matches = filter.Length == 0 || (element.Text ?? "").IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
            if (!isGroup && !matches) return;
            if (!isGroup || element.HeaderVisible)
            {
                var button = new Button
                {
                    Text = element.Text,
                    Tag = element,
                    Image = element.Image,
                    TextAlign = ContentAlignment.MiddleLeft,
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    FlatStyle = FlatStyle.Flat,
                    Width = Math.Max(50, _list.ClientSize.Width - 8 - level * 12),
                    Margin = new Padding(level * 12, 1, 0, 1),
                };
                var style = element.Appearance.Normal.FontStyleDelta;
                if (style != FontStyle.Regular) button.Font = new Font(Font, style);
                if (!element.Appearance.Normal.ForeColor.IsEmpty) button.ForeColor = element.Appearance.Normal.ForeColor;
                button.Click += (s, e) =>
                {
                    if (isGroup) element.Expanded = !element.Expanded;
                    element.RaiseClick();
                };
                _list.Controls.Add(button);
            }
            if (isGroup && (element.Expanded || filter.Length > 0 || !element.HeaderVisible))
                foreach (var child in element.Elements) AddElement(child, matches ? "" : filter, level + 1);
        }
    }
}
