/*
 * Renders an image inside a div and, when IsLink is set, raises LinkClicked on click.
 */
namespace FenraNix.UI.BlazorForms.Controls;

public class ImageViewControl : WebControl, IImageViewControl
{
    private object? _image;
    private HtmlImage? _imageInfo;

    public double PreferredWidth { get; set; }
    public double PreferredHeight { get; set; }
    public object? Image
    {
        get => _image;
        set
        {
            // A new image clears the prepared markup, so the next render rebuilds it from Image.
            if (this.SetValue(ref _image, value))
                _imageInfo = null;
        }
    }
    public bool IsLink { get; set; }

    public event EventHandler? LinkClicked;

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        var image = BlazorFormsTypeConverter.RefreshImageMarkup(ref _imageInfo, Image);
        builder.OpenElement("div");
        RenderAttributes(builder);
        // Without IsLink no click handler is attached; Skip keeps the builder call count equal
        // across both branches.
        if (IsLink)
            builder.AddAttribute("onclick", (Action)OnClick);
        else
            builder.Skip();
        BlazorRenderHelper.RenderImage(builder, image);
        builder.CloseElement();
    }

    private void OnClick()
    {
        LinkClicked?.Invoke(this, EventArgs.Empty);
    }
}
