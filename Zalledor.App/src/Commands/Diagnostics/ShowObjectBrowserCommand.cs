/*
 * Service-only command that opens the object diagnostic form with the main window as the object to
 * browse.
 */
using Zalledor.Services.Diagnostics;
using Zalledor.App.Attributes;
using Zalledor.UI;
using System;
using FenraNix.UI;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowObjectBrowserCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => ResourcesClasses.Names.CsharpConsole;
        public override object Image => AllarenIcons.Monitor;
        public override float Order => 2;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        /// <summary>
        /// Each run creates a new form set TopMost and shows it with Show, starting from MainWindow
        /// as the root object.
        /// </summary>
        public override void Execute() => new ObjectDiagnosticForm
        {
            BrowseObject = MainWindow,
            TopMost = true
        }.Show();
    }
}
