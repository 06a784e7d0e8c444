/*
 * Shows a menu as a navigation bar by turning menu source groups into NavBarControl groups and
 * items. Rebuild hands the groups to a MenuSourceSynchManager, which is given Refresh as its
 * refresh callback. Refresh rebuilds the whole bar between BeginUpdate and EndUpdate, keeps only
 * clickable items and drops groups left empty. Clicking a bar item passes its source item to
 * ItemExecutor. The bar is the only child and renders inside a div.
 */
using System.Collections.Generic;
using System.Linq;
using FenraNix.Utils;
using FenraNix.UI.BlazorForms.Controls.Navigators;
using FenraNix.UI.BlazorForms.Utils;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Navigations;

namespace FenraNix.UI.BlazorForms.Controls.Menus;

internal class MenuControl : ContainerControl
{
    private readonly NavBarControl _navBarControl = new NavBarControl();
    private MenuSourceSynchManager SynchManager { get; }
    public System.Action<MenuSourceItem> ItemExecutor { get; set; }

    public MenuControl()
        : base()
    {
        SynchManager = new MenuSourceSynchManager { RefreshAction = Refresh };
        Children.Add(_navBarControl);
    }

    protected override void Render(DynamicRenderTreeBuilder builder)
    {
        builder.OpenElement("div");
        RenderAttributes(builder);
        RenderChild(builder, _navBarControl);
        builder.CloseElement();
    }

    /// <summary>
    /// A flat item list is wrapped in a single group with a null first argument; a null list
    /// becomes a null group list, which the other overload treats as empty.
    /// </summary>
    public void Rebuild(IList<MenuSourceItem> items)
    {
        IList<MenuSourceGroup> groups = items != null
            ? new[] { new MenuSourceGroup(null, items) }
            : null;

        Rebuild(groups);
    }
    public void Rebuild(IList<MenuSourceGroup> groups)
    {
        // A null group list is treated as an empty one.
        SynchManager.Recreate((groups ?? new List<MenuSourceGroup>()).Cast<MenuSourceItem>().ToList(), -1);
    }
    public void ClearBindings()
    {
        SynchManager.Clear();
    }

    private void Refresh()
    {

        // When the sync manager's Refresh returns false, the bar is left as it was.
        if (!SynchManager.Refresh(null, null))
            return;

        // Suspends the bar's group change notifications while groups are cleared and refilled; the
        // finally block makes sure EndUpdate runs even if building throws.
        _navBarControl.BeginUpdate();

        try
        {
            _navBarControl.Groups.Clear();

            // Groups are collected first and added with one AddRange call, so groups with no
            // clickable items never reach the bar.
            var addedGroups = new List<INavBarGroup>();

            foreach (var g in SynchManager.TopItems.OfType<MenuSourceGroup>())
            {
                var group = _navBarControl.CreateGroup();
                group.Icon = g.Icon;
                group.Caption = g.Caption;

                foreach (var item in g.Items)
                {
                    if (item.GetIsClickable())
                    {
                        var barItem = _navBarControl.CreateItem();
                        barItem.Icon = item.Icon;
                        barItem.Caption = item.Caption;
                        // The foreach variable is a fresh variable on each iteration, so each bar
                        // item's handler executes its own source item.
                        barItem.Click += (s, e) =>
                        {
                            ItemExecutor?.Invoke(item);
                        };
                        SynchManager.SynchButton(item, barItem);

                        group.Items.Add(barItem);
                    }
                }

                if (group.Items.Count > 0)
                    addedGroups.Add(group);
            }

            _navBarControl.Groups.AddRange(addedGroups);
        }
        finally
        {
            _navBarControl.EndUpdate();
        }
    }
}
