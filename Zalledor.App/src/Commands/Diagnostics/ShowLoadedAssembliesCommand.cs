/*
 * Lists every assembly loaded in the current AppDomain as rows for the base class's full-view data
 * grid. GetData builds one AssemblyInfoModel per assembly. For each row it records whether a
 * registered plugin starts from that assembly and whether such a plugin failed. The rows are then
 * sorted by product, name and version. The grid columns come from UIListColumn attributes on the
 * model.
 */
using FenraNix.UI.Annotations;
using Zalledor.App.Commands.Standard;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using System.Linq;
using FenraNix.UI;
using System.Collections.Generic;
using System.Reflection;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowLoadedAssembliesCommand : ShowDataGridInFullViewCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => ResourcesClasses.Names.Libraries;
        public override object Image => AllarenIcons.ViewDetails;
        public override float Order => 1;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        protected override object GetData()
        {
            var list = new List<AssemblyInfoModel>();

            // This is a snapshot; assemblies loaded after this call appear only when the data is
            // fetched again.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (var i = 0; i < assemblies.Length; i++)
            {
                var assembly = assemblies[i];
                var info = new ELMEVEX.Reflection.AssemblyInfo(assembly);
                string title, product;
                // Only these two reads are guarded, and the filter catches just type-load and IO
                // errors, so any other exception still escapes GetData.
                try
                {
                    title = info.Title;
                    product = info.Product;
                }
                catch (Exception e) when (e is TypeLoadException || e is System.IO.IOException)
                {
                    // Its attributes name an assembly not here (WPF's on Mono): the row says so.
                    title = e.Message;
                    // A null Product makes these rows sort first, because the default string
                    // ordering puts null before any value.
                    product = null;
                }
                var item = new AssemblyInfoModel
                {
                    Name = info.Name,
                    Title = title,
                    Product = product,
                    Version = info.Version.ToString(),
                    IsPlugin = Zalledor.Plugins.AllarenPluginManager.Plugins.Any(x => x.StartupAssembly.Assembly == assembly),
                    IsInUse = !Zalledor.Plugins.AllarenPluginManager.Plugins.Any(x => x.StartupAssembly.Assembly == assembly && x.Status == Zalledor.Plugins.AllarenPluginStatus.Failed),
                    Path = assembly.IsDynamic ? null : assembly.Location
                };

                list.Add(item);
            }

            return list
                .OrderBy(x => x.Product)
                .ThenBy(x => x.Name)
                .ThenBy(x => x.Version)
                .ToList()
                .AsReadOnly();
        }

        /// <summary>
        /// Row shape for the grid. Internal setters let GetData fill the rows while consumers only
        /// read them. The Order values 0 to 6 follow the declaration order of the properties.
        /// </summary>
        private class AssemblyInfoModel
        {
            [UIListColumn(49, Order = 0)]
            public string Name { get; internal set; }
            [UIListColumn(51, Order = 1)]
            public string Title { get; internal set; }
            [UIListColumn(53, Order = 2)]
            public string Product { get; internal set; }
            [UIListColumn(55, Order = 3)]
            public string Version { get; internal set; }
            [UIListColumn(57, Order = 4)]
            public bool IsPlugin { get; internal set; }
            [UIListColumn(59, Order = 5)]
            public bool IsInUse { get; internal set; }
            [UIListColumn(61, Order = 6)]
            public string Path { get; internal set; }
        }
    }
}
