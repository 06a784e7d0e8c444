/*
 * Registers WinForms controller creation as the default provider for hybrid browser controllers.
 */
namespace HybridWebBrowser.WinForms
{
    public static class WinFormsWebBrowserInitializer
    {
        public static void Initialize()
        {
            HybridWebBrowserControllerFactory.SetDefaultProvider(WinFormsWebBrowserControllerFactory.Create);
        }
    }
}
