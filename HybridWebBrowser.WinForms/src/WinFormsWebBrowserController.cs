/*
 * Runs the hybrid browser controller on the WinForms WebBrowser control. The base class gets the
 * control from CreateControlCore, and the Core overrides then act on it. HTML goes to DocumentText
 * and URLs go to Url. Scripts run by injecting them into the page head. Each completed document is
 * reported through OnDocumentLoaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace HybridWebBrowser.WinForms
{
    public class WinFormsWebBrowserController : HybridWebBrowserController
    {
        protected new WebBrowser Control => (WebBrowser) base.Control;

        protected internal WinFormsWebBrowserController()
        {
        }

        protected override object CreateControlCore()
        {
            var control = new WebBrowser
            {
                ScriptErrorsSuppressed = true
            };

            control.DocumentCompleted += Control_DocumentCompleted;

            return control;
        }

        protected override void LoadHtmlCore(string html)
        {
            Control.DocumentText = html;
        }

        protected override void LoadUrlCore(string url)
        {
            // new Uri throws UriFormatException for relative or malformed input, such as
            // "example.com" with no scheme.
            Control.Url = new Uri(url);
        }

        protected override void RegisterJavaScriptObjectCore(string objectName, object jsObject)
        {
        }

        protected override void ExecuteScriptCoreAsync(string script)
        {
            #region Hack

            // Before a page has loaded there may be no document or head to inject into, and the
            // script is then silently dropped.
            var controlDocument = Control.Document;
            if (controlDocument == null)
            {
                return;
            }

            var headElement = controlDocument
                .GetElementsByTagName("head")
                .Cast<HtmlElement>()
                .FirstOrDefault();
            if (headElement == null)
            {
                return;
            }

            var scriptElement = controlDocument.CreateElement("script");
            if (scriptElement == null)
            {
                return;
            }

            string functionName = "eval_function_";

            // The script becomes the body of a function with a fixed name, which is appended to
            // the head and then called by that name. Each call redefines the same name, so a
            // second script replaces the first.
            scriptElement.SetAttribute("text", "function " + functionName + "() { " + script + " }");
            headElement.AppendChild(scriptElement);
            controlDocument.InvokeScript(functionName);

            #endregion
        }

        protected override Task<JavaScriptResponse> EvaluateScriptCoreAsync(TimeSpan timeout, string script)
        {
            return Task.FromResult(new JavaScriptResponse());
        }

        private void Control_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            OnDocumentLoaded(e.Url.ToString());
        }
    }
}
