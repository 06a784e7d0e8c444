using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace FenraNix.UI
{
    /// <summary>
    /// Menu model turned into WinForms menus by MenuCreator.
    /// </summary>
    internal class NavigatorMenu
    {
        public NavigatorMenuItemCollection Items { get; } = new NavigatorMenuItemCollection();
    }

    /// <summary>
    /// Menu entry; Update runs each time the menu holding the entry is shown, so it can refresh
    /// Text, Icon, Enabled and Visible.
    /// </summary>
    internal class NavigatorMenuItem
    {
        public string Text { get; set; }
        public Image Icon { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public Keys Shortcut { get; set; }
        public EventHandler Click { get; set; }
        public Action<NavigatorMenuItem> Update { get; set; }
        public NavigatorMenuItemCollection Items { get; } = new NavigatorMenuItemCollection();
    }

    internal class NavigatorMenuItemSeparator : NavigatorMenuItem
    {
    }

    internal class NavigatorMenuItemCollection : Collection<NavigatorMenuItem>
    {
        public NavigatorMenuItem Add(string text)
        {
            return Add(text, null, null, null, Keys.None);
        }
        public NavigatorMenuItem Add(string text, EventHandler click, Action<NavigatorMenuItem> update, Image icon, Keys shortcut)
        {
            var item = new NavigatorMenuItem { Text = text, Click = click, Update = update, Icon = icon, Shortcut = shortcut };
            Add(item);
            return item;
        }
        public NavigatorMenuItemSeparator AddSeparator()
        {
            var item = new NavigatorMenuItemSeparator();
            Add(item);
            return item;
        }
    }
}
