using System.Reflection;
using System.Text.RegularExpressions;
using FenraNix.UI.Adapters;
using FenraNix.UI.BlazorForms.Controls;
using FenraNix.UI.BlazorForms.Controls.Views;
using FenraNix.UI.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.HtmlRendering.Infrastructure;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web.HtmlRendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class SchedulerControlTests
{
    // The browser side: keeps the scheduler's script calls.
    private sealed class Browser : IJSRuntime
    {
        public readonly List<(string Name, object[] Args)> Calls = new();
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
        {
            lock (Calls)
                Calls.Add((identifier, args));
            return default;
        }
    }
    // Renders as the browser's circuit does: the controls get their after-render calls, which a
    // static render leaves out.
    private sealed class Page(IServiceProvider services) : StaticHtmlRenderer(services, NullLoggerFactory.Instance)
    {
        protected override Task UpdateDisplayAsync(in RenderBatch renderBatch) => Task.CompletedTask;
    }
    private sealed class Host : ComponentBase
    {
        [Parameter] public WebControl Control { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder) => new DynamicRenderTreeBuilder(builder).AddWebControl(Control);
    }

    // Monday 2 March 2026 to Sunday 8 March: a meeting on Tuesday and a trip from Saturday into the next week.
    private static readonly DateTime Monday = new(2026, 3, 2);
    private static long Minutes(DateTime date) => (long)(date - DateTime.MinValue).TotalMinutes;
    private static readonly List<SchedulerDataItem> Items = new()
    {
        new() { Id = 1, Item = "meeting", Subject = "Meeting", Start = Monday.AddDays(1).AddHours(9), End = Monday.AddDays(1).AddHours(10) },
        new() { Id = 2, Item = "trip", Subject = "Trip", Start = Monday.AddDays(5).AddHours(12), End = Monday.AddDays(8).AddHours(12) },
    };

    private static async Task<(SchedulerControl, Page, HtmlRootComponent, Browser)> Show(List<SchedulerDataItem> items, bool sourceFirst = false)
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
        var scheduler = (SchedulerControl)BlazorFormsPlatform.Instance.ControlFactory.CreateSchedulerControl();
        scheduler.Interval = new DateTimeRangeValue(Monday, Monday.AddDays(6));
        var browser = new Browser();
        var renderer = new Page(new ServiceCollection().AddSingleton<IJSRuntime>(browser).BuildServiceProvider());
        var source = new SchedulerDataSourceAdapter(items);
        // As a view model's constructor does: the items are loaded before the control is shown
        // (the same source set again below loads nothing).
        if (sourceFirst)
            scheduler.DataSourceAdapter = source;
        for (var i = 0; i < 250 && (bool)typeof(SchedulerControl).GetField("_isLoading", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(scheduler)!; i++)
            await Task.Delay(20);
        var root = await renderer.Dispatcher.InvokeAsync(async () =>
        {
            var root = renderer.BeginRenderingComponent(typeof(Host), ParameterView.FromDictionary(new Dictionary<string, object> { ["Control"] = scheduler }));
            await root.QuiescenceTask;
            scheduler.DataSourceAdapter = source;
            return root;
        });
        await Rebuilt(browser, 1);
        return (scheduler, renderer, root, browser);
    }
    // Waits for the count-th placing of the items by the script, after their render.
    private static async Task Rebuilt(Browser browser, int count)
    {
        for (var i = 0; i < 250 && browser.Calls.Count(x => x.Name == "FenraNix.Scheduler.rebuildItems") < count; i++)
            await Task.Delay(20);
        Assert.Equal(count, browser.Calls.Count(x => x.Name == "FenraNix.Scheduler.rebuildItems"));
    }
    // The items of the container: subject, start and end minutes and the cut marks.
    private static List<string> ItemsIn(string html, string container)
    {
        var part = html.Substring(html.IndexOf($"class=\"fnx-SchedulerControl-{container}\"", StringComparison.Ordinal));
        part = part.Substring(0, part.IndexOf("</div></div>", StringComparison.Ordinal) + 6);
        return Regex.Matches(part, "<div class=\"fnx-SchedulerControl-Item\"([^>]*)><h5>([^<]*)</h5>").Select(m =>
            m.Groups[2].Value + " " + Regex.Match(m.Groups[1].Value, "start=\"(\\d+)\" end=\"(\\d+)\"").Result("$1-$2") +
            (m.Groups[1].Value.Contains("before-start") ? " before" : "") + (m.Groups[1].Value.Contains("after-end") ? " after" : "")).ToList();
    }

    [Fact]
    public async Task TwoItemsOfTheSource_AreShownInTheDaysAndTheMonthView()
    {
        var (scheduler, renderer, root, browser) = await Show(Items);
        var html = await renderer.Dispatcher.InvokeAsync(root.ToHtmlString);

        // Days view: the meeting on the hours of Tuesday, the trip in the all-day row, cut at Monday 9 March.
        Assert.Equal(new[] { $"Meeting {Minutes(Items[0].Start)}-{Minutes(Items[0].End)}" }, ItemsIn(html, "View-Content-Items"));
        Assert.Equal(new[] { $"Trip {Minutes(Items[1].Start)}-{Minutes(Monday.AddDays(7))} after" }, ItemsIn(html, "View-AllDay-Items"));
        Assert.Equal(7, Regex.Matches(html, "<span>[^<]*</span><span>\\d\\d [^<]*</span>").Count);
        Assert.Equal("FenraNix.Scheduler.init", browser.Calls[0].Name);

        await renderer.Dispatcher.InvokeAsync(() => scheduler.ViewType = SchedulerViewType.Month);
        await Rebuilt(browser, 2);
        html = await renderer.Dispatcher.InvokeAsync(root.ToHtmlString);

        // Month view: both on the days of March's weeks (23 February to 5 April), the trip in two
        // pieces, one a week; the script gets the one pair of grid and items.
        Assert.Equal(new[]
        {
            $"Meeting {Minutes(Items[0].Start)}-{Minutes(Items[0].End)}",
            $"Trip {Minutes(Items[1].Start)}-{Minutes(Monday.AddDays(7))} after",
            $"Trip {Minutes(Monday.AddDays(7))}-{Minutes(Items[1].End)} before",
        }, ItemsIn(html, "View-Content-Items"));
        Assert.Equal(42, Regex.Matches(html, "<td start=").Count);
        // Both pieces of the trip are laid in lanes as month items, not placed as timed ones.
        Assert.DoesNotContain("margin-start", html);
        Assert.Null(browser.Calls.Last().Args[2]);
    }

    [Fact]
    public async Task ItemsOfASourceSetBeforeTheFirstRender_AreShownAndPlacedOverTheRenderedElements()
    {
        var (_, renderer, root, browser) = await Show(Items, sourceFirst: true);
        var html = await renderer.Dispatcher.InvokeAsync(root.ToHtmlString);

        Assert.Equal(new[] { $"Meeting {Minutes(Items[0].Start)}-{Minutes(Items[0].End)}" }, ItemsIn(html, "View-Content-Items"));
        Assert.Equal(new[] { $"Trip {Minutes(Items[1].Start)}-{Minutes(Monday.AddDays(7))} after" }, ItemsIn(html, "View-AllDay-Items"));
        // The script gets the grids and item containers rendered, not empty references.
        Assert.All(browser.Calls.Single(x => x.Name == "FenraNix.Scheduler.rebuildItems").Args, x => Assert.NotNull(((ElementReference)x).Id));
    }

    [Fact]
    public async Task RefreshAwaitedWhileARenderIsHeld_EndsWhenTheSchedulerIsDisposed()
    {
        var (scheduler, renderer, _, _) = await Show(Items);
        var refresh = await renderer.Dispatcher.InvokeAsync<Task>(() =>
        {
            scheduler.BeginUpdate();
            return scheduler.RefreshAsync();
        });
        Assert.False(refresh.IsCompleted);

        await renderer.DisposeAsync();

        Assert.Same(refresh, await Task.WhenAny(refresh, Task.Delay(5000)));
    }

    [Fact]
    public async Task ItemMovedInTheBrowser_ReachesTheHandlerAsItsChanges_AndIsShownMoved()
    {
        var items = Items.Select(x => new SchedulerDataItem { Id = x.Id, Item = x.Item, Subject = x.Subject, Start = x.Start, End = x.End }).ToList();
        var (scheduler, renderer, root, browser) = await Show(items);
        var changes = new List<UIItemChanges>();
        scheduler.ItemUpdated += (_, e) =>
        {
            changes.Add(e.Changes);
            var item = items.Single(x => x.Item == e.Item);
            item.Start = (DateTime)e.Changes["Start"];
            item.End = (DateTime)e.Changes["End"];
        };
        var script = typeof(SchedulerControl).GetNestedType("ScriptObject", BindingFlags.NonPublic)!;
        Task<bool> Move(int index, DateTime start) => renderer.Dispatcher.InvokeAsync(() => (Task<bool>)script.GetMethod("OnItemUpdatedAsync")!
            .Invoke(Activator.CreateInstance(script, scheduler), new object[] { null, index, (int)Minutes(start), (int)Minutes(start.AddHours(1)) })!);

        // The meeting (the first item laid out) dragged to Wednesday 14:00; its resource stays.
        Assert.True(await Move(1, Monday.AddDays(2).AddHours(14)));
        var moved = Assert.Single(changes);
        Assert.Equal(new[] { "Start", "End" }, moved.Keys);
        await Rebuilt(browser, 2);
        Assert.Equal(new[] { $"Meeting {Minutes(Monday.AddDays(2).AddHours(14))}-{Minutes(Monday.AddDays(2).AddHours(15))}" },
            ItemsIn(await renderer.Dispatcher.InvokeAsync(root.ToHtmlString), "View-Content-Items"));

        // Dropped where it is: no change, no event.
        Assert.False(await Move(1, Monday.AddDays(2).AddHours(14)));
        Assert.Single(changes);
    }
}
