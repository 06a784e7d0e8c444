/*
 * Tests MenuControl and PopupMenuScreen: which groups and items a rebuild shows, and that a click
 * passes its own source item to ItemExecutor. They also cover how a popup menu goes down into
 * groups and back by its crumb trail, and how a context menu shown through the app context opens
 * one popup window and runs the chosen action only after that window closes. Items are read from
 * the menu's private NavBarControl, and clicks are made by calling an item's OnClick.
 */
using System.Reflection;
using FenraNix.UI.BlazorForms.Controls.Menus;
using FenraNix.UI.BlazorForms.Controls.Navigators;
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Controls.Navigations;
using FenraNix.UI.Windows;
using Xunit;

// The platform is one per process and its view resolver holds the view it is building, so the
// tests that build views run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenraNix.UI.BlazorForms.Tests;

public class MenuTests
{
    /// <summary>
    /// Reads the private navigation bar the menu is built into; the tests check its groups and
    /// items, not rendered HTML.
    /// </summary>
    private static NavBarControl NavBar(MenuControl menu) =>
        (NavBarControl)typeof(MenuControl).GetField("_navBarControl", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(menu)!;
    /// <summary>
    /// Finds the one item with this caption across all groups and clicks it; no match, or more than
    /// one, throws.
    /// </summary>
    private static void Click(MenuControl menu, string caption) =>
        ((NavBarControl.Item)NavBar(menu).Groups.SelectMany(x => x.Items).Single(x => x.Caption == caption)).OnClick();

    [Fact]
    public async Task ContextMenu_ShowsItsItemsInAPopup_AndAChosenItemRunsAfterThePopupCloses()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var context = BlazorFormsPlatform.Instance.InitializeAppContext();
        var closedWhenRun = false;
        BlazorWindow popup = null;
        // The returned task stays open while the popup is shown. The Save action reads popup when
        // it runs, so it records whether the popup was already closed by then.
        var shown = context.ShowContextMenuAsync(null, new List<MenuSourceItem>
        {
            new MenuSourceButton("Print", null, () => { }),
            new MenuSourceButton("Save", null, () => closedWhenRun = popup.IsClosed),
        }, "Actions");

        // A failure while showing surfaces here at once, instead of only when the task is awaited
        // after the click.
        if (shown.IsFaulted) throw shown.Exception;
        var window = (WindowContainer)Assert.Single(context.WindowManager.Windows);
        var screen = Assert.IsType<PopupMenuScreen>(window.ViewModel);
        // popup is set before the click so that the Save action can read it.
        popup = (BlazorWindow)window.Window;
        Click(screen.Menu, "Save");

        // Once shown completes, closedWhenRun tells whether the item ran after the popup closed,
        // and the window list must be empty again.
        await shown;
        Assert.True(closedWhenRun);
        Assert.Empty(context.WindowManager.Windows);
    }

    [Fact]
    public void Menu_ShowsGroupsOfTheirClickableItems_AndAClickRunsItsOwnItem()
    {
        var open = new MenuSourceButton("Open", null, () => { });
        var close = new MenuSourceButton("Close", null, () => { });
        var hidden = new MenuSourceButton("Hidden", null, () => { }) { IsVisible = false };
        var menu = new MenuControl();
        MenuSourceItem executed = null;
        // ItemExecutor receives the source item of the clicked entry; the test keeps it to check
        // that it is the same object.
        menu.ItemExecutor = x => executed = x;

        // The Empty group holds only an invisible button, so it must be dropped, just like the
        // hidden item of File.
        menu.Rebuild(new List<MenuSourceGroup>
        {
            new MenuSourceGroup("File", new List<MenuSourceItem> { open, hidden, close }),
            new MenuSourceGroup("Empty", new List<MenuSourceItem> { new MenuSourceButton("Gone", null, () => { }) { IsVisible = false } }),
        });

        // The group of hidden items is left out, and so is the hidden item.
        var group = Assert.Single(NavBar(menu).Groups);
        Assert.Equal("File", group.Caption);
        Assert.Equal(new[] { "Open", "Close" }, group.Items.Select(x => x.Caption));

        Click(menu, "Open");
        Assert.Same(open, executed);
    }

    [Fact]
    public void PopupMenu_GoesDownIntoGroups_AndItsCrumbsLeadBack()
    {
        var save = new MenuSourceButton("Save", null, () => { });
        var export = new MenuSourceGroup("Export", new List<MenuSourceItem> { save });
        var file = new MenuSourceGroup("File", new List<MenuSourceItem> { export });
        var screen = new PopupMenuScreen(new List<MenuSourceItem> { file }, "Menu");
        // Path holds tuples whose first element is the crumb's caption; the first crumb is the
        // popup's title, "Menu".
        string[] Trail() => screen.Path.Select(x => x.Item1).ToArray();
        // Crumb links are resolved through ILinkResolver into UIActions. The calls below don't
        // await the action, and the trail is checked straight after them.
        Task Follow(object link) => ((UIAction)((ILinkResolver)screen).Resolve(link)).InvokeAsync();

        Click(screen.Menu, "File");
        Click(screen.Menu, "Export");
        Assert.Equal(new[] { "Menu", "File", "Export" }, Trail());
        Assert.Equal("Save", Assert.Single(NavBar(screen.Menu).Groups.SelectMany(x => x.Items)).Caption);

        // A crumb of the trail cuts what lies after it; the root crumb goes back to the top.
        Follow(file);
        Assert.Equal(new[] { "Menu", "File" }, Trail());
        Assert.Equal("Export", Assert.Single(NavBar(screen.Menu).Groups.SelectMany(x => x.Items)).Caption);
        // The string "Root" is the link of the top crumb.
        Follow("Root");
        Assert.Equal(new[] { "Menu" }, Trail());
        Assert.Equal("File", Assert.Single(NavBar(screen.Menu).Groups.SelectMany(x => x.Items)).Caption);
        // A link that matches no crumb resolves to null.
        Assert.Null(((ILinkResolver)screen).Resolve("elsewhere"));
    }

    [Fact]
    public void Menu_RebuiltWithNoItems_IsCleared()
    {
        var menu = new MenuControl();
        menu.Rebuild(new List<MenuSourceGroup> { new MenuSourceGroup("File", new List<MenuSourceItem> { new MenuSourceButton("Open", null, () => { }) }) });

        // The cast picks the Rebuild overload that takes items, and null must clear every group.
        menu.Rebuild((IList<MenuSourceItem>)null);
        Assert.Empty(NavBar(menu).Groups);
    }
}
