/*
 * Shows short-lived messages. ShowMessage appends a message and rerenders, waits three seconds,
 * then removes it and rerenders, and the template renders one item per message in list order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Utils;

namespace FenraNix.UI.BlazorForms;

internal partial class BlazorToastContainer : WebControl
{
    internal static readonly RenderTemplate RenderTemplate = new RenderTemplate(typeof(BlazorToastContainer));
    private int _nextMessageId;

    private List<UIMessage> Messages { get; } = new();

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        RenderTemplate.Render(builder, RenderItems);
    }
    private void RenderItems(DynamicRenderTreeBuilder builder)
    {
        builder.Foreach(Messages, RenderItem);
    }

    /// <summary>
    /// The caller gets control back at the await, so several messages can be on screen at once,
    /// each removed three seconds after it was added.
    /// </summary>
    internal async void ShowMessage(UIMessage message)
    {
        Messages.Add(message);
        StateHasChanged();

        await Task.Delay(3000);

        Messages.Remove(message);
        StateHasChanged();
    }
}
