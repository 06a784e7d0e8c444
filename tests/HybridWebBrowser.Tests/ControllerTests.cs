using System;
using System.IO;
using System.Threading.Tasks;
using CefSharp.WinForms;
using HybridWebBrowser.Chromium;
using HybridWebBrowser.WinForms;
using Xunit;

namespace HybridWebBrowser.Tests {
    public class ControllerTests {
        // The Chromium controller over the CefSharp stand-in, which reports each load as done.
        static HybridWebBrowserController CreateChromium() {
            // A unique temporary install directory with the expected sub-folder layout is created
            // before Initialize is pointed at it.
            var dir = Path.Combine(Path.GetTempPath(), "cef-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "CefSharp.Chromium.73.1.130", "x86"));
            ChromiumWebBrowserInitializer.Initialize(new ChromiumWebBrowserInitializerSettings { LibrariesInstallDirectory = dir });
            return HybridWebBrowserControllerFactory.CreateDefault();
        }

        [Fact]
        public async Task ScriptsWaitForTheDocumentAndRunInOrder() {
            var controller = CreateChromium();
            // Each argument becomes a JavaScript literal, as the assertion below shows. The string
            // is quoted with its quote and newline escaped, null stays null, and the char becomes
            // a one-character string.
            controller.ExecuteScriptFunctionAsync("f", 1.5, "a\"b\n", true, null, 'c');
            controller.ExecuteScriptAsync("second();");
            var evaluation = controller.EvaluateScriptFunctionAsync("g", 2);
            // Before any load, nothing has run and the evaluation is still pending.
            Assert.False(controller.CanExecuteJavaScript);
            var browser = (ChromiumWebBrowser)controller.Control;
            Assert.Empty(browser.ExecutedScripts);
            Assert.False(evaluation.IsCompleted);

            controller.LoadHtml("<p>hi</p>");

            Assert.True(controller.CanExecuteJavaScript);
            Assert.Equal(new[] { "f(1.5, \"a\\\"b\\n\", true, null, \"c\");", "second();", "g(2);" }, browser.ExecutedScripts);
            // The evaluation completes, but reports no success.
            Assert.False((await evaluation).Success);
            controller.ExecuteScriptAsync("third();");
            // After the load, a new script runs immediately and is appended as the fourth entry.
            Assert.Equal("third();", browser.ExecutedScripts[3]);
        }

        [Fact]
        public void WithoutDelayANotLoadedControllerRefusesScripts() {
            var controller = CreateChromium();
            controller.DelayJavaScriptExecution = false;
            // With the delay turned off, an unloaded controller throws for a script, and an empty
            // URL is rejected as an argument error.
            Assert.Throws<Exception>(() => controller.ExecuteScriptAsync("x();"));
            Assert.Throws<ArgumentException>(() => controller.LoadUrl(""));
        }

        [Fact]
        public void FirstHandlerThatResolvesAnObjectWins() {
            var controller = CreateChromium();
            var called = 0;
            controller.JavaScriptObjectResolve += (s, e) => called++;
            controller.JavaScriptObjectResolve += (s, e) => e.ResolvedObject = "first:" + e.ObjectName;
            controller.JavaScriptObjectResolve += (s, e) => e.ResolvedObject = "second";
            var browser = (ChromiumWebBrowser)controller.Control;
            // Handlers run in subscription order, and the first one to set ResolvedObject decides
            // the result, so "second" is never used.
            Assert.Equal("first:bridge", browser.BindObject("bridge"));
            Assert.Equal(1, called);
        }

        [Fact]
        public void InitializersChooseTheDefaultFactory() {
            WinFormsWebBrowserInitializer.Initialize();
            // The default factory follows the most recently called initializer, so it first yields
            // the WinForms controller and then the Chromium one.
            Assert.IsType<WinFormsWebBrowserController>(HybridWebBrowserControllerFactory.CreateDefault());
            Assert.IsType<ChromiumWebBrowserController>(CreateChromium());
            Assert.True(CefSharp.Cef.IsInitialized);
        }

        [Fact]
        public void HtmlBecomesADataUrl() {
            // One form base64-encodes the HTML. The other percent-encodes it, with a non-ASCII
            // character written as its percent-encoded UTF-8 bytes.
            Assert.Equal("data:text/html;base64,PGI+", Probe.Url("<b>", true));
            Assert.Equal("data:text/html,%3Cb%3E%20%C5%BC", Probe.Url("<b> ż", false));
        }

        /// <summary>
        /// Abstract and never created: it exists only to reach the protected static HtmlToUrl.
        /// </summary>
        abstract class Probe : HybridWebBrowserController {
            public static string Url(string html, bool asBase64) => HtmlToUrl(html, asBase64);
        }
    }
}
