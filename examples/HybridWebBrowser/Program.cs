// Example: a browser controller made through the default factory that the Chromium initializer
// registers (over the CefSharp stand-in), hosted in the WinForms panel; HTML is loaded and a script
// queued before the page was ready runs once it is.
using System;
using System.Windows.Forms;
using CefSharp.WinForms;
using HybridWebBrowser.Chromium;
using HybridWebBrowser.WinForms;

static class Program {
    [STAThread]
    static void Main(string[] args) {
        ChromiumWebBrowserInitializer.Initialize();
        var browser = new WinFormsWebBrowser();
        var form = new Form { Text = "HybridWebBrowser example", Width = 640, Height = 400 };
        form.Controls.Add(browser);
        browser.Controller.ExecuteScriptFunctionAsync("showMessage", "Hello \"world\"", 42, true);
        Console.WriteLine("before load, script ready: " + browser.Controller.CanExecuteJavaScript);
        browser.Controller.LoadHtml("<html><body><h1>Hello from HTML</h1></body></html>");
        Console.WriteLine("after load, script ready: " + browser.Controller.CanExecuteJavaScript);
        foreach (var script in ((ChromiumWebBrowser)browser.Controller.Control).ExecutedScripts)
            Console.WriteLine("ran: " + script);
        if (args.Length > 0) {
            var timer = new Timer { Interval = int.Parse(args[0]) };
            timer.Tick += (s, e) => form.Close();
            timer.Start();
        }
        Application.Run(form);
    }
}
