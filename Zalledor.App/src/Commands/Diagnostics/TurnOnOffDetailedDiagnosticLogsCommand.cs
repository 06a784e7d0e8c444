/*
 * Toggles AllarenLogger's global detailed diagnostic flag. Caption and Image are computed from the
 * flag on every read, so they follow its current value.
 */
using Zalledor.Diagnostics;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class TurnOnOffDetailedDiagnosticLogsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        /// <summary>
        /// The caption names the action, not the state: with logging enabled it reads "Turn off
        /// detailed diagnostic logs".
        /// </summary>
        public override string Caption => $"Turn {(AllarenLogger.DetailedDiagnosticEnabled ? "off" : "on")} detailed diagnostic logs";
        public override object Image => AllarenLogger.DetailedDiagnosticEnabled ? AllarenIcons.ViewDetails : AllarenIcons.ViewBasic;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            AllarenLogger.DetailedDiagnosticEnabled = !AllarenLogger.DetailedDiagnosticEnabled;

            // Signals that the command changed so its computed Caption and Image can be read again
            // after the flip.
            this.OnCommandChanged();
        }
    }
}
