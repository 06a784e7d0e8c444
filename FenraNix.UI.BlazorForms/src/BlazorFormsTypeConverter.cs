/*
 * Converts platform values into HTML pixels, CSS classes and styles, and image markup. Color and
 * font helpers append to class and style builders passed by reference and return whether anything
 * was added. Named colors are resolved through the platform style manager.
 */
using FenraNix.UI.Utils;

namespace FenraNix.UI.BlazorForms;

internal static class BlazorFormsTypeConverter
{
    /// <summary>
    /// Scales by 1.5 and truncates toward zero: 10 gives 15, and 3.3 gives 4.95, which becomes 4.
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
    /// The colour as the background-color style; a named colour is resolved by the style manager.
    /// </summary>
    public static bool AppendBackgroundColor(UIColor color, ref StyleAttributeValue styles)
    {
        // Without a platform instance, the colour is used unresolved; a default colour, or one
        // still named after resolution, adds nothing and returns false.
        var resolved = BlazorFormsPlatform.Instance?.StyleManager.ResolveColor(color) ?? color;
        if (resolved.IsDefault || resolved.IsNamed)
            return false;

        styles.Add("background-color", resolved.ToHexRgb());
        return true;
    }
    /// <summary>
    /// Bold and italic become the classes fw-bold and fst-italic; a font name or size becomes a
    /// style, when custom styles are allowed.
    /// </summary>
    public static bool AppendTextFont(UIFont font, ref ClassAttributeValue classes, ref StyleAttributeValue styles, bool allowCustom = true)
    {
        if (font.IsDefault)
            return false;

        if (font.Weight == UIFontWeight.Bold)
            classes.Add("fw-bold");
        if (font.IsItalic == true)
            classes.Add("fst-italic");
        if (allowCustom && !string.IsNullOrEmpty(font.Name))
            styles.Add("font-family", font.Name);
        // The invariant culture keeps a decimal point, so a size of 10.5 becomes 10.5pt in any
        // locale.
        if (allowCustom && font.FontSize > 0)
            styles.Add("font-size", font.FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt");
        return true;
    }

    public static HtmlImage RefreshImageMarkup(ref HtmlImage HtmlImage, object image, UIColor defaultColor = default)
    {
        // The cached markup is rebuilt only when it is missing or when the icon or colour differs
        // from what it was built from.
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
        // Both colours are resolved first, so named colours turn into concrete values before being
        // written as hex.
        fillColor = BlazorFormsPlatform.Instance.StyleManager.ResolveColor(fillColor);
        borderColor = BlazorFormsPlatform.Instance.StyleManager.ResolveColor(borderColor);

        var fillRgb = fillColor.ToHexRgb();
        var borderRgb = borderColor.ToHexRgb();

        // The rectangle starts at 1,1 and takes the given size, so size 16 spans 1 to 17 on each
        // axis.
        return new UISvgImage($"<rect x=\"1\" y=\"1\" width=\"{size}\" height=\"{size}\" style=\"fill:{fillRgb};stroke:{borderRgb}\" />");
    }
}
