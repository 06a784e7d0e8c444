/*
 * Renders a web view either as inline markup inside a div or as an iframe, and lets page script
 * call back into a .NET object. Render picks the mode from Source on every render and captures the
 * element references. OnAfterRenderAsync then registers a fresh .NET object reference with the
 * page script, writes non-URL source into the iframe, and raises ContentLoaded. Script calls reach
 * the private proxy, which finds a public method on ScriptObject by name, turns a JSON array into
 * its arguments, invokes it and asks the section to refresh. Disposal raises ContentDestroyed and
 * releases the reference.
 */
using System;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.UI.Controls.Views;
using FenraNix.Utils;

namespace FenraNix.UI.BlazorForms.Controls.Views
{
    public class WebViewControl : WebControl, IWebViewControl
    {
        private string _source;
        private bool _isFrame;
        private bool _isUrl;
        private ElementReference? _elementReference;
        private ElementReference? _frameReference;
        private IDisposable _scriptObjectReference;

        public event EventHandler<UIEventArgs> ContentLoaded;
        public event EventHandler<UIEventArgs> ContentDestroyed;

        public UIWebSourceType SourceType { get; set; }
        public string Source
        {
            get => _source;
            set => SetValue(ref _source, value);
        }
        public WebComponentResourceFilter ResourceFilter { get; set; }
        public object ScriptObject { get; set; }
        public string BaseUrl { get; set; }
        public bool AllowNavigation { get; set; }

        protected override void Render(DynamicRenderTreeBuilder builder)
        {
            // State is reset on every render so that references from an earlier render are not
            // reused; with an empty Source nothing is rendered and _elementReference stays null,
            // so OnAfterRenderAsync skips registration.
            _isFrame = false;
            _isUrl = false;
            _frameReference = null;
            _elementReference = null;

            var source = Source;
            if (string.IsNullOrEmpty(source))
                return;

            _isUrl = WebViewControlHelper.IsUrl(SourceType, Source, out var uri);
            // URLs and full documents starting with "<html" in any case go into an iframe;
            // anything else, such as "<p>hi</p>", is inserted as a markup fragment inside a div.
            _isFrame = _isUrl || source.StartsWith("<html", StringComparison.OrdinalIgnoreCase);
            if (!_isFrame)
            {
                builder.OpenElement("div");
                RenderAttributes(builder);
                builder.AddElementReferenceCapture(x => _elementReference = x);
                builder.AddMarkupContent(source);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement("iframe");
                // A non-URL document loads about:blank first, and its real content is written
                // later by replaceFrameSource in OnAfterRenderAsync.
                builder.AddAttribute("src", _isUrl ? (object)uri : "about:blank");
                RenderAttributes(builder);
                // Both references are set here, so a non-null _frameReference after rendering
                // marks iframe mode.
                builder.AddElementReferenceCapture(x => _elementReference = _frameReference = x);
                builder.CloseElement();
            }
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Each render disposes the previous proxy reference and creates a new one, so the page
            // script is handed only the latest reference.
            _scriptObjectReference?.Dispose();
            _scriptObjectReference = DotNetObjectReference.Create(new ScriptObjectProxy(this));
            if (_elementReference != null)
            {
                // The flag is false only for a URL iframe with AllowNavigation set; every other
                // case passes true.
                var linkNavigation = !_isUrl || _frameReference == null || !AllowNavigation;
                await InvokeJsVoidAsync("FenraNix.WebView.registerScriptObject", _elementReference, _scriptObjectReference, linkNavigation);
            }
            // Component is checked again after each awaited script call, and the method stops if
            // it has become null during the await.
            if (Component == null)
                return;

            if (_frameReference != null && !_isUrl)
            {
                await InvokeJsVoidAsync("FenraNix.WebView.replaceFrameSource", _frameReference, Source);
            }
            if (Component == null)
                return;

            await ContentLoaded.InvokeAsync(this, Section);
        }
        protected override async ValueTask OnComponentDisposedAsync()
        {
            // ContentDestroyed is raised while the proxy reference is still alive; the reference
            // is disposed afterwards.
            await ContentDestroyed.InvokeAsync(this, Section);

            _scriptObjectReference?.Dispose();
            _scriptObjectReference = null;

            await base.OnComponentDisposedAsync();
        }

