using System;
using System.IO;
using System.Reflection;
using CefSharp.WinForms;

namespace HybridWebBrowser.Chromium
{
    // Initialize the under-layer web browser.
    public static class ChromiumWebBrowserInitializer
    {
        // Gets current CEF#'s version.
        private const string CurrentCefSharpVersion = @"73.1.130";

        // Gets the name of the CefSharp package resource.
        private const string CefSharpResourceName = @"CefSharp.Chromium." + CurrentCefSharpVersion + ".zip";

        // Path to CEF#'s directory.
        private static string s_versionDirectory;

        // Gets/sets whether web browser was initialized.
        public static bool Initialized { get; private set; }

        // ChromiumWebBrowser initializer's settings.
        private static ChromiumWebBrowserInitializerSettings Settings { get; set; }

        // Initializes web browser engine (CefSharp.Chromium).
        public static void Initialize(ChromiumWebBrowserInitializerSettings settings = null)
        {
            if (Initialized)
            {
                // Mark as a default factory of controller.
                HybridWebBrowserControllerFactory.SetDefaultProvider(ChromiumWebBrowserControllerFactory.CreateInternal);
                return;
            }

            Settings = settings ?? new ChromiumWebBrowserInitializerSettings();
            // With delayed registration nothing is loaded yet; the default provider is the public
            // Create, so the first controller created triggers the full setup.
            if (Settings.DelayAssemblyResolverRegistration)
            {
                // Mark as a default factory of controller.
                HybridWebBrowserControllerFactory.SetDefaultProvider(ChromiumWebBrowserControllerFactory.Create);
                return;
            }

            InitializeCore();

            // Mark as a default factory of controller.
            HybridWebBrowserControllerFactory.SetDefaultProvider(ChromiumWebBrowserControllerFactory.CreateInternal);
        }

        // Initializes the underlayer web browser.
        internal static void InitializeInternal()
        {
            if (!Initialized)
            {
                InitializeCore();
            }
        }

        // Initializes core components.
        private static void InitializeCore()
        {
            // The lock makes concurrent callers run setup once; the flag is checked again inside
            // because another thread may have finished setup while this one waited.
            lock (SynchRoot)
            {
                if (Initialized)
                {
                    return;
                }

                if (Settings == null)
                {
                    Settings = new ChromiumWebBrowserInitializerSettings();
                }

                InitializeDirectory();
                // The resolver is added after the directory is found, since it loads assemblies
                // from that directory, and before Cef is initialized, which is the first use of
                // those assemblies.
                AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainOnAssemblyResolve;
                InitializeCefSharp();
                Initialized = true;
            }
        }

        // Finds the directory of the installed CefSharp package for the required architecture.
        private static void InitializeDirectory()
        {
            // Settings default Force32BitVersion to true, so x64 is chosen only when the caller
            // clears it and the process is 64-bit.
            bool extractX64 = (Environment.Is64BitProcess && !Settings.Force32BitVersion);
            string installDirectory = Settings.LibrariesInstallDirectory;

            if (String.IsNullOrEmpty(installDirectory))
            {
                installDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }

            installDirectory = Path.Combine(installDirectory, @"CefSharp.Chromium." + CurrentCefSharpVersion);

            // Get paths to x86/x64 directories.
            var directoryX86 = Path.Combine(installDirectory, @"x86");
            var directoryX64 = Path.Combine(installDirectory, @"x64");

            // Use already extracted CefSharp.Chromium package.
            if (Directory.Exists(installDirectory))
            {
                // Get the directory of the required architecture and 
                // use it if it has been already extracted.
                if (extractX64 && Directory.Exists(directoryX64))
                {
                    s_versionDirectory = directoryX64;
                    return;
                }

                // The x86 directory is also the fallback when x64 was wanted but is absent; a
                // 64-bit process would then be pointed at 32-bit files.
                if (Directory.Exists(directoryX86))
                {
                    s_versionDirectory = directoryX86;
                    return;
                }
            }

            // Use required CefSharp architecture directory if any version has been extracted.
            if (extractX64 && Directory.Exists(directoryX64))
            {
                s_versionDirectory = directoryX64;
                return;
            }

            if (Directory.Exists(directoryX86))
            {
                s_versionDirectory = directoryX86;
                return;
            }

            // Reached only when neither architecture directory exists under the versioned install
            // directory.
            throw new Exception(CefSharpResourceName + " resource does not contains " +
                                (extractX64 ? "x64" : "x86") + @" directory.");
        }

        // Initializes CefSharp.
        private static void InitializeCefSharp()
        {
            var cefSettings = new CefSettings();
            cefSettings.BrowserSubprocessPath = Path.Combine(s_versionDirectory, @"CefSharp.BrowserSubprocess.exe");
            // A null cache path is passed to CefSharp as is.
            cefSettings.CachePath = Settings.BrowserCachePath;

            CefSharp.Cef.Initialize(cefSettings);
        }

        // AssemblyResolve event handler.
        private static Assembly OnCurrentDomainOnAssemblyResolve(object o, ResolveEventArgs args)
        {
            // Only CefSharp assemblies are served from the engine directory; satellite
            // ".resources" requests return null so default lookup continues.
            if (args.Name.StartsWith(@"CefSharp") && !args.Name.EndsWith(@".resources"))
            {
                // A full name such as "CefSharp.Core, Version=..., Culture=..." is cut at the
                // first comma, giving "CefSharp.Core.dll".
                string assemblyName = args.Name.Split(new[] { ',' }, 2)[0] + ".dll";
                string path = Path.Combine(s_versionDirectory, assemblyName);
                if (!File.Exists(path))
                {
                    return null;
                }

                return Assembly.LoadFile(path);
            }

            return null;
        }

        private static readonly object SynchRoot = new object();
    }
}
