/*
 * Quick-access command, also exported to the status area, that opens the plugin list dialog. Its
 * caption is the Plugins resource string, its icon is the boxes image, and its availability comes
 * from the base class's service-status helper.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.ResourcesClasses;
using Zalledor.Services.Plugins;
using Zalledor.UI;
using FenraNix.UI;

namespace Zalledor.App.Commands.QuickAccess
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Status)]
    class ShowPluginsCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.SzybkiDostep;
        public override string Caption => Names.Plugins;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();
        public override object Image => AllarenIcons.Boxes3;

        public override void Execute() => PluginsUIManager.ShowPluginListDialog();
    }
}
