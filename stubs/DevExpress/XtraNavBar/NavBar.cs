// Plain stand-in for DevExpress v19.2 WinForms (not served here): DevExpress.XtraNavBar.
// Groups are header buttons that expand to their item links; CalcHitInfo maps a point to them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraNavBar
{
    public enum NavBarHitTest { None, GroupCaption, GroupCaptionButton, GroupClient, Link }

    public class NavBarLinkEventArgs : EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link) { Link = link; }
        public NavBarItemLink Link { get; }
    }
    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    public class NavBarItem
    {
        public NavBarItem() { }
        public NavBarItem(string caption) { Caption = caption; }
        public event NavBarLinkEventHandler LinkClicked;
        public string Caption { get; set; }
        public Image SmallImage { get; set; }
        public Image LargeImage { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public object Tag { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        internal void RaiseLinkClicked(NavBarItemLink link) => LinkClicked?.Invoke(this, new NavBarLinkEventArgs(link));
    }

    public class NavBarItemLink
    {
        public NavBarItemLink(NavBarItem item) { Item = item; }
        public NavBarItem Item { get; }
        public bool Visible { get; set; } = true;
        public NavBarGroup Group { get; internal set; }
    }

    public class NavBarItemLinkCollection : CollectionBase
    {
        private readonly NavBarGroup _group;
        internal NavBarItemLinkCollection(NavBarGroup group) { _group = group; }
        public NavBarItemLink this[int index] => (NavBarItemLink)List[index];
        public NavBarItemLink Add(NavBarItem item) { var l = new NavBarItemLink(item); List.Add(l); return l; }
        public int Add(NavBarItemLink link) => List.Add(link);
        protected override void OnValidate(object value) { if (!(value is NavBarItemLink)) throw new ArgumentException("A nav bar link is expected.", nameof(value)); }
        protected override void OnInsertComplete(int index, object value) { ((NavBarItemLink)value).Group = _group; _group.OnChanged(); }
        protected override void OnRemoveComplete(int index, object value) => _group.OnChanged();
    }

    public class NavBarGroup
    {
        private bool _expanded, _visible = true;
        public NavBarGroup() { ItemLinks = new NavBarItemLinkCollection(this); }
        public NavBarGroup(string caption) : this() { Caption = caption; }
        internal event EventHandler Changed;
        public string Caption { get; set; }
        public Image LargeImage { get; set; }
        public Image SmallImage { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public object Tag { get; set; }
        public bool Expanded { get => _expanded; set { _expanded = value; OnChanged(); } }
        public bool Visible { get => _visible; set { _visible = value; OnChanged(); } }
        public NavBarItemLinkCollection ItemLinks { get; }
        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class NavBarGroupCollection : CollectionBase
    {
        internal event EventHandler CollectionChanged;
        public NavBarGroup this[int index] => (NavBarGroup)List[index];
        public int Add(NavBarGroup group) => List.Add(group);
        public int IndexOf(NavBarGroup group) => List.IndexOf(group);
        public void Move(int from, int to)
        {
            if (from < 0 || to < 0 || from == to) return;
            var g = List[from];
            InnerList.RemoveAt(from);
            InnerList.Insert(Math.Min(to, InnerList.Count), g);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnInsertComplete(int index, object value) { ((NavBarGroup)value).Changed += OnChanged; OnChanged(this, EventArgs.Empty); }
        protected override void OnRemoveComplete(int index, object value) { ((NavBarGroup)value).Changed -= OnChanged; OnChanged(this, EventArgs.Empty); }
        private void OnChanged(object sender, EventArgs e) => CollectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public class NavBarHitInfo
    {
        public Point HitPoint { get; internal set; }
        public NavBarHitTest HitTest { get; internal set; }
        public NavBarGroup Group { get; internal set; }
        public NavBarItemLink Link { get; internal set; }
        public bool InGroup => Group != null;
        public bool InGroupCaption => HitTest == NavBarHitTest.GroupCaption || HitTest == NavBarHitTest.GroupCaptionButton;
        public bool InGroupButton => HitTest == NavBarHitTest.GroupCaptionButton;
        public bool InLink => Link != null;
    }

    public class NavBarAppearances : BaseAppearanceCollection
    {
        public AppearanceObject GroupHeader => Get("GroupHeader");
        public AppearanceObject Item => Get("Item");
    }

    /// <summary>A navigation bar: a column of group headers with their item links.</summary>
    public class NavBarControl : Panel
    {
        private readonly Dictionary<Control, (NavBarGroup Group, NavBarItemLink Link)> _shown = new Dictionary<Control, (NavBarGroup, NavBarItemLink)>();
        private int _updateCount;

        public NavBarControl()
        {
            AutoScroll = true;
            Groups.CollectionChanged += (s, e) => RefreshGroups();
        }

        public NavBarGroupCollection Groups { get; } = new NavBarGroupCollection();
        /// <summary>
        /// This stub never applies the GroupHeader or Item appearances to what it shows; only each
        /// item's own FontStyleDelta is used. DevExpress paints group headers and links with these
        /// appearances.
        /// </summary>
        public NavBarAppearances Appearance { get; } = new NavBarAppearances();

        public void BeginUpdate() => _updateCount++;
        public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; RefreshGroups(); } }

        /// <summary>
        /// This stub finds hits only over the header and link labels it creates, so the result is
        /// GroupCaption, Link or None. The DevExpress control also reports GroupCaptionButton and
        /// GroupClient, which are never returned here.
        /// </summary>
        public NavBarHitInfo CalcHitInfo(Point point)
        {
            var info = new NavBarHitInfo { HitPoint = point };
            foreach (var pair in _shown)
            {
                if (!pair.Key.Visible || !pair.Key.Bounds.Contains(point)) continue;
                info.Group = pair.Value.Group;
                info.Link = pair.Value.Link;
                info.HitTest = pair.Value.Link != null ? NavBarHitTest.Link : NavBarHitTest.GroupCaption;
                return info;
            }
            return info;
        }

        /// <summary>
        /// DevExpress paints groups and links itself. This stub instead rebuilds them as child
        /// Label and LinkLabel controls on every group or collection change. Clicking a header here
        /// does not toggle Expanded, as it does in the DevExpress control.
        /// </summary>
        private void RefreshGroups()
        {
            if (_updateCount > 0) return;
            SuspendLayout();
            foreach (var c in _shown.Keys) { Controls.Remove(c); c.Dispose(); }
            _shown.Clear();
            var y = 0;
            var width = Math.Max(50, ClientSize.Width);
            foreach (NavBarGroup group in Groups)
            {
                if (!group.Visible) continue;
                var header = new Label { Text = group.Caption, Image = group.SmallImage, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleLeft, BorderStyle = BorderStyle.FixedSingle, Bounds = new Rectangle(0, y, width, 24), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
                header.MouseDown += ForwardMouse;
                header.MouseMove += ForwardMouseMove;
                header.MouseUp += ForwardMouseUp;
                _shown[header] = (group, null);
                Controls.Add(header);
                y += header.Height;
                if (!group.Expanded) continue;
                foreach (NavBarItemLink link in group.ItemLinks)
                {
                    if (!link.Visible) continue;
                    var l = link;
                    var font = link.Item.Appearance.FontStyleDelta != FontStyle.Regular ? new Font(Font, link.Item.Appearance.FontStyleDelta) : Font;
                    var item = new LinkLabel { Text = link.Item.Caption, Image = link.Item.SmallImage, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleLeft, Font = font, Bounds = new Rectangle(16, y, width - 16, 22), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
                    item.LinkClicked += (s, e) => l.Item.RaiseLinkClicked(l);
                    _shown[item] = (group, link);
                    Controls.Add(item);
                    y += item.Height;
                }
            }
            ResumeLayout();
        }

        private void ForwardMouse(object sender, MouseEventArgs e) => OnMouseDown(Translate((Control)sender, e));
        private void ForwardMouseMove(object sender, MouseEventArgs e) => OnMouseMove(Translate((Control)sender, e));
        private void ForwardMouseUp(object sender, MouseEventArgs e) => OnMouseUp(Translate((Control)sender, e));
        private static DXMouseEventArgs Translate(Control c, MouseEventArgs e) => new DXMouseEventArgs(e.Button, e.Clicks, e.X + c.Left, e.Y + c.Top, e.Delta);
    }
}
