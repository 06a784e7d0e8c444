/*
 * Renders one toast through the container's shared "Item" template, adding a type-based class and
 * an alert role to its element, with an optional bold title placed before the message text.
 */
namespace FenraNix.UI.BlazorForms;

internal partial class BlazorToastContainer
{
    internal static readonly RenderTemplate RenderItemTemplate = new RenderTemplate(typeof(BlazorToastContainer), "Item");

    /// <summary>
    /// One toast: its title (when given) over its text, coloured by the message type.
    /// </summary>
    private void RenderItem(DynamicRenderTreeBuilder builder, UIMessage message)
    {
        var attributes = new BlazorWebControlAttributes();
        // The class is "fnx-toast-" plus the lower-cased enum name, so a type member named Info
        // gives "fnx-toast-info".
        attributes.Add("class", "fnx-toast-" + message.Type.ToString().ToLowerInvariant());
        attributes.Add("role", "alert");
        RenderItemTemplate.Render(builder, x =>
        {
            // The optional title sits in a section of four, so a toast without a title leaves the
            // text that follows at the same sequence position.
            using (x.CreateSection(4))
            {
                if (!string.IsNullOrEmpty(message.Title))
                {
                    x.OpenElement("strong");
                    x.AddContent(message.Title);
                    x.CloseElement();
                }
            }
            x.AddTextContext(message.Message);
        }, attributes);
    }
}
