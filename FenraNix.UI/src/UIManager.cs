/*
 * Static entry points that forward window, message, execution and dialog calls to an app context
 * (UIAppContext) found for the calling thread. Most calls go through AppContext, which throws
 * InvalidOperationException when no context is current, so they must run where one is set.
 * FindWindowByContext and CloseWindow read Current directly and give null or false without a
 * context. Post instead uses CurrentForPost, which can also reach a context from a thread that has
 * none of its own.
 */
using System;
using System.Threading.Tasks;
using FenraNix.UI.Windows;

namespace FenraNix.UI
{
    /// <summary>
    /// What apps call to show windows, messages and dialogs; each call goes to the app context
    /// that is current on the calling thread (or circuit).
    /// </summary>
    public static class UIManager
    {
        /// <summary>
        /// Read again on every call, so each call reaches the context current at that moment; a
        /// missing context becomes this exception here instead of a NullReferenceException further
        /// on.
        /// </summary>
        private static UIAppContext AppContext => UIAppContext.Current ?? throw new InvalidOperationException("There is no UI app context on this thread.");

        #region Windows

        public static Task<IWindowHandle> PrepareWindowAsync(object viewModel, UIWindowOptions options = null) => AppContext.PrepareWindowAsync(viewModel, options);
        public static Task<IWindowHandle> ShowWindowAsync(object viewModel, UIWindowOptions options = null) => AppContext.ShowWindowAsync(viewModel, options);
        /// <summary>
        /// Shows an existing handle, such as one from PrepareWindowAsync, passing null for the
        /// options.
        /// </summary>
        public static Task<IWindowHandle> ShowWindowAsync(IWindowHandle handle) => AppContext.ShowWindowAsync(handle, null);
        /// <summary>
        /// With no current context this gives null instead of throwing.
        /// </summary>
        public static IWindowHandle FindWindowByContext(object context) => UIAppContext.Current?.FindWindowByContext(context);
        /// <summary>
        /// Gives false with no current context, since a null bool? is not equal to true.
        /// </summary>
        public static bool CloseWindow(object context) => UIAppContext.Current?.CloseWindow(context) == true;

        #endregion
        #region Messages

        public static Task ShowMessageAsync(object context, UIMessage message) => AppContext.ShowMessageAsync(context, message);
        /// <summary>
        /// Builds a UIMessage with no exception, so the text takes the same path as the overload
        /// above.
        /// </summary>
        public static Task ShowMessageAsync(object context, UIMessageType type, string message, string title = null) => ShowMessageAsync(context, new UIMessage(type, message, title));
        public static Task ShowExceptionAsync(object context, Exception exception) => AppContext.ShowExceptionAsync(context, exception);
        public static void ShowError(Exception exception)
        {
            // The task is discarded, so ShowError returns without waiting for the message; it
            // still throws at once when no context is current, because AppContext is read before
            // the task is returned.
            _ = ShowExceptionAsync(null, exception);
        }

        #endregion
        #region Execution

        /// <summary>
        /// Runs the action later on the UI: on the current context, or on the main one when the
        /// calling thread has none.
        /// </summary>
        public static void Post(Action action) => Post(null, action);
        public static void Post(object context, Action action)
        {
            // CurrentForPost rather than Current lets a thread without its own context still post
            // work; only when that also gives null does this throw.
            var appContext = UIAppContext.CurrentForPost ?? throw new InvalidOperationException("There is no UI app context to post to.");
            appContext.Post(action);
        }
        public static Task ExecuteAsync(object ownerWindow, IUICommandResult result) => AppContext.ExecuteAsync(ownerWindow, result);
        public static Task<UIBackgroundActionResult> ShowProgressAsync(object context, UIBackgroundAction action) => AppContext.ShowProgressAsync(context, action);

        #endregion
        #region Dialogs

        public static Task<bool?> ShowConfirmationAsync(string message, bool isYesNoCancel = false) => AppContext.ShowConfirmationAsync(message, isYesNoCancel);
        public static Task<string> SelectFileAsync(string filter, string fileName = null, string title = null) => AppContext.SelectFileAsync(filter, fileName, title);
        public static Task<string[]> SelectFilesAsync(string filter, string initialDirectory = null, string title = null) => AppContext.SelectFilesAsync(filter, initialDirectory, title);
        public static Task<string> SelectNewFileAsync(string filter, string fileName = null, string title = null) => AppContext.SelectNewFileAsync(filter, fileName, title);
        public static Task<string> SelectDirectoryAsync(string directory = null, string description = null) => AppContext.SelectDirectoryAsync(directory, description);
        public static Task OpenWebsiteAsync(string address, UIOpenWebsiteTarget target = UIOpenWebsiteTarget.Default) => AppContext.OpenWebsiteAsync(address, target);

        #endregion
    }
}
