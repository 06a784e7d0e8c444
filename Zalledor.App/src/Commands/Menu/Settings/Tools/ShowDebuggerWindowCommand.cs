/*
 * Tools command that adds a hidden native window, found by a fixed Guid, to the main window's
 * active desktop. It does nothing when there is no active desktop or no definition for that Guid.
 */
using System;

using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using Zalledor.App.Windows.Documents;
using ELMEVEX.App.Windows;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu.Settings.Tools
{
    [AllarenAppCommandExport]
    internal class ShowDebuggerWindowCommand : AllarenAppCommandWithAutoRefresh
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.MenuNarzedzia;
        public override string Caption => Names.ShowDebuggerWindowCommand_Caption_Pokaz_okno_debuggowania;
        public override object Image => null;

        public override IUICommandStatus Status => UICommandStatus.Available;

        public override void Execute()
        {
            var desktop = MainWindow.ActiveDesktop;
            if (desktop == null)
                return;

            var defineInfo = AllarenAppDocumentManager.Instance.GetHiddenNativeWindowsDefinition(new Guid("AEB6CC2F-4C57-4EEA-BC4F-052954CA49D5"));
            if (defineInfo == null)
                return;

            // The identity ties the definition and its address to the current desktop's Id. true
            // is passed as the second argument to AddWindow.
            var identity = new AppWindowIdentity(defineInfo.Definition, defineInfo.Address, desktop.Id);

            desktop.AddWindow(identity, true);
        }
    }
}
