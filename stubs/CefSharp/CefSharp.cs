// Stand-in for CefSharp.WinForms 73, which is not served here: a renderer is not rebuilt.
// It holds only the types and members that HybridWebBrowser.Chromium (030) calls. The control
// is a plain WinForms control that records what it is asked to load and run, reports every load
// as a finished main frame (the host's part), and has no JavaScript engine: evaluations answer
// unsuccessfully with a message saying so.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.Event;

namespace CefSharp {
    public enum CefState { Default, Enabled, Disabled }

    public class BrowserSettings {
        public CefState FileAccessFromFileUrls { get; set; }
    }

    public static class Cef {
        public static bool IsInitialized { get; private set; }

        public static bool Initialize(WinForms.CefSettings settings) {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            // Calling Initialize again simply returns true here, whereas CefSharp allows only one
            // initialization per process.
            return IsInitialized = true;
        }
    }

    public interface IFrame {
        bool IsMain { get; }
    }

    public class JavascriptResponse {
        public string Message { get; set; }
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    public class FrameLoadStartEventArgs : EventArgs {
        public FrameLoadStartEventArgs(IFrame frame, string url) { Frame = frame; Url = url; }
        public IFrame Frame { get; }
        public string Url { get; }
    }

    /// <summary>
    /// CefSharp's load-end arguments also carry the browser and the HTTP status code. This stub
    /// keeps only the frame and the URL.
    /// </summary>
    public class FrameLoadEndEventArgs : EventArgs {
        public FrameLoadEndEventArgs(IFrame frame, string url) { Frame = frame; Url = url; }
        public IFrame Frame { get; }
        public string Url { get; }
    }

    public interface IJavascriptObjectRepository {
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;
        void Register(string name, object objectToBind, bool isAsync);
    }

    public static class WebBrowserExtensions {
        public static void ExecuteScriptAsync(this WinForms.ChromiumWebBrowser browser, string script) {
            browser.ExecutedScripts.Add(script);
        }
    }
}

namespace CefSharp.Event {
    public class JavascriptBindingEventArgs : EventArgs {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string objectName) {
            ObjectRepository = objectRepository;
            ObjectName = objectName;
        }
        public IJavascriptObjectRepository ObjectRepository { get; }
        public string ObjectName { get; }
    }
}

namespace CefSharp.WinForms {
    public class CefSettings {
        public string BrowserSubprocessPath { get; set; }
        public string CachePath { get; set; }
    }

    public class ChromiumWebBrowser : Control {
        sealed class Frame : IFrame {
            public bool IsMain => true;
        }

        sealed class ObjectRepository : IJavascriptObjectRepository {
            public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();
            public event EventHandler<JavascriptBindingEventArgs> ResolveObject;
            public void Register(string name, object objectToBind, bool isAsync) => Objects[name] = objectToBind;

            // A page script asking for an object that is not bound raises ResolveObject.
            public object Bind(string name) {
                if (!Objects.ContainsKey(name)) ResolveObject?.Invoke(this, new JavascriptBindingEventArgs(this, name));
                Objects.TryGetValue(name, out var bound);
                return bound;
            }
        }

        readonly ObjectRepository repository = new ObjectRepository();

        public ChromiumWebBrowser(string address) { Address = address; }

        public BrowserSettings BrowserSettings { get; set; } = new BrowserSettings();
        public IJavascriptObjectRepository JavascriptObjectRepository => repository;
        public string Address { get; private set; }
        public string Html { get; private set; }
        public List<string> ExecutedScripts { get; } = new List<string>();

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;

        public void Load(string url) {
            Address = url;
            // Both events are raised at once on the calling thread with a main frame. In CefSharp
            // they are raised later, from CEF's own threads, for each frame as it loads.
            FrameLoadStart?.Invoke(this, new FrameLoadStartEventArgs(new Frame(), url));
            FrameLoadEnd?.Invoke(this, new FrameLoadEndEventArgs(new Frame(), url));
        }

        public void LoadHtml(string html, string url) {
            Html = html;
            Load(url);
        }

        public object BindObject(string name) => repository.Bind(name);

        public Task<JavascriptResponse> EvaluateScriptAsync(string script, TimeSpan? timeout = null) {
            ExecutedScripts.Add(script);
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "This CefSharp stand-in has no JavaScript engine." });
        }
    }
}
