using System;

namespace HybridWebBrowser.Chromium
{
    /// <summary>
    /// Provides settings for <see cref="ChromiumWebBrowserInitializer"/>.
    /// </summary>
    public class ChromiumWebBrowserInitializerSettings
    {
        // Gets/sets whether to delay assembly resolver registration and wait for explicit initalization of web browser.
        public bool DelayAssemblyResolverRegistration { get; set; }

        // Gets/sets whether to force use 32-bit version of CefSharp library. Default is true.
        public bool Force32BitVersion { get; set; } = true;

        // Gets/sets libraries installation directory.
        // Default is equal to <see cref="AppDomain.CurrentDomain.SetupInformation.ApplicationBase"/>.
        public string LibrariesInstallDirectory { get; set; }

        // Gets/sets the path to Chromium cache.
        public string BrowserCachePath { get; set; }
    }
}
