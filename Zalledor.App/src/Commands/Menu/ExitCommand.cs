/*
 * Command in the menu group that closes the main window.
 */
using System;
using Zalledor.App.Attributes;
using Zalledor.App.Resources;
using FenraNix.UI;

namespace Zalledor.App.Commands.Menu
{
    [AllarenAppCommandExport, AllarenAppCommandExport(AllarenAppElementUsage.Menu | AllarenAppElementUsage.Toolbar)]
    internal class ExitCommand : AllarenAppCommand
    {
        public override Guid GroupId => AllarenAppCommandGroupIds.Menu;
        public override string Caption => Names.ExitCommand_Caption_Zamknij_program;
        public override object Image => null;
        public override float Order => 1f;

        /// <summary>
        /// Both arguments of the status come from the same null check on MainWindow. Execute calls
        /// Close without a check of its own, so it relies on that window being set.
        /// </summary>
        public override IUICommandStatus Status => UICommandStatus.Create(MainWindow != null, MainWindow != null);
        public override void Execute() => MainWindow.Close();
    }
}
