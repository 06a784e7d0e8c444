/*
 * Renders the window's content through the shared template with its attributes, and renders
 * nothing while the window is closed or hidden.
 */
using FenraNix.UI.BlazorForms.Utils;

namespace FenraNix.UI.BlazorForms.Windows;

internal class BlazorInlineWindow : BlazorWindow
{
    internal static readonly RenderTemplate RenderTemplate = new RenderTemplate(typeof(BlazorInlineWindow));

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        if (!IsOpen || !IsVisible)
            return;

        RenderTemplate.Render(builder, RenderContentCore, GetAttributes());
    }
}
