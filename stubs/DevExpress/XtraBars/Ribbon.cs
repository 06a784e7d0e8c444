// Plain stand-in for DevExpress v19.2 WinForms (not served here): the ribbon
// (DevExpress.XtraBars.Ribbon). The ribbon holds pages, groups and item links and shows them as
// two WinForms tool strips (page tabs, then the selected page's items after their group's
// caption, wrapping to as many rows as they take); clicking a shown item raises its ItemClick,
// and a changed item updates the strip items that show it. A merged ribbon is hidden and its
// pages, as they change, show on the ribbon it is merged into, one named as a page there (also
// one added there later) showing its groups in that page. The application-button content
// covers the window under a bar with a back button; it or Escape closes it. Backstage and recent
// views are plain panels with button lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Ribbon
{
    /// <summary>
    /// Mirrors the DevExpress ribbon, backstage and recent-view types with plain WinForms controls,
    /// driven by change events. The page collection and the link collections raise events that make
    /// the RibbonControl rebuild its strips in RefreshRibbon, unless a BeginInit or BeginUpdate
    /// count is still open. A merged ribbon's refresh makes its owner recompute the merged pages.
    /// The backstage and recent collections set an added item's owner and rebuild that owner's
    /// button column on Add and Remove, while selecting a tab swaps the single control held in the
    /// content panel.
    /// </summary>
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, Office2019, TabletOffice, OfficeUniversal, TabletOfficeSlim, UseAppSettings, MacOffice }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }
    public enum RibbonMdiMergeStyle { Default, Always, Never, OnlyWhenMaximized }
    public enum RibbonControlColorScheme { Default, Yellow, Blue, Green, Orange, Purple, Red, Teal, DarkBlue }

    public class MinimizedRibbonEventArgs : EventArgs
    {
        public MinimizedRibbonEventArgs(Control minimizedRibbon) { MinimizedRibbon = minimizedRibbon; }
        public Control MinimizedRibbon { get; }
    }

    public class RibbonMergeEventArgs : EventArgs
    {
        public RibbonMergeEventArgs(RibbonControl mergedChild) { MergedChild = mergedChild; }
        public RibbonControl MergedChild { get; }
    }

    /// <summary>The bar manager of a ribbon.</summary>
    public class RibbonBarManager : BarManager
    {
        public RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
        public RibbonControl Ribbon { get; }
    }

    public class RibbonPageGroup : Component
    {
        private bool _visible = true;
        public RibbonPageGroup() { }
        public RibbonPageGroup(string text) { Text = text; }
        public string Text { get; set; }
        public Image Glyph { get; set; }
        public object Tag { get; set; }
        public bool Visible { get => _visible; set { _visible = value; ItemLinks.RaiseChanged(); } }
        public bool ShowCaptionButton { get; set; } = true;
        public bool AllowTextClipping { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : CollectionBase, IEnumerable<RibbonPageGroup>
    {
        internal event EventHandler CollectionChanged;
        public RibbonPageGroup this[int index] => (RibbonPageGroup)List[index];
        public int Add(RibbonPageGroup group) => List.Add(group);
        public void Insert(int index, RibbonPageGroup group) => List.Insert(index, group);
        public void Remove(RibbonPageGroup group) => List.Remove(group);
        protected override void OnInsertComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnRemoveComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
        public new IEnumerator<RibbonPageGroup> GetEnumerator() => InnerList.Cast<RibbonPageGroup>().GetEnumerator();
    }

    public class RibbonPage : Component
    {
        private bool _visible = true;
        public RibbonPage() { }
        public RibbonPage(string text) { Text = text; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public bool Visible { get => _visible; set { _visible = value; VisibleChanged?.Invoke(this, EventArgs.Empty); } }
        internal event EventHandler VisibleChanged;
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    public class RibbonPageCollection : CollectionBase, IEnumerable<RibbonPage>
    {
        internal event EventHandler CollectionChanged;
        public RibbonPage this[int index] => (RibbonPage)List[index];
        public int Add(RibbonPage page) => List.Add(page);
        public void Insert(int index, RibbonPage page) => List.Insert(index, page);
        public void Remove(RibbonPage page) => List.Remove(page);
        public bool Contains(RibbonPage page) => List.Contains(page);
        internal void AddRange(IEnumerable<RibbonPage> pages) { foreach (var p in pages) List.Add(p); }
        protected override void OnInsertComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnRemoveComplete(int index, object value) => CollectionChanged?.Invoke(this, EventArgs.Empty);
        protected override void OnClearComplete() => CollectionChanged?.Invoke(this, EventArgs.Empty);
        public new IEnumerator<RibbonPage> GetEnumerator() => InnerList.Cast<RibbonPage>().GetEnumerator();
    }

    /// <summary>The skin gallery item: a drop-down of the registered skins.</summary>
    public class SkinRibbonGalleryBarItem : BarItem
    {
        public event EventHandler GalleryItemClick;
        public void Initialize() { Caption = "Skins"; }
        /// <summary>
        /// The skins appear here as a context menu of names opened on click; the DevExpress item is
        /// a ribbon gallery that shows the skins inside the ribbon itself.
        /// </summary>
        protected override void OnClick(BarItemLink link)
        {
            base.OnClick(link);
            var menu = new ContextMenuStrip();
            foreach (DevExpress.Skins.SkinContainer skin in DevExpress.Skins.SkinManager.Default.Skins)
            {
                var name = skin.SkinName;
                menu.Items.Add(name, null, (s, e) =>
                {
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName = name;
                    GalleryItemClick?.Invoke(this, EventArgs.Empty);
                });
            }
            var shown = link?.Shown;
            if (shown?.Owner != null) menu.Show(shown.Owner, new Point(shown.Bounds.Left, shown.Bounds.Bottom));
            else menu.Show(Cursor.Position);
        }
    }

    /// <summary>The status bar below a ribbon form: the ribbon's status links on a StatusStrip.</summary>
    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            ItemLinks.CollectionChanged += (s, e) => RibbonControl.FillStrip(Items, ItemLinks.Cast<BarItemLink>());
        }
        public RibbonControl Ribbon { get; set; }
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    /// <summary>The ribbon: pages of groups of item links, a quick toolbar and page-header links.</summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly ToolStrip _tabs = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStrip _items = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.Flow };
        private RibbonPage _selectedPage;
        private int _updateCount;
        private RibbonBarManager _manager;
        private RibbonStatusBar _statusBar;

        public RibbonControl()
        {
            Items = new BarItems(() => Manager);
            ExpandCollapseItem = new BarButtonItem { Caption = "^" };
            Controls.Add(_items);
            Controls.Add(_tabs);
            Dock = DockStyle.Top;
            // A page added or removed here takes the merged ribbon's pages of its name, or gives them back.
            Pages.CollectionChanged += (s, e) => { if (MergedRibbon != null) OnMergedRibbonChanged(); else RefreshRibbon(); };
            QuickToolbarItemLinks.CollectionChanged += (s, e) => RefreshRibbon();
            PageHeaderItemLinks.CollectionChanged += (s, e) => RefreshRibbon();
            Items.CollectionChanged += (s, e) => { foreach (BarItem i in Items) { i.Changed -= OnItemChanged; i.Changed += OnItemChanged; } _hiddenItems.RemoveWhere(i => !Items.Contains(i)); };
            Height = 2 * 25;
            AutoSize = true;
        }

        /// <summary>As high as the page tabs and the rows the items wrap to at that width.</summary>
        public override Size GetPreferredSize(Size proposedSize) =>
            new Size(proposedSize.Width, _tabs.Height + _items.GetPreferredSize(new Size(proposedSize.Width, 0)).Height);

        public event EventHandler ApplicationButtonClick;
        public event EventHandler AfterApplicationButtonContentControlHidden;
        public event EventHandler SelectedPageChanged;

        public RibbonBarManager Manager => _manager ?? (_manager = CreateBarManager());
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public BarItems Items { get; }
        public BarItemLinkCollection QuickToolbarItemLinks { get; } = new BarItemLinkCollection();
        public BarItemLinkCollection PageHeaderItemLinks { get; } = new BarItemLinkCollection();
        public BarItem ExpandCollapseItem { get; }
        public int MaxItemId { get; set; }
        public bool AutoSizeItems { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        /// <summary>
        /// Stored but ignored in this stub; DevExpress reads it to decide when an MDI child's
        /// ribbon merges into the parent form's ribbon.
        /// </summary>
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public DefaultBoolean ShowExpandCollapseButton { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }
        public RibbonControlColorScheme ColorScheme { get; set; }
        public Bitmap ApplicationIcon { get; set; }
        public object ApplicationButtonDropDownControl { get; set; }
        public RibbonControl MergeOwner { get; private set; }
        public RibbonControl MergedRibbon { get; private set; }
        public RibbonPageCollection MergedPages { get; } = new RibbonPageCollection();

        public RibbonStatusBar StatusBar
        {
            get => _statusBar;
            set { _statusBar = value; if (value != null) value.Ribbon = this; }
        }

        public RibbonPage SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (_selectedPage == value) return;
                _selectedPage = value;
                RefreshRibbon();
                SelectedPageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual RibbonBarManager CreateBarManager() => new RibbonBarManager(this);

        public virtual void BeginInit() => _updateCount++;
        public virtual void EndInit() { if (--_updateCount <= 0) { _updateCount = 0; RefreshRibbon(); } }
        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() => EndInit();
        public void BeginUpdateVisual() => _tabs.SuspendLayout();
        public void EndUpdateVisual() { _tabs.ResumeLayout(); RefreshRibbon(); }

        /// <summary>Shows the pages of another ribbon among this ribbon's pages; one named as a page
        /// of this ribbon shows its groups in that page, after the page's own.</summary>
        public virtual void MergeRibbon(RibbonControl ribbon)
        {
            if (ribbon == null || ribbon == this) return;
            UnMergeRibbon();
            MergedRibbon = ribbon;
            ribbon.MergeOwner = this;
            ribbon.Visible = false;
            // Hidden again once its parent is shown: Mono maps a hidden child with a parent shown
            // meanwhile, so that it covered the content under it.
            if (ribbon.IsHandleCreated)
                ribbon.BeginInvoke(new Action(() => { if (ribbon.MergeOwner == null || ribbon.IsDisposed || ribbon.Disposing) return; ribbon.Visible = true; ribbon.Visible = false; }));
            if (ribbon.StatusBar != null) ribbon.StatusBar.Visible = false;
            AddMergedPages();
            RefreshRibbon();
            RaiseMerge(new RibbonMergeEventArgs(ribbon));
        }

        public virtual void UnMergeRibbon()
        {
            if (MergedRibbon == null) return;
            MergedRibbon.MergeOwner = null;
            // Shown again unless it goes with its window.
            if (!MergedRibbon.IsDisposed && !MergedRibbon.Disposing)
            {
                MergedRibbon.Visible = true;
                if (MergedRibbon.StatusBar != null) MergedRibbon.StatusBar.Visible = true;
            }
            MergedRibbon = null;
            MergedPages.Clear();
            if (_selectedPage != null && !Pages.Contains(_selectedPage)) _selectedPage = null;
            RefreshRibbon();
        }

        /// <summary>
        /// Empty in this stub, so merging raises no event, unlike the DevExpress ribbon, whose
        /// Merge event fires when a ribbon is merged into it.
        /// </summary>
        protected virtual void RaiseMerge(RibbonMergeEventArgs e) { }
        protected virtual void RaiseMinimizedRibbonShowing(MinimizedRibbonEventArgs e) { }
        protected virtual void RaiseMinimizedRibbonHiding(MinimizedRibbonEventArgs e) { }

        /// <summary>Covers the window with the content, under a bar with its back button; the back
        /// button or Escape closes it.</summary>
        public void ShowApplicationButtonContentControl()
        {
            if (ApplicationButtonDropDownControl is Control c && FindForm() is Form form)
            {
                c.Dock = DockStyle.Fill;
                form.Controls.Add(c);
                c.VisibleChanged += OnContentVisibleChanged;
                _contentBar = new ApplicationButtonContentBar(this);
                form.Controls.Add(_contentBar);
                _contentBar.BringToFront();
                c.BringToFront();
                _contentBar.Back.Focus();
                Application.AddMessageFilter(_contentBar);
            }
        }

        public void HideApplicationButtonContentControl()
        {
            if (ApplicationButtonDropDownControl is Control c && c.Parent != null)
            {
                c.VisibleChanged -= OnContentVisibleChanged;
                c.Parent.Controls.Remove(c);
                if (_contentBar != null)
                {
                    Application.RemoveMessageFilter(_contentBar);
                    _contentBar.Parent?.Controls.Remove(_contentBar);
                    _contentBar.Dispose();
                    _contentBar = null;
                }
                AfterApplicationButtonContentControlHidden?.Invoke(this, EventArgs.Empty);
            }
        }

        private ApplicationButtonContentBar _contentBar;

        /// <summary>The bar above the application-button content: its back button, and Escape
        /// pressed in its window, close the content.</summary>
        private sealed class ApplicationButtonContentBar : Panel, IMessageFilter
        {
            private const int WM_KEYDOWN = 0x100;
            private readonly RibbonControl _ribbon;

            public ApplicationButtonContentBar(RibbonControl ribbon)
            {
                _ribbon = ribbon;
                Dock = DockStyle.Top;
                Height = 30;
                Back = new Button { Text = "\u2190", Dock = DockStyle.Left, Width = 40, FlatStyle = FlatStyle.Flat };
                Back.Click += (s, e) => _ribbon.HideApplicationButtonContentControl();
                Controls.Add(Back);
            }

            public Button Back { get; }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_KEYDOWN || ((Keys)(int)(long)m.WParam & Keys.KeyCode) != Keys.Escape || FindForm() is not Form form || !form.ContainsFocus)
                    return false;
                BeginInvoke(new Action(_ribbon.HideApplicationButtonContentControl));
                return true;
            }
        }

        private void OnContentVisibleChanged(object sender, EventArgs e)
        {
            if (sender is Control c && !c.Visible) HideApplicationButtonContentControl();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) =>
            Manager.ProcessCommandKeyCore(keyData) || base.ProcessCmdKey(ref msg, keyData);

        private IEnumerable<RibbonPage> AllPages => Pages.Cast<RibbonPage>().Concat(MergedPages.Cast<RibbonPage>().Where(p => !Pages.Contains(p)));

        /// <summary>The merged ribbon's pages as they show here: one named as a page of this ribbon is that page.</summary>
        private void AddMergedPages() =>
            MergedPages.AddRange(MergedRibbon.Pages.Select(p => Pages.FirstOrDefault(o => o.Text == p.Text) ?? p).Distinct());

        /// <summary>A page's groups, then those of the merged ribbon's shown pages of its name.</summary>
        private IEnumerable<RibbonPageGroup> GroupsOf(RibbonPage page) =>
            MergedRibbon == null || !Pages.Contains(page) ? page.Groups : page.Groups.Concat(MergedRibbon.Pages.Where(p => p.Visible && p.Text == page.Text).SelectMany(p => p.Groups));

        private readonly HashSet<BarItem> _hiddenItems = new HashSet<BarItem>();

        /// <summary>An item shown or hidden takes its place again, and once more after its pages
        /// and groups have followed it; any other change updates the strip items that show it, the
        /// others staying as they are.</summary>
        private void OnItemChanged(object sender, EventArgs e)
        {
            var item = (BarItem)sender;
            var visible = item.Visibility == BarItemVisibility.Always;
            if (_hiddenItems.Contains(item) == visible)
            {
                if (visible) _hiddenItems.Remove(item);
                else _hiddenItems.Add(item);
                RefreshRibbon();
                if (IsHandleCreated) BeginInvoke(new Action(() => { if (!IsDisposed) RefreshRibbon(); }));
                return;
            }
            foreach (var link in item.Links)
            {
                if (link.Shown == null) continue;
                link.Shown.Text = item.Caption;
                link.Shown.Image = item.Glyph;
                link.Shown.Enabled = item.Enabled;
                if (link.Shown is ToolStripButton button) button.Checked = item is BarCheckItem c && c.Checked;
            }
        }

        /// <summary>Rebuilds the two tool strips from the pages, groups and links, and the status bar's strip.</summary>
        protected void RefreshRibbon()
        {
            if (_updateCount > 0) return;
            _tabs.Items.Clear();
            // Only True shows the File button in this stub; DevExpress also shows the application
            // button when the value is Default.
            if (ShowApplicationButton == DefaultBoolean.True)
                _tabs.Items.Add(new ToolStripButton("File", null, (s, e) => ApplicationButtonClick?.Invoke(this, EventArgs.Empty)));
            if (ToolbarLocation != RibbonQuickAccessToolbarLocation.Hidden)
                FillStrip(_tabs.Items, QuickToolbarItemLinks.Cast<BarItemLink>(), false);
            var pages = AllPages.Where(p => p.Visible).ToList();
            if (_selectedPage == null || !pages.Contains(_selectedPage)) _selectedPage = pages.FirstOrDefault();
            foreach (var page in pages)
            {
                var p = page;
                _tabs.Items.Add(new ToolStripButton(p.Text, null, (s, e) => SelectedPage = p) { Checked = p == _selectedPage, Tag = p });
            }
            var header = PageHeaderItemLinks.Cast<BarItemLink>().ToList();
            if (header.Count > 0) FillStrip(_tabs.Items, header, false, ToolStripItemAlignment.Right);
            _items.Items.Clear();
            if (_selectedPage != null)
                foreach (var g in GroupsOf(_selectedPage))
                {
                    if (!g.Visible) continue;
                    if (_items.Items.Count > 0) _items.Items.Add(new ToolStripSeparator());
                    if (!string.IsNullOrEmpty(g.Text)) _items.Items.Add(new ToolStripLabel(g.Text) { ForeColor = SystemColors.GrayText });
                    FillStrip(_items.Items, g.ItemLinks.Cast<BarItemLink>(), false);
                }
            if (_statusBar != null)
                FillStrip(_statusBar.Items, _statusBar.ItemLinks.Cast<BarItemLink>());
            MergeOwner?.OnMergedRibbonChanged();
        }

        /// <summary>The merged ribbon or this ribbon's pages changed: the merged pages as they are now show
        /// here, the selection staying on them.</summary>
        private void OnMergedRibbonChanged()
        {
            var onMerged = _selectedPage != null && MergedPages.Contains(_selectedPage) && !Pages.Contains(_selectedPage);
            MergedPages.Clear();
            AddMergedPages();
            if (onMerged && !MergedPages.Contains(_selectedPage)) _selectedPage = MergedPages.Cast<RibbonPage>().FirstOrDefault(p => p.Visible) ?? _selectedPage;
            RefreshRibbon();
        }

        internal static void FillStrip(ToolStripItemCollection target, IEnumerable<BarItemLink> links, bool clear = true, ToolStripItemAlignment alignment = ToolStripItemAlignment.Left)
        {
            if (clear) target.Clear();
            foreach (var link in links)
            {
                var item = link.Item;
                if (item.Visibility != BarItemVisibility.Always || !link.Visible) continue;
                var l = link;
                ToolStripItem shown = item is BarStaticItem
                    ? (ToolStripItem)new ToolStripLabel(item.Caption, item.Glyph)
                    : new ToolStripButton(item.Caption, item.Glyph, (s, e) => l.Item.PerformClick(l)) { Checked = item is BarCheckItem c && c.Checked };
                shown.Enabled = item.Enabled;
                shown.Alignment = item.Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : alignment;
                link.Shown = shown;
                target.Add(shown);
            }
        }
    }

    /// <summary>A form hosting a ribbon, an optional navigation control and a status bar.</summary>
    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Plain storage in this stub: setting it does not attach the ribbon to the form's title
        /// area as the DevExpress RibbonForm does.
        /// </summary>
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public Control NavigationControl { get; set; }
        public bool EnableAcrylicAccent { get; set; }
    }

    // Backstage view ------------------------------------------------------------------------

    public class BackstageViewItemEventArgs : EventArgs
    {
        public BackstageViewItemEventArgs(BackstageViewItemBase item) { Item = item; }
        public BackstageViewItemBase Item { get; }
    }
    public delegate void BackstageViewItemEventHandler(object sender, BackstageViewItemEventArgs e);

    public class BackstageViewItemBase : Component
    {
        internal BackstageViewControl Owner { get; set; }
    }

    public class BackstageViewItem : BackstageViewItemBase
    {
        public string Caption { get; set; }
        public Image Glyph { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public object Tag { get; set; }
    }

    public class BackstageViewButtonItem : BackstageViewItem
    {
        public event BackstageViewItemEventHandler ItemClick;
        internal void RaiseItemClick() => ItemClick?.Invoke(this, new BackstageViewItemEventArgs(this));
    }

    public class BackstageViewItemSeparator : BackstageViewItemBase { }

    /// <summary>The client area of a backstage tab; Load fires when it is first shown.</summary>
    public class BackstageViewClientControl : Panel
    {
        private bool _loaded;
        public event EventHandler Load;
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible && !_loaded) { _loaded = true; Load?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class BackstageViewTabItem : BackstageViewItem
    {
        private bool _selected;
        public BackstageViewClientControl ContentControl { get; set; }
        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected == value) return;
                _selected = value;
                if (value) Owner?.Select(this);
            }
        }
        internal void SetSelected(bool value) => _selected = value;
    }

    public class BackstageViewControlItemCollecton : CollectionBase
    {
        private readonly BackstageViewControl _owner;
        internal BackstageViewControlItemCollecton(BackstageViewControl owner) { _owner = owner; }
        public BackstageViewItemBase this[int index] => (BackstageViewItemBase)List[index];
        public int Add(BackstageViewItemBase item) => List.Add(item);
        protected override void OnInsertComplete(int index, object value) { ((BackstageViewItemBase)value).Owner = _owner; _owner.RefreshItems(); }
        protected override void OnRemoveComplete(int index, object value) => _owner.RefreshItems();
    }

    /// <summary>Backstage view: a column of buttons and tabs beside the selected tab's content.</summary>
    public class BackstageViewControl : Control
    {
        private readonly FlowLayoutPanel _menu = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 160, FlowDirection = FlowDirection.TopDown };
        private readonly Panel _content = new Panel { Dock = DockStyle.Fill };

        public BackstageViewControl()
        {
            Items = new BackstageViewControlItemCollecton(this);
            Controls.Add(_content);
            Controls.Add(_menu);
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BackstageViewControlItemCollecton Items { get; }
        public BackstageViewTabItem SelectedTab { get; private set; }

        internal void Select(BackstageViewTabItem tab)
        {
            foreach (var t in Items.OfType<BackstageViewTabItem>()) if (t != tab) t.SetSelected(false);
            SelectedTab = tab;
            _content.Controls.Clear();
            if (tab.ContentControl != null) { tab.ContentControl.Dock = DockStyle.Fill; _content.Controls.Add(tab.ContentControl); }
        }

        internal void RefreshItems()
        {
            _menu.Controls.Clear();
            foreach (BackstageViewItemBase item in Items)
            {
                switch (item)
                {
                    case BackstageViewItemSeparator _:
                        _menu.Controls.Add(new Label { Height = 2, Width = _menu.Width - 8, BorderStyle = BorderStyle.Fixed3D });
                        break;
                    case BackstageViewItem vi:
                        var b = new Button { Text = vi.Caption, Image = vi.Glyph, Width = _menu.Width - 8, TextImageRelation = TextImageRelation.ImageBeforeText, FlatStyle = FlatStyle.Flat };
                        b.Click += (s, e) =>
                        {
                            if (vi is BackstageViewTabItem tab) tab.Selected = true;
                            else if (vi is BackstageViewButtonItem button) button.RaiseItemClick();
                        };
                        _menu.Controls.Add(b);
                        break;
                }
            }
        }
    }

    // Recent view ----------------------------------------------------------------------------

    public class RecentItemEventArgs : EventArgs
    {
        public RecentItemEventArgs(RecentItemBase item) { Item = item; }
        public RecentItemBase Item { get; }
    }
    public delegate void RecentItemEventHandler(object sender, RecentItemEventArgs e);

    public class RecentItemBase : Component
    {
        internal RecentPanelBase Panel { get; set; }
    }

    public class RecentTextGlyphItemBase : RecentItemBase
    {
        public event RecentItemEventHandler ItemClick;
        public string Caption { get; set; }
        public Image Glyph { get; set; }
        internal void RaiseItemClick() => ItemClick?.Invoke(this, new RecentItemEventArgs(this));
    }

    public class RecentButtonItem : RecentTextGlyphItemBase { }
    public class RecentLabelItem : RecentTextGlyphItemBase { public DefaultBoolean AllowSelect { get; set; } }
    public class RecentSeparatorItem : RecentItemBase { }
    public class RecentTabItem : RecentTextGlyphItemBase { public RecentPanelBase TabPanel { get; } = new RecentStackPanel(); }

    public class RecentItemCollection : CollectionBase
    {
        private readonly RecentPanelBase _owner;
        internal RecentItemCollection(RecentPanelBase owner) { _owner = owner; }
        public RecentItemBase this[int index] => (RecentItemBase)List[index];
        public int Add(RecentItemBase item) => List.Add(item);
        protected override void OnInsertComplete(int index, object value) { ((RecentItemBase)value).Panel = _owner; _owner.OnItemsChanged(); }
        protected override void OnRemoveComplete(int index, object value) => _owner.OnItemsChanged();
    }

    /// <summary>A column of recent-view items.</summary>
    public class RecentPanelBase : FlowLayoutPanel
    {
        public RecentPanelBase()
        {
            Items = new RecentItemCollection(this);
            FlowDirection = FlowDirection.TopDown;
            Dock = DockStyle.Fill;
            WrapContents = false;
            AutoScroll = true;
        }
        public string Caption { get; set; }
        public Image Glyph { get; set; }
        public RecentItemCollection Items { get; }
        internal event EventHandler<RecentTabItem> TabClicked;

        internal void OnItemsChanged()
        {
            Controls.Clear();
            foreach (RecentItemBase item in Items)
            {
                if (item is RecentTextGlyphItemBase t)
                {
                    var selectable = !(t is RecentLabelItem l) || l.AllowSelect == DefaultBoolean.True;
                    Control c = selectable
                        ? (Control)new Button { Text = t.Caption, Image = t.Glyph, AutoSize = true, FlatStyle = FlatStyle.Flat, TextImageRelation = TextImageRelation.ImageBeforeText }
                        : new Label { Text = t.Caption, AutoSize = true };
                    c.Click += (s, e) => { t.RaiseItemClick(); if (t is RecentTabItem tab) TabClicked?.Invoke(this, tab); };
                    Controls.Add(c);
                }
                else Controls.Add(new Label { Height = 2, Width = 200, BorderStyle = BorderStyle.Fixed3D });
            }
        }
    }

    public class RecentStackPanel : RecentPanelBase { }

    /// <summary>Recent view: a main panel beside the selected tab's (or the default) content panel.</summary>
    public class RecentItemControl : Control
    {
        private RecentPanelBase _mainPanel, _defaultContentPanel;
        private RecentTabItem _selectedTab;
        private readonly Panel _content = new Panel { Dock = DockStyle.Fill };
        private readonly Splitter _splitter = new Splitter { Dock = DockStyle.Left };

        public RecentItemControl()
        {
            Controls.Add(_content);
            Controls.Add(_splitter);
        }

        public string Title { get; set; }
        public bool ShowSplitter { get => _splitter.Visible; set => _splitter.Visible = value; }

        public RecentPanelBase MainPanel
        {
            get => _mainPanel;
            set
            {
                if (_mainPanel != null) { Controls.Remove(_mainPanel); _mainPanel.TabClicked -= OnTabClicked; }
                _mainPanel = value;
                if (value != null) { value.Dock = DockStyle.Left; value.Width = 250; value.TabClicked += OnTabClicked; Controls.Add(value); }
            }
        }

        public RecentPanelBase DefaultContentPanel
        {
            get => _defaultContentPanel;
            set { _defaultContentPanel = value; ShowContent(); }
        }

        public RecentTabItem SelectedTab
        {
            get => _selectedTab;
            set { _selectedTab = value; ShowContent(); }
        }

        private void OnTabClicked(object sender, RecentTabItem tab) => SelectedTab = tab;

        private void ShowContent()
        {
            _content.Controls.Clear();
            var panel = _selectedTab?.TabPanel ?? _defaultContentPanel;
            if (panel != null) { panel.Dock = DockStyle.Fill; _content.Controls.Add(panel); }
        }
    }
}

namespace DevExpress.XtraBars.Actions
{
    /// <summary>Marks the namespace the project imports; it holds nothing the project calls.</summary>
    internal static class ActionsNamespace { }
}
