/*
 * Reads colours from the active DevExpress skin. On every access, each property looks up the skin
 * container by the current skin name, falls back to the first registered skin if that name is
 * missing, and reads the Common or Editor colour table. GetDvColors uses reflection to list every
 * public static Color property of this class with its name, so a new Color property shows up there
 * automatically.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using XtraSkin = DevExpress.Skins.Skin;

namespace FenraNix.UI.DevForms
{
    public static class DvSkinReader
    {
        /// <summary>
        /// Computed on each access with no caching, so the colours follow a skin change right away.
        /// </summary>
        private static SkinContainer SkinContainer => SkinManager.Default.Skins[CurrentSkinName] ?? SkinManager.Default.Skins[0];
        private static XtraSkin CommonSkin => SkinContainer.GetSkin(SkinProductId.Common);
        private static XtraSkin EditorSkin => SkinContainer.GetSkin(SkinProductId.Editor);
        private static XtraSkin GridSkin => SkinContainer.GetSkin(SkinProductId.Grid);

        #region Common
        public static string CurrentSkinName => UserLookAndFeel.Default.SkinName;

        public static Color WindowBackColor => CommonSkin.Colors.GetColor(CommonColors.Control);
        public static Color TextColor => CommonSkin.Colors.GetColor(CommonColors.ControlText);
        public static Color TextDisabledColor => CommonSkin.Colors.GetColor(CommonColors.DisabledText);

        public static Color HyperlinkColor => EditorSkin.Colors.GetColor(EditorsSkins.SkinHyperlinkTextColor);

        public static Color HighlightColor => CommonSkin.Colors.GetColor(CommonColors.Highlight);
        #endregion

        /// <summary>
        /// The colours above, each with its name.
        /// </summary>
        public static IEnumerable<(string Name, Color Value)> GetDvColors() =>
            typeof(DvSkinReader).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(x => x.PropertyType == typeof(Color)).Select(x => (x.Name, (Color)x.GetValue(null, null)));
    }
}
