/*
 * Hides NavigatorMenu separators that would have no visible item on one side, looking only at the
 * menu's top-level items.
 */
using System.Windows.Forms;
using FenraNix.UI;

namespace FenraNix.WinPaint
{
    static class ToolStripExtensions
    {
        public static void RefreshSeparatorsVisible(this NavigatorMenu menu)
        {
            for (int i = 0; i < menu.Items.Count; i++)
            {
                var item = menu.Items[i];
                if (item is NavigatorMenuItemSeparator)
                {
                    bool visibleBefore = false;
                    bool visibleAfter = false;

                    // Scans back toward the previous separator for a visible item; reaching a
                    // separator or the start first means none.
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (menu.Items[j] is NavigatorMenuItemSeparator)
                            break;
                        if (menu.Items[j].Visible)
                        {
                            visibleBefore = true;
                            break;
                        }
                    }
                    // Same scan forward. For items [A hidden, separator, B visible], the separator
                    // is hidden because nothing visible comes before it.
                    for (int j = i + 1; j < menu.Items.Count; j++)
                    {
                        if (menu.Items[j] is NavigatorMenuItemSeparator)
                            break;
                        if (menu.Items[j].Visible)
                        {
                            visibleAfter = true;
                            break;
                        }
                    }

                    item.Visible = visibleBefore & visibleAfter;
                }
            }
        }
        public static void RefreshSeparatorsVisible(this ToolStrip menu)
        {
        }
    }
}
