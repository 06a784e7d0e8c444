/*
 * Scans the startup folder, then its "modules" subfolder, for DLLs and records an assembly as a
 * plugin when it has public concrete IPlugin classes or lies in "modules". For each recorded
 * plugin, its entry classes are created and loaded, and then its assembly is added to the MEF
 * catalog. An exception marks the plugin Failed and keeps the exception. The shared static list
 * also serves UnloadPlugins, which touches Loaded plugins only, and the resolver, which looks
 * beside each plugin's file in list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Zalledor.Plugins.Interfaces;

namespace Zalledor.Plugins
{
    /// <summary>
    /// Loaded is the enum's default value, so a new AllarenPlugin reads Loaded until its status is
    /// set.
    /// </summary>
    public enum AllarenPluginStatus
    {
        Loaded,
        Failed
    }

    public class AllarenPluginAssembly
    {
        public string FileName { get; }
        public Assembly Assembly { get; internal set; }

        internal AllarenPluginAssembly(string fileName) => FileName = fileName;
    }

    public class AllarenPlugin
    {
        public AllarenPluginAssembly StartupAssembly { get; }
        public AllarenPluginStatus Status { get; internal set; }
        public Exception Exception { get; internal set; }
        public IList<IPlugin> Entries { get; } = new List<IPlugin>();

        internal AllarenPlugin(string fileName) => StartupAssembly = new AllarenPluginAssembly(fileName);
    }

    /// <summary>
    /// Loads the plugin assemblies (a public IPlugin class) from the program folder, and every
    /// assembly of its "modules" folder, and adds them to the MEF catalog; in safe mode none is
    /// loaded.
    /// </summary>
    public static class AllarenPluginManager
    {
        /// <summary>
        /// Holds every recorded plugin, loaded or failed, in scan order.
        /// </summary>
        private static readonly List<AllarenPlugin> s_plugins = new List<AllarenPlugin>();

        public static IReadOnlyList<AllarenPlugin> Plugins => s_plugins;

        /// <summary>
        /// Resolves assemblies a plugin references from the plugin's own folder.
        /// </summary>
        public static ResolveEventHandler AssemblyResolver { get; } = ResolveFromPluginFolders;
        /// <summary>
        /// A resolver a caller sets for the time it loads assemblies of its own; asked first.
        /// </summary>
        public static ResolveEventHandler TemporaryAssemblyResolver { get; set; }

        public static void LoadPlugins(AggregateCatalog catalog)
        {
            // In safe mode the list stays empty, so UnloadPlugins does nothing and the resolver
            // finds nothing.
            if (ApplicationInfo.SafeMode)
                return;

            var startup = ApplicationInfo.Folders.ApplicationStartup;
            var modules = Path.Combine(startup, "modules");
            // The search is not recursive, and a missing "modules" folder adds no files.
            var files = Directory.GetFiles(startup, "*.dll").Concat(Directory.Exists(modules) ? Directory.GetFiles(modules, "*.dll") : new string[0]);
            foreach (var file in files)
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch
                {
                    // A file that cannot be loaded as an assembly is skipped and not recorded.
                    continue;
                }
                // GetTypes tolerates assemblies whose types load only in part.
                var entryTypes = GetTypes(assembly).Where(x => x.IsPublic && x.IsClass && !x.IsAbstract && typeof(IPlugin).IsAssignableFrom(x)).ToList();
                // In "modules" an assembly is a plugin by being there: script plugins (home banking
                // formats, posting-template processors) have no entry class, only their exports.
                if (entryTypes.Count == 0 && !string.Equals(Path.GetDirectoryName(file), modules, StringComparison.OrdinalIgnoreCase))
                    continue;

                var plugin = new AllarenPlugin(file);
                plugin.StartupAssembly.Assembly = assembly;
                // The plugin is added before its entries run, so the resolver can already find the
                // DLLs beside it while they load.
                s_plugins.Add(plugin);
                try
                {
                    // An exception stops the remaining entries. Entries that were already loaded
                    // stay in Entries, and the assembly's exports are not catalogued.
                    foreach (var type in entryTypes)
                    {
                        var entry = (IPlugin)Activator.CreateInstance(type);
                        entry.Load();
                        plugin.Entries.Add(entry);
                    }
                    catalog.Catalogs.Add(new AssemblyCatalog(assembly));
                    plugin.Status = AllarenPluginStatus.Loaded;
                }
                catch (Exception ex)
                {
                    // UnloadPlugins skips failed plugins, including entries whose Load did run.
                    plugin.Status = AllarenPluginStatus.Failed;
                    plugin.Exception = ex;
                }
            }
        }

        public static void UnloadPlugins()
        {
            // Entries are unloaded in scan order, and within a plugin in the order they were
            // loaded.
            foreach (var entry in s_plugins.Where(x => x.Status == AllarenPluginStatus.Loaded).SelectMany(x => x.Entries))
                entry.Unload();
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that failed to load appear as nulls in ex.Types.
                return ex.Types.Where(x => x != null);
            }
        }

        private static Assembly ResolveFromPluginFolders(object sender, ResolveEventArgs args)
        {
            var name = new AssemblyName(args.Name).Name + ".dll";
            foreach (var plugin in s_plugins)
            {
                // The first plugin folder that holds the file wins.
                var path = Path.Combine(Path.GetDirectoryName(plugin.StartupAssembly.FileName), name);
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
            // Returning null leaves the lookup to the runtime's other resolvers.
            return null;
        }
    }
}
