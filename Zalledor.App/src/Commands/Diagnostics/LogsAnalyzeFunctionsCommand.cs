/*
 * Opens the log analysis dialog by passing the name LogsAnalyzerD to DialogManager.Show, with
 * availability taken from GetStatusForAllarenService.
 */
using Zalledor.App.Attributes;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    internal class LogsAnalyzeFunctionsCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;

        public override string Caption => Resources.Names.LogsAnalyzeFunctionsCommand_Caption_Analiza_logow;

        public override IUICommandStatus Status => GetStatusForAllarenService();

        public override void Execute() => Zalledor.UI.DialogManager.Show("LogsAnalyzerD");
    }
}
