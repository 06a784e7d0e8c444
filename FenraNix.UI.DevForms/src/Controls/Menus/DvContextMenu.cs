/*
 * Adapts DevExpress popup menus to the context-menu interfaces: DvContextMenu is the popup,
 * DvContextMenuButton is a leaf entry and DvContextSubMenuButton is an entry holding nested
 * entries. Both button types map visibility, enabled state and icon onto the underlying
 * DXMenuItem, so items added through the interface must be one of these DX-derived types.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.DPI;
using DevExpress.Utils.Menu;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Drawing;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls.Menus;

namespace FenraNix.UI.DevForms.Controls.Menus
{
    public class DvContextMenu : DXPopupMenu, IWinFormsContextMenu
    {
        public DvContextMenu()
            : base((ScaleHelper)null)
        { }

        /// <summary>
        /// Buttons must derive from DXMenuItem; any other implementation throws an
        /// InvalidCastException here.
        /// </summary>
        public void Add(IContextMenuButton item) => Items.Add((DXMenuItem)item);

        /// <summary>
        /// A null point falls back to Point.Empty, so the popup opens at (0, 0) with no owner
        /// control.
        /// </summary>
        public void Show(Point? point) => ShowPopup(null, point ?? Point.Empty);
        public void Show(Control control, Point point) => ShowPopup(control, point, true);

        /// <summary>
        /// Returns a fixed 120x100 size whatever the items are.
        /// </summary>
        public Size GetPreferredSize() => new Size(120, 100);
    }

    internal class DvContextMenuButton : DXMenuItem, IContextMenuButton
    {
        private object _icon;

        public object Icon
        {
            get => _icon;
            set
            {
                // The image is rebuilt only when the icon value changes, and it is tinted with the
                // Color current at that moment. Setting Color afterwards does not re-tint, so set
                // Color before Icon.
                if (!Equals(_icon, value))
                {
                    _icon = value;
                    Image = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Size16, IconSizeSerachMode.Strict, WinFormsTypesConverter.ToColor(Color));
                }
            }
        }
        public bool IsVisible { get => Visible; set => Visible = value; }
        public bool IsEnabled { get => Enabled; set => Enabled = value; }

        public UIColor Color { get; set; }
        public string ShortcutKeyDisplayString { get; set; }

        /// <summary>
        /// A leaf entry cannot hold children; only DvContextSubMenuButton accepts them.
        /// </summary>
        void IContextMenuButton.Add(IContextMenuButton child) => throw new NotSupportedException();
    }

    public class DvContextSubMenuButton : DXSubMenuItem, IContextMenuButton
    {
        private object _icon;

        public object Icon
        {
            get => _icon;
            set
            {
                if (!Equals(_icon, value))
                {
                    _icon = value;
                    Image = WinFormsTypesConverter.GetIconImage(value, UIIconSize.Size16, IconSizeSerachMode.Strict, WinFormsTypesConverter.ToColor(Color));
                }
            }
        }
        public bool IsVisible { get => Visible; set => Visible = value; }
        public bool IsEnabled { get => Enabled; set => Enabled = value; }

        public UIColor Color { get; set; }
        public string ShortcutKeyDisplayString { get; set; }

        /// <summary>
        /// Like DvContextMenu.Add, any child that is not a DXMenuItem throws InvalidCastException.
        /// </summary>
        public void Add(IContextMenuButton child) => Items.Add((DXMenuItem)child);
    }
}
