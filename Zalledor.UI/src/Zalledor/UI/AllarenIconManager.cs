using System;
using System.Drawing;
using System.Windows.Forms;
using Zalledor.UI.Forms.CommonDialogs;

namespace Zalledor.UI
{
    /// <summary>
    /// The program's own icon, when one is set instead of the standard one, and the icons browser.
    /// </summary>
    public static class AllarenIconManager
    {
        /// <summary>
        /// No custom icon is set in this version; null keeps the standard icon.
        /// </summary>
        public static Icon GetCustomAppIcon() => null;

        /// <summary>
        /// Shows the icons of the given static icon classes (e.g. AllarenIcons, AllarenAwesomeIcons)
        /// with their images, the icon named lastResult selected. Picking one sets lastResult to its
        /// member name and gives true; closing without a pick leaves it and gives false.
        /// The only caller (the developers' icons manager) passes true for <paramref name="option"/>;
        /// what it meant is not known from the code, so it changes nothing here.
        /// </summary>
        public static bool OpenIconsSelector(ref string lastResult, Type[] iconTypes, bool option)
        {
            using (var form = new IconsSelectorForm(iconTypes ?? Type.EmptyTypes, lastResult))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return false;

                lastResult = form.SelectedName;
                return true;
            }
        }
    }
}
