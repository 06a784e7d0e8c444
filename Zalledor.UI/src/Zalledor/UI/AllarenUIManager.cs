using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FenraNix.UI;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Threading;
using FenraNix.UI.Windows;
using Zalledor.Data.DB;
using Zalledor.Internal.Enums;

namespace Zalledor.UI
{
    /// <summary>
    /// What the app and the plugins call to show windows, messages and progress. A synchronous
    /// face of FenraNix.UI's <see cref="UIManager"/> on the platform the app initialized.
    /// </summary>
    public static class AllarenUIManager
    {
        private static UIPlatform s_platform;

        public static UIPlatform Platform => s_platform ?? UIPlatform.Current;
        /// <summary>
        /// True when there is a UI context to post to.
        /// </summary>
        public static bool HasSynchronizationContext => UIAppContext.CurrentForPost != null;

        public static class Initializer
        {
            public static void InitializePlatform(UIPlatform platform)
            {
                s_platform = platform;
            }
        }

        #region Execution

        /// <summary>
        /// Runs the action now on a UI thread, or posts it to the UI from any other thread.
        /// </summary>
        public static void Run(Action action)
        {
            if (UIAppContext.Current != null)
                action();
            else
                Post(action);
        }
        public static void Post(Action action) => UIManager.Post(action);
        public static void Post(int delayMilliseconds, Action action) => Post(TimeSpan.FromMilliseconds(delayMilliseconds), action);
        public static void Post(TimeSpan delay, Action action)
        {
            var context = UIAppContext.CurrentForPost ?? throw new InvalidOperationException("There is no UI app context to post to.");
            Task.Delay(delay < TimeSpan.Zero ? TimeSpan.Zero : delay).ContinueWith(_ => context.Post(action));
        }

        public static bool ShowProgress(object context, ExecutionPlan plan, bool allowCancel)
        {
            // The plan's own steps decide about cancelling; allowCancel is what the screen offers.
            var result = Wait(UIManager.ShowProgressAsync(context, (UIBackgroundAction)plan));
            return result?.Success == true;
        }
        public static bool ShowProgress(object context, string title, Action action)
        {
            var plan = new ExecutionPlan();
            plan.Steps.Add(title, action);
            return ShowProgress(context, plan, false);
        }
        public static bool ShowProgress(object context, string title, Action<Action<string, int, int>, CancellationToken> action)
        {
            var plan = new ExecutionPlan();
            plan.Steps.Add(title, action);
            return ShowProgress(context, plan, true);
        }

        #endregion
        #region Messages

        public static void ShowMessage(object context, DataStateType type, string message, string title = null)
        {
            ShowMessage(context, ToMessageType(type), message, title);
        }
        /// <summary>
        /// Before the platform is up on this thread (a start refused early), the message shows in a
        /// plain message box.
        /// </summary>
        public static void ShowMessage(object context, UIMessageType type, string message, string title = null)
        {
            if (UIAppContext.Current == null)
                MessageBox.Show(message, title ?? string.Empty);
            else
                Wait(UIManager.ShowMessageAsync(context, new UIMessage(type, message, title)));
        }
        public static void ShowException(object context, Exception exception)
        {
            Wait(UIManager.ShowExceptionAsync(context, exception));
        }
        public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBox.Show(Form.ActiveForm, text, caption, buttons, icon);
        }

        private static UIMessageType ToMessageType(DataStateType type)
        {
            switch (type)
            {
                case DataStateType.Success:
                    return UIMessageType.Success;
                case DataStateType.Warning:
                case DataStateType.Required:
                    return UIMessageType.Warning;
                case DataStateType.Error:
                case DataStateType.ProviderError:
                    return UIMessageType.Error;
                default:
                    return UIMessageType.Information;
            }
        }

        #endregion
        #region Views

        public static IDynamicWindow CreateDynamicWindow(object viewModel) => new DynamicWindow(viewModel, null);
        public static IDynamicWindow CreateDynamicWindow(object viewModel, object controller) => new DynamicWindow(viewModel, controller);

        /// <summary>
        /// The control the platform builds for the view model, to be placed in a page.
        /// </summary>
        public static object CreateDynamicControl(object viewModel)
        {
            var view = (FenraNix.UI.WinForms.Controls.Views.DynamicView)Platform.ControlFactory.CreateDynamicViewControl();
            view.Source = viewModel;
            return view;
        }

        /// <summary>
        /// Shows the view model as a modal dialog; true when it was confirmed.
        /// </summary>
        public static bool? ShowViewDialog(object viewModel, object controller = null)
        {
            using (var window = CreateDynamicWindow(viewModel, controller))
                return window.ShowDialog();
        }
        public static bool? ShowViewDialog<T>() where T : new()
        {
            var viewModel = new T();
            try
            {
                return ShowViewDialog(viewModel);
            }
            finally
            {
                (viewModel as IDisposable)?.Dispose();
            }
        }
        /// <summary>
        /// Shows the view model in a modeless window.
        /// </summary>
        public static void ShowView(object viewModel, object controller = null)
        {
            var model = controller == null ? viewModel : new UIModelContext(viewModel, controller);
            _ = UIManager.ShowWindowAsync(model, UIWindowOptions.Modeless);
        }
        /// <summary>
        /// Brings the open window of the key to the front, else shows the view model under it.
        /// </summary>
        public static void ShowUniqueView(string key, object viewModel)
        {
            if (BringUniqueViewToFront(key))
                return;

            var handle = Wait(UIManager.PrepareWindowAsync(viewModel, UIWindowOptions.Modeless));
            s_uniqueViews[key] = handle;
            _ = UIManager.ShowWindowAsync(handle);
        }
        public static void ShowUniqueView<T>() where T : new()
        {
            if (!BringUniqueViewToFront(typeof(T).FullName))
                ShowUniqueView(typeof(T).FullName, new T());
        }
        public static bool CloseWindow(object context) => UIManager.CloseWindow(context);

