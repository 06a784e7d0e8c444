using DevExpress.LookAndFeel;
using DevExpress.Skins;
using System.Drawing;
using XtraSkin = DevExpress.Skins.Skin;

namespace FenraNix.UI.DevForms
{
    static class DvSkinReader
    {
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
    }
}
