/*
 * Tests the dock workspace by driving it the way the browser script does. Reflection creates its
 * nested ScriptObject and calls that object's methods with page and container ids, which are also
 * read by reflection. Layout is assigned or read back as a DockLayoutModel tree. Containers
 * flattens that tree into (page ids, size) pairs so whole layouts can be compared in one
 * assertion. Workspace initializes the platform when needed before asking its factory for the
 * control.
 */
using System.Reflection;
using FenraNix.UI.BlazorForms.Controls.Panels;
using FenraNix.UI.Components.States;
using FenraNix.UI.Controls.Panels;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class WorkspaceControlTests
{
    /// <summary>
    /// Pages are added in the order given, so Pages[0] is the first id passed.
    /// </summary>
    private static WorkspaceControl Workspace(params string[] pageIds)
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var workspace = (WorkspaceControl)BlazorFormsPlatform.Instance.ControlFactory.CreateDockPagesControl();
        foreach (var id in pageIds)
            workspace.Pages.Add(workspace.CreatePage(id));
        return workspace;
    }
    // The containers of a saved layout, in order: their page ids and their share of the width.
    private static List<(string Pages, double? Size)> Containers(DockLayoutModel layout, double? size = null) =>
        layout.Pages.Count > 0
            ? new List<(string, double?)> { (string.Join(",", layout.Pages), size ?? layout.Size) }
            : layout.Children.SelectMany(x => Containers(x, layout.Children.Count > 1 ? x.Size : size)).ToList();
    // The browser's reports, as the workspace script sends them.
    private static void Script(WorkspaceControl workspace, string method, params object[] args)
    {
        // A fresh ScriptObject is built for each call, with the workspace as its only constructor
        // argument.
        var type = typeof(WorkspaceControl).GetNestedType("ScriptObject", BindingFlags.NonPublic)!;
        type.GetMethod(method)!.Invoke(Activator.CreateInstance(type, workspace), args);
    }
    /// <summary>
    /// LocalPageId is the page's own id as the script reports it, read from the page's runtime
    /// type.
    /// </summary>
    private static int LocalId(IDockElement page) => (int)page.GetType().GetProperty("LocalPageId")!.GetValue(page)!;
    /// <summary>
    /// A page's container id is the LocalId of its Owner; these ids are the move targets and the
    /// parts of splitter names.
    /// </summary>
    private static int ContainerId(IDockElement page)
    {
        var owner = page.GetType().GetProperty("Owner")!.GetValue(page)!;
        return (int)owner.GetType().GetProperty("LocalId")!.GetValue(owner)!;
    }

    [Fact]
    public void RestoredLayout_PlacesThePages_AndIsSavedAgain()
    {
        var workspace = Workspace("a", "b", "c", "d");
        workspace.Layout = new DockLayoutModel
        {
            ActivePage = "c",
            Children =
            {
                new DockLayoutModel { Size = 0.25, Pages = { "b", "gone" } },
                new DockLayoutModel { Size = 0.75, Pages = { "c", "a" } },
            }
        };

        // A page id the workspace lacks is skipped; a page the layout leaves out joins the first container.
        Assert.Equal("c", workspace.ActivePage.Id);
        // Reading Layout back gives a model of what was applied, not the one assigned: "gone" is
        // dropped and "d" is appended.
        var saved = (DockLayoutModel)workspace.Layout;
        // Worked: the first container's "b,gone" loses "gone" and gains the unplaced "d", giving
        // "b,d" at 0.25, while "c,a" keeps 0.75.
        Assert.Equal(new[] { ("b,d", (double?)0.25), ("c,a", 0.75) }, Containers(saved));
        Assert.Equal("c", saved.ActivePage);
    }

    [Fact]
    public void PageDroppedAtAnEdge_GetsAContainerBesideIt_AndTheEmptiedContainerGoes()
    {
        var workspace = Workspace("a", "b");
        var (a, b) = (workspace.Pages[0], workspace.Pages[1]);

        // Moving b to an edge of a's container splits the width evenly into two containers, and
        // the moved page becomes active.
        Script(workspace, "OnPageMoved", LocalId(b), ContainerId(a), 3);
        Assert.Equal(new[] { ("a", (double?)0.5), ("b", 0.5) }, Containers((DockLayoutModel)workspace.Layout));
        Assert.Same(b, workspace.ActivePage);

        // Splitter "a-b" drags a to a tenth: the pair keeps its whole share.
        Script(workspace, "OnGroupResize", ContainerId(a) + "-" + ContainerId(b), 0.1, 0.9);
        // The shares given, 0.1 and 0.9, add up to the pair's whole share of 1.0, and they are
        // stored as given.
        Assert.Equal(new[] { ("a", (double?)0.1), ("b", 0.9) }, Containers((DockLayoutModel)workspace.Layout));

        // Reordering b before a puts both in one container; the emptied one is removed, and the
        // one left reports a size of 1.
        Script(workspace, "OnPageReordered", LocalId(b), LocalId(a));
        Assert.Equal(new[] { ("b,a", (double?)1) }, Containers((DockLayoutModel)workspace.Layout));
    }

    [Fact]
    public void PageDroppedAtTheTopEdge_LandsAboveItsTarget()
    {
        var workspace = Workspace("a", "b");
        var (a, b) = (workspace.Pages[0], workspace.Pages[1]);

        // 2: the top edge, across the side-by-side split of the root.
        Script(workspace, "OnPageMoved", LocalId(b), ContainerId(a), 2);
        // Only the page order is checked here, not the sizes.
        Assert.Equal(new[] { "b", "a" }, Containers((DockLayoutModel)workspace.Layout).Select(x => x.Pages));
    }
}
