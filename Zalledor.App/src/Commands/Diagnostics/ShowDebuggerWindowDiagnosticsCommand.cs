/*
 * Shows a hidden native debugger window on the active desktop. The document manager looks up a
 * hidden window definition by a fixed GUID. An identity built from that definition's definition
 * and address plus the desktop id is then added to the desktop.
 */
using Zalledor.App.Attributes;
using Zalledor.App.Windows;
using Zalledor.App.Windows.Documents;
using Zalledor.UI;
using System;
using FenraNix.UI;
using ELMEVEX.App.Windows;

namespace Zalledor.App.Commands.Diagnostics
{
    [AllarenAppCommandExport]
    [AllarenAppCommandExport(AllarenAppElementUsage.Debugging)]
    class ShowDebuggerWindowDiagnosticsCommand : AllarenAppAutoRefreshCommandBase
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Diagnostyka;
        public override string Caption => Resources.Names.ShowDebuggerWindowCommand_Caption_Pokaz_okno_debuggowania;
        public override object Image => AllarenIcons.ListLimited;
        public override float Order => 2;
        public override IUICommandStatus Status => base.GetStatusForAllarenService();

        public override void Execute()
        {
            var desktop = MainWindow?.ActiveDesktop;
            if (desktop is null)
                return;

            // If no hidden definition is registered under this GUID, info is null and nothing
            // opens.
            var info = AllarenAppDocumentManager.Instance.GetHiddenNativeWindowsDefinition(new("AEB6CC2F-4C57-4EEA-BC4F-052954CA49D5"));
            if (info is null)
                return;

            // Unlike the toolbox commands, the identity is built directly from the looked-up
            // definition and address and tied to this desktop's Id.
            var identity = new AppWindowIdentity(info.Definition, info.Address, desktop.Id);

            desktop.AddWindow(identity, true);
        }
    }
}
