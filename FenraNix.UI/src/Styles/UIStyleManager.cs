namespace FenraNix.UI.Styles
{
    /// <summary>
    /// The text styles of the material theme: fonts by role and the text colours.
    /// </summary>
    public static class UIStyleManager
    {
        public static UIFont SubheadingFont { get; } = new UIFont(null, 16, UIFontWeight.Normal);
        public static UIFont Body2Font { get; } = new UIFont(null, 14, UIFontWeight.Medium);
        public static UIFont Body1Font { get; } = new UIFont(null, 14, UIFontWeight.Normal);
        public static UIColor PrimaryTextColor { get; } = UIColor.FromRgb(33, 33, 33);
        public static UIColor SecondaryTextColor { get; } = UIColor.FromRgb(117, 117, 117);
        public static UIColor LinkColor { get; } = UIColor.FromRgb(0, 0, 255);
    }
}
