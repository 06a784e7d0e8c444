namespace Zalledor.UI.DV
{
    /// <summary>
    /// The skin the program draws with and the one the user chose; the program has one skin.
    /// </summary>
    public static class DvSkinManager
    {
        public static DvSkinInfo UserSkin => DvSkinInfo.Current;
        public static DvSkinInfo CurrentSkin { get; set; } = DvSkinInfo.Current;
    }
}
