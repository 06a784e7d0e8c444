/*
 * Draws the status bar of a RibbonControl from its StatusItemLinks, split by alignment into a left
 * block and a floated right block. The ribbon calls OnDataChanged, which requests a re-render,
 * whenever a status bar item or one of its lists changes.
 */
using System.Linq;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Ribbons;

namespace FenraNix.UI.BlazorForms.Controls.Menus;

public class RibbonStatusBarContainer : WebControl
{
    public RibbonControl Ribbon { get; }

    public RibbonStatusBarContainer(RibbonControl ribbon)
    {
        Ribbon = ribbon;
    }

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        // Nothing, not even the outer div, is drawn when no status link has a visible item.
        if (!Ribbon.StatusItemLinks.Any(x => x.Item.Visible))
            return;

        builder.OpenElement("div");
        RenderAttributes(builder);

        var left = new System.Collections.Generic.List<IRibbonItemLink>();
        var right = new System.Collections.Generic.List<IRibbonItemLink>();
        foreach (var link in Ribbon.StatusItemLinks)
        {
            // Every alignment other than Left goes to the right block. Hidden items are still
            // sorted here and skipped in RenderLink.
            if (link.Item.Alignment == RibbonItemLinkAlignment.Left)
                left.Add(link);
            else
                right.Add(link);
        }

        builder.OpenElement("div");
        builder.AddAttribute("class", "ribbon-status-bar-left");
        builder.Foreach(left, RenderLink);
        builder.CloseElement();

        builder.OpenElement("div");
        builder.AddAttribute("class", "ribbon-status-bar-right float-right");
        builder.Foreach(right, RenderLink);
        builder.CloseElement();

        builder.CloseElement();
    }
    private void RenderLink(DynamicRenderTreeBuilder builder, IRibbonItemLink link)
    {
        // Needs items made by CreateItem. The caption is shown only when there is no icon. Onclick
        // is attached even to disabled items; Item.OnClick ignores those clicks.
        var item = (RibbonControl.Item)link.Item;
        if (!item.Visible)
            return;

        builder.OpenElement("div");
        builder.AddAttribute("class", "");

        builder.OpenElement("a");
        builder.AddAttribute("style", "cursor: pointer;");
        builder.AddAttribute("onclick", new System.Action(item.OnClick));
        builder.AddEventStopPropagationAttribute("onclick");

        BlazorRenderHelper.RenderImage(builder, item.BlazorIcon, null);

        if (item.BlazorIcon is null)
        {
            builder.OpenElement("div");
            builder.AddContent(link.Item.Caption);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    public void OnDataChanged()
    {
        StateHasChanged();
    }
}
