using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.Runtime;
using FenraNix.UI.Threading;
using FenraNix.UI.Windows;
using FenraNix.Utils;

namespace FenraNix.UI
{
    /// <summary>
    /// The UI of one thread (WinForms) or one circuit (Blazor): its synchronization context, its
    /// windows, and the dialogs it shows. The platform says which one is current.
    /// </summary>
    public abstract class UIAppContext
    {
        private static readonly List<UIAppContext> s_contexts = new List<UIAppContext>();

        public static UIAppContext Current => UIPlatform.Current?.GetCurrentAppContextInternal(false);
        /// <summary>
        /// The context work may be posted to: the current one, or the platform's main one when the
        /// calling thread has none.
        /// </summary>
        public static UIAppContext CurrentForPost => UIPlatform.Current?.GetCurrentAppContextInternal(true);
        /// <summary>
        /// The live context whose synchronization context is the calling one.
        /// </summary>
        public static UIAppContext CurrentForSynchContext
        {
            get
            {
                var synchronizationContext = SynchronizationContext.Current;
                if (synchronizationContext == null)
                    return null;

                lock (s_contexts)
                    return s_contexts.LastOrDefault(x => x.SynchronizationContext == synchronizationContext);
            }
        }

        public UIPlatform Platform { get; }
        public SynchronizationContext SynchronizationContext { get; }
        public WindowManager WindowManager { get; }
        public bool IsCurrentContext => IsCurrentContextCore();

        protected UIAppContext(UIPlatform platform, SynchronizationContext synchronizationContext)
        {
            Platform = platform ?? throw new ArgumentNullException(nameof(platform));
            SynchronizationContext = synchronizationContext;
            WindowManager = platform.CreateWindowManager();

            lock (s_contexts)
                s_contexts.Add(this);
        }

        protected virtual bool IsCurrentContextCore()
        {
            return SynchronizationContext == SynchronizationContext.Current;
        }

        /// <summary>
        /// Forgets the context: it is no longer found for its synchronization context.
        /// </summary>
        protected void DisposeCore()
        {
            lock (s_contexts)
                s_contexts.Remove(this);
        }

        #region Threading

