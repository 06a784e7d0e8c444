/*
 * Settings command that opens the plugin list dialog through PluginsUIManager and keeps the base
 * default status.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Plugins;
using Zalledor.Services.Services;

namespace Zalledor.App.Commands.Menu.Settings
{
    [AllarenAppCommandExport]
    internal class ShowPluginManagerCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuUstawienia;
        public override string Caption => Names.Plugins;
        public override object Image => null;
        /// <summary>
        /// Order 4 places it before local services at 5 in the same group.
        /// </summary>
        public override float Order => 4;

        public override void Execute() => PluginsUIManager.ShowPluginListDialog();
    }
}
