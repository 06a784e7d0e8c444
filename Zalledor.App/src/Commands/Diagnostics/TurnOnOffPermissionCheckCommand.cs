/*
 * Toggles whether permission checks are skipped in the logical context. Execute opens the global
 * context switcher and sets SkipPermissions to the inverse of the current CTX value. It then
 * switches that setting into the call context and signals a command change so the caption and icon
 * can follow.
 */
using Zalledor.Data;
using static Zalledor.Data.LogicalContext;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class TurnOnOffPermissionCheckCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        /// <summary>
        /// The caption names the action: while permissions are skipped it uses the "on" text,
        /// offering to turn checking back on.
        /// </summary>
        public override string Caption => string.Format(Resources.Names.TurnOnOffPermissionCheckCommand_Caption_Turn__0__permissions_check,
            CTX.SkipPermissions ? Resources.Names.TurnOnOffPermissionCheckCommand_Caption_on : Resources.Names.TurnOnOffPermissionCheckCommand_Caption_off);
        public override object Image => CTX.SkipPermissions ? AllarenIcons.UserPermissionsGiven : AllarenIcons.UserPermissionsTaken;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            using (var c = LogicalContext.GlobalContextSwitcherFactory())
            {
                // CTX still holds the state now in force at this point, so the new value is its
                // inverse.
                c.SkipPermissions = !CTX.SkipPermissions;
                // Called inside the using block, before the switcher is disposed at its end.
                c.SwitchInCallContext();
            }

            // Runs after the switcher is disposed, so Caption and Image are read against the
            // updated context.
            this.OnCommandChanged();
        }
    }
}
