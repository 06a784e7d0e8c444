/*
 * Exercises per-thread app contexts and the command and execution-plan runtime against an
 * in-memory platform. TestPlatform keeps one TestAppContext per thread in a thread-static field
 * and remembers the first one registered as the fallback for posting. OnThread runs each scenario
 * on a new thread, so that field starts empty there. TestAppContext answers file dialogs with
 * strings prefixed by its own name and logs confirmations, so a test can see which context served
 * a UIManager call. The plan tests drive ExecutionPlan directly and check step order, progress,
 * cancellation, failure and synchronization-context use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Threading;
using FenraNix.UI.Windows;
using Xunit;

namespace FenraNix.UI.Tests;

public class RuntimeTests
{
    private class TestPlatform : UIPlatform
    {
        /// <summary>
        /// Thread-static, so each thread sees only the context it registered; a new thread starts
        /// with null here.
        /// </summary>
        [ThreadStatic] private static TestAppContext s_current;
        /// <summary>
        /// Set by the first Register of the whole run and never reset, so tests compare against
        /// this field rather than a context name.
        /// </summary>
        public static TestAppContext Main;
        /// <summary>
        /// One shared instance for all tests; its Messages list grows across them, so assertions on
        /// it use Contains.
        /// </summary>
        public static readonly TestPlatform Default = Create();
        public readonly List<string> Messages = new List<string>();

        public override UIPlatformKind Kind => UIPlatformKind.WinForms;
        public override string Name => "Test";

        private static TestPlatform Create()
        {
            var platform = new TestPlatform();
            platform.OnInitialize();
            return platform;
        }
        /// <summary>
        /// Makes a new context current on the calling thread and, only the first time, also makes
        /// it Main.
        /// </summary>
        public static TestAppContext Register(string name)
        {
            s_current = new TestAppContext(Default, name);
            if (Main == null)
                Main = s_current;
            return s_current;
        }
        /// <summary>
        /// A thread's own context wins; only a post request falls back to Main, so Current is null
        /// on an unregistered thread while CurrentForPost is Main.
        /// </summary>
        protected override UIAppContext GetCurrentAppContext(bool forPost) => s_current ?? (forPost ? Main : null);
        /// <summary>
        /// Writes the thread-static field, so the context becomes current on whichever thread runs
        /// this.
        /// </summary>
        protected override void EnsureAppContext(UIAppContext appContext) => s_current = (TestAppContext)appContext;
        protected override ControlFactory CreateControlFactory() => new ControlFactory();
        protected override ControlManager CreateControlManager() => null;
        /// <summary>
        /// Records the text of every message that reaches the default handler.
        /// </summary>
        protected override IMessageHandler CreateDefaultMessageHandler() => new Handler(this);

        private class Handler : IMessageHandler
        {
            private readonly TestPlatform _p;
            public Handler(TestPlatform p) => _p = p;
            public void HandleMessage(object context, UIMessage message) => _p.Messages.Add(message.Message);
        }
    }

    /// <summary>
    /// Its dialog overrides finish at once: confirmations are logged and answered with Answer, and
    /// file pickers return strings built from Name.
    /// </summary>
    private class TestAppContext : UIAppContext
    {
        public string Name { get; }
        public List<string> Calls { get; } = new List<string>();
        public bool? Answer { get; set; }

        /// <summary>
        /// A plain SynchronizationContext, whose Post queues work to the thread pool.
        /// </summary>
        public TestAppContext(UIPlatform platform, string name)
            : base(platform, new SynchronizationContext())
        {
            Name = name;
        }

        protected override Task ShowAsyncCore(IWindow window, UIWindowOptions options) => Task.CompletedTask;
        /// <summary>
        /// Logs "confirm " plus the text, so the command test can count how many questions were
        /// asked.
        /// </summary>
        protected override Task<bool?> ShowConfirmationAsyncCore(string message, bool isYesNoCancel) { Calls.Add("confirm " + message); return Task.FromResult(Answer); }
        protected override Task ShowContextMenuAsyncCore(object control, IList<MenuSourceItem> menuItems, string title) => Task.CompletedTask;
        protected override Task<bool> RequestFileSaveAsyncCore(UIFileSaveRequest request) => Task.FromResult(false);
        protected override Task<UIFileSource> RequestRequestFileSelectAsyncCore(UIFileSelectRequest request) => Task.FromResult<UIFileSource>(null);
        protected override Task<string> SelectNewFileAsyncCore(string filter, string fileName, string title) => Task.FromResult(Name + ":new:" + filter);
        /// <summary>
        /// For context A and filter "*.a" this returns "A:*.a", which the first test compares.
        /// </summary>
        protected override Task<string> SelectFileAsyncCore(string filter, string fileName, string title) => Task.FromResult(Name + ":" + filter);
        protected override Task<string[]> SelectFilesAsyncCore(string filter, string initialDirectory, string title) => Task.FromResult<string[]>(null);
        protected override Task<string> SelectDirectoryAsyncCore(string directory, string description) => Task.FromResult(Name + ":dir");
    }

    /// <summary>
    /// Runs func on a new thread, waits for it and returns its result, or rethrows its exception on
    /// the caller so Assert.Throws can see it.
    /// </summary>
    private static T OnThread<T>(Func<T> func)
    {
        var result = default(T);
        Exception error = null;
        // The exception must be caught inside the thread, because an unhandled exception on a raw
        // thread ends the process instead of failing the test.
        var thread = new Thread(() => { try { result = func(); } catch (Exception e) { error = e; } });
        thread.Start();
        thread.Join();
        return error == null ? result : throw error;
    }

    [Fact]
    public void EachThreadHasItsOwnAppContextAndUIManagerUsesIt()
    {
        var a = OnThread(() =>
        {
            var context = TestPlatform.Register("A");
            // UIManager takes no context argument: it uses the calling thread's current context,
            // so thread A's call is answered by context A.
            return (context, UIAppContext.Current, UIManager.SelectFileAsync("*.a").Result);
        });
        var b = OnThread(() =>
        {
            var context = TestPlatform.Register("B");
            return (context, UIAppContext.Current, UIManager.SelectFileAsync("*.b").Result);
        });

        Assert.Same(a.context, a.Item2);
        Assert.Same(b.context, b.Item2);
        Assert.NotSame(a.context, b.context);
        Assert.Equal("A:*.a", a.Item3);
        Assert.Equal("B:*.b", b.Item3);

        // A thread without a context has no current one and UIManager refuses to guess.
        var none = OnThread(() => (UIAppContext.Current, UIAppContext.CurrentForPost));
        Assert.Null(none.Item1);
        Assert.Same(TestPlatform.Main, none.Item2);
        // The exception comes from the call itself, before any task is returned, so OnThread
        // rethrows it here.
        Assert.Throws<InvalidOperationException>(() => OnThread<object>(() => UIManager.SelectDirectoryAsync()));
    }

    [Fact]
    public void PostRunsOnTheContextWithTheContextCurrent()
    {
        // The registering thread has ended before Post is called, yet the test expects target to
        // be current inside the callback.
        var target = OnThread(() => TestPlatform.Register("P"));
        var done = new TaskCompletionSource<UIAppContext>();

        OnThread(() =>
        {
            TestPlatform.Register("Q");
            // Posted from a thread where Q is current; the callback records what is current on the
            // thread it runs on.
            target.Post(() => done.SetResult(UIAppContext.Current));
            return 0;
        });

        // Waits at most five seconds for the pooled callback instead of blocking forever.
        Assert.True(done.Task.Wait(5000));
        Assert.Same(target, done.Task.Result);
    }

    [Fact]
    public void CommandResultsAreCarriedOutInOrderAndQuestionsGuardTheirFollowUp()
    {
        var log = OnThread(() =>
        {
            var context = TestPlatform.Register("C");
            var calls = new List<string>();
            // The follow-up lambda runs again on each execution, so every run asks a new question.
            var result = UICommand.Then(new UIAction(() => calls.Add("action")), () =>
            {
                calls.Add("then");
                return UICommand.Question("sure?", new UIAction(() => calls.Add("yes")));
            });

            // With Answer false the question's action is skipped: the log gets action and then,
            // but not yes.
            context.Answer = false;
            UIManager.ExecuteAsync(null, result).Wait();
            context.Answer = true;
            // With Answer true the second run adds action, then and yes, so the log ends with five
            // entries after two confirmations.
            UIManager.ExecuteAsync(null, result).Wait();
            // The test expects this message to reach the platform's default handler, which records
            // its text.
            UIManager.ExecuteAsync(null, UICommand.Message(UIMessageType.Information, "hello")).Wait();
            return (calls, context.Calls);
        });

        Assert.Equal(new[] { "action", "then", "action", "then", "yes" }, log.calls);
        Assert.Equal(new[] { "confirm sure?", "confirm sure?" }, log.Item2);
        Assert.Contains("hello", TestPlatform.Default.Messages);
    }

    [Fact]
    public async Task PlanRunsStepsInOrderWithProgress()
    {
        var plan = new ExecutionPlan();
        var ran = new List<string>();
        var stepProgress = new List<(int, object)>();
        plan.Steps.Add("one", () => ran.Add("one"));
        var two = plan.Steps.Add("two", (progress, token) =>
        {
            // The values 2 and 1 come out as 50 on the step's ProgressChanged, with "half" as
            // UserState.
            progress("half", 2, 1);
            ran.Add("two");
        });
        two.ProgressChanged += (s, e) => stepProgress.Add((e.ProgressPercentage, e.UserState));
        var planProgress = new List<(int, object)>();
        // The plan reports progress as each step starts, with the step itself as UserState.
        plan.ProgressChanged += (s, e) => planProgress.Add((e.ProgressPercentage, e.UserState));
        var completed = 0;
        plan.Completed += (s, e) => completed++;

        Assert.True(plan.CanTrackProgress);
        await plan.ExecuteAsync(null, CancellationToken.None);

        Assert.Equal(new[] { "one", "two" }, ran);
        // Of two steps, the first starts at 0 and the second at 5000.
        Assert.Equal(new[] { (0, (object)plan.Steps[0]), (5000, plan.Steps[1]) }, planProgress);
        Assert.Equal(new[] { (50, (object)"half") }, stepProgress);
        Assert.Equal(ExecutionStatus.RanToCompletion, plan.Status);
        Assert.Equal(1, completed);
    }

    [Fact]
    public async Task CancelledPlanStopsBeforeTheNextStepAndFailedPlanKeepsTheException()
    {
        var cts = new CancellationTokenSource();
        var plan = new ExecutionPlan();
        var ran = new List<string>();
        // Cancels from inside step one; step two is then not expected to run.
        plan.Steps.Add("one", () => { ran.Add("one"); cts.Cancel(); });
        plan.Steps.Add("two", () => ran.Add("two"));
        var completed = false;
        plan.Completed += (s, e) => completed = true;

        // Cancellation ends the plan with status Canceled and raises Completed; ExecuteAsync does
        // not throw.
        await plan.ExecuteAsync(null, cts.Token);

        Assert.Equal(new[] { "one" }, ran);
        Assert.Equal(ExecutionStatus.Canceled, plan.Status);
        Assert.True(completed);
        // Success maps the outcome: null for canceled, false for faulted and true for a run to
        // completion.
        Assert.Null(UIBackgroundActionResult.Create(plan).Success);

        var failing = new ExecutionPlan();
        failing.Steps.Add("bad", () => throw new UserException("no"));
        failing.Steps.Add("never", () => ran.Add("never"));
        // The UserException is kept on the plan and not rethrown, and the later step is skipped.
        failing.Execute(null, CancellationToken.None);

        Assert.Equal(ExecutionStatus.Faulted, failing.Status);
        Assert.IsType<UserException>(failing.Exception);
        Assert.DoesNotContain("never", ran);
        Assert.False(UIBackgroundActionResult.Create(failing).Success);
    }

    [Fact]
    public void InvokeEnabledStepRunsOnTheGivenSynchronizationContext()
    {
        var context = new RecordingContext();
        var plan = new ExecutionPlan();
        var onContext = new List<bool>();
        // InvokeEnabled sends the step through the given context; the other step runs directly, so
        // Inside is false for it.
        plan.Steps.Add("ui", () => onContext.Add(context.Inside), new ExecutionStepOptions { InvokeEnabled = true });
        plan.Steps.Add("bg", () => onContext.Add(context.Inside));

        plan.Execute(context, CancellationToken.None);

        Assert.Equal(new[] { true, false }, onContext);
    }

    [Fact]
    public async Task BackgroundActionRunsAsAPlanWithoutAProgressScreen()
    {
        // The context is registered on another thread, but ShowProgressAsync is called on the
        // context object from the test thread.
        var context = OnThread(() => TestPlatform.Register("B2"));
        var ran = false;
        var result = await context.ShowProgressAsync(null, UIBackgroundAction.Create("work", () => { ran = true; }));

        Assert.True(ran);
        Assert.True(result.Success);
        // A delegate action takes no token and is not cancelable; an ExecutionPlan is.
        Assert.False(UIBackgroundAction.Create("x", () => { }).IsCancellationSupported);
        Assert.True(((UIBackgroundAction)new ExecutionPlan()).IsCancellationSupported);
    }

    /// <summary>
    /// Marks the span of each Send, so a step can tell whether it was invoked through this context;
    /// Post keeps the base behavior.
    /// </summary>
    private class RecordingContext : SynchronizationContext
    {
        public bool Inside;

        public override void Send(SendOrPostCallback d, object state)
        {
            Inside = true;
            // Runs the callback inline on the calling thread, so the plan's steps stay in order.
            d(state);
            Inside = false;
        }
    }
}
