namespace FenraNix.UI.BlazorForms.Components;

/// <summary>
/// A part of a control's render tree that is a component of its own, so that it can be rendered
/// again without the rest of the control (the scheduler's items, for example). Its RenderTree
/// renders it; with captureElement its root element is kept in Element, for the browser scripts.
/// </summary>
internal class RenderTreeComponent : WebControl
{
    private readonly bool _captureElement;

    internal Action<DynamicRenderTreeBuilder, Action<DynamicRenderTreeBuilder>> Renderer { get; set; }
    public ElementReference Element { get; private set; }

    public RenderTreeComponent(bool captureElement)
    {
        _captureElement = captureElement;
    }

    public void RequestRefresh() => StateHasChanged();

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        Renderer?.Invoke(builder, _captureElement ? x => x.AddElementReferenceCapture(e => Element = e) : null);
    }
}