        /// <summary>
        /// Runs the action later on this context's synchronization context, with this context as
        /// the current one.
        /// </summary>
        public void Post(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            void Run()
            {
                Platform.EnsureAppContextInternal(this);
                action();
            }

            if (SynchronizationContext != null)
                SynchronizationContext.Post(_ => Run(), null);
            else
                ThreadPool.QueueUserWorkItem(_ => Run());
        }
        /// <summary>
        /// Runs the function on this context and completes with its task; at once when the caller
        /// is already on it.
        /// </summary>
        public Task InvokeAsync(Func<Task> action)
        {
            if (IsCurrentContext)
                return action();

            var result = new TaskCompletionSource<bool>();
            Post(async () =>
            {
                try
                {
                    await action();
                    result.SetResult(true);
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            return result.Task;
        }

        #endregion
        #region Windows

        public Task ShowAsync(IWindow window, UIWindowOptions options)
        {
            if (window == null)
                throw new ArgumentNullException(nameof(window));

            return ShowAsyncCore(window, options ?? new UIWindowOptions());
        }
        protected abstract Task ShowAsyncCore(IWindow window, UIWindowOptions options);

        /// <summary>
        /// Makes the window of the view model and registers it, ready to be shown.
        /// </summary>
        public Task<IWindowHandle> PrepareWindowAsync(object viewModel, UIWindowOptions options)
        {
            if (viewModel is IWindowHandle handle)
                return Task.FromResult(handle);

            var container = new WindowContainer(this, options ?? new UIWindowOptions()) { ViewModel = viewModel };
            container.Content = Platform.CreateWindowInternal(viewModel, container);
            WindowManager.RegisterWindow(container);
            return Task.FromResult<IWindowHandle>(container);
        }
        /// <summary>
        /// Shows the window of the view model and completes when it is closed (or, for a modeless
        /// window, as the platform decides); the handle carries the window's result.
        /// </summary>
        public async Task<IWindowHandle> ShowWindowAsync(object viewModel, UIWindowOptions options)
        {
            var handle = await PrepareWindowAsync(viewModel, options);
            var container = (WindowContainer)handle;

            try
            {
                await ShowAsync(container.Window, container.Options);
            }
            finally
            {
                WindowManager.UnregisterWindow(container);
            }
            return handle;
        }
        public IWindowHandle FindWindowByContext(object context) => WindowManager.FindWindowByContext(context);
        public bool CloseWindow(object context)
        {
            var handle = FindWindowByContext(context);
            if (handle == null)
                return false;

            // The model's OnClosing may keep the window (a result it gives is carried out only
            // from the close button).
            if (!((handle as WindowContainer)?.Manager?.Root.OnClosing() is false))
                handle.Close();
            return true;
        }

        #endregion
        #region Dialogs

        /// <summary>
        /// True for OK/Yes, false for No, null for Cancel.
        /// </summary>
        public Task<bool?> ShowConfirmationAsync(string message, bool isYesNoCancel = false) => ShowConfirmationAsyncCore(message, isYesNoCancel);
        protected virtual Task<bool?> ShowConfirmationAsyncCore(string message, bool isYesNoCancel)
        {
            throw new NotSupportedException();
        }

        public Task ShowContextMenuAsync(object control, IList<MenuSourceItem> menuItems, string title = null) => ShowContextMenuAsyncCore(control, menuItems, title);
        protected abstract Task ShowContextMenuAsyncCore(object control, IList<MenuSourceItem> menuItems, string title);

        public Task<bool> RequestFileSaveAsync(UIFileSaveRequest request) => RequestFileSaveAsyncCore(request);
        protected abstract Task<bool> RequestFileSaveAsyncCore(UIFileSaveRequest request);
        public Task<UIFileSource> RequestFileSelectAsync(UIFileSelectRequest request) => RequestRequestFileSelectAsyncCore(request);
        protected abstract Task<UIFileSource> RequestRequestFileSelectAsyncCore(UIFileSelectRequest request);

        public Task<string> SelectNewFileAsync(string filter, string fileName = null, string title = null) => SelectNewFileAsyncCore(filter, fileName, title);
        protected abstract Task<string> SelectNewFileAsyncCore(string filter, string fileName, string title);
        public Task<string> SelectFileAsync(string filter, string fileName = null, string title = null) => SelectFileAsyncCore(filter, fileName, title);
        protected abstract Task<string> SelectFileAsyncCore(string filter, string fileName, string title);
        public Task<string[]> SelectFilesAsync(string filter, string initialDirectory = null, string title = null) => SelectFilesAsyncCore(filter, initialDirectory, title);
        protected abstract Task<string[]> SelectFilesAsyncCore(string filter, string initialDirectory, string title);
        public Task<string> SelectDirectoryAsync(string directory = null, string description = null) => SelectDirectoryAsyncCore(directory, description);
        protected abstract Task<string> SelectDirectoryAsyncCore(string directory, string description);

        public Task OpenWebsiteAsync(string address, UIOpenWebsiteTarget target = UIOpenWebsiteTarget.Default) => OpenWebsiteAsyncCore(address, target);
        protected virtual Task OpenWebsiteAsyncCore(string address, UIOpenWebsiteTarget target)
        {
            Process.Start(new ProcessStartInfo(address) { UseShellExecute = true });
            return Task.CompletedTask;
        }

        #endregion
        #region Messages and exceptions

        /// <summary>
        /// Shows the message through the window of the context when that window handles messages,
        /// else through the platform's default handler.
        /// </summary>
        public Task ShowMessageAsync(object context, UIMessage message)
        {
            var handler = (FindWindowByContext(context) as WindowContainer)?.Window as IMessageHandler ?? Platform.DefaultMessageHandler;
            return ShowMessageAsync(handler, context, message);
        }
        protected virtual Task ShowMessageAsync(IMessageHandler handler, object context, UIMessage message)
        {
            handler?.HandleMessage(context, message);
            return Task.CompletedTask;
        }

        public Task ShowExceptionAsync(object context, Exception exception)
        {
            var handler = Platform.DefaultExceptionHandler;
            return handler != null ? handler.HandleExceptionAsync(this, context, exception) : Task.CompletedTask;
        }

        #endregion
        #region Command results

        /// <summary>
        /// Carries out what a command returned; a result with a follow-up runs the follow-up once
        /// the result is done.
        /// </summary>
        public async Task ExecuteAsync(object context, IUICommandResult result)
        {
            switch (result)
            {
                case null:
                case UIOperationCancelledResult _:
                    return;
                case UIThenResult then:
                    await ExecuteAsync(context, then.Result);
                    await ExecuteAsync(context, then.Next?.Invoke());
                    return;
                case UIAction action:
                    await ExecuteAsync(context, await action.InvokeAsync());
                    return;
                case UIBackgroundAction backgroundAction:
                    var backgroundResult = await ShowProgressAsync(context, backgroundAction);
                    if (backgroundResult?.Exception != null)
                        await ShowExceptionAsync(context, backgroundResult.Exception);
                    return;
                case UIMessage message:
                    await ShowMessageAsync(context, message);
                    return;
                case UIShowWindowResult showWindow:
                    await ShowWindowAsync(showWindow.ViewModel, showWindow.Options);
                    return;
                case UILinkResult link:
                    await OpenWebsiteAsync(link.Url, UIOpenWebsiteTarget.NewTab);
                    return;
                case UIQuestionResult question:
                    if (await ShowConfirmationAsync(question.Question) == true)
                        await ExecuteAsync(context, question.OnYes);
                    return;
                case UIFileSaveRequest fileSaveRequest:
                    await RequestFileSaveAsync(fileSaveRequest);
                    return;
                case UICloseResult _:
                    CloseWindow(context);
                    return;
                case UISaveLayoutStateResult _:
                    // The context's views write their controls' layouts into their view models'
                    // state containers.
                    foreach (var section in GetSections(context))
                        section.View?.SaveLayoutState();
                    return;
                case UIRequestOkResult _:
                    if (FindWindowByContext(context) is IWindowHandle window)
                    {
                        window.Result = true;
                        window.Close();
                    }
                    return;
                case UIMenu menu:
                    await ShowContextMenuAsync(context, menu.Items.Select(x => (MenuSourceItem)new MenuSourceButton(x.Caption, x.Icon, () => ExecuteAsync(context, x.Action))).ToList());
                    return;
                default:
                    throw new NotSupportedException("Command result " + result.GetType().Name + " is not supported.");
            }
        }

        /// <summary>
        /// The views of the context: those of its window, or the view of a view model shown in an
        /// open window with the views inside it.
        /// </summary>
        private IEnumerable<DynamicViewSection> GetSections(object context)
        {
            var manager = DynamicViewManager.FindByWindow(context) ?? (FindWindowByContext(context) as WindowContainer)?.Manager;
            if (manager != null)
                return manager.Root.Recursive(x => x.Sections);

            return WindowManager.Windows.OfType<WindowContainer>().Where(x => x.Manager != null)
                .SelectMany(x => x.Manager.Root.Recursive(y => y.Sections))
                .Where(x => ReferenceEquals(x.ViewModel, context))
                .SelectMany(x => x.Recursive(y => y.Sections))
                .ToList();
        }

        /// <summary>
        /// Runs the background action under the platform's progress screen; a platform without
        /// one runs it here as a plan.
        /// </summary>
        public async Task<UIBackgroundActionResult> ShowProgressAsync(object context, UIBackgroundAction action)
        {
            var screen = Platform.ControlFactory.CreateExecutionPlanProgressScreen();
            if (screen == null)
            {
                var plan = action.ToExecutionPlan();
                await plan.ExecuteAsync(SynchronizationContext, CancellationToken.None);
                return UIBackgroundActionResult.Create(plan);
            }

            screen.Action = action;
            screen.ShowDialog();
            return screen.Result;
        }

        #endregion

        internal virtual object GetService(Type serviceType)
        {
            return Platform.GetService(serviceType);
        }
    }
}
