/*
 * Turns a NavigatorMenu model into a WinForms ContextMenuStrip. The item tree is built once by
 * AddItems and CreateItem, each WinForms item keeping its model item in Tag; Refresh later reads
 * Tag back to run the model's Update callback and copy the new state across, for the top level on
 * Opening and for each submenu on DropDownOpening.
 */
using System.Windows.Forms;

namespace FenraNix.UI
{
    internal static class MenuCreator
    {
        /// <summary>
        /// Builds the strip once; each time it or a submenu opens, the items' Update callbacks run
        /// and their state is copied to the WinForms items.
        /// </summary>
        public static ContextMenuStrip CreateContextMenuStrip(NavigatorMenu menu)
        {
            var strip = new ContextMenuStrip();
            AddItems(strip.Items, menu.Items);
            strip.Opening += (s, e) => Refresh(strip.Items);
            return strip;
        }

        private static void AddItems(ToolStripItemCollection target, NavigatorMenuItemCollection items)
        {
            foreach (var item in items)
                target.Add(CreateItem(item));
        }
        private static ToolStripItem CreateItem(NavigatorMenuItem item)
        {
            if (item is NavigatorMenuItemSeparator)
                return new ToolStripSeparator { Tag = item };

            var menuItem = new ToolStripMenuItem(item.Text, item.Icon) { Tag = item, Enabled = item.Enabled };
            // The shortcut is only shown; the owner control handles the keys itself.
            if (item.Shortcut != Keys.None)
                menuItem.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(item.Shortcut);
            if (item.Click != null)
                menuItem.Click += item.Click;

            if (item.Items.Count > 0)
            {
                AddItems(menuItem.DropDownItems, item.Items);
                // A submenu refreshes only its own items when it opens, so nested Update callbacks
                // run one level at a time.
                menuItem.DropDownOpening += (s, e) => Refresh(menuItem.DropDownItems);
            }

            return menuItem;
        }
        private static void Refresh(ToolStripItemCollection items)
        {
            foreach (ToolStripItem toolStripItem in items)
            {
                if (!(toolStripItem.Tag is NavigatorMenuItem item))
                    continue;

                item.Update?.Invoke(item);
                // Separators have no text, image or enabled state to copy, so only their
                // visibility is applied.
                if (!(item is NavigatorMenuItemSeparator))
                {
                    toolStripItem.Text = item.Text;
                    toolStripItem.Image = item.Icon;
                    toolStripItem.Enabled = item.Enabled;
                }
                toolStripItem.Available = item.Visible;
            }
        }
    }
}
