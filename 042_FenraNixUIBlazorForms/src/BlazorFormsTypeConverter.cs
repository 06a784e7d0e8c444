using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms;

internal static class BlazorFormsTypeConverter
{
    /// <summary>
    /// Converts a platform length to pixels by a factor of 1.5, truncating. For example 10 becomes
    /// 15, and 3 becomes 4 because 4.5 is truncated.
    /// </summary>
    public static int GetPixels(double platformLength)
    {
        var factor = 1.5;

        return (int)(platformLength * factor);
    }
    public static bool AppendTextColor(UIColor color, ref ClassAttributeValue classes, ref StyleAttributeValue styles, string prefix = "text", string stylePrefix = null, bool allowCustom = true)
    {
        return HtmlUtils.AppendElementColor(color, ref classes, ref styles, prefix, stylePrefix, allowCustom);
    }

    /// <summary>
    /// Rebuilds the cached image only when the icon or color differs, otherwise returns the same
    /// instance.
    /// </summary>
    public static HtmlImage RefreshImageMarkup(ref HtmlImage HtmlImage, object image, UIColor defaultColor = default)
    {
        if (HtmlImage == null || !Equals(HtmlImage.SourceIcon, image) || !Equals(HtmlImage.SourceColor, defaultColor))
            HtmlImage = GetImageMarkup(image, defaultColor);

        return HtmlImage;
    }
    public static HtmlImage GetImageMarkup(object image, UIColor defaultColor = default)
    {
        return HtmlUtils.ResolveImage(image, defaultColor);
    }

    public static UIImageSource CreateColorImage(int size, UIColor fillColor, UIColor borderColor)
    {
        fillColor = BlazorFormsPlatform.Instance.StyleManager.ResolveColor(fillColor);
        borderColor = BlazorFormsPlatform.Instance.StyleManager.ResolveColor(borderColor);

        var fillRgb = fillColor.ToHexRgb();
        var borderRgb = borderColor.ToHexRgb();

        // The rectangle starts at an offset of 1 so its stroke is not clipped at the top-left
        // edge.
        return new UISvgImage($"<rect x=\"1\" y=\"1\" width=\"{size}\" height=\"{size}\" style=\"fill:{fillRgb};stroke:{borderRgb}\" />");
    }
}
