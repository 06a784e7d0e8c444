/*
 * Adapts a ToolStripMenuItem to the platform menu-button interface. Caption, visibility, enabled
 * state, shortcut text and click map onto the WinForms properties, the icon object is rendered
 * into a 16-pixel image, and child buttons nest as drop-down items.
 */
using System;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Drawing;

namespace FenraNix.UI.WinForms.Controls.Menus
{
    public class ContextMenuButton : ToolStripMenuItem, IContextMenuButton
    {
        private object _icon;

	    public object Icon
        {
            get => _icon;
            set
            {
                // The image is rebuilt only when a different icon is assigned, and it is tinted
                // with Color as it stands at that moment; setting Color afterwards leaves the
                // current image as it is.
                if (!Equals(_icon, value))
                {
                    _icon = value;
                    Image = WinFormsTypesConverter.GetIconImage(value, UIIconSize._16, IconSizeSerachMode.ScaleDownOrClosestUpLoad, WinFormsTypesConverter.ToColor(Color));
                }
            }
        }
	    public string Caption { get => Text; set => Text = value; }
	    public bool IsVisible { get => Visible; set => Visible = value; }
	    public bool IsEnabled { get => Enabled; set => Enabled = value; }

        public UIColor Color { get; set; }
	    string IContextMenuButton.ShortcutKeyDisplayString { get => ShortcutKeyDisplayString; set => ShortcutKeyDisplayString = value; }

	    event EventHandler IButton.Click
	    {
		    add => Click += value;
		    remove => Click -= value;
	    }

        /// <summary>
        /// The cast throws InvalidCastException for a child that is not a ToolStripMenuItem.
        /// </summary>
        public void Add(IContextMenuButton child)
        {
	        DropDownItems.Add((ToolStripMenuItem)child);
        }
    }
}
