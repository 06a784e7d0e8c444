/*
 * Adapts a DevExpress NavBarControl to INavBarControl, wrapping each NavBarGroup in a
 * DvNavBarGroup and each NavBarItemLink in a DvNavBarItem. Groups and each group's Items are proxy
 * lists over the control's Groups and the group's ItemLinks, built from wrap, convert and unwrap
 * delegates. A left click on a group caption toggles the group after the base mouse-up handling.
 * With AllowReorder on, a plain left press on a caption is stored, and leaving the drag rectangle
 * starts DoDragDrop with the NavBarGroup. Control_DragDrop then moves that group to the target
 * group's index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraNavBar;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Utils;
using FenraNix.Utils;

namespace FenraNix.UI.DevForms.Controls.Navigations
{
    public class DvNavBarControl : NavBarControl, INavBarControl
    {
        #region Fields

        /// <summary>
        /// Proxy over Groups that exposes each NavBarGroup as INavBarGroup.
        /// </summary>
        private readonly IList<INavBarGroup> _groups;
        /// <summary>
        /// Must be a DvNavBarItem or null, because ActiveItem casts it.
        /// </summary>
        private INavBarItem _activeItem;
        /// <summary>
        /// Hit info of the last plain left press on a group caption; null when no drag can start.
        /// </summary>
        private NavBarHitInfo _downHitInfo;

        #endregion

        #region Properties

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Plain flag that each drag handler checks first; unlike the setting's name suggests, it
        /// does not change AllowDrop here.
        /// </summary>
        public bool AllowReorder { get; set; }

        public bool FindPanelVisible
        {
            // Reads always return false and writes are ignored.
            get => false;
            set { }
        }

        IList<INavBarGroup> INavBarControl.Groups => _groups;

        public INavBarItem ActiveItem
        {
            get => _activeItem;
            set
            {
                // Bold is applied to the NavBarItem behind the link, so every link sharing that
                // item shows it. The previous item is reset first, and a repeated value does
                // nothing.
                if (_activeItem != value)
                {
                    if (_activeItem != null)
                        ((DvNavBarItem)_activeItem).RealLink.Item.Appearance.FontStyleDelta = FontStyle.Regular;

                    _activeItem = value;

                    if (_activeItem != null)
                        ((DvNavBarItem)_activeItem).RealLink.Item.Appearance.FontStyleDelta = FontStyle.Bold;
                }
            }
        }

        #endregion

        #region Constructor

        public DvNavBarControl()
        {
            DevFormsStyleController.Register(this);

            VisualController = new WinFormsControlInfo(this);

            // The delegates wrap a NavBarGroup, turn a foreign INavBarGroup into a new NavBarGroup
            // by copying its interface properties, and unwrap a DvNavBarGroup (null for other
            // types).
            _groups = Groups.ToTransformProxyListFormCollection<NavBarGroup, INavBarGroup>(
                group => new DvNavBarGroup(group),
                group =>
                {
                    var newGroup = new DvNavBarGroup(new NavBarGroup());
                    CloneHelper.ShallowInterfaceUpdate<INavBarGroup>(group, newGroup);
                    return newGroup.RealGroup;
                }, group => (group as DvNavBarGroup)?.RealGroup);

            // Drag&Drop
            DragDrop += Control_DragDrop;
            DragOver += Control_DragOver;
            MouseDown += Control_MouseDown;
            MouseMove += Control_MouseMove;
        }

        #endregion

        #region Methods

        INavBarGroup INavBarControl.CreateGroup() => new DvNavBarGroup(new NavBarGroup());

        /// <summary>
        /// Each new item gets its own NavBarItem inside a new link.
        /// </summary>
        INavBarItem INavBarControl.CreateItem() => new DvNavBarItem(new NavBarItemLink(new NavBarItem()));

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Default expand/collapse behavior
            base.OnMouseUp(e);

            // Skipped when the base handling or a handler has already marked the event handled.
            if (!DXMouseEventArgs.GetMouseArgs(e).Handled)
            {
                var hit = CalcHitInfo(new Point(e.X, e.Y));

                // A left click inside the caption but not on the group button flips Expanded. For
                // example, clicking the caption text of a collapsed group expands it.
                if (e.Button == MouseButtons.Left && hit.InGroupCaption && !hit.InGroupButton)
                    hit.Group.Expanded = !hit.Group.Expanded;
            }
        }

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!AllowReorder) return;

            var control = (NavBarControl)sender;
            // Reset on each press, so a failed check leaves no stale drag candidate.
            _downHitInfo = null;

            var hit = control.CalcHitInfo(new Point(e.X, e.Y));

            if (ModifierKeys != 0)
                return;

            // Only a left press inside a group caption with no modifier keys is kept.
            if (e.Button == MouseButtons.Left && hit.InGroupCaption)
                _downHitInfo = hit;
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!AllowReorder) return;

            var control = (NavBarControl)sender;

            if (e.Button == MouseButtons.Left && _downHitInfo != null)
            {
                var dragSize = SystemInformation.DragSize;
                // Drag threshold rectangle centred on the press point. For example, a 4x4 drag
                // size and a press at (10,10) span 8..11 on both axes.
                var dragRect = new Rectangle(new Point(_downHitInfo.HitPoint.X - Convert.ToInt32(dragSize.Width / 2d), _downHitInfo.HitPoint.Y - Convert.ToInt32(dragSize.Height / 2d)), dragSize);

                if (!dragRect.Contains(new Point(e.X, e.Y)))
                {
                    // The NavBarGroup itself is the drag data; DragOver and DragDrop look it up by
                    // type.
                    control.DoDragDrop(_downHitInfo.Group, DragDropEffects.Move);
                    _downHitInfo = null;
                    DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                }
            }
        }

        private void Control_DragOver(object sender, DragEventArgs e)
        {
            if (!AllowReorder) return;

            // Item-link drags leave Effect unchanged here.
            if (e.Data.GetDataPresent(typeof(NavBarItemLink)))
                return;

            NavBarControl control = (NavBarControl)sender;

            Point pt = control.PointToClient(new Point(e.X, e.Y));
            NavBarHitInfo hi = control.CalcHitInfo(pt);
            Text = hi.HitTest.ToString();

            // InGroup accepts any point inside a group, not only its caption.
            e.Effect = hi.InGroup && e.Data.GetDataPresent(typeof(NavBarGroup)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            if (!AllowReorder) return;

            NavBarControl control = (NavBarControl)sender;

            NavBarGroup dragitem = (NavBarGroup)e.Data.GetData(typeof(NavBarGroup));

            if (dragitem == null) return;

            Point pt = control.PointToClient(new Point(e.X, e.Y));
            // Group under the drop point; outside any group this is null and nothing moves.
            NavBarGroup group = control.CalcHitInfo(pt).Group;

            if (group != null)
            {
                // Moves the dragged group from its current index to the index of the target group;
                // dropping on itself passes the same index twice.
                control.Groups.Move(control.Groups.IndexOf(dragitem), control.Groups.IndexOf(group));
            }
        }

        #endregion

        #region Helpers

        internal class DvNavBarGroup : INavBarGroup
        {
            #region Fields

            /// <summary>
            /// Last value given to Icon; the group stores only converted images.
            /// </summary>
            private object _image;

            #endregion

            #region Properties

            internal NavBarGroup RealGroup { get; }

            public string Caption
            {
                get => RealGroup.Caption;
                set => RealGroup.Caption = value;
            }

            public object Icon
            {
                get => _image;
                set
                {
                    // Reference comparison, so an equal but distinct icon object is converted
                    // again.
                    if (_image != value)
                    {
                        _image = value;

                        if (_image == null)
                        {
                            RealGroup.LargeImage = null;
                            RealGroup.SmallImage = null;
                            return;
                        }

                        RealGroup.LargeImage = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Large, IconSizeSerachMode.Default, out var iconAllowGlyphSkinning);
                        // Searches with Default when a large image was found, else with OnlyExact.
                        // The flag from this second call replaces the first and alone decides
                        // glyph skinning.
                        RealGroup.SmallImage = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Small, RealGroup.LargeImage != null ? IconSizeSerachMode.Default : IconSizeSerachMode.OnlyExact, out iconAllowGlyphSkinning);
                        RealGroup.AllowGlyphSkinning = iconAllowGlyphSkinning ? DefaultBoolean.True : DefaultBoolean.False;
                    }
                }
            }

            public IList<INavBarItem> Items { get; }

            public object Tag
            {
                get => RealGroup.Tag;
                set => RealGroup.Tag = value;
            }

            public bool Expanded
            {
                get => RealGroup.Expanded;
                set => RealGroup.Expanded = value;
            }

            public bool IsVisible
            {
                get => RealGroup.Visible;
                set => RealGroup.Visible = value;
            }

            #endregion

            #region Constructor

            public DvNavBarGroup(NavBarGroup realGroup)
            {
                Guard.ArgumentNotNull(realGroup, nameof(realGroup));
                RealGroup = realGroup;
                // Proxy over ItemLinks. It wraps a link, builds a new link with its own NavBarItem
                // from a foreign INavBarItem, or unwraps a DvNavBarItem.
                Items = RealGroup.ItemLinks.ToTransformProxyListFormCollection<NavBarItemLink, INavBarItem>(l => new DvNavBarItem(l), l =>
                {
                    var newItem = new DvNavBarItem(new NavBarItemLink(new NavBarItem()));
                    CloneHelper.ShallowInterfaceUpdate<INavBarItem>(l, newItem);
                    return newItem.RealLink;
                }, l => (l as DvNavBarItem)?.RealLink);
            }

            #endregion
        }

        internal class DvNavBarItem : INavBarItem
        {
            #region Event

            /// <summary>
            /// Backing delegate; Item_LinkClicked is attached to the NavBarItem only while this is
            /// non-null.
            /// </summary>
            private EventHandler _click;

            // The click is taken from the shared NavBarItem, so a click on any link of that item
            // raises Click; the handler is attached only while Click has handlers.
            public event EventHandler Click
            {
                add
                {
                    var hadHandlers = _click != null;
                    _click += value;
                    if (!hadHandlers && _click != null)
                        RealLink.Item.LinkClicked += Item_LinkClicked;
                }
                remove
                {
                    // Removing when there are no subscribers returns without touching the
                    // NavBarItem.
                    if (_click == null) return;
                    _click -= value;
                    if (_click == null)
                        RealLink.Item.LinkClicked -= Item_LinkClicked;
                }
            }

            #endregion

            #region Properties

            /// <summary>
            /// Caption, icon, glyph skinning and Tag live on the shared NavBarItem; only visibility
            /// belongs to this link.
            /// </summary>
            public NavBarItemLink RealLink { get; }

            public string Caption
            {
                get => RealLink.Item.Caption;
                set => RealLink.Item.Caption = value;
            }

            public object Icon
            {
                get => RealLink.Item.SmallImage;
                // Any value that is not an Image clears the small image, so the getter then
                // returns null.
                set => RealLink.Item.SmallImage = value as Image;
            }

            public bool? AllowGlyphSkinning
            {
                get => RealLink.Item.AllowGlyphSkinning.ToNullableBoolean();
                set => RealLink.Item.AllowGlyphSkinning = value.ToDefaultBoolean();
            }

            public object Tag
            {
                get => RealLink.Item.Tag;
                set => RealLink.Item.Tag = value;
            }

            public bool IsVisible
            {
                get => RealLink.Visible;
                set => RealLink.Visible = value;
            }

            #endregion

            #region Constructor

            public DvNavBarItem(NavBarItemLink realLink)
            {
                RealLink = realLink;
            }

            #endregion

            #region Control Events

            private void Item_LinkClicked(object sender, NavBarLinkEventArgs e)
            {
                // Link-specific event data is dropped; handlers receive this wrapper and
                // EventArgs.Empty.
                _click?.Invoke(this, EventArgs.Empty);
            }

            #endregion
        }

        #endregion
    }
}
