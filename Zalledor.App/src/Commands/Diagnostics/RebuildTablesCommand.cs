/*
 * Service-only command that runs the database cleanup plan as a service-mode operation in a
 * dialog.
 */
using FenraNix.UI.Threading;
using Zalledor.App.Resources;
using Zalledor.App.Attributes;
using Zalledor.Data.DB;
using Zalledor.Services.Database.ServiceMode;
using Zalledor.UI;
using Zalledor.Data.DB.ServiceMode;
using System;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class RebuildTablesCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Names.RebuildTablesCommand_Caption_Odbudowa_tabel;
        public override FenraNix.UI.IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            // The plan is passed as a lambda, so DbVersionManager.CreateCleanupPlan runs only when
            // the operation invokes it, not when Execute builds the dialog. CountdownTime is set
            // to 5 seconds and AllowRetry to true; what they do is decided by the service-mode
            // dialog.
            DbServiceModeUIManager
                .ShowDialog(new DbServiceModeOperation(Zalledor.Data.Resources.Names.DbVersionManager_CreateUpgradeExecutionPlan_Porzadkowanie_bazy,
                        () => DbVersionManager.CreateCleanupPlan()) { Settings = { CountdownTime = TimeSpan.FromSeconds(5), AllowRetry = true } });
        }
    }
}
