/*
 * Tests BlazorGridControl's paging, grouping, row focus, data source replacement and recovery
 * after a failed rebuild, as well as the binding of a view model's list. Columns come from Col
 * descriptors that read an Item record. The rows the grid computed are read back from its private
 * _currentViewRows field, each row exposing RowData, Index and GroupText. Private members and the
 * OnGoToPage handler are reached by reflection, so renaming them in the control breaks these
 * tests.
 */
using System.Reflection;
using FenraNix.UI.Annotations;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Lists;
using FenraNix.UI.Runtime;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class GridControlTests
{
    private sealed record Item(int No, string Group);
    /// <summary>
    /// A read-only column: values come from the given delegate, writes are refused and ignored, and
    /// a cell's caption is its value's ToString.
    /// </summary>
    private sealed class Col(string name, Func<Item, object> get) : IColumnDescriptor
    {
        public Type Type => typeof(object);
        public string Name => name;
        public UIColumnDisplayType DisplayType => default;
        public IList<Attribute> Attributes { get; } = new List<Attribute>();
        public IRemoteColumnDescriptor Remote => null;
        public ICustomItemTypeColumnsDescriptorProvider CustomColumnProvider => null;
        public void PrepareContext(DataSourceContext context) { }
        public bool CanUse(DataSourceContext context) => true;
        public bool CanWrite(DataSourceContext context, object component) => false;
        public object GetValue(DataSourceContext context, object component) => get((Item)component);
        public void SetValue(DataSourceContext context, object component, object value) { }
        public void FillCell(DataSourceContext context, UICell cell) => cell.Caption = cell.Value?.ToString();
    }

    /// <summary>
    /// Looks for a non-public instance field first, then for a property. A field whose value is
    /// null also falls through to the property lookup, and a name matching neither throws a
    /// NullReferenceException.
    /// </summary>
    private static object Get(object o, string name) =>
        o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(o) ??
        o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!.GetValue(o);
    private static List<object> Rows(BlazorGridControl grid) => ((System.Collections.IEnumerable)Get(grid, "_currentViewRows")).Cast<object>().ToList();

    /// <summary>
    /// Two columns, No and Group. With grouped set, Group gets group index 0, while -1 leaves the
    /// grid ungrouped.
    /// </summary>
    private static BlazorGridControl Grid(int count, out IGridControlColumn no, out IGridControlColumn group, bool grouped = false)
    {
        var grid = new BlazorGridControl();
        grid.Columns.Add(no = grid.CreateColumn(new Col("No", x => x.No)));
        grid.Columns.Add(group = grid.CreateColumn(new Col("Group", x => x.Group)));
        group.GroupIndex = grouped ? 0 : -1;
        // Items 0..count-1, in groups of 30 ("g0", "g1", ...), in source order.
        grid.DataSource = new DataSourceAdapter(Enumerable.Range(0, count).Select(i => new Item(i, "g" + i / 30)).ToList());
        return grid;
    }

    public class Order
    {
        [UILayout(0, 0)] public string Customer { get; set; } = "Northwind";
        /// <summary>
        /// Get-only list of three entries, which the grid is expected to show as RowData in this
        /// order.
        /// </summary>
        [UILayout(1, 0)] public List<string> Lines { get; } = new() { "Chai", "Chang", "Aniseed Syrup" };
    }

    [Fact]
    public void ListOfTheViewModel_ReachesTheGridAsRows()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        BlazorFormsPlatform.Instance.InitializeAppContext();
        // The view engine binds the list to the grid the platform made for it.
        var order = new Order();
        var manager = new DynamicViewManager(null) { Source = order };
        var grid = manager.Root.View.Controls.Select(x => x.Control).OfType<BlazorGridControl>().Single();
        // Each row's RowData is the list's string itself, compared in order.
        Assert.Equal(order.Lines, Rows(grid).Select(x => Get(x, "RowData")));
    }

    [Fact]
    public void PagesHoldFiftyRows_TheLastOnlyTheRest()
    {
        // 120 items at 50 per page give pages of 50, 50 and 20, so PageCount is 3 and the first
        // page holds 50 rows.
        var grid = Grid(120, out _, out _);
        var page = Get(grid, "_currentPage");
        Assert.Equal(3, Get(page, "PageCount"));
        Assert.Equal(50, Rows(grid).Count);

        // OnGoToPage takes a zero-based index: 2 is the third page, which starts at item 100 and
        // holds the remaining 20 rows.
        typeof(BlazorGridControl).GetMethod("OnGoToPage", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(grid, new object[] { 2 });
        var rows = Rows(grid);
        Assert.Equal(20, rows.Count);
        Assert.Equal(100, Get(rows[0], "Index"));
        // The focus moves onto the new page.
        Assert.Same(Get(rows[0], "RowData"), grid.FocusedItem);
    }

    [Fact]
    public void SortIndexLeavesTheSourceOrder()
    {
        var grid = Grid(10, out var no, out _);
        // A descending sort on No is set, yet after RefreshItems the rows' Index values are still
        // 0 through 9, the source order.
        no.GetType().GetProperty("SortIndex")!.SetValue(no, 0);
        no.GetType().GetProperty("SortDescending")!.SetValue(no, true);
        grid.RefreshItems();
        Assert.Equal(Enumerable.Range(0, 10), Rows(grid).Select(x => (int)Get(x, "Index")));
    }

    [Fact]
    public void GroupHeaderOpensEachGroupAndEveryPage()
    {
        // Grouped by Group, the 120 items form g0 to g3, with 30 items each.
        var grid = Grid(120, out _, out _, grouped: true);
        var rows = Rows(grid);
        // Groups of 30 on a page of 50: headers at rows 0 (g0) and 30 (g1) only.
        var headers = rows.Select((x, i) => (i, Text: (string)Get(x, "GroupText"))).Where(x => x.Text != null).ToList();
        // Only a row that opens a group carries GroupText; every other row has null there.
        Assert.Equal(new[] { (0, "g0"), (30, "g1") }, headers);

        // Page 2 starts inside g1, whose header is repeated at its top.
        typeof(BlazorGridControl).GetMethod("OnGoToPage", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(grid, new object[] { 1 });
        // Page index 1 starts at item 50, the 21st item of g1 (items 30 to 59), so its first row
        // repeats the g1 header.
        Assert.Equal("g1", Get(Rows(grid)[0], "GroupText"));
    }

    [Fact]
    public void ClickedRow_RendersAsTheFocusedOne()
    {
        // The rows the grid renders (those with a click handler): their class and click handler.
        List<(object Class, object Click)> Render(BlazorGridControl grid)
        {
            // Builds the grid's render tree and scans its frames. The attribute frames right after
            // a tr element belong to it, so TakeWhile stops at the first frame that isn't an
            // attribute.
            var builder = new RenderTreeBuilder();
            grid.BuildRenderTree(builder);
            var frames = builder.GetFrames().Array.Take(builder.GetFrames().Count).ToList();
            return frames.Select((x, i) => frames.Skip(i + 1).TakeWhile(f => f.FrameType == RenderTreeFrameType.Attribute).ToList())
                .Where((a, i) => frames[i].ElementName == "tr" && a.Any(f => f.AttributeName == "onclick"))
                .Select(a => (a.FirstOrDefault(f => f.AttributeName == "class").AttributeValue, a.First(f => f.AttributeName == "onclick").AttributeValue)).ToList();
        }

        // A click on the second of three rows must leave only that row with table-active; the
        // other rows render no class.
        var grid = Grid(3, out _, out _);
        ((Action<MouseEventArgs>)Render(grid)[1].Click)(new MouseEventArgs());
        Assert.Equal(new object[] { null, "table-active", null }, Render(grid).Select(x => x.Class));
    }

    [Fact]
    public void NewDataSource_LetsGoOfTheOldAdapter()
    {
        var grid = Grid(3, out _, out _);
        var old = (DataSourceAdapter)grid.DataSource;
        // Replacing the source must leave the old adapter's Refreshed and Reset delegate fields
        // null, so the old adapter no longer refers to the grid.
        grid.DataSource = new DataSourceAdapter(new List<Item>());
        Assert.Null(typeof(DataSourceAdapter).GetField("Refreshed", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(old));
        Assert.Null(typeof(DataSourceAdapter).GetField("Reset", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(old));
    }

    [Fact]
    public void FailedRebuild_LeavesLaterRefreshesWorking()
    {
        var fail = true;
        var grid = new BlazorGridControl();
        // The No column throws while fail is true, so the rebuild that follows setting DataSource
        // fails inside the grid without reaching the test.
        grid.Columns.Add(grid.CreateColumn(new Col("No", x => fail ? throw new InvalidOperationException() : x.No)));
        grid.DataSource = new DataSourceAdapter(Enumerable.Range(0, 3).Select(i => new Item(i, "g")).ToList());

        fail = false;
        // With the flag cleared, RefreshItems must rebuild all three rows.
        grid.RefreshItems();
        Assert.Equal(3, Rows(grid).Count);
    }
}
