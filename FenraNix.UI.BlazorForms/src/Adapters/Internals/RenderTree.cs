using FenraNix.UI.BlazorForms.Components;

namespace FenraNix.UI.BlazorForms.Adapters.Internals;

/// <summary>
/// A control's markup as a tree of templates: each node renders its template's element around
/// its renderer's content and then its child nodes, while its predicate (if any) holds. A node
/// with a component is rendered inside that component, which evaluates the predicate again each
/// time it is refreshed on its own.
/// </summary>
internal class RenderTree
{
    private readonly RenderTemplate _template;
    private readonly RenderTreeComponent _component;
    private readonly Func<bool> _predicate;
    private readonly Action<DynamicRenderTreeBuilder> _renderer;

    public IList<RenderTree> Content { get; } = new List<RenderTree>();
    public Action<DynamicRenderTreeBuilder> AttributesRenderer { get; set; }

    public RenderTree(RenderTemplate template, Func<bool> predicate = null, Action<DynamicRenderTreeBuilder> renderer = null)
    {
        _template = template;
        _predicate = predicate;
        _renderer = renderer;
    }
    public RenderTree(RenderTemplate template, RenderTreeComponent component, Func<bool> predicate = null, Action<DynamicRenderTreeBuilder> renderer = null)
        : this(template, predicate, renderer)
    {
        _component = component;
        _component.Renderer = RenderNode;
    }

    public void Render(DynamicRenderTreeBuilder builder)
    {
        // Each node has a region of its own, so its sequence numbers do not depend on its siblings.
        builder.OpenRegion();
        if (_component != null)
            builder.AddWebControl(_component, true);
        else
            RenderNode(builder, null);
        builder.CloseRegion();
    }

    private void RenderNode(DynamicRenderTreeBuilder builder, Action<DynamicRenderTreeBuilder> attributesRenderer)
    {
        if (_predicate != null && !_predicate())
            return;

        _template.Render(builder, x =>
        {
            _renderer?.Invoke(x);
            foreach (var node in Content)
                node.Render(x);
        }, null, AttributesRenderer + attributesRenderer);
    }
}
