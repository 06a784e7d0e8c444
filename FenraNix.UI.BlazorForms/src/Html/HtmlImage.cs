namespace FenraNix.UI.BlazorForms.Html;

/// <summary>
/// The markup of an icon or image, with the source it was made from so callers can tell when it
/// must be rebuilt.
/// </summary>
public class HtmlImage
{
    public object SourceIcon { get; }
    public UIColor SourceColor { get; }
    /// <summary>
    /// The image address for an img element, or null when Markup holds inline svg.
    /// </summary>
    public string Url { get; }
    public string Markup { get; }

    public HtmlImage(object sourceIcon, UIColor sourceColor, string url, string markup)
    {
        SourceIcon = sourceIcon;
        SourceColor = sourceColor;
        Url = url;
        Markup = markup;
    }
}

public static class HtmlUtils
{
    /// <summary>
    /// Named colours (@primary...) become classes "prefix-name"; other colours an inline style,
    /// when allowed. Returns whether anything was added.
    /// </summary>
    public static bool AppendElementColor(UIColor color, ref ClassAttributeValue classes, ref StyleAttributeValue styles, string prefix = "text", string stylePrefix = null, bool allowCustom = true)
    {
        if (color.IsDefault)
            return false;

        if (color.IsNamed && color.Name.StartsWith("@", StringComparison.Ordinal))
        {
            classes.Add(prefix + "-" + color.Name.Substring(1));
            return true;
        }

        if (!allowCustom)
            return false;

        var resolved = BlazorFormsPlatform.Instance?.StyleManager.ResolveColor(color) ?? color;
        if (resolved.IsDefault || resolved.IsNamed)
            return false;

        styles.Add(stylePrefix ?? (prefix == "bg" ? "background-color" : "color"), resolved.ToHexRgb());
        return true;
    }

    public static HtmlImage ResolveImage(object image, UIColor defaultColor = default)
    {
        switch (image)
        {
            case null:
                return null;
            case HtmlImage html:
                return html;
            case UIUrlImage url:
                return new HtmlImage(image, defaultColor, url.Url, null);
            case UISvgImage svg:
                return new HtmlImage(image, defaultColor, null, "<svg xmlns=\"http://www.w3.org/2000/svg\">" + svg.Content + "</svg>");
            case UIResourceImage resource:
                var resourceUrl = BlazorFormsPlatform.Instance?.GetResourceImageUrlInternal(resource);
                return resourceUrl == null ? null : new HtmlImage(image, defaultColor, resourceUrl, null);
            case string text when text.Length > 0:
                return new HtmlImage(image, defaultColor, text, null);
            default:
                return null;
        }
    }
}

public static class BlazorRenderHelper
{
    /// <summary>
    /// Renders the image as an img element or inline markup; always uses the same number of
    /// sequences so that the frames after it keep their numbers.
    /// </summary>
    public static void RenderImage(DynamicRenderTreeBuilder builder, HtmlImage image, string className = null, int marginRight = 0)
    {
        using var section = builder.CreateSection(6);
        if (image == null)
            return;

        if (image.Url != null)
        {
            builder.OpenElement("img");
            builder.AddAttribute("src", image.Url);
            builder.AddAttribute("class", className ?? "elmevex-icon");
            builder.AddAttribute("style", marginRight > 0 ? $"margin-right: {marginRight * 4}px;" : null);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement("span");
            builder.AddAttribute("class", className ?? "elmevex-icon");
            builder.AddMarkupContent(image.Markup);
            builder.CloseElement();
        }
    }
}
