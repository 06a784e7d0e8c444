/*
 * Factory methods build small result objects that describe what should happen after a command
 * runs, such as showing a window, opening a link, asking a question or closing. The result types
 * only hold data, and nothing here carries the actions out. Results without data (RequestOk,
 * Close, OperationCancelled, SaveLayoutState) are shared single instances, so every call returns
 * the same object. Then pairs a result with a follow-up function in a UIThenResult, and that
 * function is only called later by the code that carries out the results.
 */
using System;
using System.Threading.Tasks;

namespace FenraNix.UI
{
    /// <summary>
    /// Builds the results commands return. Then chains a follow-up that runs after the result
    /// has been carried out.
    /// </summary>
    public static class UICommand
    {
        /// <summary>
        /// Options is stored as given, so null stays null and no default UIWindowOptions is put in
        /// its place.
        /// </summary>
        public static IUICommandResult ShowWindow(object viewModel, UIWindowOptions options = null) => new UIShowWindowResult(viewModel, options);
        public static UIAction Action(Action action) => new UIAction(action);
        public static UIAction Action(Func<IUICommandResult> action) => new UIAction(action);
        public static UIBackgroundAction BackgroundAction(Action action) => UIBackgroundAction.Create(null, action);
        public static UIBackgroundAction BackgroundAction(Func<Task> action) => UIBackgroundAction.Create(null, action);
        /// <summary>
        /// The same shared instance comes back on every call, so no new object is made per command.
        /// </summary>
        public static IUICommandResult RequestOk() => UIRequestOkResult.Instance;
        public static IUICommandResult Link(string url) => new UILinkResult(url);
        /// <summary>
        /// Without onYes the question is stored with a null OnYes, so agreeing leads to no further
        /// result.
        /// </summary>
        public static IUICommandResult Question(string question, IUICommandResult onYes = null) => new UIQuestionResult(question, onYes);
        public static UIMessage Message(UIMessageType type, string message) => new UIMessage(type, message);
        public static IUICommandResult Close() => UICloseResult.Instance;
        public static IUICommandResult OperationCancelled() => UIOperationCancelledResult.Instance;
        public static IUICommandResult SaveLayoutState() => UISaveLayoutStateResult.Instance;

        /// <summary>
        /// Next is only stored here, not called; chaining nests, so a.Then(f).Then(g) gives a
        /// UIThenResult whose Result is the UIThenResult for a and f.
        /// </summary>
        public static IUICommandResult Then(this IUICommandResult result, Func<IUICommandResult> next) => new UIThenResult(result, next);
        /// <summary>
        /// This overload wraps next so that it fits the Func&lt;IUICommandResult&gt; form the other
        /// Then needs.
        /// </summary>
        public static IUICommandResult Then(this IUICommandResult result, Action next)
        {
            return Then(result, () =>
            {
                next();
                // After the action runs, the wrapper gives null, so this follow-up adds no result
                // of its own.
                return null;
            });
        }
    }

    /// <summary>
    /// A result followed by the result the Next function gives once the first is done.
    /// </summary>
    public sealed class UIThenResult : IUICommandResult
    {
        public IUICommandResult Result { get; }
        public Func<IUICommandResult> Next { get; }

        public UIThenResult(IUICommandResult result, Func<IUICommandResult> next)
        {
            Result = result;
            Next = next;
        }
    }

    public sealed class UIShowWindowResult : IUICommandResult
    {
        public object ViewModel { get; }
        public UIWindowOptions Options { get; }

        public UIShowWindowResult(object viewModel, UIWindowOptions options)
        {
            ViewModel = viewModel;
            Options = options;
        }
    }

    public sealed class UILinkResult : IUICommandResult
    {
        public string Url { get; }

        public UILinkResult(string url)
        {
            Url = url;
        }
    }

    /// <summary>
    /// Asks a yes/no question; OnYes is carried out when the user agrees.
    /// </summary>
    public sealed class UIQuestionResult : IUICommandResult
    {
        public string Question { get; }
        public IUICommandResult OnYes { get; }

        public UIQuestionResult(string question, IUICommandResult onYes)
        {
            Question = question;
            OnYes = onYes;
        }
    }

    /// <summary>
    /// Confirms the window the command belongs to, as its Ok button would.
    /// </summary>
    public sealed class UIRequestOkResult : IUICommandResult
    {
        public static readonly UIRequestOkResult Instance = new UIRequestOkResult();
    }

    public sealed class UICloseResult : IUICommandResult
    {
        public static readonly UICloseResult Instance = new UICloseResult();
    }

    public sealed class UIOperationCancelledResult : IUICommandResult
    {
        public static readonly UIOperationCancelledResult Instance = new UIOperationCancelledResult();
    }

    public sealed class UISaveLayoutStateResult : IUICommandResult
    {
        public static readonly UISaveLayoutStateResult Instance = new UISaveLayoutStateResult();
    }

    public class UIWindowOptions
    {
        /// <summary>
        /// Each read builds a new instance, so a caller that changes its other flags does not
        /// affect anyone else.
        /// </summary>
        public static UIWindowOptions Modeless => new UIWindowOptions { ModelessMode = true };

        public bool ModelessMode { get; set; }
        public bool Topmost { get; set; }
        public bool Backdrop { get; set; }
        public bool ShowWithoutActivation { get; set; }
        /// <summary>
        /// ShowInTaskbar is the only option that starts as true; every other flag starts as false.
        /// </summary>
        public bool ShowInTaskbar { get; set; } = true;
        public bool ShowMaximized { get; set; }
        public bool ShowTransparent { get; set; }
    }
}
