/*
 * Creates WinForms-backed controllers, returning a new instance on each call.
 */
namespace HybridWebBrowser.WinForms
{
    public static class WinFormsWebBrowserControllerFactory
    {
        public static HybridWebBrowserController Create()
        {
            return new WinFormsWebBrowserController();
        }
    }
}
