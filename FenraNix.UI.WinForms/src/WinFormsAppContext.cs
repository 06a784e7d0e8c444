/*
 * Binds the UI framework's app context to a WinForms thread: each context records its thread and a
 * WindowsFormsSynchronizationContext, and shows windows, message boxes, context menus and file
 * dialogs through WinForms calls. A per-thread static holds the context created on that thread,
 * and the first context created is kept as the main one for callers that have none.
 * InitializeAppContext must run on the owning thread, because it installs the synchronization
 * context there and fills the thread-static field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.WinForms.Resources;
using FenraNix.UI.WinForms.Utils;
using FenraNix.UI.WinForms.Windows;
using FenraNix.UI.Windows;

namespace FenraNix.UI.WinForms
{
    public class WinFormsAppContext : UIAppContext
    {
        /// <summary>
        /// Each thread sees its own value; only InitializeAppContext sets it, on the thread it runs
        /// on.
        /// </summary>
        [ThreadStatic]
        private static WinFormsAppContext s_currentAppContext;
        /// <summary>
        /// The first context ever initialized; GetCurrentAppContext falls back to it for posts from
        /// threads that have no context of their own.
        /// </summary>
        private static WinFormsAppContext s_mainAppContext;

        public Thread Thread { get; }

        public WinFormsAppContext(UIPlatform platform, SynchronizationContext synchronizationContext, Thread thread)
            : base(platform, synchronizationContext)
        {
            Thread = thread ?? throw new ArgumentNullException(nameof(thread));
        }

        /// <summary>
        /// Assigns an owner if the form has none, then either shows the form modeless and completes
        /// when the window raises Closed, or blocks in ShowDialog.
        /// </summary>
        protected override async Task ShowAsyncCore(IWindow window, UIWindowOptions options)
        {
            var form = (Form)window.VisualController.Control;

            if (form.IsDisposed)
                return;

            if (form.Owner == null)
            {
                // The form that closed last is skipped as an owner candidate in every branch
                // below.
                var lastClosed = FormControllerBase.LastClosedForm;
                var owner = options.ModelessMode
                    ? null
                    : Form.ActiveForm is Form a && a != lastClosed
                        ? a
                        : WindowManager.LastActiveWindow is WindowContainer w &&
                          w.Window is IControl c &&
                          c != window &&
                          c.VisualController.Control is Form f
                          && f != lastClosed
                            ? f
                            : null;

                // Modeless windows also reach this fallback, because the choice above yields null
                // for them. The last open modal form wins; otherwise the first form whose name
                // contains Main, or that has no owner, is used.
                if (owner == null)
                {
                    var list = Application.OpenForms.Cast<Form>().Where(x => x != lastClosed);
                    owner = list.LastOrDefault(x => x.Modal) ??
                            list.FirstOrDefault(x => x.Name.Contains("Main") || x.Owner == null);
                }

                // A form cannot own itself, so the result is skipped when it is the form being
                // shown.
                if (form != owner)
                    form.Owner = owner;
            }

            if (options.ModelessMode)
            {
                var awaiter = new TaskCompletionSource<bool>();

                if (!options.ShowWithoutActivation)
                    form.Shown += (sender, e) => ((Form)sender).BringToFront();

                // Unsubscribes before completing, so the handler runs once and the window no
                // longer holds the completion source.
                void Handler(object sender, EventArgs e)
                {
                    window.Closed -= Handler;
                    awaiter.SetResult(true);
                }

                window.Closed += Handler;
                form.Show();
                // ConfigureAwait(false) lets the continuation resume on any thread instead of
                // posting back to this one.
                await awaiter.Task.ConfigureAwait(false);
            }
            else
                form.ShowDialog();
        }
        protected override Task<bool?> ShowConfirmationAsyncCore(string message, bool isYesNoCancel)
        {
            // OK and Yes map to true, No to false, and Cancel or any other result to null.
            return Task.FromResult(MessageBox.Show(message, Strings.Warning, isYesNoCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.OKCancel) switch
            {
                DialogResult.OK => true,
                DialogResult.Yes => true,
                DialogResult.No => false,
                _ => (bool?)null
            });
        }
        protected override Task ShowContextMenuAsyncCore(object control, IList<MenuSourceItem> menuItems, string title)
        {
            FormContextMenuHelper.Show(control, menuItems);
            return Task.CompletedTask;
        }

        protected override async Task<bool> RequestFileSaveAsyncCore(UIFileSaveRequest request)
        {
            var fileName = request.Source.FileName;

            string filter = null;
            // A file name with an extension limits the dialog to that type: report.pdf gives
            // *.pdf|*.pdf|All Files (*.*)|*.*. Otherwise the filter stays null.
            if (!string.IsNullOrEmpty(fileName))
            {
                var extension = Path.GetExtension(fileName);
                if (extension?.Length > 0)
                    filter = $"*{extension}|*{extension}|All Files (*.*)|*.*";
            }

            // SelectNewFile updates fileName through ref, so the chosen path, not the suggested
            // one, is created or overwritten with the source stream.
            if (FileManager.SelectNewFile(ref fileName, filter, null))
            {
                using (var s = await request.Source.GetContentStreamAsync())
                using (var file = File.Create(fileName))
                    await s.CopyToAsync(file);
            }

            return false;
        }
        protected override Task<UIFileSource> RequestRequestFileSelectAsyncCore(UIFileSelectRequest request)
        {
            var fileName = request.Location;
            return FileManager.SelectFile(ref fileName, request.Filter, null, request.Title)
                ? Task.FromResult(new UIFileSource(fileName))
                : Task.FromResult<UIFileSource>(null);
        }
        protected override Task<string> SelectNewFileAsyncCore(string filter, string fileName, string title)
        {
            return FileManager.SelectNewFile(ref fileName, filter, title)
                ? Task.FromResult(fileName)
                : Task.FromResult<string>(null);
        }
        protected override Task<string> SelectFileAsyncCore(string filter, string fileName, string title)
        {
            return FileManager.SelectFile(ref fileName, filter, null, title)
                ? Task.FromResult(fileName)
                : Task.FromResult<string>(null);
        }
        protected override Task<string[]> SelectFilesAsyncCore(string filter, string initialDirectory, string title)
        {
            string[] fileNames = null;
            return FileManager.SelectFiles(ref fileNames, filter, initialDirectory, title)
                ? Task.FromResult(fileNames)
                : Task.FromResult<string[]>(null);
        }

        protected override Task<string> SelectDirectoryAsyncCore(string directory, string description)
        {
            return FileManager.SelectDirectory(ref directory, description)
                ? Task.FromResult(directory)
                : Task.FromResult<string>(null);
        }

        protected override bool IsCurrentContextCore()
        {
            return Thread.CurrentThread == Thread;
        }

        /// <summary>
        /// A thread that has its own context gets it. Otherwise, for a non-post request, a
        /// background thread gets null and a foreground STA thread gets a new context created on
        /// the spot. A post request, or a foreground thread that is not STA, gets the main context.
        /// </summary>
        internal static UIAppContext GetCurrentAppContext(bool forPost)
        {
            var context = s_currentAppContext;

            if (context == null)
            {
                var thread = Thread.CurrentThread;
                if (thread.IsBackground && !forPost)
                    return null;

                if (!forPost && thread.GetApartmentState() == ApartmentState.STA)
                    return InitializeAppContext(WinFormsPlatform.Instance, thread);

                return s_mainAppContext;
            }

            return context;
        }
        /// <summary>
        /// Reuses the thread's WindowsFormsSynchronizationContext if one is installed, otherwise
        /// creates and installs one, so later awaits on this thread resume through its message
        /// queue.
        /// </summary>
        internal static WinFormsAppContext InitializeAppContext(WinFormsPlatform platform, Thread currentThread)
        {
            var context = SynchronizationContext.Current as WindowsFormsSynchronizationContext;
            if (context == null)
            {
                context = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(context);
            }

            var instance = new WinFormsAppContext(platform, context, currentThread);
            s_currentAppContext = instance;

            if (s_mainAppContext == null)
                s_mainAppContext = instance;

            return instance;
        }
    }
}
