/*
 * Renders a clickable HTML button with an optional icon and caption, and raises Click when the
 * button is pressed while enabled and visible.
 */
using Microsoft.AspNetCore.Components.Web;

namespace FenraNix.UI.BlazorForms.Controls;

public class ButtonControl : WebControl, IButtonControl
{
    private object? _icon;
    private HtmlImage? _blazorIcon;
    private string? _caption;
    private UIColor _color;
    private bool _iconOnly;

    public string? Caption
    {
        get => _caption;
        set => this.SetValue(ref _caption, value);
    }
    public UIColor Color
    {
        get => _color;
        set => this.SetValue(ref _color, value);
    }

    public object? Icon
    {
        get => _icon;
        set => this.SetValue(ref _icon, value);
    }
    /// <summary>
    /// Image markup is rebuilt from Icon and Color by RefreshImageMarkup, with _blazorIcon passed
    /// by reference to be refreshed.
    /// </summary>
    internal HtmlImage? BlazorIcon
    {
        get => BlazorFormsTypeConverter.RefreshImageMarkup(ref _blazorIcon, Icon, Color);
    }

    private UIFont? _font;
    public UIFont? Font
    {
        get => _font;
        set
        {
            if (_font != value)
                _font = value;
        }
    }
    public bool IconOnly
    {
        get => _iconOnly;
        set => SetValue(ref _iconOnly, value);
    }
    public bool IconOnTop { get; set; }

    public event EventHandler? Click;

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        // Attributes are written before the click handler. The callback targets this control, so
        // the overridable OnClick runs on each press.
        builder.OpenElement("button");
        RenderAttributes(builder);
        builder.AddAttribute("onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));

        // The icon comes first. With IconOnly set, Skip takes the caption's place, so each branch
        // makes one builder call before the element closes.
        BlazorRenderHelper.RenderImage(builder, BlazorIcon, null, 1);
        if (!IconOnly)
            builder.AddContent(Caption);
        else
            builder.Skip();

        builder.CloseElement();
    }
    /// <summary>
    /// Clicks on a disabled or hidden button are dropped before Click is raised.
    /// </summary>
    protected virtual void OnClick()
    {
        if (!IsEnabled || !IsVisible)
            return;
        Click?.Invoke(this, EventArgs.Empty);
    }
}
