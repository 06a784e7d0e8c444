namespace FenraNix.UI
{
    /// <summary>
    /// The style colours a theme resolves by name, and fixed palette colours.
    /// </summary>
    public static partial class UIColors
    {
        public static UIColor Default => UIColor.Default;

        public static UIColor Primary => UIColor.FromName("@primary");
        public static UIColor Success => UIColor.FromName("@success");
        public static UIColor Info => UIColor.FromName("@info");
        public static UIColor Warning => UIColor.FromName("@warning");
        public static UIColor Danger => UIColor.FromName("@danger");

        public static UIColor White => UIColor.FromRgb(255, 255, 255);
        public static UIColor Gray => UIColor.FromRgb(158, 158, 158);
        public static UIColor Red => UIColor.FromRgb(244, 67, 54);
        public static UIColor Green => UIColor.FromRgb(76, 175, 80);
        public static UIColor Blue => UIColor.FromRgb(33, 150, 243);
        public static UIColor Teal => UIColor.FromRgb(0, 150, 136);
        public static UIColor Purple => UIColor.FromRgb(156, 39, 176);
        public static UIColor Orange => UIColor.FromRgb(255, 152, 0);

        /// <summary>
        /// The style colour of a message type; plain information has no colour of its own.
        /// </summary>
        public static UIColor DataStateColor(UIMessageType type)
        {
            switch (type)
            {
                case UIMessageType.Error: return Danger;
                case UIMessageType.Warning: return Warning;
                case UIMessageType.Success: return Success;
                default: return Default;
            }
        }
    }
}
