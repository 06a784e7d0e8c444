/*
 * Follows the same steps as the SQL console command, but for DatabaseLogToolboxDefinition. It
 * finds the active desktop, gets an identity from that desktop's provider, and adds the log
 * toolbox window.
 */
using Zalledor.App.Windows.Toolboxes;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowDatabaseLogsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Resources.Names.ShowDatabaseLogsCommand_Caption_Logi_Sql;
        public override object Image => AllarenIcons.Monitor;
        public override float Order => 4;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            var desktop = MainWindow?.ActiveDesktop;
            // Without a main window or active desktop the command ends silently.
            if (desktop is null)
                return;
            
            // The type argument selects the toolbox definition, so this line is the only
            // difference from the console command.
            var identity = desktop.WindowsProvider.GetOrCreateIdentity<DatabaseLogToolboxDefinition>();

            desktop.AddWindow(identity, true);
        }
    }
}
