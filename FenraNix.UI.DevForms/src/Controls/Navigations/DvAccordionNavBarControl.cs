/*
 * Adapts a DevExpress AccordionControl to the INavBarControl contract. One DvElement wrapper over
 * AccordionControlElement serves both as a group and as an item. The Groups list and each
 * element's Items list are proxies over Elements collections, built from three delegates that
 * wrap, convert and unwrap elements. When AllowReorder is on, group headers can be reordered by
 * dragging. Control_MouseDown stores a plain left press on a header, Control_MouseMove starts
 * DoDragDrop once the pointer leaves the system drag rectangle around that point, Control_DragOver
 * picks the effect, and Control_DragDrop moves the element within Elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Navigation;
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
    internal class DvAccordionNavBarControl : AccordionControl, INavBarControl
    {
        #region Fields

        /// <summary>
        /// Proxy over Elements that exposes top-level elements as INavBarGroup; assigned once in
        /// the constructor.
        /// </summary>
        private readonly IList<INavBarGroup> _groups;
        /// <summary>
        /// Must be a DvElement or null, because ActiveItem casts it to DvElement.
        /// </summary>
        private INavBarItem _activeItem;
        /// <summary>
        /// Set only by a plain left press on a group header. It is cleared again on every press
        /// and once a drag has started.
        /// </summary>
        private AccordionControlHitInfo _downHitInfo;

        #endregion

        #region Properties

        public IControlVisualController VisualController { get; }

        /// <summary>
        /// Maps straight to AllowDrop, so turning reorder on also lets the control receive DragOver
        /// and DragDrop; every drag handler returns at once while it is false.
        /// </summary>
        public bool AllowReorder { get => AllowDrop; set => AllowDrop = value; }

        public bool FindPanelVisible
        {
            get => ShowFilterControl == ShowFilterControl.Always;
            set => ShowFilterControl = value ? ShowFilterControl.Always : ShowFilterControl.Never;
        }

        IList<INavBarGroup> INavBarControl.Groups => _groups;

        public INavBarItem ActiveItem
        {
            get => _activeItem;
            set
            {
                // Setting the same item again does nothing. The old element is reset to regular
                // weight before the new one is made bold, so through this setter only one element
                // is bold at a time. Both values are cast to DvElement, so any other INavBarItem
                // implementation throws InvalidCastException.
                if (_activeItem != value)
                {
                    if (_activeItem != null)
                    {
                        var activeItem = (DvElement)_activeItem;
                        activeItem.RealGroup.Appearance.Normal.FontStyleDelta = FontStyle.Regular;
                        activeItem.RealGroup.Appearance.Hovered.FontStyleDelta = FontStyle.Regular;
                        activeItem.RealGroup.Appearance.Pressed.FontStyleDelta = FontStyle.Regular;
                    }

                    _activeItem = value;

                    if (_activeItem != null)
                    {
                        var activeItem = (DvElement)_activeItem;
                        activeItem.RealGroup.Appearance.Normal.FontStyleDelta = FontStyle.Bold;
                        activeItem.RealGroup.Appearance.Hovered.FontStyleDelta = FontStyle.Bold;
                        activeItem.RealGroup.Appearance.Pressed.FontStyleDelta = FontStyle.Bold;
                    }
                }
            }
        }

        #endregion

        #region Constructor

        public DvAccordionNavBarControl()
        {
            DevFormsStyleController.Register(this);

            VisualController = new WinFormsControlInfo(this);

            // The first delegate wraps an existing element. The second turns a foreign
            // INavBarGroup into a new element by copying its interface properties onto a fresh
            // DvElement. The third unwraps a DvElement back to its element and gives null for any
            // other type.
            _groups = Elements.ToTransformProxyListFormCollection<AccordionControlElement, INavBarGroup>(
                group => new DvElement(group),
                group =>
                {
                    var newGroupSurrogate = new DvElement(new AccordionControlElement());
                    CloneHelper.ShallowInterfaceUpdate<INavBarGroup>(group, newGroupSurrogate);
                    return newGroupSurrogate.RealGroup;
                }, group => (group as DvElement)?.RealGroup);

            // Common
            ScrollBarMode = ScrollBarMode.Smooth;
            // The find panel starts visible; FindPanelVisible reads and writes this same setting.
            ShowFilterControl = ShowFilterControl.Always;
            ShowGroupExpandButtons = false;

            // Drag&Drop
            DragDrop += Control_DragDrop;
            // The four handlers form one sequence: press, move past the drag threshold, hover over
            // a target, drop.
            DragOver += Control_DragOver;
            MouseDown += Control_MouseDown;
            MouseMove += Control_MouseMove;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Groups and items differ only in the ElementStyle of the new element; both come back as
        /// the same wrapper type.
        /// </summary>
        INavBarGroup INavBarControl.CreateGroup() => new DvElement(new AccordionControlElement { Style = ElementStyle.Group });

        INavBarItem INavBarControl.CreateItem() => new DvElement(new AccordionControlElement { Style = ElementStyle.Item });

        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (!AllowReorder) return;

            // This handler is attached to this control, so the sender is an AccordionControl.
            var control = (AccordionControl)sender;
            // Cleared before any check, so a press with modifiers, with another button or outside
            // a group header leaves no earlier hit behind.
            _downHitInfo = null;

            var hit = control.CalcHitInfo(new Point(e.X, e.Y));

            // Any held Ctrl, Shift or Alt key means no drag candidate is recorded.
            if (ModifierKeys != 0)
                return;

            if (e.Button == MouseButtons.Left && hit.HitTest == AccordionControlHitTest.Group)
                _downHitInfo = hit;
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if (!AllowReorder) return;

            var control = (AccordionControl)sender;

            // A drag starts only while the left button stays down after a press that
            // Control_MouseDown recorded.
            if (e.Button == MouseButtons.Left && _downHitInfo != null)
            {
                var dragSize = SystemInformation.DragSize;
                // Rectangle of the system drag size centred on the press point. For example, a 4x4
                // drag size and a press at (100,50) give x 98..101 and y 48..51, so moving to
                // (102,50) starts the drag. Convert.ToInt32 rounds halves to even, so a width of 5
                // gives 2.
                var dragRect = new Rectangle(new Point(_downHitInfo.HitPoint.X - Convert.ToInt32(dragSize.Width / 2d), _downHitInfo.HitPoint.Y - Convert.ToInt32(dragSize.Height / 2d)), dragSize);

                if (!dragRect.Contains(new Point(e.X, e.Y)))
                {
                    // DoDragDrop blocks until the drop ends. The data is the
                    // AccordionControlElement under the press, which DragOver and DragDrop read
                    // back by type.
                    control.DoDragDrop(_downHitInfo.ItemInfo.Element, DragDropEffects.Move);
                    // Cleared so that later moves during the same press do not start a second
                    // drag.
                    _downHitInfo = null;
                    // Marks the move as handled for the control's own DevExpress mouse processing.
                    DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                }
            }
        }

        private void Control_DragOver(object sender, DragEventArgs e)
        {
            if (!AllowReorder) return;

            // Data that carries a NavBarItemLink leaves the handler without setting Effect.
            if (e.Data.GetDataPresent(typeof(NavBarItemLink)))
                return;

            AccordionControl control = (AccordionControl)sender;

            Point pt = control.PointToClient(new Point(e.X, e.Y));
            AccordionControlHitInfo hi = control.CalcHitInfo(pt);
            Text = hi.HitTest.ToString();

            // A move is allowed only when the pointer is over a group header and the dragged data
            // is an AccordionControlElement.
            e.Effect = hi.HitTest == AccordionControlHitTest.Group && e.Data.GetDataPresent(typeof(AccordionControlElement)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            if (!AllowReorder) return;

            AccordionControl control = (AccordionControl)sender;

            AccordionControlElement dragitem = (AccordionControlElement)e.Data.GetData(typeof(AccordionControlElement));

            if (dragitem == null) return;

            Point pt = control.PointToClient(new Point(e.X, e.Y));
            AccordionControlHitInfo hit = control.CalcHitInfo(pt);
            // A drop anywhere other than a group header gives null, and nothing moves.
            AccordionControlElement group = hit.HitTest == AccordionControlHitTest.Group ? hit.ItemInfo.Element : null;

            if (group != null)
            {
                // The target index is read before removal. For example, with [A,B,C] and C dropped
                // on A, the index is 0; removing C gives [A,B], and inserting at 0 gives [C,A,B].
                var index = control.Elements.IndexOf(group);
                control.Elements.Remove(dragitem);
                control.Elements.Insert(index, dragitem);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Implements both INavBarGroup and INavBarItem over one AccordionControlElement. Whether
        /// it acts as a group or an item follows the element's Style, which Caption also checks.
        /// </summary>
        internal class DvElement : INavBarGroup, INavBarItem
        {
            #region Fields

            /// <summary>
            /// Last value given to Icon, kept because the element stores only the converted image.
            /// </summary>
            private object _icon;
            private UIColor _dataStateColor;
            /// <summary>
            /// Backing delegate for the custom Click accessors.
            /// </summary>
            private EventHandler _click;

            #endregion

            #region Event

            /// <summary>
            /// Forwards the element's click with the wrapper as sender. The element handler is
            /// attached only while this wrapper has subscribers.
            /// </summary>
            public event EventHandler Click
            {
                add
                {
                    var wasEmpty = _click == null;
                    _click += value;
                    // Only the first subscriber attaches Item_LinkClicked; a second subscriber is
                    // only added to _click.
                    if (wasEmpty && _click != null)
                        RealGroup.Click += Item_LinkClicked;
                }
                remove
                {
                    var hadAny = _click != null;
                    _click -= value;
                    // Detaches only when the last subscriber leaves, so the element keeps no
                    // reference to this wrapper while nobody listens.
                    if (hadAny && _click == null)
                        RealGroup.Click -= Item_LinkClicked;
                }
            }

            #endregion

            #region Properties

            /// <summary>
            /// Returns null; these elements expose no visual controller.
            /// </summary>
            public IControlVisualController VisualController => null;

            internal AccordionControlElement RealGroup { get; }

            public object Icon
            {
                get => _icon;
                set
                {
                    // Equals compares by value, so setting an equal icon again does not convert it
                    // again.
                    if (!Equals(_icon, value))
                    {
                        _icon = value;

                        if (_icon == null)
                        {
                            RealGroup.Image = null;
                            return;
                        }

                        // Only an exact small-size icon is taken; the converter's out flag decides
                        // glyph skinning on the next line.
                        RealGroup.Image = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Small, IconSizeSerachMode.OnlyExact, out var iconAllowGlyphSkinning);
                        RealGroup.AllowGlyphSkinning = iconAllowGlyphSkinning ? DefaultBoolean.True : DefaultBoolean.False;
                    }
                }
            }

            public string Caption
            {
                get => RealGroup.Text;
                set
                {
                    // Equal text returns early, so HeaderVisible is not recomputed.
                    if (Caption == value) return;

                    if (RealGroup.Style == ElementStyle.Item)
                        RealGroup.Text = value;
                    else
                    {
                        RealGroup.Text = value;
                        // A group header is hidden only when the caption is empty and the group is
                        // expanded. For example, an empty caption on a collapsed group keeps the
                        // header shown.
                        var headerVisible = !string.IsNullOrEmpty(value) || !Expanded;
                        if (RealGroup.HeaderVisible != headerVisible)
                            RealGroup.HeaderVisible = headerVisible;
                    }
                }
            }

            /// <summary>
            /// Proxy over the element's child Elements, built in the constructor with the same
            /// wrap, convert and unwrap pattern as the control's Groups.
            /// </summary>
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

            public UIColor DataStateColor
            {
                get => _dataStateColor;
                set
                {
                    if (_dataStateColor != value)
                    {
                        _dataStateColor = value;
                        // Only the normal-state fore color follows the data state.
                        RealGroup.Appearance.Normal.ForeColor = value.ToColor(Color.Empty);
                    }
                }
            }

            #endregion

            #region Constructor

            public DvElement(AccordionControlElement realGroup)
            {
                // Throws on null, so RealGroup is never null afterwards.
                Guard.ArgumentNotNull(realGroup, nameof(realGroup));
                RealGroup = realGroup;
                Items = RealGroup.Elements.ToTransformProxyListFormCollection<AccordionControlElement, INavBarItem>(ae => new DvElement(ae), ae =>
                {
                    var newItem = new DvElement(new AccordionControlElement());
                    CloneHelper.ShallowInterfaceUpdate<INavBarItem>(ae, newItem);
                    return newItem.RealGroup;
                }, ae => (ae as DvElement)?.RealGroup);
            }

            #endregion

            #region Control Events

            private void Item_LinkClicked(object sender, EventArgs e)
            {
                // The sender becomes this wrapper, and the element's own event args are not passed
                // on.
                _click?.Invoke(this, EventArgs.Empty);
            }

            #endregion
        }
        #endregion
    }
}
