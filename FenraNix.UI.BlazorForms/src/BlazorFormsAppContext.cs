/*
 * Application context for the browser host. A window is shown by awaiting its Closed event, and
 * one cancellation source, cancelled in Dispose, ends both those waits and the startup action
 * launched by Start. Messages without a handler go to the component's toast container. File
 * downloads and same-tab navigation run script through the component's JS runtime, and service
 * lookups use the component's injected provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Menus;
using FenraNix.UI.BlazorForms.Controls.BasicControls;
using FenraNix.UI.BlazorForms.Services;
using FenraNix.UI.BlazorForms.Windows;
using FenraNix.UI.Services;
using FenraNix.UI.Windows;

namespace FenraNix.UI.BlazorForms
{
    internal class BlazorFormsAppContext : UIAppContext, IDisposable
    {
        private readonly CancellationTokenSource _cancellationTokenSource;
        private bool? _isFirefox;

        public BlazorFormsApp App { get; internal set; }
        public new BlazorFormsPlatform Platform => (BlazorFormsPlatform)base.Platform;

        /// <summary>
        /// The user-agent check is cached once a user agent is available; while App or UserAgent is
        /// null, the result is false and nothing is cached.
        /// </summary>
        internal bool IsFirefox => (_isFirefox ??= App?.UserAgent?.Contains("firefox", StringComparison.OrdinalIgnoreCase)) == true;
        public BlazorBrowserWindow BrowserWindow { get; } = new BlazorBrowserWindow();

        internal BlazorFormsAppContext(SynchronizationContext synchronizationContext)
            : base(BlazorFormsPlatform.Instance, synchronizationContext)
        {
            _cancellationTokenSource = new CancellationTokenSource();
        }

        protected override async Task ShowAsyncCore(IWindow window, UIWindowOptions options)
        {
            // Completes when the window raises Closed, or is cancelled when the context's token is
            // cancelled, in which case the await throws.
            var awaiter = new TaskCompletionSource<bool>();

            var token = _cancellationTokenSource.Token;
            var tokenRegistration = token.Register(() => awaiter.TrySetCanceled(token));
            try
            {
                var blazorWindow = (BlazorWindow)window;
                blazorWindow.Closed += BlazorWindow_Closed;
                blazorWindow.Show();

                await awaiter.Task;
            }
            finally
            {
                // The token registration is released whether the window closed or the wait was
                // cancelled.
                await tokenRegistration.DisposeAsync();
            }

            // Detaches itself, so after closing the window no longer holds this handler or the
            // awaiter.
            void BlazorWindow_Closed(object sender, EventArgs e)
            {
                ((IControlWithClose)window).Closed -= BlazorWindow_Closed;
                awaiter.TrySetResult(true);
            }
        }

        protected override Task ShowMessageAsync(IMessageHandler handler, object context, UIMessage message)
        {
            // Messages with no handler are shown in the app component's toast container instead of
            // going to the base implementation.
            if (handler == null)
            {
                App.OnShowMessage(message);
                return Task.CompletedTask;
            }

            return base.ShowMessageAsync(handler, context, message);
        }
        protected override Task ShowContextMenuAsyncCore(object control, IList<MenuSourceItem> menuItems, string title)
        {
            // A context menu becomes a popup menu window shown with a backdrop.
            return UIManager.ShowWindowAsync(new PopupMenuScreen(menuItems, title), new UIWindowOptions { Backdrop = true });
        }

        protected override async Task<bool> RequestFileSaveAsyncCore(UIFileSaveRequest request)
        {
            // The generated script is run with eval, and the method returns true as soon as that
            // call completes.
            var refererVariableName = await BlazorFormsScripts.DownloadFileAsync(request);
            await App.JsRuntime.InvokeAsync<object>("eval", refererVariableName);
            return true;
        }
        protected override Task<UIFileSource> RequestRequestFileSelectAsyncCore(UIFileSelectRequest request)
        {
            throw new NotImplementedException();
        }

        protected override Task<string> SelectNewFileAsyncCore(string filter, string fileName, string title)
        {
            throw new NotImplementedException();
        }
        protected override Task<string> SelectFileAsyncCore(string filter, string fileName, string title)
        {
            throw new NotImplementedException();
        }
        protected override Task<string[]> SelectFilesAsyncCore(string filter, string initialDirectory, string title)
        {
            throw new NotImplementedException();
        }
        protected override Task<string> SelectDirectoryAsyncCore(string directory, string description)
        {
            throw new NotImplementedException();
        }
        protected override async Task OpenWebsiteAsyncCore(string address, UIOpenWebsiteTarget target)
        {
            switch (target)
            {
                case UIOpenWebsiteTarget.NewTab:
                    await App.JsRuntime.InvokeVoidAsync("window.open", address);
                    break;
                case UIOpenWebsiteTarget.SameTab:
                    // The address is JSON-serialized so it enters the script as a quoted, escaped
                    // string; null becomes an empty string.
                    await App.JsRuntime.InvokeVoidAsync("eval", $"window.location = {JsonSerializer.Serialize(address ?? string.Empty)}");
                    break;
                default:
                    // Other targets fall back to the base implementation.
                    await base.OpenWebsiteAsyncCore(address, target);
                    break;
            }
        }

        internal override object GetService(Type serviceType)
        {
            return App.ServiceProvider.GetService(serviceType);
        }

        internal void Start()
        {
            // With no startup action nothing runs. Otherwise the action is started without
            // awaiting and gets a token that Dispose cancels.
            var startupAction = Platform.GetStartupAction();
            if (startupAction == null)
                return;

            var cancellationToken = _cancellationTokenSource.Token;
            _ = startupAction(cancellationToken);
        }

        public void Dispose()
        {
            // Cancelling first ends pending window waits and signals the startup action before the
            // source is disposed.
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            base.DisposeCore();
        }
    }
}
