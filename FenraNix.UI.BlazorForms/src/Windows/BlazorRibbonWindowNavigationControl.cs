/*
 * Renders only the control built from Content, for the ribbon window to place inside its
 * navigation template.
 */
using Microsoft.AspNetCore.Components.Rendering;
using FenraNix.UI.BlazorForms.Controls;

namespace FenraNix.UI.BlazorForms.Windows
{
    internal class BlazorRibbonWindowNavigationControl : ContentControlBase
    {
        protected override void Render(DynamicRenderTreeBuilder builder)
            => RenderChild(builder, GetChildControl(Content));
    }
}
