/*
 * Opens the SQL console toolbox on the active desktop. The desktop's windows provider supplies the
 * window identity for DatabaseConsoleToolboxDefinition, and the desktop then adds that window.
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
    class ShowDatabaseConsoleCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Resources.Names.ShowDatabaseConsoleCommand_Caption_Konsola_Sql;
        public override object Image => AllarenIcons.Monitor;
        public override float Order => 3;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            var desktop = MainWindow?.ActiveDesktop;
            // The null-conditional covers both a missing main window and a missing desktop; in
            // either case there is nowhere to add the toolbox, so the command does nothing.
            if (desktop is null)
                return;

            // The identity comes from this desktop's own provider, so it belongs to the desktop it
            // is added to.
            var identity = desktop.WindowsProvider.GetOrCreateIdentity<DatabaseConsoleToolboxDefinition>();

            desktop.AddWindow(identity, true);
        }
    }
}
