/*
 * Adapts a CefSharp WinForms ChromiumWebBrowser to the hybrid controller's abstract operations.
 * CreateControlCore builds the control and hooks its events. The other Core overrides reach the
 * control through the Control property, which casts the base control, so they depend on
 * CreateControlCore having produced it. Loads that finish in the main frame are reported through
 * OnDocumentLoaded. Objects that page script asks for by name are resolved on demand through
 * OnJavaScriptObjectResolve.
 */
using System;
using System.Threading.Tasks;

using CefSharp;
using CefSharp.Event;
using CefSharp.WinForms;

namespace HybridWebBrowser.Chromium
{
    /// <summary>
    /// Provides controller for Chromium-based hybrid browser (<see cref="ChromiumWebBrowser"/>).
    /// </summary>
    public class ChromiumWebBrowserController : HybridWebBrowserController
    {
        // Gets browser control.
        protected ChromiumWebBrowser Control { get { return (ChromiumWebBrowser)base.Control; } }

        // Initializes this instance.
        protected internal ChromiumWebBrowserController()
        {
        }

        // Creates control.
        protected override object CreateControlCore()
        {
            // The null address means nothing loads at creation, and file URLs are allowed to
            // access other files.
            var control = new ChromiumWebBrowser((string)null) { BrowserSettings = { FileAccessFromFileUrls = CefState.Enabled } };
            control.FrameLoadStart += Control_FrameLoadStart;
            control.FrameLoadEnd += Control_FrameLoadEnd;
            control.JavascriptObjectRepository.ResolveObject += Control_JavascriptObjectRepository_ResolveObject;
            return control;
        }

        // Loads given HTML.
        protected override void LoadHtmlCore(string html) => Control.LoadHtml(html, @"http://local");

        // Loads given URL.
        protected override void LoadUrlCore(string url) => Control.Load(url);

        // Registers given named JavaScript object.
        protected override void RegisterJavaScriptObjectCore(string objectName, object jsObject)
            => Control.JavascriptObjectRepository.Register(objectName, jsObject, true);

        // Executes given script.
        protected override void ExecuteScriptCoreAsync(string script) => Control.ExecuteScriptAsync(script);

        // Evaluates given script.
        protected override async Task<JavaScriptResponse> EvaluateScriptCoreAsync(TimeSpan timeout, string script)
        {
            var response = await Control.EvaluateScriptAsync(script, timeout);
            return new JavaScriptResponse(response.Message, response.Success, response.Result);
        }

        // Handles native FrameLoadStart event.
        private void Control_FrameLoadStart(object sender, FrameLoadStartEventArgs e)
        {
        }

        // Handles native FrameLoadEnd event.
        private void Control_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            // Subframes such as iframes also raise FrameLoadEnd, so only the main frame's
            // completion is reported as a loaded document.
            if (e.Frame.IsMain)
            {
                OnDocumentLoaded(e.Url);
            }
        }

        // Handles native JavascriptObjectRepository.ResolveObject event.
        private void Control_JavascriptObjectRepository_ResolveObject(object sender, JavascriptBindingEventArgs e)
        {
            var args = new JavaScriptObjectResolveEventArgs(e.ObjectName);
            OnJavaScriptObjectResolve(args);
            // If no handler supplied an object, nothing is registered and the name stays unbound
            // in the page.
            if (args.ResolvedObject != null)
            {
                // The object is registered with the same third argument, true, that
                // RegisterJavaScriptObjectCore uses.
                e.ObjectRepository.Register(e.ObjectName, args.ResolvedObject, true);
            }
        }
    }
}
