namespace FenraNix.WinPaint.Resources
{
    /// <summary>
    /// Effects submenu texts, one per filter namespace under FenraNix.Drawing.Filters.
    /// </summary>
    internal static class EffectsNames
    {
        public static string Binarization => "Binarization";
        public static string Common => "Common";
        public static string Histogram => "Histogram";
        public static string Morphology => "Morphology";
        public static string Noise => "Noise";
        public static string Smoothing => "Smoothing";
        public static string Transform => "Transform";
    }
}
