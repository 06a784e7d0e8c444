using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Xunit;
using Zalledor.Plugins;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The app's plug-in manager in the app's own folder, as the start composes it: in a domain
    /// whose base is the app folder.
    /// </summary>
    public class PluginLoadTests
    {
        public class Loader : MarshalByRefObject
        {
            public string[] Load()
            {
                AllarenPluginManager.LoadPlugins(new AggregateCatalog());
                return AllarenPluginManager.Plugins.Select(x => Path.GetFileName(x.StartupAssembly.FileName) + " " + x.Status + " " + x.Exception?.Message).ToArray();
            }
        }

        [Fact]
        public void TheAppLoadsEveryPluginAndModuleOfItsModulesFolder()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "Apps.sln")))
                folder = folder.Parent;
            var appFolder = new[] { "Release", "Debug" }.Select(x => Path.Combine(folder.FullName, "035_ZalledorApp", "bin", x, "net48"))
                .Where(x => Directory.Exists(Path.Combine(x, "modules"))).OrderByDescending(Directory.GetLastWriteTimeUtc).First();
            var domain = AppDomain.CreateDomain("app", null, new AppDomainSetup { ApplicationBase = appFolder });
            try
            {
                var loader = (Loader)domain.CreateInstanceFromAndUnwrap(typeof(Loader).Assembly.Location, typeof(Loader).FullName);
                var plugins = loader.Load();
                Assert.Equal(new[] { "Allaren.dll", "GoogleMapsPlugin.dll", "ImportPlugin.dll", "Plugins.KHWzorzecPozycjaProcessor.dll", "ProdukcjaNaliczanieKoszykowPlugin.dll", "ReklamacjePlugin.dll",
                    "SamochodyLeasingKsiegowanieKHPlugin.dll", "UrlopPlugin.dll", "Zalledor.Scripts.SimpleHomeBankingPlugin.dll" }.Select(x => x + " Loaded "), plugins.OrderBy(x => x));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
