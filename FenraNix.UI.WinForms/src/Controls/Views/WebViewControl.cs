/*
 * Hosts a WebView2 browser as a WinForms control behind IWebViewControl. The constructor starts an
 * unawaited initialization that creates one browser environment shared by every instance, wires
 * the navigation, dialog and resource events, installs a script bridge, and finally loads Source
 * through Recreate. Page script calls ScriptObject.invokeMethodAsync, which reaches
 * ScriptObjectProxy.InvokeWithCallback. Reserved names starting with '$' drive auto-sizing and
 * wheel forwarding. Other names are invoked by reflection on the ScriptObject property, and the
 * result or error is posted back under the call's callback id. Link clicks inside inline HTML are
 * routed to SectionController instead of navigating.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Views;
using FenraNix.UI.Runtime;
using FenraNix.Utils;
using Control = System.Windows.Forms.Control;
using Size = System.Drawing.Size;

namespace FenraNix.UI.WinForms.Controls.Views
{
    public class WebViewControl : Microsoft.Web.WebView2.WinForms.WebView2, IWebViewControl
    {
        #region ScriptObjectProxy

        /// <summary>
        /// COM-visible so that AddHostObjectToScript can expose an instance to page script as
        /// chrome.webview.hostObjects.ScriptObject.
        /// </summary>
        [ComVisible(true)]
        public class ScriptObjectProxy
        {
            private readonly WebViewControl _owner;
            /// <summary>
            /// Rebuilt by Prepare before each reflective call and used only by ParseArguments.
            /// </summary>
            private JsonSerializer _serializer;

            public ScriptObjectProxy(WebViewControl owner)
            {
                _owner = owner;
            }

            /// <summary>
            /// Entry point from page script: arguments is a JSON array text, or null when the page
            /// passed no arguments, and callbackId is the key under which the page stored the
            /// promise callbacks. The reserved '$' names return without posting anything back.
            /// </summary>
            public async void InvokeWithCallback(string methodName, string arguments, int callbackId)
            {
                switch (methodName)
                {
                    case "$load":
                        {
                            // Arguments arrive as an array such as "[640.5]", so
                            // ParseSingleArgument reads element 0.
                            _owner.OnWindowLoaded(ParseSingleArgument<double>(arguments));
                            return;
                        }

                    case "$resize":
                        {
                            _owner.OnWindowResize(ParseSingleArgument<double>(arguments));
                            return;
                        }

                    case "$wheel":
                        {
                            _owner.OnWindowWheel(ParseSingleArgument<int>(arguments));
                            return;
                        }

                    default:
                        {
                            try
                            {
                                var obj = _owner.ScriptObject;
                                if (obj == null)
                                    throw new InvalidOperationException("ScriptObject not found.");

                                // A missing method is turned into an exception, which the catch
                                // below reports to the page like any other failure.
                                var method = TypeUtils.GetMethod(obj, methodName, false);
                                if (method == null)
                                    throw new InvalidOperationException("ScriptObject of type " + obj.GetType().Name + " does not contain a public invokable method " + methodName + ".");

                                // Must run before ParseArguments, which converts tokens with
                                // _serializer.
                                Prepare();
                                var args = ParseArguments(methodName, arguments, method.GetParameters());

                                var result = method.Invoke(obj, args);
                                // A returned Task is awaited and unwrapped so that the page
                                // receives its value rather than the Task object.
                                if (result is Task task)
                                    result = await task.TryGetObjectResultAsync();

                                _owner.SectionController?.RequestRefresh();

                                // Resolves the page promise stored under callbackId with the
                                // serialized result.
                                var js = WebViewControlHelper.MethodCallToJs("ScriptObject.__setResult", callbackId, result);
                                await _owner.CoreWebView2.ExecuteScriptAsync(js);
                            }
                            catch (Exception ex)
                            {
                                // Any failure, including a mismatched argument count or a failed
                                // result post, rejects the page promise with only the exception
                                // message.
                                var js = WebViewControlHelper.MethodCallToJs("ScriptObject.__setException", callbackId, ex.Message);
                                await _owner.CoreWebView2.ExecuteScriptAsync(js);
                            }

                            break;
                        }
                }
            }

            /// <summary>
            /// Builds script that defines window.ScriptObject. Each invokeMethodAsync call
            /// increments __nextCallbackId, so the first id is 1. It stores [resolve, reject] under
            /// that id and calls the host proxy. __setResult and __setException look up and delete
            /// the entry, then call slot 0 or slot 1. For example, invokeMethodAsync('save', 5)
            /// sends 'save', '[5]' and 1. Doubled braces are escapes inside the interpolated
            /// verbatim string.
            /// </summary>
            public static string CreateScriptObjectScript()
            {
                return $@"
window.ScriptObject = 
{{
    __callbacks: new Map(),
    __nextCallbackId: 0,
    __setResult: function(id, result) {{
        var callbacks = this.__callbacks.get(id);
        this.__callbacks.delete(id);
        callbacks[0](result);
    }},
    __setException: function(id, message) {{
        var callbacks = this.__callbacks.get(id);
        this.__callbacks.delete(id);
        callbacks[1](new Error(message));
    }},
    invokeMethodAsync: function(name, ...args) {{
        var argsJson = args.length > 0 ? JSON.stringify(args) : null;
        return new Promise((resolve, reject) => {{
            var id = ++this.__nextCallbackId;
            this.__callbacks.set(id, [resolve, reject]);
            chrome.webview.hostObjects.ScriptObject.InvokeWithCallback(name, argsJson, id);
         }});
    }}
}};";
            }

            /// <summary>
            /// Serializer with camelCase property names and a nesting limit of 32.
            /// </summary>
            private void Prepare()
            {
                _serializer = new JsonSerializer
                {
                    MaxDepth = 32,
                    ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() }
                };
            }

            /// <summary>
            /// Pairs parameters with JSON items by position. A parameterless method returns at
            /// once, so a null arguments string is never parsed for it. Extra JSON items are
            /// ignored because the loop stops at parameters.Length. Too few items leave i short and
            /// throw. For example, (int a, string b) given "[1]" stops at i = 1 and reports
            /// expecting 2 but receiving 1.
            /// </summary>
            private object[] ParseArguments(string methodIdentifier, string arguments, ParameterInfo[] parameters)
            {
                if (parameters.Length == 0)
                    return Array.Empty<object>();

                var args = new object[parameters.Length];
                var argsJson = JArray.Parse(arguments);

                int i;
                for (i = 0; i < parameters.Length && i < argsJson.Count; i++)
                {
                    var targetType = parameters[i].ParameterType;
                    var item = argsJson[i];

                    // Only JSON objects are refused, and the message gives a 1-based index;
                    // primitives and arrays are converted to the parameter type.
                    if (item.Type == JTokenType.Object)
                        throw new InvalidOperationException($"In call to '{methodIdentifier}', parameter of type '{targetType.Name}' at index {i + 1} must be declared as primitive type");

                    args[i] = item.ToObject(targetType, _serializer);
                }

                if (i != parameters.Length)
                    throw new ArgumentException($"The call to '{methodIdentifier}' expects '{parameters.Length}' parameters, but received '{i}'.");

                return args;
            }
            /// <summary>
            /// Uses the default conversion, so it needs no Prepare call.
            /// </summary>
            private T ParseSingleArgument<T>(string arguments)
            {
                return JArray.Parse(arguments)[0].ToObject<T>();
            }
        }

        #endregion

        private const string WindowHeightCalculateScript = "document.body.parentElement.offsetHeight";

        /// <summary>
        /// Static, so the first control to initialize creates the environment and every later
        /// instance reuses it.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim s_semaphore = new System.Threading.SemaphoreSlim(1);
        private static CoreWebView2Environment s_environment;

        private string _source;
        private bool _initialized;
        private bool _isUrl;
        private string _urlSource;
        /// <summary>
        /// Set by Recreate and cleared by NavigationCompleted. While set, user navigations are not
        /// intercepted and auto-sizing is skipped.
        /// </summary>
        private bool _firstNavigate;

        private WebComponentResourceFilter _resourceFilter;

        /// <inheritdoc />
        public event EventHandler SourceChanged;
        /// <inheritdoc />
        public event EventHandler<UIEventArgs> ContentLoaded;
        /// <inheritdoc />
        public event EventHandler<UIEventArgs> ContentDestroyed;

        /// <inheritdoc />
        public IControlVisualController VisualController { get; }
        /// <inheritdoc />
        public ISectionController SectionController { get; set; }
        /// <inheritdoc />
        public UIWebSourceType SourceType { get; set; }

        /// <inheritdoc />
        public string Source
        {
            get => _source;
            // Before initialization, only the field is stored; Initialize's own Recreate loads it
            // later. SourceChanged is raised either way.
            set
            {
                if (_source != value)
                {
                    _source = value;
                    if (_initialized)
                        Recreate();

                    SourceChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public object ScriptObject { get; set; }
        public string BaseUrl { get; set; }
        public bool AllowNavigation { get; set; }
        public WebComponentResourceFilter ResourceFilter
        {
            get => _resourceFilter;
            // Once the browser is initialized, the old filter's URIs are unregistered and the new
            // ones registered. Before that, Recreate registers them on the first load.
            set
            {
                if (_resourceFilter != value)
                {
                    if (_resourceFilter != null && _initialized)
                    {
                        foreach (var uri in _resourceFilter.Uris)
                            CoreWebView2.RemoveWebResourceRequestedFilter(uri, CoreWebView2WebResourceContext.All);
                    }

                    _resourceFilter = value;

                    if (_resourceFilter != null && _initialized)
                    {
                        foreach (var uri in _resourceFilter.Uris)
                            CoreWebView2.AddWebResourceRequestedFilter(uri, CoreWebView2WebResourceContext.All);
                    }
                }
            }
        }

        public WebViewControl()
        {
            VisualController = new WinFormsControlInfo(this);
            // Not awaited, so the control exists before CoreWebView2 is ready, and CoreWebView2
            // stays null until EnsureCoreWebView2Async completes.
            Initialize();
        }

        private async void Initialize()
        {
            try
            {
                // Double-checked creation: the outer test avoids the semaphore once the
                // environment exists, and the inner test under the semaphore ensures that only the
                // first caller creates it.
                if (s_environment == null)
                {
                    try
                    {
                        await s_semaphore.WaitAsync();
                        if (s_environment == null)
                        {
                            var userDataFolder = WinFormsSettings.Current.WebViewUserDataFolder;
                            var options = new CoreWebView2EnvironmentOptions(null, null, null, false) { AdditionalBrowserArguments = "--allow-file-access-from-files" };
                            s_environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, options);
                        }
                    }
                    finally
                    {
                        s_semaphore.Release();
                    }
                }

                // Event handlers and settings follow this line because CoreWebView2 is only
                // available after it completes.
                await EnsureCoreWebView2Async(s_environment);

                CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
                CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                CoreWebView2.ScriptDialogOpening += CoreWebView2_ScriptDialogOpening;
                CoreWebView2.WebResourceRequested += CoreWebView2_WebResourceRequested;

                // Keeps the page background matching the control; OnBackColorChanged repeats this
                // on later changes.
                DefaultBackgroundColor = BackColor;

                CoreWebView2.Settings.IsStatusBarEnabled = false;
                // With built-in dialogs off, alerts and confirms go through
                // CoreWebView2_ScriptDialogOpening instead.
                CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
                CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
                CoreWebView2.Settings.AreDevToolsEnabled = Debugger.IsAttached;

                // Installed before the first load so that the bridge script runs in the first
                // document and every later one.
                await InitializeScriptObject();

                // Set before Recreate so that later Source and ResourceFilter changes act
                // immediately.
                _initialized = true;
                Recreate();
            }
            catch (Exception ex)
            {
                var content = new StringBuilder();
                content.AppendLine("Loading WebView2 failed with message:");
                content.AppendLine(ex.Message);
                content.AppendLine();
                content.AppendLine("Please make sure that the program is running locally and Microsoft Edge WebView2 Runtime is installed and up to date.");
                content.AppendLine("You can download the runtime using link below.");

                // Records the text length before the link line, so LinkArea starts exactly at the
                // appended link.
                var i = content.Length;
                content.AppendLine("https://go.microsoft.com/fwlink/p/?LinkId=2124703");

                this.Padding = new Padding(20);
                var label = new LinkLabel()
                {
                    Dock = DockStyle.Fill,
                    Text = content.ToString(),
                    TextAlign = ContentAlignment.MiddleCenter,
                    AutoSize = false,
                    LinkArea = new LinkArea(i, "https://go.microsoft.com/fwlink/p/?LinkId=2124703".Length)
                };
                label.LinkClicked += (_, __) =>
                {
                    Process.Start(new ProcessStartInfo("https://go.microsoft.com/fwlink/p/?LinkId=2124703") { UseShellExecute = true });
                };
                this.Controls.Add(label);
            }
        }
        /// <summary>
        /// Registers the proxy under the host object name the bridge script expects. The bridge,
        /// load and resize listeners, which send the document height, and the wheel listener, which
        /// sends deltaY, are added to run on each document creation.
        /// </summary>
        private Task InitializeScriptObject()
        {
            this.CoreWebView2.AddHostObjectToScript("ScriptObject", new ScriptObjectProxy(this));

            string js = ScriptObjectProxy.CreateScriptObjectScript();
            js += "window.addEventListener('load', function() { ScriptObject.invokeMethodAsync('$load', document.body.parentElement.offsetHeight); }, false);";
            js += "window.addEventListener('resize', function() { ScriptObject.invokeMethodAsync('$resize', document.body.parentElement.offsetHeight); }, false);";
            js += "window.addEventListener('wheel', function(e) {{ ScriptObject.invokeMethodAsync('$wheel', e.deltaY); }}, false);";

            return base.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(js);
        }
        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            // User action means control button or link
            if (!_firstNavigate && e.IsUserInitiated)
            {
                // For a URL source, a user navigation to that same URL proceeds. For inline HTML,
                // the target goes to SectionController as a link and navigation is cancelled. For
                // a URL source, navigation elsewhere is allowed only when AllowNavigation is set.
                if (_isUrl && e.Uri == _urlSource)
                { }
                else if (!_isUrl)
                {
                    SectionController?.ExecuteLinkAsync(e.Uri);
                    e.Cancel = true;
                }
                else if (!AllowNavigation)
                    e.Cancel = true;
            }
        }
        private async void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            // Clearing the flag here lets link interception and RefreshAutoSize take effect from
            // now on.
            _firstNavigate = false;
            if (ContentLoaded != null)
                await ContentLoaded.InvokeAsync(this, this.SectionController);
        }
        /// <summary>
        /// An alert is shown as an error message through SectionController. A confirm is accepted
        /// only when the question command's result is true, and .Result blocks until that answer is
        /// available. Other dialog kinds get no action here.
        /// </summary>
        private void CoreWebView2_ScriptDialogOpening(object sender, CoreWebView2ScriptDialogOpeningEventArgs e)
        {
            switch (e.Kind)
            {
                case CoreWebView2ScriptDialogKind.Alert:
                    SectionController?.ExecuteLinkAsync(UICommand.Message(UIMessageType.Error, e.Message));
                    break;

                case CoreWebView2ScriptDialogKind.Confirm:
                    {
                        if (SectionController?.ExecuteLinkAsync(UICommand.Question(e.Message))?.Result as bool? == true)
                            e.Accept();
                        return;
                    }
            }
        }
        /// <summary>
        /// Raised only for URIs registered from the filter. A null response from ResourceProvider
        /// leaves e.Response unset, so the request is not replaced.
        /// </summary>
        private void CoreWebView2_WebResourceRequested(object sender, CoreWebView2WebResourceRequestedEventArgs e)
        {
            var filter = ResourceFilter;
            if (filter != null)
            {
                var args = new WebComponentResourceRequest(e.Request.Uri, e.Request.Method, e.Request.Content);
                var response = filter.ResourceProvider.Invoke(args);
                if (response != null)
                    e.Response = this.CoreWebView2.Environment.CreateWebResourceResponse(response.Content, response.StatusCode, response.ReasonPhrase, response.Headers);
            }
        }

        private void Recreate()
        {
            // Nothing loads for a null or empty Source.
            if (string.IsNullOrEmpty(_source))
                return;

            _isUrl = WebViewControlHelper.IsUrl(SourceType, _source, out _);
            _firstNavigate = true;
            if (_isUrl)
            {
                // Backslashes become forward slashes, so C:\pages\a.html becomes C:/pages/a.html.
                // The converted text is kept for comparison in NavigationStarting.
                _urlSource = _source.Replace('\\', '/');
                CoreWebView2.Navigate(_urlSource);
            }
            else
                CoreWebView2.NavigateToString(_source);

            if (_resourceFilter != null)
            {
                foreach (var uri in _resourceFilter.Uris)
                    CoreWebView2.AddWebResourceRequestedFilter(uri, CoreWebView2WebResourceContext.All);
            }

            // When the height follows the content, the vertical scrollbar is hidden on the page.
            if (AutoSize && Dock != DockStyle.Fill)
            {
                string js = $"window.document.body.style.overflowY = 'hidden';";
                InjectScript(js);
            }
        }

        /// <inheritdoc />
        public void InjectScript(string script)
        {
            // Does nothing while CoreWebView2 is still null, and the script is not awaited.
            CoreWebView2?.ExecuteScriptAsync(script);
        }

        /// <inheritdoc />
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            DefaultBackgroundColor = BackColor;
        }
        protected override async void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

            // Disposal and the ContentDestroyed event sit in separate try blocks, so a failure in
            // one does not skip the other.
            try
            {
                Dispose();
            }
            catch { }
            try
            {
                if (ContentDestroyed != null)
                    await ContentDestroyed.InvokeAsync(this, this.SectionController);
            }
            catch { }
        }

        private void OnWindowLoaded(double height)
        {
            // Rounds the page height up, so 300.2 becomes 301.
            RefreshAutoSize((int)Math.Ceiling(height));
        }
        private void OnWindowResize(double height)
        {
            RefreshAutoSize((int)Math.Ceiling(height));
        }
        /// <summary>
        /// Applies only to an auto-sized, non-filling control with a handle and a browser, after
        /// the first navigation completes. The height is scaled and gets 2 extra pixels; for
        /// example, 301 at scale 1.25 gives 376.25, then 377, then 379.
        /// </summary>
        private void RefreshAutoSize(double height)
        {
            if (!AutoSize || _firstNavigate || Dock == DockStyle.Fill || !IsHandleCreated || CoreWebView2 == null)
                return;

            int calculatedHeight = (int)Math.Ceiling(height * this.GetScaleFactor()) + 2; // Margin of error, will fix problems with zooming
            if (Height != calculatedHeight && IsHandleCreated)
                Height = calculatedHeight;
        }
        /// <summary>
        /// Forwards the wheel to the nearest ancestor whose content is taller than its client area,
        /// with the sign flipped. The DOM reports scrolling down as a positive deltaY, while
        /// WinForms reports it as a negative Delta, so deltaY 100 becomes -100. Only that first
        /// such ancestor receives the event.
        /// </summary>
        private void OnWindowWheel(int delta)
        {
            if (!AutoSize || Dock == DockStyle.Fill || !IsHandleCreated)
                return;

            for (var parent = this.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is ScrollableControl scrollableControl && scrollableControl.ClientRectangle.Height < scrollableControl.DisplayRectangle.Height)
                {
                    scrollableControl.InvokeMethod("OnMouseWheel", true, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -delta));
                    return;
                }
            }
        }
    }
}
