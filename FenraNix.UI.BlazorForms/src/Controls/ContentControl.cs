/*
 * Renders the single Content object by resolving its child control and adding it to the render
 * tree.
 */
using FenraNix.UI.Controls;

namespace FenraNix.UI.BlazorForms.Controls
{
    public class ContentControl : ContentControlBase
    {
        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            var c = GetChildControl(Content);
            builder.AddWebControl(c);
        }
    }
}
