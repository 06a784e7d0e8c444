/*
 * Tests the Blazor window stack by registering windows with an app context's window manager and
 * rendering the app component straight into render-tree frames. The first test counts per-window
 * wrappers and hidden ones. The others check Escape handling, single-shot closing and timed toast
 * removal. The static constructor initializes the process-wide platform before any test runs. Add
 * wires each window to a section controller, puts it in a container registered with the manager,
 * and only then sets its visibility.
 */
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Controls;
using FenraNix.UI.Runtime;
using FenraNix.UI.Windows;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Rendering;
using Xunit;

namespace FenraNix.UI.BlazorForms.Tests;

public class WindowStackTests
{
    /// <summary>
    /// A section controller whose members do nothing and return completed tasks; it only carries
    /// the app context passed to Add.
    /// </summary>
    private sealed class Section : ISectionController
    {
        public Section(UIAppContext appContext) => AppContext = appContext;
        public UIAppContext AppContext { get; }
        public Task<object> ExecuteLinkAsync(object link, object caller = null) => Task.FromResult<object>(null);
        public void RegisterToolTip(object control) { }
        public void RequestRefresh() { }
        public void RefreshRequestedFromBackground() { }
        public Task ShowExceptionAsync(Exception exception) => Task.CompletedTask;
    }
    private sealed class App : BlazorFormsApp
    {
        /// <summary>
        /// Calls the component's OnInitialized directly, with no renderer involved, then returns
        /// whatever UIAppContext.Current holds once that has run.
        /// </summary>
        public UIAppContext Start() { OnInitialized(); return UIAppContext.Current; }
        public RenderTreeFrame[] Render()
        {
            var builder = new RenderTreeBuilder();
            BuildRenderTree(builder);
            // The builder's frame buffer can be longer than the frames in use, so only the first
            // Count entries are copied out.
            return builder.GetFrames().Array.Take(builder.GetFrames().Count).ToArray();
        }
    }

    /// <summary>
    /// The platform is process-wide and another test class may already have initialized it, so
    /// Initialize runs only when it has not.
    /// </summary>
    static WindowStackTests()
    {
        if (!BlazorFormsPlatform.IsInitialized)
            ServerSideBlazorFormsPlatform.Initialize(_ => Task.CompletedTask);
    }

    /// <summary>
    /// The section controller is set before registration, and visibility is set last, once the
    /// window already sits in the manager's stack.
    /// </summary>
    private static T Add<T>(UIAppContext context, T window, bool visible = true) where T : BlazorWindow
    {
        ((IControlWithSectionController)window).SectionController = new Section(context);
        context.WindowManager.RegisterWindow(new WindowContainer(context, new UIWindowOptions()) { Content = window });
        window.IsVisible = visible;
        return window;
    }

    [Fact]
    public void WindowsBelowTheTopmostVisibleWindowAreHidden_PopupsKeepTheirsShown()
    {
        var app = new App();
        var context = app.Start();
        Add(context, new BlazorInlineWindow());
        Add(context, new BlazorInlineWindow());
        Add(context, new BlazorPopupWindow());
        Add(context, new BlazorInlineWindow(), visible: false);

        // One wrapper per window, in stack order; hidden ones carry d-none.
        var wrappers = app.Render().Where(x => x.FrameType == RenderTreeFrameType.Element && x.ElementName == "div" && x.ElementKey is BlazorWindow).ToList();
        // Render is called again and builds a fresh tree; only class attributes whose value is
        // exactly "d-none" are counted.
        var hidden = app.Render().Where(x => x.FrameType == RenderTreeFrameType.Attribute && x.AttributeName == "class" && Equals(x.AttributeValue, "d-none")).Count();
        Assert.Equal(4, wrappers.Count);
        // The first window lies under the second; the popup shows over the second; the invisible last one is hidden.
        Assert.Equal(2, hidden);
    }

    [Fact]
    public void Escape_ClosesOnlyWhenAnotherWindowRemains_CloseRunsOnce()
    {
        // A context made directly with a null argument, so the window manager is used without any
        // app component or renderer.
        var context = new BlazorFormsAppContext(null);
        var first = Add(context, new BlazorInlineWindow());
        var clicks = 0;
        first.CloseButtonClicked += (s, e) => clicks++;
        // With one registered window, Escape is not handled; the count of 1 checked later shows it
        // raised no close click either.
        Assert.False(first.ProcessHotkey(UIKey.Escape));

        var second = Add(context, new BlazorInlineWindow());
        // Once a second window exists, Escape on the first is handled and raises
        // CloseButtonClicked exactly once.
        Assert.True(first.ProcessHotkey(UIKey.Escape));
        Assert.Equal(1, clicks);

        var events = new List<string>();
        second.Show();
        second.Deactivated += (s, e) => events.Add("Deactivated");
        second.Closed += (s, e) => events.Add("Closed");
        second.Close();
        // The repeated Close must change nothing: the events list still holds a single Deactivated
        // followed by a single Closed.
        second.Close();
        Assert.Equal(new[] { "Deactivated", "Closed" }, events);
        Assert.True(second.IsClosed);
        Assert.Single(context.WindowManager.Windows);
    }

    [Fact]
    public async Task Toasts_ShowInOrderAndLeaveAfterTheirTime()
    {
        var toasts = new BlazorToastContainer();
        // Messages is non-public and read by reflection; the test keeps this one list instance and
        // watches later additions and removals through it.
        var messages = (List<UIMessage>)typeof(BlazorToastContainer).GetProperty("Messages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(toasts)!;
        var saved = new UIMessage(UIMessageType.Success, "Saved");
        var failed = new UIMessage(UIMessageType.Error, "Failed");
        toasts.ShowMessage(saved);
        // Apart, so that their removals (on pool threads here, with no renderer's dispatcher) do
        // not race on the list.
        await Task.Delay(500);
        toasts.ShowMessage(failed);
        Assert.Equal(new[] { saved, failed }, messages);
        // Each leaves 3 s after it came; the timers may run late on a busy machine.
        for (var i = 0; i < 100 && messages.Count > 0; i++)
            await Task.Delay(100);
        // The polling above waits at most about 100 × 100 ms, roughly 10 s, for both messages to
        // go.
        Assert.Empty(messages);
    }
}
