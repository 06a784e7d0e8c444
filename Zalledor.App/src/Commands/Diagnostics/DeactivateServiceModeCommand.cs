/*
 * Offers a diagnostics command that leaves service mode through
 * AllarenUserModeManager.DeactivateServiceMode, with its availability taken from
 * GetStatusForAllarenService like the other commands in this group.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Commands;
using Zalledor.Internal;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    internal class DeactivateServiceModeCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => Resources.Names.DeactivateServiceModeCommand_Caption_Opusc_tryb_serwisowy;

        public override object Image => AllarenIcons.Exit;

        public override float Order => 0;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute() => AllarenUserModeManager.DeactivateServiceMode();
    }
}
