namespace HybridWebBrowser.Chromium
{
    /// <summary>
    /// Provides factory for <see cref="HybridWebBrowserController"/> with Chromium-based control.
    /// </summary>
    public static class ChromiumWebBrowserControllerFactory
    {
        // Creates browser controller.
        public static HybridWebBrowserController Create()
        {
            // Engine setup must run before the controller exists, because creating the control
            // needs the CefSharp assemblies resolved and Cef initialized; the call returns at once
            // when setup is already done.
            ChromiumWebBrowserInitializer.InitializeInternal();
            return CreateInternal();
        }

        // Creates hybrid browser controller.
        internal static HybridWebBrowserController CreateInternal() => new ChromiumWebBrowserController();
    }
}