        private static readonly System.Collections.Generic.Dictionary<string, IWindowHandle> s_uniqueViews = new System.Collections.Generic.Dictionary<string, IWindowHandle>();

        private static bool BringUniqueViewToFront(string key)
        {
            return s_uniqueViews.TryGetValue(key, out var handle)
                && handle is WindowContainer open
                && open.AppContext.WindowManager.Windows.Contains(open)
                && open.Window?.TryBringToFront() == true;
        }

        #endregion
        #region Records

        /// <summary>
        /// Opens the record's dialog; record dialogs are dialogs of the old core, opened by data
        /// type through <see cref="DialogManager"/>.
        /// </summary>
        public static void ShowRecord(RecordInfo record) => DialogManager.ShowRecordDialog(record.DataType, record.ID);
        public static void ShowRecordDialog(Zalledor.Data.DT.RecordTID tid) => DialogManager.ShowRecordDialog((Zalledor.Internal.Enums.eDataType)tid.DataType, tid.ID);

        #endregion

        /// <summary>
        /// Waits for a task of the UI: modal screens complete it at once; otherwise messages are
        /// pumped on a UI thread until it completes.
        /// </summary>
        internal static T Wait<T>(Task<T> task)
        {
            Wait((Task)task);
            return task.Result;
        }
        internal static void Wait(Task task)
        {
            if (!task.IsCompleted && UIAppContext.Current != null)
            {
                while (!task.IsCompleted)
                {
                    Application.DoEvents();
                    task.Wait(10);
                }
            }
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// A window of a view model (with its controller), made by the platform on Prepare.
        /// </summary>
        public interface IDynamicWindow : IDisposable
        {
            object ViewModel { get; }
            /// <summary>
            /// The view model once the window was closed with acceptance, else null.
            /// </summary>
            object AcceptedModel { get; }
            /// <summary>
            /// The platform's window (a Form on WinForms).
            /// </summary>
            object Target { get; }
            bool ShowInTaskbar { get; set; }

            /// <summary>
            /// Services started when the window is shown and stopped when it closes.
            /// </summary>
            IList<ELMEVEX.UI.Desktop.WindowService> Services { get; }

            event CancelEventHandler Closing;

            void Prepare(bool modal, bool mainWindow);
            bool? ShowDialog();
            void Hide();
            void Close();
        }

        private class DynamicWindow : IDynamicWindow
        {
            private readonly object _controller;
            private readonly UIWindowOptions _options = new UIWindowOptions();
            private WindowContainer _container;
            private bool? _result;

            public object ViewModel { get; }
            public object AcceptedModel => _result == true ? ViewModel : null;
            public object Target => (_container?.Window as IControl)?.VisualController?.Control;
            public bool ShowInTaskbar
            {
                get => _options.ShowInTaskbar;
                set
                {
                    _options.ShowInTaskbar = value;
                    if (Target is Form form)
                        form.ShowInTaskbar = value;
                }
            }

            public IList<ELMEVEX.UI.Desktop.WindowService> Services { get; } = new List<ELMEVEX.UI.Desktop.WindowService>();

            public event CancelEventHandler Closing;

            public DynamicWindow(object viewModel, object controller)
            {
                ViewModel = viewModel;
                _controller = controller;
            }

            public void Prepare(bool modal, bool mainWindow)
            {
                if (_container != null)
                    return;

                _options.ModelessMode = !modal;
                var model = _controller == null ? ViewModel : new UIModelContext(ViewModel, _controller);
                _container = (WindowContainer)Wait(UIManager.PrepareWindowAsync(model, _options));
                if (Target is Form form)
                {
                    form.ShowInTaskbar = _options.ShowInTaskbar;
                    form.FormClosing += Form_FormClosing;
                    // Posted, so that services added right after Show start too (Mono raises Shown
                    // inside Show, .NET after it).
                    form.Shown += (s, e) => form.BeginInvoke(new Action(() => { foreach (var service in Services) service.Attach(ViewModel, form, _controller); }));
                    form.FormClosed += (s, e) => { foreach (var service in Services) service.Detach(); };
                }
            }
            public bool? ShowDialog()
            {
                Prepare(true, false);
                _container.Options.ModelessMode = false;
                Wait(UIManager.ShowWindowAsync(_container));
                _result = _container.Result ?? (Target is Form form && form.DialogResult != DialogResult.None ? form.DialogResult == DialogResult.OK || form.DialogResult == DialogResult.Yes : (bool?)null);
                return _result;
            }
            public void Hide() => (Target as Form)?.Hide();
            public void Close() => _container?.Close();

            private void Form_FormClosing(object sender, FormClosingEventArgs e)
            {
                var args = new CancelEventArgs(e.Cancel);
                Closing?.Invoke(this, args);
                e.Cancel = args.Cancel;
            }

            public void Dispose()
            {
                if (_container == null)
                    return;

                _container.AppContext.WindowManager.UnregisterWindow(_container);
                (Target as Control)?.Dispose();
                _container = null;
            }
        }
    }
}
