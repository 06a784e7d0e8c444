/*
 * Hosts a browser controller's view inside a panel; the panel and the hosted view both fill their
 * parent.
 */
using System;
using System.Windows.Forms;

namespace HybridWebBrowser.WinForms
{
    public class WinFormsWebBrowser : Panel
    {
        public HybridWebBrowserController Controller { get; }

        public WinFormsWebBrowser() : this(HybridWebBrowserControllerFactory.CreateDefault())
        {
        }

        public WinFormsWebBrowser(HybridWebBrowserController controller)
        {
            Controller = controller ?? throw new ArgumentNullException(nameof(controller));

            Dock = DockStyle.Fill;

            // The controller exposes its view as object, so this cast throws if that view is not a
            // WinForms Control.
            var control = (Control) controller.Control;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);
        }
    }
}
