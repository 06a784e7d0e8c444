using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using FenraNix.ComponentModel.Composition;

namespace Zalledor
{
    /// <summary>
    /// The program's registry of MEF exports (its own and its plug-ins'). The host sets Manager
    /// when it composes its catalog; until then the registry is empty.
    /// </summary>
    public static class ApplicationComponentManager
    {
        private static ExportComponentManager s_manager;

        public static ExportComponentManager Manager
        {
            get => s_manager ?? (s_manager = new ExportComponentManager(new AggregateCatalog()));
            set => s_manager = value;
        }

        public static IEnumerable<ExportComponent<T>> GetExports<T>(string contractName = null) => Manager.GetExports<T>(contractName);
        public static T GetDefaultExportInstance<T>() => Manager.GetDefaultExportInstance<T>();
        public static ExportComponent<T> GetDefaultExport<T>() => Manager.GetDefaultExport<T>();

        /// <summary>
        /// The export the program registers under its own contract name, or null.
        /// </summary>
        public static ExportComponent<T> GetAllarenExport<T>(string contractName) => GetExports<T>(contractName).FirstOrDefault();

        public static IEnumerable<T> GetExportInstances<T>(string contractName = null) => Manager.GetExportInstances<T>(contractName);

        /// <summary>
        /// Adds an export made at run time to the current Manager (and takes it away again).
        /// </summary>
        public static void Register(ExportComponent component) => Manager.Register(component);
        public static bool Unregister(ExportComponent component) => Manager.Unregister(component);

        /// <summary>
        /// Raised by the current Manager when exports come or go (plug-ins loaded or unloaded).
        /// </summary>
        public static event EventHandler<ExportCollectionChangedEventArgs> ExportCollectionChanged
        {
            add => Manager.ExportCollectionChanged += value;
            remove => Manager.ExportCollectionChanged -= value;
        }

        /// <summary>
        /// Whether the export comes from the program itself rather than from a plug-in.
        /// </summary>
        public static bool IsAllarenComponent(ExportComponent component) => !Plugins.AllarenPluginManager.Plugins.Any(x => x.StartupAssembly.Assembly == component.Assembly);
    }
}
