/*
 * Shows up to a set number of menu commands as image buttons, with any overflow reached through a
 * More button. The ContextMenuController calls RefreshMenu through RefreshAction. When its Refresh
 * reports a change for MaximumItems, the child buttons are rebuilt from MoreItems and TopItems,
 * and Render draws each WebControl child inside one div.
 */
using System.Linq;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;

namespace FenraNix.UI.BlazorForms.Controls.Menus;

public class ToolboxMenuControl : ContainerControl, IToolboxMenuControl
{
    private readonly ContextMenuController _contextMenuController;

    public IContextMenuController ContextMenuController => _contextMenuController;

    /// <summary>
    /// Read only in RefreshMenu, so a new value applies on the next refresh.
    /// </summary>
    public int MaximumItems { get; set; } = 2;

    public ToolboxMenuControl()
    {
        _contextMenuController = new ContextMenuController
        {
            RefreshAction = RefreshMenu
        };
    }

    private void RefreshMenu()
    {
        var manager = _contextMenuController;
        if (!manager.Refresh(MaximumItems))
            return;

        // Children are rebuilt from scratch. The More button is added first, so it comes before
        // the top item buttons.
        Children.Clear();

        if (manager.MoreItems.Count > 0)
        {
            var button = CreateButton();
            button.Icon = UI.UIPlatformIcons.More;
            button.RegisterShowContextMenu(manager.MoreItems);
            Children.Add(button);
        }

        for (var i = 0; i < manager.TopItems.Count; i++)
        {
            var item = manager.TopItems[i];
            var button = CreateButton();
            manager.SynchButton(item, button);
            Children.Add(button);
        }
    }
    private static ButtonControl CreateButton()
    {
        return new ImageButtonControl();
    }

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        builder.OpenElement("div");
        RenderAttributes(builder);
        builder.Foreach(Children.OfType<WebControl>(), RenderChild);
        builder.CloseElement();
    }
}