        public void InjectScript(string script)
        {
            if (!string.IsNullOrEmpty(script))
                _ = InvokeJsVoidAsync("FenraNix.WebView.executeScript", _elementReference, script);
        }

        private class ScriptObjectProxy
        {
            private readonly WebViewControl _owner;
            private JsonSerializerOptions _serializerOptions;

            public ScriptObjectProxy(WebViewControl owner)
            {
                _owner = owner;
            }

            [JSInvokable]
            public async Task<object> InvokeAsync(string methodName, string arguments)
            {
                var scriptObject = _owner.ScriptObject;
                if (scriptObject == null)
                    throw new InvalidOperationException("ScriptObject not found.");

                var method = TypeUtils.GetMethod(scriptObject, methodName, false);
                if (method == null)
                    throw new InvalidOperationException($"ScriptObject of type {scriptObject.GetType().Name} does not contain a public invokable method {methodName}.");

                Prepare();

                var parameterInfos = method.GetParameters();
                var parameters = ParseArguments(methodName, arguments, parameterInfos);

                var retVal = method.Invoke(scriptObject, parameters);
                if (retVal is Task task)
                    retVal = await task.TryGetObjectResultAsync();

                _owner.Section?.RefreshRequestedFromBackground();
                return retVal;
            }
            [JSInvokable]
            public void InvokeLinkAsync(string link)
            {
                _owner.Section?.ExecuteLinkAsync(link);
            }

            private void Prepare()
            {
                // The options are built once per proxy on first use, with camelCase names read
                // case-insensitively and nesting limited to a depth of 32.
                if (_serializerOptions == null)
                    _serializerOptions = new JsonSerializerOptions
                    {
                        MaxDepth = 32,
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                        PropertyNameCaseInsensitive = true
                    };
            }

            /// <summary>
            /// For parameters (int, string), "[5,\"a\"]" yields {5, "a"}; "[5]" breaks at i = 1 and
            /// throws that it received '1'; "[5,\"a\",true]" fails the closing check on the True
            /// token. With no parameters, the text is not read at all.
            /// </summary>
            private object[] ParseArguments(string methodIdentifier, string arguments, ParameterInfo[] parameters)
            {
                if (parameters.Length == 0)
                    return Array.Empty<object>();

                var bytes = System.Text.Encoding.UTF8.GetBytes(arguments);
                var reader = new Utf8JsonReader(bytes);

                if (!reader.Read() || reader.TokenType != JsonTokenType.StartArray)
                    throw new JsonException("Invalid JSON");

                var values = new object[parameters.Length];
                int i;

                for (i = 0; i < parameters.Length; i++)
                {
                    if (!reader.Read() || reader.TokenType == JsonTokenType.EndArray)
                        break;

                    var parameterType = parameters[i].ParameterType;
                    // Only JSON objects are rejected here; other tokens, arrays included, are
                    // passed to the deserializer.
                    if (reader.TokenType == JsonTokenType.StartObject)
                        throw new InvalidOperationException($"In call to '{methodIdentifier}', parameter of type '{parameterType.Name}' at index {i + 1} must be declared as primitive type");

                    // Deserializing through the ref reader moves it past the whole value, so the
                    // next Read lands on the following element.
                    values[i] = JsonSerializer.Deserialize(ref reader, parameterType, _serializerOptions);
                }

                if (i < parameters.Length)
                {
                    throw new ArgumentException($"The call to '{methodIdentifier}' expects '{parameters.Length}' parameters, but received '{i}'.");
                }
                else if (!reader.Read() || reader.TokenType != JsonTokenType.EndArray)
                {
                    throw new JsonException($"Unexpected JSON token {reader.TokenType}. Ensure that the call to `{methodIdentifier}' is supplied with exactly '{parameters.Length}' parameters.");
                }

                return values;
            }
        }
    }
}
